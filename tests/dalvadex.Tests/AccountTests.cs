/*
 * Drives the app's sign-in, sign-out and session handling against the in-memory carrier service,
 * and checks the screen text, the stored Settings values and the service's session table. Each
 * test begins with Phone.Start, and several then sign in. Some tests then empty
 * Phone.Service.Sessions so that the stored token is no longer live at the service, which lets
 * them exercise the failed sign-out and expired-session paths. The RateQuote property reaches the
 * rate quote page, where the CustDiscount field must be hidden while signed in and shown while
 * signed out.
 */
using System.Linq;
using Microsoft.Azure.Mobile;
using Plugin.Messaging;
using Xamarin.Forms;
using Xunit;
using dalvadex.Helpers;

namespace dalvadex.Tests
{
    public class AccountTests
    {
        static bool SignedIn => Phone.SignedIn;

        /// <summary>
        /// The rate quote page is taken as the second tab and cast to RateQuotePage, so the tests
        /// that read it depend on that tab order.
        /// </summary>
        static RateQuotePage RateQuote => Phone.Main.Run(() => (RateQuotePage)Phone.MainPage.tabbedPage.Children[1]);

        [Fact]
        public void SignInChecksTheFormAndTheServiceThenShowsSignedIn()
        {
            Phone.Start();
            Assert.True(Phone.Tap("Sign In"));
            // With both fields empty, the form check must show both required-field messages,
            // joined by a newline.
            Assert.True(Phone.Tap("SIGN IN"));
            Assert.Contains("My GALVOVEL ID is required.\nPassword is required.", Phone.Screen);

            Assert.True(Phone.Type("Username:", "jsmith"));
            Assert.True(Phone.Type("Password:", "wrong"));
            // A wrong password passes the form check and reaches the service, whose refusal text
            // the app shows after "Login failed: ".
            Assert.True(Phone.Tap("SIGN IN"));
            Phone.Until(() => Phone.Screen.Contains("Login failed: Invalid username or password."), "the refusal");
            // The earlier required-field message must be gone once the form is filled in.
            Assert.DoesNotContain("My GALVOVEL ID is required.", Phone.Screen);

            Assert.True(Phone.Type("Password:", "Freight#2017"));
            Assert.True(Phone.Tap("SIGN IN"));
            // Sign-in stores the token the service used as its session key, and the cookie the
            // service returned; the assertions below check both.
            Phone.Until(() => SignedIn, "signed in");
            Assert.Contains("Track A Shipment", Phone.Screen);
            Assert.Contains("Type | <PRO>", Phone.Screen);
            // The customer discount field is hidden while signed in; the sign-out tests check that
            // it comes back.
            Assert.False(RateQuote.CustDiscount.IsVisible);
            Assert.Equal("jsmith", Phone.Service.Sessions[Settings.Token].User.UserName);
            Assert.StartsWith("ASP.NET_SessionId=", Settings.Cookie);
            Assert.Empty(Phone.Main.Run(() => Android.App.Dialog.Open.ToList()));
        }

        [Fact]
        public void ForgotCredentialsShowsAndDialsTheSupportNumber()
        {
            Phone.Start();
            Assert.True(Phone.Tap("Sign In"));
            Assert.True(Phone.Tap("Forgot username or password?"));
            Assert.True(Phone.Popup("Need Assistance?"));
            Assert.True(Phone.Popup(Settings.RLCSUPPORTNumberDisplay));
            var popup = Phone.Main.Run(() => Android.App.Dialog.Open.Last().ContentView);
            // The popup's content view must be exactly the screen size, truncated to whole
            // numbers.
            Assert.Equal(((int)App.ScreenSize.Width, (int)App.ScreenSize.Height), (popup.Width, popup.Height));

            Assert.True(Phone.Tap(Settings.RLCSUPPORTNumberDisplay));
            // Tapping the displayed form of the number must dial Settings.RLCSUPPORTNumber, the
            // value the phone dialer records.
            Assert.Equal(Settings.RLCSUPPORTNumber, CrossMessaging.Current.PhoneDialer.Calls.Last());
            Assert.True(Phone.Tap("Ok"));
            Assert.False(Phone.Popup("Need Assistance?"));
        }

        [Fact]
        public void CreateAnAccountOpensTheMobileSite()
        {
            Phone.Start();
            Assert.True(Phone.Tap("Sign In"));
            Assert.True(Phone.Tap("Create an Account"));
            // The URL is compared as the original string, so it must be Util.mobileSiteURL
            // followed by exactly "/MyGALVOVEL/".
            Assert.Equal(Util.mobileSiteURL + "/MyGALVOVEL/", Forms.OpenedUris.Last().OriginalString);
        }

