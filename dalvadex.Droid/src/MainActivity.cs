/*
 * Android entry activity: it sets up Xamarin.Forms, the popup host and the toast service, stores
 * the screen size and SDK level on App, and then loads App.
 */
using Android.App;
using Android.OS;
using Plugin.Toasts;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using dalvadex.Droid.Helpers;
using dalvadex.Droid.Infrastructure;

[assembly: Dependency(typeof(ClipBoard))]

namespace dalvadex.Droid
{
    [Activity(Label = "dalvadex", MainLauncher = true)]
    public class MainActivity : FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Forms.Init(this, bundle);
            Popups.Init();
            DependencyService.Register<IToastNotificator, ToastNotificator>();

            // These are stored before App is constructed on the last line, so its constructor can
            // already read them.
            var size = DisplayHelper.GetSize();
            App.ScreenSize = new Size(size.Width, size.Height);
            App.osVersion = Build.VERSION.SdkInt;

            LoadApplication(new App());
        }
    }
}
