// Stand-in for Android.Views and the activity's window: the display and native views.
using Android.Graphics;

namespace Android.Views
{
    /// <summary>The phone's display: pixel size and density, settable.</summary>
    public class Display
    {
        public static Display Default { get; } = new Display();

        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 3f;

        public void GetSize(Point outSize)
        {
            outSize.X = WidthPixels;
            outSize.Y = HeightPixels;
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class View
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        /// <summary>
        /// Only the width and height are kept, whereas Android's View.layout also records the
        /// position and calls onLayout.
        /// </summary>
        public void Layout(int l, int t, int r, int b)
        {
            Width = r - l;
            Height = b - t;
        }
    }

    public class ViewGroup : View
    {
        public LayoutParams LayoutParameters { get; set; }

        public class LayoutParams
        {
            public LayoutParams(int width, int height) { }
        }
    }
}