        [Fact]
        public void SignOutAsksThenEndsTheSession()
        {
            Phone.Start();
            Phone.SignIn();
            // The token is kept so the test can check afterwards that the service dropped that
            // session.
            var token = Settings.Token;

            Assert.True(Phone.Tap("Sign Out"));
            Assert.True(Phone.Popup("Are You Sure?"));
            // Answering No must close the confirmation and leave the app signed in.
            Assert.True(Phone.Tap("No"));
            Assert.False(Phone.Popup("Are You Sure?"));
            Assert.True(SignedIn);

            Assert.True(Phone.Tap("Sign Out"));
            Assert.True(Phone.Tap("Yes"));
            Phone.Until(() => Phone.Screen.Contains("[Sign In]"), "signed out");
            Assert.False(Phone.Popup("Are You Sure?"));
            // A confirmed sign-out sets both stored values to empty strings, and the service no
            // longer holds the session.
            Assert.Equal("", Settings.Token);
            Assert.Equal("", Settings.Cookie);
            Assert.False(Phone.Service.Sessions.ContainsKey(token));
            Assert.DoesNotContain("Type | <PRO>", Phone.Screen);
            Assert.True(RateQuote.CustDiscount.IsVisible);
        }

        [Fact]
        public void RefusedSignOutKeepsTheToken()
        {
            Phone.Start();
            Phone.SignIn();
            var token = Settings.Token;
            // With the sessions emptied, a sign-out request fails at the service: a token in its
            // header is no longer live and gets the session-expired answer, and without a token
            // the endpoint finds nothing to remove.
            Phone.Service.Sessions.Clear();
            Assert.True(Phone.Tap("Sign Out"));
            Assert.True(Phone.Tap("Yes"));
            Phone.Until(() => Phone.Popup("Error occured while signing out."), "the sign-out error");
            // After the failure, the confirmation popup is still open and the token is kept.
            Assert.True(Phone.Popup("Are You Sure?"));
            Assert.Equal(token, Settings.Token);
        }

        [Fact]
        public void ExpiredSessionReturnsTheAppToSignedOut()
        {
            Phone.Start();
            Phone.SignIn();
            // A discount typed while signed in must be cleared when the expired session signs the
            // app out.
            Phone.Main.Run(() => RateQuote.CustDiscount.Entry.Text = "12");
            Phone.Service.Sessions.Clear();

            // A request that carries the now-dead token in its Token header gets
            // SessionExpiredLevel before it reaches the trace endpoint; the app must react to that
            // answer by signing out.
            Assert.True(Phone.Type("Tracking Number", "123456789"));
            Assert.True(Phone.Tap("SUBMIT"));
            Phone.Until(() => Phone.Screen.Contains("[Sign In]"), "signed out");
            Assert.True(Phone.Popup("Your session has expired."));
            Assert.Equal("", Settings.Token);
            Assert.Equal("", Settings.Cookie);
            Assert.DoesNotContain("Type | <PRO>", Phone.Screen);
            Assert.True(RateQuote.CustDiscount.IsVisible);
            Assert.Equal("", RateQuote.CustDiscount.Entry.Text);
            // SUBMIT must be enabled again after the expired trace, so tracing can still be used.
            Phone.Until(() => ((ShipmentTracingPage)Phone.MainPage.tabbedPage.Children[0]).btnSubmit.IsEnabled, "SUBMIT usable");
        }

        [Fact]
        public void LapsedTokenIsDroppedOnStartAndOnResume()
        {
            // The service never issued this token, so it is not live, and the app must drop it
            // while starting.
            Phone.Start("lapsed-token");
            Phone.Until(() => Settings.Token == "" && Phone.Screen.Contains("[Sign In]"), "signed out on start");

            var activity = Phone.Start();
            Phone.SignIn();
            activity.PerformPause();
            // Emptying the sessions between pause and resume makes the stored token dead, so the
            // app must notice this on resume and sign out.
            Phone.Service.Sessions.Clear();
            activity.PerformResume();
            Phone.Until(() => Settings.Token == "" && Phone.Screen.Contains("[Sign In]"), "signed out on resume");
        }

        [Fact]
        public void StartStartsAnalyticsAndCrashes()
        {
            Phone.Start();
            // Starting the app must have registered both Analytics and Crashes with MobileCenter.
            Assert.Contains(typeof(Microsoft.Azure.Mobile.Analytics.Analytics), MobileCenter.StartedServices);
            Assert.Contains(typeof(Microsoft.Azure.Mobile.Crashes.Crashes), MobileCenter.StartedServices);
        }
    }
}
