/*
 * Reads the default display's size in pixels and returns it as a rectangle at the origin,
 * converted to Forms units.
 */
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace dalvadex.Droid.Infrastructure
{
    internal static class DisplayHelper
    {
        public static Rectangle GetSize()
        {
            var display = (Forms.Context as Android.App.Activity).WindowManager.DefaultDisplay;
            var point = new Android.Graphics.Point();
            display.GetSize(point);
            // Casting to int drops fractions: 1080 pixels at density 2.625 gives 411.
            var width = (int)Forms.Context.FromPixels(point.X);
            var height = (int)Forms.Context.FromPixels(point.Y);
            return new Rectangle(0, 0, width, height);
        }
    }
}
