/*
 * An Entry that sets a white background when constructed.
 */
using Xamarin.Forms;
namespace dalvadex.Elements
{
	public class RLEntry:Entry
	{
		public RLEntry()
			:base()
		{
			BackgroundColor = Color.White;
		}
	}
}
