/*
 * A white form row with an RLCheckBox in an auto-width column 0 and a bold title in star-width
 * column 1. A tap on the title toggles the same box that its own tap recognizer toggles. The
 * three-string constructor adds an auto column 2 holding an arrow. Tapping the arrow pushes an
 * AccessorialPage built from the title text and LongDescription.
 */
using System;
using Xamarin.Forms;

namespace dalvadex.Elements
{
	public class RLFormCheckboxGrid : Grid
	{
		public RLCheckBox CheckBox { get; set; }
		public Label Title { get; set; }
		public string LongDescription { get; set; }
		public RLFormCheckboxGrid()
		{
			BackgroundColor = Color.White;
			Padding = new Thickness(15,10,15,10);
			RowSpacing = 5;
			ColumnSpacing = 15;
			ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1,GridUnitType.Star) });
			RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto  });

			CheckBox = new RLCheckBox { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start };
			this.Children.Add(CheckBox, 0, 0);

			var titleTap = new TapGestureRecognizer();
			// Gives the title the same toggle as the box, so a tap anywhere on the title label
			// flips the checkbox.
			titleTap.Tapped += (s, e) => { toggleChecked(s, e); };
			Title = new Label {FontAttributes=FontAttributes.Bold, VerticalOptions = LayoutOptions.Center, GestureRecognizers = { titleTap } };
			this.Children.Add(Title, 1, 0);

		}
		public RLFormCheckboxGrid(string title, string shortDescription = "")
			: this()
		{
			Title.Text = title;
		}
		public RLFormCheckboxGrid(string title, string shortDescription, string longDescription)
			: this(title, shortDescription)
		{
			// Column 2 has to be defined here because the base constructor only creates columns 0
			// and 1.
			ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			LongDescription = longDescription;
			var arrow = new Image{Source="icon_swipe_lft",HorizontalOptions=LayoutOptions.End};
			var tap = new TapGestureRecognizer();
			tap.Tapped += (s, e) => { DescriptionTapped(s, e); };
			// The 50-unit left padding widens the tap area to the left of the arrow without moving
			// it off the right edge.
			var longDescriptionLink = new ContentView { Padding = new Thickness(50,0,0,0),HorizontalOptions = LayoutOptions.End, Content = arrow,GestureRecognizers = { tap } };
			this.Children.Add(longDescriptionLink, 2, 0);
		}
		
		public void toggleChecked(object sender, EventArgs e)
		{
			CheckBox.Checked = !CheckBox.Checked;
		}
		/// <summary>
		/// async void so it can be used as a tap handler, which means a failure in PushAsync is not
		/// passed back to whoever raised the tap.
		/// </summary>
		public async void DescriptionTapped(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new AccessorialPage(Title.Text,LongDescription));
		}
	}
}
