/*
 * Draws header text with a drop shadow by placing two GALVOVELHeaderLabel copies in grid cell 0,0.
 * The first copy is shifted one unit right and down, and the second is added after it so it draws
 * on top. The one-string constructor uses a black shadow under white text at FontRef.Standard. The
 * other constructors take colors, size and a font name, and the last also takes layout options.
 */
using Xamarin.Forms;
using dalvadex.Common;
using dalvadex.Elements.CustomRendered;
namespace dalvadex.Elements
{
	public class DropShadowHeader : Grid
	{
		
		public DropShadowHeader(string text)
		{
			// Translation moves only where the copy is drawn, not its layout, so both copies
			// measure the same and the shadow shows as a one-unit rim down and to the right.
			this.Children.Add(new GALVOVELHeaderLabel { Text = text, BackgroundColor = Color.Transparent, TextColor = Color.Black, FontSize = FontRef.Standard,TranslationX=1,TranslationY=1, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Fill},0,0);
			this.Children.Add(new GALVOVELHeaderLabel { Text = text, BackgroundColor = Color.Transparent, TextColor = Color.White, FontSize = FontRef.Standard, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Fill }, 0, 0);
		}
		/// <summary>
		/// The font name goes into both FontFamily and StyleId of each copy, so the two copies
		/// match.
		/// </summary>
		public DropShadowHeader(string text, Color textColor, Color shadowColor,double fontSize, string fontName)
		{
			this.Children.Add(new GALVOVELHeaderLabel { Text = text, BackgroundColor = Color.Transparent, TextColor = shadowColor, FontSize = fontSize, TranslationX = 1, TranslationY = 1, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Fill,FontFamily=fontName,StyleId=fontName }, 0, 0);
			this.Children.Add(new GALVOVELHeaderLabel { Text = text, BackgroundColor = Color.Transparent, TextColor = textColor, FontSize = fontSize, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Fill,FontFamily=fontName,StyleId=fontName }, 0, 0);
		}
		/// <summary>
		/// Both labels take the VerticalOpts argument.
		/// </summary>
		public DropShadowHeader(string text,Color textColor, Color shadowColor, double fontSize,  LayoutOptions horizontalOpts, LayoutOptions VerticalOpts,string fontName)
		{
			// The offset copy takes shadowColor and the copy on top textColor.
			this.Children.Add(new GALVOVELHeaderLabel { Text = text, BackgroundColor = Color.Transparent, TextColor = shadowColor, FontSize = fontSize,  HorizontalOptions=horizontalOpts, VerticalOptions=VerticalOpts, TranslationX = 1, TranslationY = 1,FontFamily=fontName,StyleId=fontName }, 0, 0);
			// Must stay the second child; swapping the two Add calls would hide the text under its
			// shadow.
			this.Children.Add(new GALVOVELHeaderLabel { Text = text, BackgroundColor = Color.Transparent, TextColor = textColor, HorizontalOptions = horizontalOpts, VerticalOptions = VerticalOpts, FontSize = fontSize,FontFamily=fontName,StyleId=fontName }, 0, 0);
		}
	}
}
