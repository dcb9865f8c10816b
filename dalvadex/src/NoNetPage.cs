/*
 * Shows a "No Internet" popup made of a white card with a header and two lines of advice, with an
 * internet icon overlapping the card's top edge. The popup listens for the
 * "GALVOVEL.Connection.Restored" message from MainPageCS. It closes only when that message's flag
 * reports a connection.
 */
using System;
using Xamarin.Forms;

using dalvadex.XfPopups;

namespace dalvadex
{
	public class NoNetPage : PopupBase
	{
		public NoNetPage()
		{
			BackgroundColor = Color.Transparent;
			//Allow the popup to be closed if the connection state is restored
			MessagingCenter.Subscribe<MainPageCS, bool>(this, "GALVOVEL.Connection.Restored", (sender, hasInternet) => 
			{
				if(hasInternet)
				{
					Close();
				}
				// The subscription is removed after the first message whether or not that message
				// reports a connection, so only the first message can close the popup.
				MessagingCenter.Unsubscribe<MainPageCS, bool>(this, "GALVOVEL.Connection.Restored");
			});

			// The width is 300, or 90% of the screen width when the screen is under 320.
			double popUpWidth = App.ScreenSize.Width < 320 ? App.ScreenSize.Width * .9 : 300;

			Xamarin.Forms.Image image = new Xamarin.Forms.Image {
				HorizontalOptions = LayoutOptions.Center,
				Source = "icon_popupInternet.png"
			};

			var stack = new StackLayout {
				BackgroundColor = Color.White,
				Children = {
					new Frame {
						HasShadow = false,
					},
					new Elements.GALVOVELHeaderLabel {
						Text = "No Internet",
						HorizontalOptions = LayoutOptions.Center,
						FontSize = Common.FontRef.LargeHeader,
						TextColor = Common.ColorRef.RLBlueGray,
						FontFamily = Common.FontRef.HeaderLabelFont,
						StyleId = Common.FontRef.HeaderLabelFont
					},
					new Label{
						Text = "This app requires an internet connection.",
						HorizontalOptions = LayoutOptions.Center
					},
					new Label{
						Text = "Check your settings and try again.",
						HorizontalOptions = LayoutOptions.Center
					},
					new Frame {
						HasShadow = false,
					}
				}
			};
							
			var mainView = new RelativeLayout {

				WidthRequest = popUpWidth,
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			mainView.Children.Add(stack, 
				Constraint.Constant(0),
				Constraint.Constant(0),
				Constraint.RelativeToParent((parent) => { return parent.Width; })
			);
			// The icon's left edge is placed 50 units left of the card's horizontal midpoint. Its
			// top is placed 40 units above the card's top, so it overlaps the card's upper edge.
			mainView.Children.Add(image, 
				Constraint.RelativeToView(stack, (parent, view) => { return view.X + (view.Width / 2) - 50; }),
				Constraint.RelativeToView(stack, (parent, view) => { return view.Y - 40; })
			);

			Content = mainView;
		}
	}
}
