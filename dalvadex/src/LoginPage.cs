/*
 * Builds a sign-in screen in code and runs the sign-in request. The constructor lays out username
 * and password entries, an error list, two links and a button. The button, or return in either
 * entry once both fields are filled, runs onbtnLogin_Clicked. That method validates the form,
 * encrypts the credentials as one payload and posts them. On a zero result level it stores the
 * token and cookie, announces the sign-in through MessagingCenter and pops the page. Validation
 * errors and request errors share the ErrorMessages stack, which is cleared before each new set of
 * messages is shown.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Newtonsoft.Json;

using System.Net.Http;

using dalvadex.Security;
using dalvadex.Objects.Shared;
using dalvadex.Objects.Account;
using dalvadex.Helpers;
using System.Net.Http.Headers;

namespace dalvadex
{
    public partial class LoginPage : ContentPage
    {

        /// <summary>
        /// Holds red error labels and stays hidden until validateLoginForm or showLoginError fills
        /// it; both clear it first, so only the latest messages show.
        /// </summary>
        public StackLayout ErrorMessages;

        /// <summary>
        /// The texts of both entries are read directly when the login request is built and when the
        /// form is validated.
        /// </summary>
        public Elements.CustomRendered.GALVOVELEnhancedEntry myRLCID, passPhrase;


        public ScrollView scrollView;

		public Button btnLogin;

        public LoginPage()
        {
            Title = "";
            BackgroundColor = Common.ColorRef.RLBackGray;
            // Kept as a field so the error paths can scroll back to the top, where the error list
            // sits.
            scrollView = new ScrollView();

            btnLogin = new Button { Text = "SIGN IN", VerticalOptions = LayoutOptions.End };
            // The same handler also runs from the return key of either entry, behind the guard
            // described below.
            btnLogin.Clicked += onbtnLogin_Clicked;

			myRLCID = new Elements.CustomRendered.GALVOVELEnhancedEntry
			{
				Placeholder = "Username:",
				BackgroundColor = Color.White,
				Margin = Common.PaddingRef.HalfLeftRight
			};

			// Pressing return submits only when both fields are filled, so it never triggers the
			// error list, and not while a sign-in is pending (the button is then disabled). The
			// button goes through the full validation, which does show errors.
			myRLCID.Completed += (sender, e) =>
			{
				if (btnLogin.IsEnabled && validateLoginFormSilent ())
				{
					onbtnLogin_Clicked (sender, e);
				}
			};

			passPhrase = new Elements.CustomRendered.GALVOVELEnhancedEntry
			{
				Placeholder = "Password:",
				BackgroundColor = Color.White,
				Margin = Common.PaddingRef.HalfLeftRight
			};

            // Masks the typed characters.
            passPhrase.IsPassword = true;

			// Uses the same guard as the username entry, so return behaves the same in either
			// field.
			passPhrase.Completed += (sender, e) =>
			{
				if (btnLogin.IsEnabled && validateLoginFormSilent ())
				{
					onbtnLogin_Clicked (sender, e);
				}
			};

            ErrorMessages = new StackLayout { IsVisible = false };

            var srcStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
				Padding = Common.PaddingRef.Default,
                BackgroundColor = Color.Transparent,
                Spacing= 2
            };

			srcStack.Children.Add(ErrorMessages);

            srcStack.Children.Add(new ContentView
            {
				Padding = new Thickness(10, 4, 0, 4),
                BackgroundColor = Color.Transparent,
                IsClippedToBounds = true,
                Content = new Label
                {
                    Text = "MYRLC",
                    TextColor = Common.ColorRef.RLDarkGray,
                    FontSize = Common.FontRef.LinkButtonHeader
                },
                Margin = new Thickness(0, 0, 0, 5)               
            });


            srcStack.Children.Add(new ContentView
            {
                Content = ErrorMessages
            });

            // OnPlatform takes the iOS, Android and Windows Phone values in that order, so only
            // iOS gets a 5-unit left inset around the entries.
            srcStack.Children.Add(new ContentView
            {
                Padding = new Thickness(Device.OnPlatform<int>(5,0,0), 6, 0, 6),
                BackgroundColor = Color.White,
                IsClippedToBounds = true,
                Content = myRLCID				
            });

            srcStack.Children.Add(new ContentView
            {
                Padding = new Thickness(Device.OnPlatform<int>(5, 0, 0), 8, 0, 8),
                BackgroundColor = Color.White,
                IsClippedToBounds = true,
                Content = passPhrase,

            });
            
            var forgotUVC = new ContentView
            {
                Padding = new Thickness(10, 24, 0, 24),
                BackgroundColor = Color.Transparent,
                IsClippedToBounds = true,

                Content = new Label
                {
                    Text = "Forgot username or password?",
                    TextColor = Common.ColorRef.RLBlue,
                    BackgroundColor = Color.Transparent,
                    GestureRecognizers =
                                            {
                                                new TapGestureRecognizer
                                                {
                                                   // onForgotPasswordClick is called once, here at
                                                   // construction, and the Action it returns runs on
                                                   // every tap.
                                                   Command= new Command(onForgotPasswordClick())
                                                }
                                            },
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = 0,
                    FontSize = Common.FontRef.LinkButtonBold
                },
                HorizontalOptions = LayoutOptions.Start

            };


            var notAMemberVC = new ContentView
            {
                Padding = new Thickness(10, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                IsClippedToBounds = true,
                Content = new Label
                {
                    Text = "Not a member yet?",
                    TextColor = Color.Black,
                    Margin = 0,
                    FontSize = Common.FontRef.LinkButtonHeader,
                    FontAttributes = FontAttributes.Bold
                }
            };

            var createAcctPgVC = new ContentView
            {
                Padding = new Thickness(10, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                IsClippedToBounds= true,
                Content = new Label
                {
                    Text = "Create an Account",

                    TextColor = Common.ColorRef.RLGreen
                    , BackgroundColor = Color.Transparent,
                    GestureRecognizers =
                    {
                        new TapGestureRecognizer
                        {
                            // The Action from onSignUpClick is built once here and runs on every
                            // tap.
                            Command = new Command(onSignUpClick())
                        }
                    },
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = 0,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Common.FontRef.LinkButtonBold
                }

            };

            srcStack.Children.Add(forgotUVC);
            srcStack.Children.Add(notAMemberVC);
			srcStack.Children.Add(createAcctPgVC);

            // Stacks the "Sign In" header, the form and the links, and places the button frame
            // last so it sits below everything else.
            var loginPageStack = new StackLayout()
            {
                BackgroundColor = Color.Transparent,
                Padding = Common.PaddingRef.None,
                Children = {
                    new Frame { Padding = new Thickness(10, 11, 10, 11), HasShadow = false, Content = new Elements.GALVOVELHeaderLabel{ Text = "Sign In", TextColor = Common.ColorRef.RLBlueGray, FontSize = Common.FontRef.VeryLargeHeader, FontFamily = Common.FontRef.HeaderLabelFont, StyleId = Common.FontRef.HeaderLabelFont}, TranslationY = 1, BackgroundColor = Color.White, HorizontalOptions = LayoutOptions.FillAndExpand},
                    srcStack,
                    new Frame { BackgroundColor = Color.Transparent, Padding = Common.PaddingRef.Default, HasShadow= false, Content = btnLogin }
                }
            };


            scrollView.Content = loginPageStack;
            

            Content = scrollView;

            NavigationPage.SetTitleIcon(this, "logo_hd_dalvadex");


        }


        /// <summary>
        /// Sends false on the same Signin message that a successful sign-in sends with true, then
        /// closes the page as a modal, while the success path uses PopAsync.
        /// </summary>
        async void cancelMyGALVOVELLogin(object sender, EventArgs e)
        {
            MessagingCenter.Send<LoginPage, bool>(this, "GALVOVEL.Session.Signin", false);
            await Navigation.PopModalAsync(true);
        }

        async void onbtnLogin_Clicked (object sender, EventArgs e)
        {
            // Disabled first so a second tap or return press cannot start another request while
            // this one is pending; every branch below turns it back on.
            btnLogin.IsEnabled = false;
            
            var formParams = new Dictionary<string, string>();

			if(validateLoginForm())
			{
				// Shown before the request; the CloseLoading message at the end of this branch is
				// sent whatever the outcome.
				XfPopups.XfPopups.ShowPopup(this, new LoadingPopup());

				// StayActive is always false from this page.
				var thelogin = Newtonsoft.Json.JsonConvert.SerializeObject(new MyGALVOVELUser { UserName = myRLCID.Text, Password = passPhrase.Text, StayActive = false });
				// The whole JSON string is encrypted with a password taken from Settings and sent
				// as the single form field "payload".
				var payload = Rijndael.SimpleEncryptWithPassword(thelogin, dalvadex.Helpers.Settings.MyRLCECode);
				formParams.Add("payload", payload);

				try
				{
				    // The third argument is where LogoutPage passes the session token; "0" is sent
				    // here because no token exists before sign-in. A null response counts as a
				    // failure below.
				    var loginresponse = await Util.DoRESTPost(formParams, Util.envURL+"Service/Account.svc/Auth/", "0");


				    if(loginresponse!=null)
				    {


				            var reslt_obj = JsonConvert.DeserializeObject<ResultObject>(loginresponse.ToString());

				            // Only level 0 counts as success; any other level shows the server's
				            // Message after "Login failed: ".
				            if (reslt_obj.Result.Level == 0)
				            {
				                // The token comes from CustomData and the cookie from ToolResult;
				                // LogoutPage empties both after a successful sign-out.
				                Settings.Token = reslt_obj.Result.CustomData.ToString();
				                Settings.Cookie = reslt_obj.ToolResult.ToString();

				                MessagingCenter.Send<LoginPage, bool>(this, "GALVOVEL.Session.Signin", true);

				                if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
				                {
				                    // On Android, when App.osVersion is zero or below, 20 or 21,
				                    // the page is popped without animation; every other case uses
				                    // the default animated pop.
				                    if (App.osVersion <= 0 || App.osVersion == 20 || App.osVersion == 21)
				                    {
				                        await Navigation.PopAsync(false);
				                        btnLogin.IsEnabled = true;
				                    }
				                    else
				                    {
				                        await Navigation.PopAsync();
				                        btnLogin.IsEnabled = true;
				                    }
				                }
				                else
				                {
				                    await Navigation.PopAsync();
				                    btnLogin.IsEnabled = true;
				                }





				            }
				            else
				            {
				                showLoginError("Login failed: " + reslt_obj.Result.Message);
				                btnLogin.IsEnabled = true;
				            }


				    }
				    else
				    {
				        showLoginError("Login failed");
				        btnLogin.IsEnabled = true;
				    }
				}
				catch(Exception)
				{
				    // Any exception inside the try lands here with one generic message, including
				    // a failed deserialization or a null Result.
				    showLoginError("Fatal exception occured while logging in.");
				    btnLogin.IsEnabled = true;
				}




                // Sent after the try, so it runs after success, server failure and caught
                // exceptions alike; the cast requires the app's main page to be a MainPageCS.
                MessagingCenter.Send<MainPageCS>((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");

			}
			else
			{
				// validateLoginForm has already shown its messages, so only the button needs
				// restoring.
				btnLogin.IsEnabled = true;
			}

        }

        /// <summary>
        /// Replaces whatever the list held with one message. Hiding the list while it is cleared
        /// and refilled means it only reappears with the new content.
        /// </summary>
        private void showLoginError (string errMsg)
        {
			ErrorMessages.IsVisible = false;
			ErrorMessages.Children.Clear ();

			ErrorMessages.Children.Add (new Label{Text = errMsg, TextColor = Color.Red});

			ErrorMessages.IsVisible = true;

			// Not awaited; scrolling to the top brings the error list into view.
			scrollView.ScrollToAsync(0, 0, true);
        }


		/// <summary>
		/// Adds one label for each missing field, so two blank fields give two messages. The list
		/// is cleared first and shown only on failure, so a valid form also hides older errors.
		/// </summary>
		private bool validateLoginForm()
		{
			bool pass=true;

			ErrorMessages.IsVisible = false;
			ErrorMessages.Children.Clear ();

			if (String.IsNullOrEmpty(myRLCID.Text))
			{
				pass = false;
				ErrorMessages.Children.Add (new Label{Text = "My GALVOVEL ID is required.", TextColor = Color.Red});
			}
			if (String.IsNullOrEmpty(passPhrase.Text))
			{
				ErrorMessages.Children.Add (new Label{Text = "Password is required.", TextColor = Color.Red});
				pass = false;
			}


			if(!pass)
			{
				ErrorMessages.IsVisible = true;
				scrollView.ScrollToAsync(0, 0, true);
			}

			return pass;

		}
        /// <summary>
        /// Runs the same emptiness checks as validateLoginForm but leaves the error list untouched,
        /// so the return-key path never shows errors.
        /// </summary>
        private bool validateLoginFormSilent()
        {
            bool pass = true;

            if (String.IsNullOrEmpty(myRLCID.Text))
            {
                pass = false;
            }
            if (String.IsNullOrEmpty(passPhrase.Text))
            {
                pass = false;
            }

            return pass;
        }
        /// <summary>
        /// Each call returns a new Action, and that Action creates a fresh ForgotCredentialsPage
        /// popup on every run.
        /// </summary>
        public Action onForgotPasswordClick()
        {
            return () => {

                XfPopups.XfPopups.ShowPopup(this, new ForgotCredentialsPage());

            };
        }

        public Action onSignUpClick()
        {
            return () =>
            {
                // Opens the sign-up address outside the app through the platform's URI handler.
                Device.OpenUri(new Uri(Util.mobileSiteURL+"/MyGALVOVEL/"));
            };

        }

        /// <summary>
        /// Refreshes the main page's toolbar whenever this page leaves the screen, whether after
        /// sign-in or by back navigation; the cast requires MainPage to be a MainPageCS.
        /// </summary>
        protected override void OnDisappearing () {
			base.OnDisappearing ();

			((MainPageCS)Application.Current.MainPage).setToolbarItems();

		}
    }
}
