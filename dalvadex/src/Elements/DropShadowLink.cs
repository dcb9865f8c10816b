/*
 * A link-style button with a shadow: two buttons show the same text in cell 0,0, the shadow copy
 * offset one unit and added first, with the foreground added on top.
 */
using Xamarin.Forms;
using dalvadex.Common;
namespace dalvadex.Elements
{
	public class DropShadowLink : Grid
	{
		private Button foregroundButton;
		private Button shadowButton;
		public DropShadowLink(string text, Command buttonCommand, Style foregroundStyle, Style shadowStyle)
		{
			// Only this button carries buttonCommand, and since it lies on top it is the one that
			// takes taps.
			foregroundButton = new Button { Style = foregroundStyle, Text = text, HorizontalOptions = LayoutOptions.Start, Command = buttonCommand, FontAttributes = FontAttributes.Bold, FontFamily="Open Sans Semibold", Margin =0};
			shadowButton = new Button { Style = shadowStyle, Text = text, HorizontalOptions = LayoutOptions.Start, FontAttributes = FontAttributes.Bold, TranslationX = 1, TranslationY = 1, FontFamily="Open Sans Semibold", Margin = 0 };
			this.Children.Add(shadowButton, 0, 0);
			this.Children.Add(foregroundButton,0,0);
		}
	}
}
