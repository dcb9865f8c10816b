/*
 * Builds a native Android view group for a Forms view and lays both out at one given size, so the
 * Forms view can sit inside native layouts.
 */
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace dalvadex.Droid.Infrastructure
{
    internal static class FormsViewHelper
    {
        public static ViewGroup ConvertFormsToNative(Xamarin.Forms.View view, Rectangle size)
        {
            var vRenderer = Xamarin.Forms.Platform.Android.Platform.CreateRenderer(view);
            var viewGroup = vRenderer.ViewGroup;
            vRenderer.Tracker.UpdateLayout();
            // Only the width and height are used here, while view.Layout below also receives the
            // rectangle's X and Y.
            var layoutParams = new ViewGroup.LayoutParams((int)size.Width, (int)size.Height);
            viewGroup.LayoutParameters = layoutParams;
            view.Layout(size);
            // The native bounds take the size argument, as the layout parameters do.
            viewGroup.Layout(0, 0, (int)size.Width, (int)size.Height);
            return viewGroup;
        }
    }
}
