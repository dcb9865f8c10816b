// Stand-in for Android.App: Activity with its lifecycle, the Activity attribute and Dialog.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Label { get; set; }
    }

    public class Activity : Context
    {
        sealed class Window : IWindowManager
        {
            public Display DefaultDisplay => Display.Default;
        }

        public IWindowManager WindowManager { get; } = new Window();

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }

        // What the system does to an activity, each on the main thread.
        public void PerformCreate(Bundle bundle) => Looper.MainLooper.Run(() => OnCreate(bundle));
        public void PerformStart() => Looper.MainLooper.Run(OnStart);
        public void PerformResume() => Looper.MainLooper.Run(OnResume);
        public void PerformPause() => Looper.MainLooper.Run(OnPause);
    }

    public class Dialog
    {
        /// <summary>The dialogs on the screen, oldest first.</summary>
        public static List<Dialog> Open { get; } = new List<Dialog>();

        /// <summary>
        /// This stub ignores the context, while Android's Dialog takes its theme and window from
        /// it. Show and Dismiss here only add to and remove from Open and draw nothing.
        /// </summary>
        public Dialog(Context context) { }

        public View ContentView { get; private set; }

        public void SetContentView(View view) => ContentView = view;

        public bool IsShowing => Open.Contains(this);

        public void Show()
        {
            if (!IsShowing)
                Open.Add(this);
        }

        public void Dismiss() => Open.Remove(this);
    }
}
