/*
 * Shows a confirmation popup for signing out and runs the sign-out request. The constructor sizes
 * a white box to the screen and stacks a heading, an error area and a prompt. It then places a
 * lock icon and a No/Yes button row around that stack with relative constraints. No closes the
 * popup, and Yes posts to the SignOut service with the stored token. Only a level-0 reply clears
 * the token and cookie, sends the Signout message and closes the popup; any failure leaves it open
 * with a red error message.
 */
using System;
using Xamarin.Forms;
using dalvadex.XfPopups;
using Newtonsoft.Json;

using System.Net.Http;

using dalvadex.Objects.Shared;
using dalvadex.Elements;
using dalvadex.Common;
using dalvadex.Helpers;




namespace dalvadex
{
    public class LogoutPage : PopupBase
    {

        public StackLayout ErrorMessages;
        
        public LogoutPage()
        {

            BackgroundColor = Color.Transparent;
            // The box is 90% of the screen width on screens narrower than 320, and 300 otherwise;
            // a 300-wide screen gives 270, and a 400-wide screen gives 300.
            double boxx = App.ScreenSize.Width < 320 ? (App.ScreenSize.Width * 0.9) : 300;
            


            ErrorMessages = new StackLayout { IsVisible = false };

            
			// Each button is half the box width less the default left and right padding, so both
			// fit side by side in the horizontal row.
			var noBtn = new Button
			{
				Text = "No",
				BorderRadius = 0,
				WidthRequest = (boxx/2) - (PaddingRef.Default.Left+PaddingRef.Default.Right),
				BackgroundColor = ColorRef.RLBlueGray,
				TextColor = Color.White,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			// Closes without any request, so the token and cookie stay as they were.
			noBtn.Clicked += (object sender, EventArgs args) => Close();

			var yesBtn = new Button
			{
				Text = "Yes",
				BorderRadius = 0,
				WidthRequest = (boxx / 2) - (PaddingRef.Default.Left + PaddingRef.Default.Right),
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			yesBtn.Clicked += doMyGALVOVELLogOut;


			// OnPlatform gives the default top and bottom padding on iOS only; Android and Windows
			// Phone get zero.
			StackLayout buttonView = new StackLayout
			{
				Padding = new Thickness(0, Device.OnPlatform<double>(PaddingRef.Default.Top, 0, 0), 0, Device.OnPlatform<double>(PaddingRef.Default.Bottom, 0, 0)),
				BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal,
				Children = {
					new ContentView {HeightRequest = PaddingRef.Default.Top},
					noBtn,
					yesBtn
				}
			};


			StackLayout theStack = new StackLayout
			{
				BackgroundColor = Color.White,

				Children =
				{
					new Frame { HasShadow= false },

					new GALVOVELHeaderLabel { Text = "Are You Sure?", HorizontalOptions = LayoutOptions.CenterAndExpand, FontSize = FontRef.LargeHeader, HorizontalTextAlignment = TextAlignment.Center, TextColor = ColorRef.RLBlueGray, FontFamily = FontRef.HeaderLabelFont , StyleId = FontRef.HeaderLabelFont},
                    new ContentView
                    {
                        Content = ErrorMessages
                    },
					new Label { Text = "Sign out of your account.", HorizontalOptions = LayoutOptions.CenterAndExpand, HorizontalTextAlignment = TextAlignment.Center }
				}
			};

			// theStack fills the width at the top. The icon sits 40 units above the stack's top
			// and 50 left of its centre, which centres a 100-wide image. buttonView starts at the
			// stack's bottom edge and spans the full width.
			RelativeLayout containerView = new RelativeLayout
			{
				WidthRequest = boxx,
				BackgroundColor = Color.Blue,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Children =
				{
					{ theStack, Constraint.Constant (0), Constraint.Constant (0), Constraint.RelativeToParent ((parent) => parent.Width), null },
					{ new Image {Source="icon_popupLockOpen.png", HorizontalOptions = LayoutOptions.Center}, Constraint.RelativeToView (theStack, (parent, view) => view.X + (view.Width/2) - (100/2)), Constraint.RelativeToView (theStack, (parent, view) => view.Y - 40), null, null },
					{ buttonView, Constraint.Constant (0), Constraint.RelativeToView (theStack, (parent, view) => view.Y + view.Height), Constraint.RelativeToParent ((parent) => parent.Width), null }
				}
			};


            Content = containerView;

        }

        async void doMyGALVOVELLogOut(object sender, EventArgs e)
        {

            // Starts true, and every failure path sets it false, so only a level-0 reply closes
            // the popup.
            var svcresult = true;
            try {
                // Sends no form fields, only the stored session token in the argument where
                // LoginPage passes "0".
                var loginresponse = await Util.DoRESTPost(null, Util.envURL + "Service/Account.svc/SignOut/", Settings.Token);

                if (loginresponse != null)
                {


                    var reslt_obj = JsonConvert.DeserializeObject<ResultObject>(loginresponse.ToString());

                    if(reslt_obj.Result.Level==0)
                    {
                        // Both are emptied only on success, so a failed sign-out leaves the stored
                        // session intact.
                        Settings.Token = string.Empty;
                        Settings.Cookie = string.Empty;
                    }
                    else {
                        svcresult = false;
                        showLogoutError("Error occured while signing out.");
                    }

                }
                else
                {
                    svcresult = false;
                    showLogoutError("Error occured while signing out.");
                }

            }
            catch(Exception)
            {
                svcresult = false;
                showLogoutError("Fatal exception occured while signing out.");
            }
            // Listeners hear of the sign-out only after the stored credentials are cleared.
            if (svcresult) {
                MessagingCenter.Send<LogoutPage>(this, "GALVOVEL.Session.Signout");
                Close();
            }

        }

        /// <summary>
        /// Replaces any previous message with one red label; unlike the login page, nothing
        /// scrolls, because the popup has no scroll view.
        /// </summary>
        private void showLogoutError(string errMsg)
        {
            ErrorMessages.IsVisible = false;
            ErrorMessages.Children.Clear();

            ErrorMessages.Children.Add(new Label { Text = errMsg, TextColor = Color.Red });

            ErrorMessages.IsVisible = true;

        }


    }
}
