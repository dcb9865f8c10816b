/*
 * A bold name label beside a value label. Each constructor runs the one before it, so the labels
 * exist before text is set, and the text exists before the color and font size are applied to both
 * labels.
 */
using Xamarin.Forms;
using dalvadex.Common;
namespace dalvadex.Elements
{
	public class DetailItem : StackLayout
	{
		
		public Label Namelbl { get; set; }
		public Label Valuelbl { get; set; }
		public DetailItem()
		{
			Orientation = StackOrientation.Horizontal;
			Padding = PaddingRef.None;
			Namelbl = new Label { FontAttributes = FontAttributes.Bold };
			this.Children.Add(Namelbl);
			// StartAndExpand lets the value take the width left after the name.
			Valuelbl = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };
			this.Children.Add(Valuelbl);
		}
		public DetailItem(string name, string value):this()
		{
			Namelbl.Text = name;
			Valuelbl.Text = value;
		}
		public DetailItem(string name, string value, Color textColor,double fontSize)
			:this(name,value)
		{
			Namelbl.TextColor = textColor;
			Valuelbl.TextColor = textColor;
			Namelbl.FontSize = fontSize;
			Valuelbl.FontSize = fontSize;
		}
	}
}
