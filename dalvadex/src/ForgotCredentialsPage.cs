/*
 * Builds a fixed-width popup that shows a support phone number and can start a call to it. The
 * constructor stacks three views in a RelativeLayout: a white text block at the origin, a phone
 * icon placed from the text block's bounds, and an Ok strip placed directly below the text.
 * Tapping the number runs onbtnPhoneNumber_Clicked, and Ok closes the popup.
 */
using System;
using dalvadex.XfPopups;
using Xamarin.Forms;
using Plugin.Settings;
using Plugin.Messaging;
using dalvadex.Common;
using dalvadex.Helpers;
using dalvadex.Elements;

namespace dalvadex
{
	public class ForgotCredentialsPage : PopupBase
	{
		public ForgotCredentialsPage ()
		{
			BackgroundColor = Color.Transparent;

			// Narrow screens get 90% of their width and others a fixed 300: a 300-wide screen
			// gives 270, and a 400-wide one gives 300.
			double popupWidth = App.ScreenSize.Width < 320 ? App.ScreenSize.Width * 0.9 : 300;

			#region Phone Icon!

			var img = new Image {
				HorizontalOptions = LayoutOptions.Center,
				Source = "icon_popupPhone.png"
			};

			#endregion

			#region Ok Button!

			var okButton = new Button {
				Text = "Ok",
				BorderRadius = 0,
				WidthRequest = popupWidth - PaddingRef.Default.Left - PaddingRef.Default.Right,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
			};
			okButton.Clicked += (object sender, EventArgs args) => {
				Close ();
			};

			// On iOS the strip gets the default top and bottom padding; Device.OnPlatform returns
			// 0 for Android and Windows Phone.
			var bottomButtonLayer = new ContentView () {
				Content = okButton,
				BackgroundColor = Color.White,
				Padding = new Thickness (0, Device.OnPlatform (PaddingRef.Default.Top, 0, 0), 0, Device.OnPlatform (PaddingRef.Default.Bottom, 0, 0)),
			};

			#endregion

			#region ForgotPhone Text

			var text = new StackLayout {
				BackgroundColor = Color.White,
				Children = {
					new Frame () {
						HasShadow = false,
					},
					new GALVOVELHeaderLabel () {
						Text = "Need Assistance?",
						HorizontalOptions = LayoutOptions.Center,
						FontSize = FontRef.LargeHeader,
						TextColor = ColorRef.RLBlueGray,
						FontFamily = FontRef.HeaderLabelFont,
						StyleId = FontRef.HeaderLabelFont,
					},
					new Label () {
						Text = "We are here to help, call us at",
						HorizontalOptions = LayoutOptions.Center,
					},
					new Label () {
						Text = Settings.RLCSUPPORTNumberDisplay,
						HorizontalOptions = LayoutOptions.Center,
						TextColor = ColorRef.RLGreen,
						FontSize = FontRef.LinkButtonBold,
						GestureRecognizers = {
							new TapGestureRecognizer {
								Command = new Command (() => {
									onbtnPhoneNumber_Clicked ();
								}),
								NumberOfTapsRequired = 1
							}
						}
					}
				}
			};

			#endregion
				
			var relat = new RelativeLayout () {
				WidthRequest = popupWidth,
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
			};

			relat.Children.Add (text, Constraint.Constant (0), Constraint.Constant (0),
				Constraint.RelativeToParent ((parent) => {
					return parent.Width;
				}), null
			);

			// The horizontal offset is the text block's centre minus 50, so an icon 100 units wide
			// sits centred; its top starts 40 above the text block, which sits at Y 0.
			relat.Children.Add (img, Constraint.RelativeToView (text, (parent, view) => {
				return view.X + ((view.Width) / 2) - 50;
			}), Constraint.RelativeToView (text, (parent, view) => {
				return view.Y - 40;
			}), null, null);

			// Placing the strip at text.Y + text.Height puts the button directly under the text
			// block, and it follows that block's measured height.
			relat.Children.Add (bottomButtonLayer, Constraint.Constant (0), Constraint.RelativeToView (text, (parent, view) => {
				return view.Y + view.Height;
			}), Constraint.RelativeToParent ((parent) => {
				return parent.Width;
			}), null);

			Content = relat;
		}

		void onbtnPhoneNumber_Clicked ()
		{	
			var phoneCall = CrossMessaging.Current.PhoneDialer;
			// Dials Settings.RLCSUPPORTNumber, not the display value, and only when the device
			// reports it can make calls; otherwise the tap does nothing.
			if (phoneCall.CanMakePhoneCall) {
				phoneCall.MakePhoneCall (Settings.RLCSUPPORTNumber, null);
			}
		}
	}
}
