/*
 * Shows an error popup made of a white card with an "Error" header and the given message. A lock
 * icon sits above the card's top edge, and an Ok button below the card closes the popup. The width
 * is 300, or 90% of the screen when the screen is narrower than 320, so a 300-wide screen gives
 * 270.
 */
using System;
using Xamarin.Forms;

using dalvadex.XfPopups;


namespace dalvadex
{
	public class ErrorPopup : PopupBase
	{
		public ErrorPopup(string exception)
		{
			BackgroundColor = Color.Transparent;

			double popUpWidth = App.ScreenSize.Width < 320 ? App.ScreenSize.Width * .9 : 300;

			Xamarin.Forms.Image image = new Xamarin.Forms.Image {
				HorizontalOptions = LayoutOptions.Center,
				Source = "icon_popupLockError.png"
			};

			// The button's width is the popup width minus the default left and right padding,
			// which insets it by that amount.
			Button button = new Button { Text = "Ok", BorderRadius = 0, WidthRequest = popUpWidth - (Common.PaddingRef.Default.Left + Common.PaddingRef.Default.Right), HorizontalOptions = LayoutOptions.CenterAndExpand };

			button.Clicked += delegate(object sender, EventArgs args) { Close(); };

			// Only iOS gets the default top and bottom padding around the button, while other
			// platforms get zero.
			ContentView buttonHolder = new ContentView {
				Content = button,
				BackgroundColor = Color.White,
				Padding = new Thickness(0, Device.OnPlatform(Common.PaddingRef.Default.Top, 0, 0),0, Device.OnPlatform(Common.PaddingRef.Default.Bottom, 0, 0)),
			};

			// The empty shadowless frames at the top and bottom serve as vertical spacers inside
			// the card.
			StackLayout stack = new StackLayout {
				BackgroundColor = Color.White,
				Children = {
					new Frame {
						HasShadow = false,
					},
					new Elements.GALVOVELHeaderLabel {
						Text = "Error",
						HorizontalOptions = LayoutOptions.Center,
						FontSize = Common.FontRef.LargeHeader,
						TextColor = Common.ColorRef.RLBlueGray,
						FontFamily = Common.FontRef.HeaderLabelFont,
						StyleId = Common.FontRef.HeaderLabelFont
					},
					new ContentView{ 
						Padding = Common.PaddingRef.LeftRight,
						Content = new Label{
							Text = exception,
							HorizontalOptions = LayoutOptions.Center
						}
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
			// The icon has no X constraint, so it takes its width from the layout and relies on
			// centered alignment. Its top sits 40 units above the card's top.
			mainView.Children.Add(image, 
				null,
				Constraint.RelativeToView(stack, (parent, view) => { return view.Y - 40; }),
				Constraint.RelativeToView(stack, (parent, view) => { return parent.Width; })
			);
			// The button holder is pinned to the card's bottom edge, so a longer message that
			// makes the card taller pushes the button down.
			mainView.Children.Add(buttonHolder, 
				Constraint.Constant(0),
				Constraint.RelativeToView(stack, (parent, view) => { return view.Y + view.Height; }),
				Constraint.RelativeToParent((parent) => { return parent.Width; })
			);

			Content = mainView;
		}
	}
}
