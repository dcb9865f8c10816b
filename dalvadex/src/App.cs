/*
 * Sets up the application. The constructor installs the main page, then replaces the app-wide
 * resource dictionary with implicit styles for buttons, labels and entries. The start and resume
 * hooks check the session state, and start also launches analytics and crash reporting first.
 * ScreenSize, osVersion and MasterDetailPage are static slots other code reads and writes.
 */
using Xamarin.Forms;
using dalvadex;

namespace dalvadex
{
	public class App : Application
	{
		public static MasterDetailPage MasterDetailPage;
		public static Size ScreenSize
		{
			get;
			set;
		}

		public static int osVersion { 
			get;
			set;
		}

		public App()
		{	
			// The root page of your application
			MainPage = new MainPageCS();
			// Replacing the dictionary drops any resources set before this point, so every style
			// must be added after this line.
			Current.Resources = new ResourceDictionary ();
			// Added without a key, a style becomes the implicit style for every control of its
			// target type. Button height is 50 on iOS and 65 on Android and Windows Phone,
			// following Device.OnPlatform's argument order.
			var buttonStyle = new Style (typeof(Button)) {
				Setters =
				{
					new Setter {
						Property = Button.BackgroundColorProperty,
						Value = Common.ColorRef.RLGreen
					},
					new Setter {
						Property = Button.TextColorProperty,
						Value = Color.White
					},
					new Setter {
						Property = Xamarin.Forms.Button.HeightRequestProperty,
						Value = Device.OnPlatform(50, 65, 65)
					},
					new Setter { 
						Property = Button.FontSizeProperty, 
						Value = Common.FontRef.Button
					},
					new Setter {
						Property = Button.FontAttributesProperty, 
						Value = FontAttributes.Bold
					}
				}
			};

			Current.Resources.Add (buttonStyle);

			var linkStyle = new Style (typeof(Button)) {
				Setters =
				{
					new Setter {
						Property = Button.BackgroundColorProperty,
						Value = Color.Transparent
					},
					new Setter {
						Property = Button.TextColorProperty,
						Value = Color.Green
					}
				}
			};


			var labelStyle = new Style(typeof(Label)) {
				Setters =
				{
					new Setter {
						Property = Label.TextColorProperty,
						Value = Common.ColorRef.RLDarkGray
					}
				}
			};

			Current.Resources.Add (labelStyle);

			var entryStyle = new Style(typeof(Entry)) {
				Setters =
				{
					new Setter {
						Property = Entry.PlaceholderColorProperty,
						Value = Common.ColorRef.RLPlaceHolderGray
					},
					new Setter { 
						Property = Entry.TextColorProperty, 
						Value = Common.ColorRef.RLDarkGray
					},

				}
			};

			Current.Resources.Add (entryStyle);
		}

		public static void updateScreenSize()
		{
		}

		protected override void OnStart()
		{
			// Handle when your app starts
			Microsoft.Azure.Mobile.MobileCenter.Start(
				"android=<ANDROID_APP_SECRET>;ios=<IOS_APP_SECRET>;",
				typeof(Microsoft.Azure.Mobile.Analytics.Analytics),
				typeof(Microsoft.Azure.Mobile.Crashes.Crashes)
			);
			// Session state is checked once analytics and crash reporting are running, and again
			// each time the app resumes.
			dalvadex.Security.Helpers.validateSessionState();
		}

		protected override void OnSleep()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume()
		{
			// Handle when your app resumes
			dalvadex.Security.Helpers.validateSessionState ();

		}
	}
}
