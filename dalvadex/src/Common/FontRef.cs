/*
 * Defines shared font sizes, each picked per platform through Device.OnPlatform, whose arguments
 * are the iOS, Android and Windows Phone values in that order. iOS and Android always share a size
 * and Windows Phone gets a larger one; for example Standard is 12 on iOS and Android and 22 on
 * Windows Phone.
 */
using Xamarin.Forms;

namespace dalvadex.Common
{
    public static class FontRef
    {
        public static readonly double VeryLargeHeader = Device.OnPlatform (28, 28, 44);
        public static readonly double LargerHeader = Device.OnPlatform (24, 24, 38);
        public static readonly double LargeHeader = Device.OnPlatform (22, 22, 35);
        public static readonly double BiggerHeader = Device.OnPlatform (20, 20, 30);
        public static readonly double BigHeader = Device.OnPlatform (18, 18, 28);
        public static readonly double Header = Device.OnPlatform (16, 16, 26);
        public static readonly double Subheader = Device.OnPlatform (14, 14, 24);
        public static readonly double Standard = Device.OnPlatform (12, 12, 22);
        public static readonly double Small = Device.OnPlatform (10, 10, 16);
        public static readonly double Button = Device.OnPlatform (16, 16, 26);
        public static readonly double LinkButtonHeader = Device.OnPlatform (20, 20, 30);
        public static readonly double LinkButtonBold = Device.OnPlatform(18, 18, 28);
        /// <summary>
        /// A font family name rather than a size, stored as a plain string and not varied per
        /// platform.
        /// </summary>
        public static readonly string HeaderLabelFont = "Glegoo-Bold";
    }
}
