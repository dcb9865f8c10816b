using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.OS;
using Plugin.Connectivity;
using Plugin.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Carrier;
using dalvadex.Droid;
using dalvadex.Elements;

// The app's state is static (Forms, settings, the phone), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dalvadex.Tests
{
    /// <summary>Starts the app as Android does, on a fresh phone, and reads its screen.</summary>
    static class Phone
    {
        public static Looper Main => Looper.MainLooper;

        static CarrierState service;

        /// <summary>The web service stand-in, started once on a free loopback port.</summary>
        public static CarrierState Service
        {
            get
            {
                if (service == null)
                {
                    var host = ServiceHost.Build(new[] { "--urls", "http://127.0.0.1:0" });
                    host.StartAsync().Wait();
                    Helpers.Util.envURL = host.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First() + "/";
                    service = host.Services.GetRequiredService<CarrierState>();
                }
                return service;
            }
        }

        public static MainActivity Start(string token = "0")
        {
            _ = Service;
            Main.Run(() =>
            {
                CrossSettings.Current.FilePath = Path.Combine(Path.GetTempPath(), "dalvadex-tests-" + Guid.NewGuid() + ".json");
                Helpers.Settings.Token = token;
                Dialog.Open.Clear();
                CrossConnectivity.Current.SetConnected(true);
            });
            var activity = new MainActivity();
            activity.PerformCreate(new Bundle());
            activity.PerformStart();
            activity.PerformResume();
            // Started once the pickup page has its countries, the last of the calls made on start.
            Until(() => ((DestinationItem)((PickupRequestPage)MainPage.tabbedPage.Children[2]).Destinations.Children[0]).DestinationCountry.Picker.Items.Count > 0
                && !Dialog.Open.Any(d => ((FormsViewGroup)d.ContentView).Element is LoadingPopup), "the start");
            return activity;
        }

        public static MainPageCS MainPage => (MainPageCS)Application.Current.MainPage;

        public static string Screen => Xamarin.Forms.Platform.Android.Screen.Print();

        public static bool Popup(string text) =>
            Main.Run(() => Dialog.Open.Count > 0) && Screen.Split("-- popup --").Skip(1).Any(p => p.Contains(text));

        public static bool Tap(string text) => Xamarin.Forms.Platform.Android.Screen.Tap(text);

        /// <summary>Taps a view by its own tap recognizer, as a finger on an icon does.</summary>
        public static void TapView(View view) => Main.Run(() => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view));

        public static bool Type(string placeholder, string text) => Xamarin.Forms.Platform.Android.Screen.Type(placeholder, text);

        public static bool SignedIn => Screen.Contains("[Sign Out]");

        /// <summary>Signs in through the sign-in page as a user of the service's data.</summary>
        public static void SignIn(string user = "jsmith", string password = "Freight#2017")
        {
            Assert.True(Tap("Sign In"));
            Assert.True(Type("Username:", user));
            Assert.True(Type("Password:", password));
            Assert.True(Tap("SIGN IN"));
            Until(() => SignedIn, "signed in");
        }

        public static void Until(Func<bool> condition, string what) =>
            Assert.True(Main.WaitFor(condition), "timed out waiting for " + what + "\n" + Screen);
    }
}
