/*
 * Shows a transparent popup holding an animated 93-by-28 loading bar. The popup closes itself when
 * a MainPageCS sends the "GALVOVEL.App.CloseLoading" message.
 */
using System;
using Xamarin.Forms;
using dalvadex.XfPopups;


namespace dalvadex
{
	public class LoadingPopup : PopupBase
	{
		public LoadingPopup()
		{
			BackgroundColor = Color.Transparent;
			//Allow the loadingpage to be closed
			MessagingCenter.Subscribe<MainPageCS>(this, "GALVOVEL.App.CloseLoading", (sender) => 
			{
				Close();
				// Unsubscribing right after closing keeps this popup from handling any later close
				// messages.
				MessagingCenter.Unsubscribe<MainPageCS>(this, "GALVOVEL.App.CloseLoading");
			});
				
			var popUpWidth = App.ScreenSize.Width < 320 ? App.ScreenSize.Width * .9 : 300;

			var loadingView = new RelativeLayout {

				WidthRequest = 93,
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			loadingView.Children.Add(new Elements.LoadingBars { WidthRequest = 93, HeightRequest = 28, Animate = true }, 
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent) => { return parent.Width; })
			);

			Content = loadingView;
		}
	}
}
