using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.OS;
using Plugin.Connectivity;
using Plugin.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using dalvadex.Droid;

// The app's state is static (Forms, settings, the phone), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dalvadex.Tests
{
    /// <summary>Starts the app as Android does, on a fresh phone, and reads its screen.</summary>
    static class Phone
    {
        public static Looper Main => Looper.MainLooper;

        public static MainActivity Start(string token = "0")
        {
            CrossSettings.Current.FilePath = Path.Combine(Path.GetTempPath(), "dalvadex-tests-" + Guid.NewGuid() + ".json");
            Helpers.Settings.Token = token;
            Main.Run(() =>
            {
                Dialog.Open.Clear();
                CrossConnectivity.Current.SetConnected(true);
            });
            var activity = new MainActivity();
            activity.PerformCreate(new Bundle());
            activity.PerformStart();
            activity.PerformResume();
            Main.Idle();
            return activity;
        }

        public static MainPageCS MainPage => (MainPageCS)Application.Current.MainPage;

        public static string Screen => Xamarin.Forms.Platform.Android.Screen.Print();

        public static bool Popup(string text) =>
            Main.Run(() => Dialog.Open.Count > 0) && Screen.Split("-- popup --").Skip(1).Any(p => p.Contains(text));

        public static void Until(Func<bool> condition, string what) =>
            Assert.True(Main.WaitFor(condition), "timed out waiting for " + what + "\n" + Screen);
    }
}
