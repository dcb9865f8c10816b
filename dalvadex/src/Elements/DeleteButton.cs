using Xamarin.Forms;

namespace dalvadex.Elements
{
	/// <summary>
	/// The delete icon in an item row's header; the page adds the tap recognizer.
	/// </summary>
	public class DeleteButton : Image
	{
		public DeleteButton()
		{
			Source = "btn_delete.png";
			HorizontalOptions = LayoutOptions.End;
			VerticalOptions = LayoutOptions.Center;
			WidthRequest = 30;
			HeightRequest = 30;
		}
	}
}
