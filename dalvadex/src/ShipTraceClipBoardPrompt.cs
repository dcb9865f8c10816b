/*
 * Asks the user whether to trace a shipment, using the string passed to the constructor and
 * showing it under the prompt. The constructor keeps that string in proNumber and builds a
 * three-part RelativeLayout: a white text block, an icon offset above it, and a horizontal No/Yes
 * strip pinned beneath it. No only closes the popup. Yes publishes proNumber through
 * MessagingCenter and then closes.
 */
using System;
using Xamarin.Forms;
using dalvadex.XfPopups;
using dalvadex.Common;
using dalvadex.Elements;

namespace dalvadex
{
	public class ShipTraceClipBoardPrompt : PopupBase
	{
		/// <summary>
		/// showPopupError dereferences this field, so it must be assigned before that method is
		/// called.
		/// </summary>
		public StackLayout ErrorMessages;

		/// <summary>
		/// This is set once in the constructor. It is the text of the last label and the payload
		/// that Yes sends.
		/// </summary>
		public string proNumber;

		public ShipTraceClipBoardPrompt (string clipBoardText)
		{
			BackgroundColor = Color.Transparent;
			this.proNumber = clipBoardText;

			double popupWidth = App.ScreenSize.Width < 320 ? App.ScreenSize.Width * 0.9 : 300;

			#region Question Icon!

			var img = new Image {
				HorizontalOptions = LayoutOptions.Center,
				Source = "icon_popupQuestion.png"
			};

			#endregion

			#region Buttons!

			// Each button takes half the popup width minus both default side paddings, so the two
			// fit side by side in one row.
			var noButton = new Button {
				Text = "No",
				BorderRadius = 0,
				WidthRequest = popupWidth / 2 - PaddingRef.Default.Left - PaddingRef.Default.Right,
				BackgroundColor = ColorRef.RLBlueGray,
				TextColor = Color.White,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
			};
			noButton.Clicked += (object sender, EventArgs args) => {
				Close();
			};
			var yesButton = new Button {
				Text = "Yes",
				BorderRadius = 0,
				WidthRequest = popupWidth / 2 - PaddingRef.Default.Left - PaddingRef.Default.Right,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
			};
			yesButton.Clicked += onbtnYes_Clicked;


			var bottomButtonLayer = new StackLayout {
				Padding = new Thickness (0, Device.OnPlatform (PaddingRef.Default.Top, 0, 0), 0, Device.OnPlatform (PaddingRef.Default.Bottom, 0, 0)),
				BackgroundColor = Color.White,
				Orientation = StackOrientation.Horizontal,
				Children = {
					new ContentView () {
						// An empty view whose requested height is the default top padding sits
						// before the buttons in the row.
						HeightRequest = PaddingRef.Default.Top
					},
					noButton, yesButton
				}
			};

			#endregion

			#region Shipment Text

			var text = new StackLayout {
				BackgroundColor = Color.White,
				Children = {
					new Frame () {
						HasShadow = false,
					},
					new GALVOVELHeaderLabel () {
						Text = "Trace Shipment?",
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						FontSize = FontRef.LargeHeader,
						HorizontalTextAlignment = TextAlignment.Center,
						TextColor = ColorRef.RLBlueGray,
						FontFamily = FontRef.HeaderLabelFont,
						StyleId = FontRef.HeaderLabelFont,
					},
					new Label () {
						Margin = new Thickness (5, 0, 5, 0),
						Text = "You copied this Contoso Pro. Would like to trace this shipment?",
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						HorizontalTextAlignment = TextAlignment.Center
					},
					new Label () {
						Margin = new Thickness (5, 0, 5, 0),
						Text = proNumber,
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						HorizontalTextAlignment =TextAlignment.Center
					}
				}
			};

			#endregion




			var relat = new RelativeLayout () {
				WidthRequest = popupWidth,
				BackgroundColor = Color.Blue,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
			};

			relat.Children.Add (text, Constraint.Constant (0), Constraint.Constant (0),
				Constraint.RelativeToParent ((parent) => {
					return parent.Width;
				}), null
			);

			relat.Children.Add (img, Constraint.RelativeToView (text, (parent, view) => {
				return view.X + ((view.Width) / 2) - 50;
			}), Constraint.RelativeToView (text, (parent, view) => {
				return view.Y - 40;
			}), null, null
			);

			relat.Children.Add (bottomButtonLayer, Constraint.Constant (0), Constraint.RelativeToView (text, (parent, view) => {
				return view.Y + view.Height;
			}), Constraint.RelativeToParent ((parent) => {
				return parent.Width;
			}), null
			);

			Content = relat;
		}

		/// <summary>
		/// MessagingCenter delivers this only to subscribers registered for sender type
		/// ShipTraceClipBoardPrompt with a string argument under the same message name. The popup
		/// closes right after sending, whether or not anyone received the message.
		/// </summary>
		async void onbtnYes_Clicked (object sender, EventArgs e)
		{
			MessagingCenter.Send <ShipTraceClipBoardPrompt,string>(this,"GALVOVEL.Session.Signin",proNumber);

			Close ();
		}
			

		/// <summary>
		/// Replaces any earlier messages with one red label, hiding the container while its
		/// children change and showing it again at the end.
		/// </summary>
		void showPopupError (string errMsg)
		{
			ErrorMessages.IsVisible = false;
			ErrorMessages.Children.Clear ();
			ErrorMessages.Children.Add (new Label () {
				Text = errMsg,
				TextColor = Color.Red,
			});
			ErrorMessages.IsVisible = true;
		}



	}
}
