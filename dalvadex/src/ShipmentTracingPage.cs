/*
 * Runs the shipment tracking screen: a tracking-number entry, an optional key-type picker, an
 * error label and a submit button drawn over a full-screen background image. Submitting, pressing
 * the entry's Completed key, or accepting the clipboard prompt all lead to GetTracingResult.
 * GetTracingResult checks input through ValidatePro, sends a REST GET with the number, key type
 * and stored token, and opens ShipmentTracingResultsPage when the first shipment comes back with
 * no error. The loading popup is closed through MessagingCenter messages to MainPageCS.
 * OnAppearing decides whether the picker is shown and offers to trace a valid PRO number found on
 * the clipboard.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Newtonsoft.Json;
using Plugin.Settings;
using Analytics = Microsoft.Azure.Mobile.Analytics;
using dalvadex.Helpers;
using dalvadex.XfPopups;
using dalvadex.Elements;
using dalvadex.Common;
using dalvadex.Objects.Shared;

namespace dalvadex
{
    public class ShipmentTracingPage : ContentPage
    {
		/// <summary>
		/// Public so other code can reach the input, picker, error label, scroll view and button;
		/// GetTracingResult, ValidatePro and Clear all read or change them.
		/// </summary>
		public Elements.CustomRendered.GALVOVELEnhancedEntry entryTrackNum;
        public RLFormPicker pickerTrackType;
        public Label ErrorMessage;
        public ScrollView scrollView;
        public Button btnSubmit;

		public ShipmentTracingPage ()
		{
            // On a session timeout the picker is hidden, so the key type falls back to "PRO" until
            // OnAppearing shows it again for a valid token.
            MessagingCenter.Subscribe<MainPageCS>(this, "GALVOVEL.Session.Timeout", (sender) =>
           {
               pickerTrackType.IsVisible = false;
           });

            ErrorMessage = new Label
            {
                TextColor = Color.Red,
                IsVisible = false
            };
            entryTrackNum = new Elements.CustomRendered.GALVOVELEnhancedEntry
            {
                Placeholder = "Tracking Number",
                BackgroundColor = Color.White,
                Margin = PaddingRef.HalfLeftRight,
                ShowNumbersFirst = true
            };
            // Pressing the keyboard's done key runs the same trace as the SUBMIT button.
            entryTrackNum.Completed += (sender, e) => GetTracingResult();

            pickerTrackType = new RLFormPicker("Type");
            pickerTrackType.Picker.Items.Add("PRO");
            pickerTrackType.Picker.Items.Add("BOL");
            pickerTrackType.Picker.Items.Add("JOB");
            pickerTrackType.Picker.Items.Add("Manifest");
            pickerTrackType.Picker.Items.Add("PO");
            pickerTrackType.Picker.Items.Add("Sales");
            pickerTrackType.Picker.Items.Add("Account");
            pickerTrackType.Picker.Items.Add("Customer Order");
            pickerTrackType.Picker.Items.Add("Customer PO");
            pickerTrackType.Picker.Items.Add("Lot");
            pickerTrackType.Picker.Items.Add("Order");
            pickerTrackType.Picker.Items.Add("Reference");
            // Index 0 is "PRO", so an untouched picker sends the same key type as a hidden one.
            pickerTrackType.Picker.SelectedIndex = 0;
            // Starts hidden; OnAppearing shows it only when Settings.Token is non-empty and not
            // "0".
            pickerTrackType.IsVisible = false;

            var centerLayout = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Padding = PaddingRef.Default,
                VerticalOptions = LayoutOptions.StartAndExpand,
                IsClippedToBounds = true,
                Spacing = 12.0
            };
            centerLayout.Children.Add(new DropShadowHeader
            (
                "Track A Shipment",
                Color.White,
                Color.Black,
                FontRef.VeryLargeHeader,
                FontRef.HeaderLabelFont
            )
            {
                Padding = PaddingRef.LeftRight
            });
            centerLayout.Children.Add(new DropShadowLabel
            (
                "Track and Trace your shipment. Enter your PRO number to view the status of your shipment.",
                Color.White,
                Color.Black,
                FontRef.Header
            )
            {
                Padding = PaddingRef.NoTop
            });

            centerLayout.Children.Add(ErrorMessage);
            centerLayout.Children.Add(pickerTrackType);
			// Device.OnPlatform takes iOS, Android and Windows Phone values in that order, so only
			// iOS gets the 5,8,0,8 inset around the white entry box.
			centerLayout.Children.Add(new ContentView
            {
                Padding = Device.OnPlatform
                (
                    new Thickness(5.0, 8.0, 0, 8.0),
                    new Thickness(0, 0, 0, 0),
                    new Thickness(0, 0, 0, 0)
                ),
                BackgroundColor = Color.White,
                IsClippedToBounds = true,
                Content = entryTrackNum
            });

            btnSubmit = new Button
            {
                Text = "SUBMIT",
                VerticalOptions = LayoutOptions.End,
                Margin = 10.0
            };
            btnSubmit.Clicked += onbtnSubmit_Clicked;

            var rootLayout = new StackLayout
            {
                Padding = PaddingRef.None,
                Children = {
                    centerLayout,
                    btnSubmit
                }
            };
            scrollView = new ScrollView
            {
                Content = rootLayout
            };

            Padding = PaddingRef.None;
			var bg = new Image {Source = "bg_track.jpg", Aspect = Aspect.AspectFill};

            var toplevelLayout = new RelativeLayout
            {
                Padding = PaddingRef.None
            };

            // The background image and the scroll view get the same full-parent constraints, so
            // the scrolling form lies over an image that fills the page.
            toplevelLayout.Children.Add (bg, 
                          Constraint.Constant(0),
			              Constraint.Constant(0),
			              Constraint.RelativeToParent((parent) => { return parent.Width; }),
			              Constraint.RelativeToParent((parent) => { return parent.Height; })
			    );

			toplevelLayout.Children.Add (scrollView, 
			              Constraint.Constant(0),
			              Constraint.Constant(0),
			              Constraint.RelativeToParent((parent) => { return parent.Width; }),
			              Constraint.RelativeToParent((parent) => { return parent.Height; })
			    );
			
			this.Content = toplevelLayout;

		}

        #region Helper methods

        /// <summary>
        /// Resets the page for the next search: empties the entry, closes the loading popup, hides
        /// the error and scrolls to the top without animation.
        /// </summary>
        public void Clear()
        {
            entryTrackNum.Text = "";
            MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
            ErrorMessage.Text = "";
            ErrorMessage.IsVisible = false;
            scrollView.ScrollToAsync(0, 0, false);
        }

        #region Events

        private void onbtnSubmit_Clicked(object sender, EventArgs e)
        {
            GetTracingResult();
        }


        #endregion Events


        /// <summary>
        /// Disables SUBMIT first so repeat taps do nothing while a request is running; every branch
        /// below turns it back on and sends CloseLoading.
        /// </summary>
        private async void GetTracingResult()
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            btnSubmit.IsEnabled = false;
            if (ValidatePro())
            {
                XfPopups.XfPopups.ShowPopup(this, new LoadingPopup());

                // Uses the uppercased picker text as the key type when the picker is shown, e.g.
                // "Customer Order" becomes "CUSTOMER ORDER"; a hidden picker always yields "PRO".
                string keyType = pickerTrackType.IsVisible && pickerTrackType.Picker.SelectedIndex >= 0 ?
                    pickerTrackType.Picker.Items[pickerTrackType.Picker.SelectedIndex].ToUpper() :
                    "PRO";
                // The query sends the cleaned tracking number as "key", the key type, and the
                // token under "myrlc"; the token is also passed to DoRESTGet.
                param.Add("key", Util.GetSafeString(entryTrackNum.Text));
                param.Add("keyType", keyType);
                param.Add("myrlc", Settings.Token);
                var token = Settings.Token;

                string result = await Util.DoRESTGet(param, Util.envURL + "Service/ShipmentTracing.svc/Trace/", Settings.Token);
                if (result != null)
                {
                    // The envelope carries a Result block (Level, Message, CustomData) and a
                    // ToolResult payload that is parsed again below.
                    ResultObject realResult = JsonConvert.DeserializeObject<ResultObject>(result.ToString());
                    // When the session check fails, the loading popup is closed and the button
                    // turned back on after this block.
                    if (Util.isSessionStillActive(realResult.Result.Level, realResult.Result.Message, true))
                    {
                        // ToolResult holds a list of shipment lists; only the first inner list is
                        // used.
                        List<List<Objects.Shipments.Shipment>> shipments =
                            JsonConvert.DeserializeObject<List<List<Objects.Shipments.Shipment>>>(realResult.ToolResult.ToString());
                        if (shipments.Count > 0)
                        {
                            List<Objects.Shipments.Shipment> shipmentList = shipments[0];
                            
                            // Success needs at least one shipment and no ErrorMessage on the first
                            // one; otherwise the generic trace error is shown.
                            if (shipmentList.Count > 0 && string.IsNullOrEmpty(shipmentList[0].ErrorMessage))
                            {
                                // CustomData is read as the trace ID before Clear runs, and both
                                // go to the results page.
                                string traceID = realResult.Result.CustomData.ToString();
                                Clear();
                                // On Android, when App.osVersion is 0 or below, or exactly 20 or
                                // 21, the results page is pushed with no animation; all other
                                // cases use the default animated push.
                                if (Device.OS == TargetPlatform.Android && (App.osVersion <= 0 || App.osVersion == 20 || App.osVersion == 21))
                                {
                                    Analytics.Analytics.TrackEvent("Shipment Tracing Submit");
                                    await Navigation.PushAsync(new ShipmentTracingResultsPage(shipmentList, traceID), false);
                                }
                                else
                                {
									Analytics.Analytics.TrackEvent("Shipment Tracing Submit");
                                    await Navigation.PushAsync(new ShipmentTracingResultsPage(shipmentList, traceID));
                                }
                                btnSubmit.IsEnabled = true;
							}
							else
							{
								ErrorMessage.Text = "Error retrieving trace results.";
								ErrorMessage.IsVisible = true;
								btnSubmit.IsEnabled = true;
								MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");

							}
                        }
                        else
                        {
                            // An empty outer list shows the server's message, or "Error Tracking
                            // Pro Number." when that message is null.
                            ErrorMessage.Text = realResult.Result.Message ?? "Error Tracking Pro Number.";
                            ErrorMessage.IsVisible = true;
                            btnSubmit.IsEnabled = true;
                            MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
                        }
                    }
                }
                else
                {
                    btnSubmit.IsEnabled = true;
                    MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
                }
                MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
                btnSubmit.IsEnabled = true;
            }
            else
            {
                btnSubmit.IsEnabled = true;
                MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
            }
        }
        /// <summary>
        /// An empty entry always fails; for key type "PRO" the number must also pass
        /// Shared.ValidateRLPro, which supplies the error text; other key types only need a
        /// non-empty value. The error label is shown exactly when validation fails.
        /// </summary>
        private bool ValidatePro()
        {
            // Starting text, replaced by whatever ValidateRLPro writes to its out parameter.
            string rlProError = "Tracking Number is invalid";
            bool allGood = true;
            string pro = entryTrackNum.Text;
            string keyType = pickerTrackType.IsVisible && pickerTrackType.Picker.SelectedIndex >= 0 ?
                pickerTrackType.Picker.Items[pickerTrackType.Picker.SelectedIndex].ToUpper() :
                "PRO";
            if (string.IsNullOrEmpty(pro))
            {
                ErrorMessage.Text = "Tracking Number is required.";
                allGood = false;
            }
            else if (keyType == "PRO" && !Shared.ValidateRLPro(pro, out rlProError))
            {
                ErrorMessage.Text = rlProError;
                allGood = false;
            }
            ErrorMessage.IsVisible = !allGood;
            return allGood;
        }
        /// <summary>
        /// Like ValidatePro but sets no message and ignores the key type: true only for a non-empty
        /// number of 9 or 10 characters, e.g. "123456789" passes and "12345678" fails.
        /// </summary>
        private bool SilentValidate()
        {
            bool allGood = true;
            string pro = entryTrackNum.Text;
            if (string.IsNullOrEmpty(pro))
            {
                allGood = false;
            }
            else if (pro.Length < 9 || pro.Length > 10)
            {
                allGood = false;
            }
            return allGood;
        }
        /// <summary>
        /// Picks the portrait or landscape background by the orientation Shared.IsPortrait reports.
        /// </summary>
        private void handleOrientChange(object sender, EventArgs e)
        {
            if (Shared.IsPortrait(this))
            {
                this.BackgroundImage = "bg_track.jpg";
            }
            else
            {
                this.BackgroundImage = "bg_trackLandscape.jpg";
            }
        }

        #endregion Helper methods

        /// <summary>
        /// Together these keep the clipboard prompt from coming back each time the page appears
        /// while the clipboard holds the same value.
        /// </summary>
        public bool _traceModalLaunched = false;
        public string _proNumber = string.Empty;

        protected override void OnAppearing()
        {
			base.OnAppearing();

            string pro = string.Empty;

            // Shows the type picker only when a token is stored and is not "0".
            pickerTrackType.IsVisible = Settings.Token != "0" && !string.IsNullOrEmpty(Settings.Token);

            // See if a Pro Number is in the clipboard
            var pasteVal = DependencyService.Get<IClipBoard>().GetTextFromClipBoard();

            // A new clipboard value clears the launched flag, so a different number can prompt
            // again.
            if (pasteVal != _proNumber)
            {
                _traceModalLaunched = false;
                _proNumber = pasteVal;
            }

			// Prompts only when the clipboard text passes the PRO check and no prompt has been
			// shown yet for that value.
			if (Shared.ValidateRLPro(pasteVal, out pro) && !_traceModalLaunched)
            {

                // The handler removes its own subscription after the first message, so a later
                // prompt adds a fresh one and no handler is left behind.
                MessagingCenter.Subscribe<ShipTraceClipBoardPrompt, string>
                (this, "GALVOVEL.Session.Signin", (sender, proNumber) =>
                {
                    if (!string.IsNullOrEmpty(proNumber))
                    {

						if (pickerTrackType.IsVisible)
						{
							// Puts the picker back on "PRO", since the pasted value was checked as
							// a PRO number.
							pickerTrackType.Picker.SelectedIndex = 0;
						}

                        entryTrackNum.Text = proNumber;
                        GetTracingResult();
                    }
                    MessagingCenter.Unsubscribe<ShipTraceClipBoardPrompt, string> (this, "GALVOVEL.Session.Signin");
                });

				// Shows the prompt with the clipboard value and marks it as shown for that value.
				XfPopups.XfPopups.ShowPopup<ShipTraceClipBoardPrompt>(this, new ShipTraceClipBoardPrompt(pasteVal)); 
                _traceModalLaunched = true;
            }
        }
    }
}
