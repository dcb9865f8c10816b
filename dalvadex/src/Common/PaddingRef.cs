/*
 * Collects shared padding values as static readonly Thickness instances so layouts reuse the same
 * spacing. Each Thickness is given as left, top, right, bottom, so the names describe which sides
 * get space; for example NoTop is 10 on left, right and bottom and 0 on top.
 */
using Xamarin.Forms;

namespace dalvadex.Common
{
    public static class PaddingRef
    {
        /// <summary>
        /// Uniform 10 on all four sides; the form rows use it as their iOS padding.
        /// </summary>
        public static readonly Thickness Default = new Thickness(10, 10, 10,10);
        public static readonly Thickness None= new Thickness(0, 0, 0,0);
        public static readonly Thickness TopBottom = new Thickness(0, 10, 0, 10);
        public static readonly Thickness LeftRight = new Thickness(10, 0, 10, 0);
        public static readonly Thickness HalfLeftRight = new Thickness(5, 0, 5, 0);
        public static readonly Thickness RightBottom = new Thickness(0, 0, 10, 10);
        public static readonly Thickness NoTop = new Thickness(10, 0, 10, 10);
        public static readonly Thickness NoBottom = new Thickness(10, 10, 10, 0);
        public static readonly Thickness HalfNoBottom = new Thickness(5, 10, 5, 0);
        /// <summary>
        /// Asymmetric vertical spacing, 25 above and 5 below, with 10 on each side; RLFormHeader
        /// uses it to stand apart from the content above and stay close to the rows below.
        /// </summary>
        public static readonly Thickness SmallBottomBigTop = new Thickness(10, 25, 10, 5);
        public static readonly Thickness SmallBottomSmallTop = new Thickness(10, 5, 10, 5);
        public static readonly Thickness Top = new Thickness(0, 10, 0, 0);
        public static readonly Thickness TinyTop = new Thickness(0, 1, 0, 0);
        public static readonly Thickness Bottom = new Thickness(0, 0, 0, 10);
        public static readonly Thickness HalfBottom = new Thickness(0, 0, 0, 5);
        public static readonly Thickness Right = new Thickness(0, 0, 10, 0);
        public static readonly Thickness Left = new Thickness(10, 0, 0, 0);
        public static readonly Thickness BigRight = new Thickness(10, 10, 20, 10);
        public static readonly Thickness BigLeft = new Thickness(20, 10, 10, 10);
        public static readonly Thickness BigLeftBigRight = new Thickness(20, 10, 20, 10);
        public static readonly Thickness BigTopNoBottom = new Thickness(10, 20, 10, 0);
        public static readonly Thickness BigTopBigBottom = new Thickness(0, 20, 0, 20);
        public static readonly Thickness Small = new Thickness(4, 4, 4, 4);
        /// <summary>
        /// The two border values are thin uniform insets; RLPickerView pads a white picker by
        /// SmallBorder over a gray background so one unit of gray shows around it as an outline.
        /// </summary>
        public static readonly Thickness BigBorder = new Thickness(2, 2, 2, 2);
        public static readonly Thickness SmallBorder = new Thickness(1, 1, 1, 1);
    }
}
