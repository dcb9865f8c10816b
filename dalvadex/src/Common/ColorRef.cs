/*
 * Holds the app's shared palette as static readonly Xamarin.Forms colors, each built once from a
 * six-digit hex string so screens reuse a single value per named color. No alpha digits are given,
 * so each of these colors is fully opaque.
 */
using Xamarin.Forms;

namespace dalvadex.Common
{
    public static class ColorRef 
    {
        public static readonly Color RLOrange = Color.FromHex("E7983B");
        public static readonly Color RLLightOrange = Color.FromHex("EFE5DD");
        public static readonly Color RLRed = Color.FromHex("C34343");
        public static readonly Color RLLightGray = Color.FromHex("908D8D");
        public static readonly Color RLDarkGray = Color.FromHex("646464");
        public static readonly Color RLBackGray = Color.FromHex("EAEDEF");
        public static readonly Color RLPlaceHolderGray = Color.FromHex("969696");
        public static readonly Color RLBlue = Color.FromHex("258AE8");
        public static readonly Color RLBlueGray = Color.FromHex("546A79");
        public static readonly Color RLGreen = Color.FromHex("4DB346");
    }
}
