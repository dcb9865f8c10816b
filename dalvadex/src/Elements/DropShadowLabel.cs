/*
 * Same two-copy shadow technique as DropShadowHeader, but with plain Labels and no font family. A
 * copy offset by one unit is added first in cell 0,0, and the text copy is added over it. The
 * constructors range from a black-on-white default at FontRef.Standard to caller-chosen colors,
 * size and layout options.
 */
using Xamarin.Forms;
using dalvadex.Common;
namespace dalvadex.Elements
{
	public class DropShadowLabel : Grid
	{
		
		public DropShadowLabel(string text)
		{
			// Black shadow, offset one unit right and down; added first so the white copy below
			// covers all of it except that rim.
			this.Children.Add(new Label { Text = text, BackgroundColor = Color.Transparent, TextColor = Color.Black, FontSize = FontRef.Standard,TranslationX=1,TranslationY=1, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Fill},0,0);
			this.Children.Add(new Label { Text = text, BackgroundColor = Color.Transparent, TextColor = Color.White, FontSize = FontRef.Standard, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Fill }, 0, 0);
		}
		public DropShadowLabel(string text, Color textColor, Color shadowColor,double fontSize)
		{
			// Both copies get the same fontSize so their glyphs line up apart from the one-unit
			// offset.
			this.Children.Add(new Label { Text = text, BackgroundColor = Color.Transparent, TextColor = shadowColor, FontSize = fontSize, TranslationX = 1, TranslationY = 1, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Fill}, 0, 0);
			this.Children.Add(new Label { Text = text, BackgroundColor = Color.Transparent, TextColor = textColor, FontSize = fontSize, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Fill }, 0, 0);
		}
		/// <summary>
		/// As in the header, both copies take VerticalOpts, and the offset copy shadowColor.
		/// </summary>
		public DropShadowLabel(string text,Color textColor, Color shadowColor, double fontSize,  LayoutOptions horizontalOpts, LayoutOptions VerticalOpts)
		{
			this.Children.Add(new Label { Text = text, BackgroundColor = Color.Transparent, TextColor = shadowColor, FontSize = fontSize,  HorizontalOptions=horizontalOpts, VerticalOptions=VerticalOpts, TranslationX = 1, TranslationY = 1}, 0, 0);
			// Added last so it sits on top.
			this.Children.Add(new Label { Text = text, BackgroundColor = Color.Transparent, TextColor = textColor, HorizontalOptions = horizontalOpts, VerticalOptions = VerticalOpts, FontSize = fontSize }, 0, 0);
		}
	}
}
