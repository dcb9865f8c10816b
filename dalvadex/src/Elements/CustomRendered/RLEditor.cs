/*
 * Editor subclass adding no members; only its distinct type differs from Editor.
 */
using Xamarin.Forms;

namespace dalvadex.Elements.CustomRendered
{
    public class RLEditor : Editor
    {
        public RLEditor()
        {
        }
    }
}
