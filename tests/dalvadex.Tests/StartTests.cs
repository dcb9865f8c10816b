/*
 * Smoke tests of start-up and of platform services the app relies on, driven through Phone. Each
 * test calls Phone.Start, then reads the rendered screen text or runs code on the main thread
 * through Phone.Main.Run. The tests check the first page and screen metrics, the clipboard
 * service, the lifetime of popups, and the No Internet popup raised by connectivity changes.
 */
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xunit;
using dalvadex.Helpers;

namespace dalvadex.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTrackingPageWithTabsAndSignIn()
        {
            // The display is enlarged before start so that App.ScreenSize can be checked in
            // density-independent units: 1440 / 4 = 360 and 2560 / 4 = 640.
            Display.Default.WidthPixels = 1440;
            Display.Default.HeightPixels = 2560;
            Display.Default.Density = 4;
            try
            {
                Phone.Start();
                var screen = Phone.Screen;
                Assert.Contains("[Sign In]", screen);
                Assert.Contains("Tabs: *Tracking* | Rate Quote | Pickup", screen);
                Assert.Contains("Track A Shipment", screen);
                Assert.Contains("[Tracking Number: ]", screen);
                Assert.Contains("[ SUBMIT ]", screen);
                Assert.Equal(new Size(360, 640), App.ScreenSize);
                Assert.Equal(Build.VERSION.SdkInt, App.osVersion);
            }
            finally
            {
                // This runs in finally, so 1080x1920 at density 3 is put back even when an
                // assertion fails, and later tests do not start with the enlarged display.
                Display.Default.WidthPixels = 1080;
                Display.Default.HeightPixels = 1920;
                Display.Default.Density = 3;
            }
        }

        [Fact]
        public void ClipboardTextIsWhatTheAppReads()
        {
            Phone.Start();
            // The clipboard manager is fetched on the main thread, but the test thread sets its
            // clip. The app's IClipBoard must read back an empty string, not null, once the clip
            // is cleared.
            var clipboard = Phone.Main.Run(() => (ClipboardManager)Forms.Context.GetSystemService("clipboard"));
            clipboard.PrimaryClip = null;
            Assert.Equal("", Phone.Main.Run(() => DependencyService.Get<IClipBoard>().GetTextFromClipBoard()));
            clipboard.PrimaryClip = ClipData.NewPlainText("", "123456789");
            Assert.Equal("123456789", Phone.Main.Run(() => DependencyService.Get<IClipBoard>().GetTextFromClipBoard()));
        }

        [Fact]
        public async Task PopupShowsUntilClosed()
        {
            Phone.Start();
            // The task returned by ShowPopup stays pending while the popup is open and completes
            // with true once Ok is tapped.
            var shown = Phone.Main.Run(() => XfPopups.XfPopups.ShowPopup(Phone.MainPage, new ErrorPopup("Something failed.")));
            Assert.True(Phone.Popup("Something failed."));
            Assert.False(shown.IsCompleted);

            Assert.True(Xamarin.Forms.Platform.Android.Screen.Tap("Ok"));
            Assert.False(Phone.Popup("Something failed."));
            Assert.True(await shown);

            // The task is discarded because this popup is closed by the messaging-center message,
            // not by a tap. The count check passes the screen text as its failure message.
            _ = Phone.Main.Run(() => XfPopups.XfPopups.ShowPopup(Phone.MainPage, new LoadingPopup()));
            Assert.True(Dialog.Open.Count == 1, Phone.Screen);
            Phone.Main.Run(() => MessagingCenter.Send(Phone.MainPage, "GALVOVEL.App.CloseLoading"));
            Assert.Empty(Dialog.Open);
        }

        [Fact]
        public void OfflineShowsNoInternetUntilOnlineAgain()
        {
            Phone.Start();
            // Going offline is expected to open the No Internet popup, and coming back online to
            // close it.
            Phone.Main.Run(() => CrossConnectivity.Current.SetConnected(false));
            Assert.True(Phone.Popup("No Internet"));
            Phone.Main.Run(() => CrossConnectivity.Current.SetConnected(true));
            Assert.False(Phone.Popup("No Internet"));

            // The Rate Quote tab appearing while offline shows it too.
            Phone.Main.Run(() => CrossConnectivity.Current.SetConnected(false));
            // Clearing open dialogs here means a popup found after the tab switch can only come
            // from the Rate Quote tab appearing, not from the connectivity change just above.
            Phone.Main.Run(() => Dialog.Open.Clear());
            Assert.True(Xamarin.Forms.Platform.Android.Screen.Tap("Rate Quote"));
            Assert.Contains("Get a Rate Quote", Phone.Screen);
            Assert.True(Phone.Popup("No Internet"));
            Phone.Main.Run(() => CrossConnectivity.Current.SetConnected(true));
            Assert.False(Phone.Popup("No Internet"));
        }
    }
}
