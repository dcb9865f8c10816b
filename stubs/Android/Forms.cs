// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init: the headless phone's platform services
// (main thread, timers, ticker, OpenUri, text measuring), device info and system resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Android.Content.Context Context { get; private set; }

        /// <summary>The addresses the app asked the phone to open.</summary>
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        public static void Init(Android.Content.Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, HeadlessResources>();
        }

        sealed class HeadlessResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        sealed class HeadlessDeviceInfo : DeviceInfo
        {
            static Display Display => Display.Default;
            public override Size PixelScreenSize => new Size(Display.WidthPixels, Display.HeightPixels);
            public override Size ScaledScreenSize => new Size(Display.WidthPixels / Display.Density, Display.HeightPixels / Display.Density);
            public override double ScalingFactor => Display.Density;
        }

        sealed class LooperTicker : Ticker
        {
            Timer timer;
            protected override void EnableTimer() =>
                timer = new Timer(_ => Looper.MainLooper.Post(() => SendSignals()), null, 0, 16);
            protected override void DisableTimer() => timer?.Dispose();
        }

        sealed class HeadlessPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// This stub always reports Light, while Xamarin.Forms on Android reads the device's
            /// night-mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);
            public Ticker CreateTicker() => new LooperTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "").ToLowerInvariant();
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: case NamedSize.Caption: return 12;
                    case NamedSize.Medium: case NamedSize.Subtitle: return 16;
                    case NamedSize.Large: case NamedSize.Header: return 20;
                    case NamedSize.Title: return 24;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            /// <summary>
            /// This stub always throws, so no image or stream ever loads from a URI, whereas
            /// Xamarin.Forms on Android downloads it.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                throw new NotSupportedException("the headless phone loads no images");

            public IIsolatedStorageFile GetUserStoreForApplication() =>
                throw new NotSupportedException("the headless phone has no isolated storage");

            public void OpenUriAction(Uri uri)
            {
                OpenedUris.Add(uri);
                Console.WriteLine("[open] " + uri);
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Looper.MainLooper.Post(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }

            /// <summary>
            /// This stub does nothing here, while on Android the call closes the activity.
            /// </summary>
            public void QuitApplication() { }

            /// <summary>Text is measured as 0.55 of the font size a character, 1.3 a line.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                string text = null;
                double fontSize = 14;
                switch (view)
                {
                    case Label label: text = label.FormattedText?.ToString() ?? label.Text; fontSize = label.FontSize; break;
                    case Button button: text = button.Text; fontSize = button.FontSize; break;
                    case Entry entry: text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text; fontSize = entry.FontSize; break;
                    case Picker picker: text = picker.SelectedItem?.ToString() ?? picker.Title; fontSize = picker.FontSize; break;
                }
                // Views other than these four, or views with no text, measure 0 by 0 in this stub,
                // unlike Android, which measures the native view.
                if (text == null)
                    return new SizeRequest(new Size(0, 0));
                // For example, 10 characters at size 14 give a width of 77 and a height of 18.2.
                // Under a width limit of 50 they wrap to 2 lines, giving a width of 50 and a
                // height of 36.4.
                double width = text.Length * fontSize * 0.55, lines = 1;
                if (!double.IsInfinity(widthConstraint) && widthConstraint > 0 && width > widthConstraint)
                {
                    lines = Math.Ceiling(width / widthConstraint);
                    width = widthConstraint;
                }
                return new SizeRequest(new Size(width, lines * fontSize * 1.3));
            }
        }
    }
}
