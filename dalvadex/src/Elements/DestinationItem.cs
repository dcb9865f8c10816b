/*
 * Builds the form block for one destination. A white header row holds a bold name label and a
 * delete button. The country picker, zip entry, city/state picker, weight entry and pieces entry
 * then stack below it in that order. The controls are public fields so the owning page can read
 * values, rename the label and handle the delete button.
 */
using Xamarin.Forms;
using dalvadex.Common;
using dalvadex.Elements.CustomRendered;

namespace dalvadex.Elements
{
	public class DestinationItem : StackLayout
	{
		public RLFormEntry DestinationZip;
		public RLFormEntry Weight;
		public RLFormEntry Pieces;
		public RLFormPicker DestinationCityState;
		public RLFormPicker DestinationCountry;
		public DeleteButton Delete;
		public Label Namelbl;
		public DestinationItem()
		{
			this.Padding = PaddingRef.None;
			this.Spacing = 1;
			// Starts as "Item 1"; a page holding several blocks has to set the text itself to
			// number them.
			Namelbl = new Label { Text = "Item 1", FontAttributes = FontAttributes.Bold, HorizontalOptions=LayoutOptions.StartAndExpand,VerticalOptions=LayoutOptions.Center};
			Delete = new DeleteButton { };
			this.Children.Add(new StackLayout {BackgroundColor = Color.White, Orientation=StackOrientation.Horizontal, Padding = PaddingRef.Default, Children={Namelbl,Delete}});
			DestinationCountry = new RLFormPicker("Country:");
			this.Children.Add(DestinationCountry);
			DestinationZip = new RLFormEntry("Zip Code:", "");
			// The zip entry only sets its inner entry's ShowNumbersFirst flag, while weight and
			// pieces below get the numeric keyboard.
			DestinationZip.Entry.ShowNumbersFirst = true;
			this.Children.Add(DestinationZip);
			DestinationCityState = new RLFormPicker("City/State:");
			this.Children.Add(DestinationCityState);
			Weight = new RLFormEntry("Weight:", "(lbs)");
			Weight.Entry.Keyboard = Keyboard.Numeric;
			this.Children.Add(Weight);
			Pieces = new RLFormEntry("Pieces:", "");
			Pieces.Entry.Keyboard = Keyboard.Numeric;
			this.Children.Add(Pieces);
		}
	}
}
