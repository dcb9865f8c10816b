/*
 * An empty ContentPage subclass that adds no members or behavior.
 */
using Xamarin.Forms;
namespace dalvadex.Elements
{
	public class ModalContentPage : ContentPage
	{

	}
}
