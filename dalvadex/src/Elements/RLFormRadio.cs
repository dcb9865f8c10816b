/*
 * A white horizontal row with an RLRadioCircle, then a vertical stack that starts with the bold
 * title. The description label joins that stack under the title only when the constructor gets
 * non-empty text. No handler here changes RadioCircle.Checked; callers set it.
 */
using System;
using Xamarin.Forms;
using dalvadex.Common;

namespace dalvadex.Elements
{
	public class RLFormRadio:StackLayout
	{
		public RLRadioCircle RadioCircle { get; set; }
		public Label Title { get; set; }
		public Label Description { get; set; }
		public StackLayout tempLayout { get; set; }
		public RLFormRadio()
		{
			Orientation = StackOrientation.Horizontal;
			HorizontalOptions = LayoutOptions.FillAndExpand;
			BackgroundColor = Color.White;
			Padding = new Thickness(15, 10, 15, 10);
			Spacing = 15;
			RadioCircle = new RLRadioCircle { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start };
			this.Children.Add(RadioCircle);
			Title = new Label{ FontAttributes = FontAttributes.Bold};
			Description = new Label{ FontSize= FontRef.Standard};
			// tempLayout centers the title, or title and description, against the circle.
			tempLayout = new StackLayout {HorizontalOptions=LayoutOptions.FillAndExpand,VerticalOptions=LayoutOptions.Center,Children={Title}};
			this.Children.Add(tempLayout);
		}
		public RLFormRadio(string title, string description = "")
			: this()
		{
			Title.Text = title;
			Description.Text = description;
			// With the default "" the description is never added, so the row shows only the title.
			if (!String.IsNullOrEmpty(Description.Text))
			{
				tempLayout.Children.Add(Description);
			}
		}
	}
}
