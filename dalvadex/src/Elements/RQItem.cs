/*
 * Builds one item block: a header row with a bold name label and a delete button, then a class
 * picker and a numeric weight field, stacked with one unit between rows.
 */
using dalvadex.Common;
using Xamarin.Forms;

namespace dalvadex.Elements
{
    public class RQItem : StackLayout
    {
        public RLFormPicker ClassPckr { get; set; }
        public RLFormEntry ItemWeight { get; set; }
        public DeleteButton Delete { get; set; }
        public Label Namelbl { get; set; }
        public RQItem()
        {
            Padding = PaddingRef.None;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            Spacing = 1;
            // The name is fixed text here; any renumbering has to set Namelbl.Text afterwards.
            Namelbl = new Label
            {
                Text = "Item 1",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
            };
            Delete = new DeleteButton();

            Children.Add(new StackLayout {
                BackgroundColor = Color.White, 
                Orientation = StackOrientation.Horizontal, 
                Padding = PaddingRef.Default, 
                Children = { Namelbl, Delete }
            });



            ClassPckr = new RLFormPicker("Class:");
            // The 18 class values are strings, so reading the picker yields text such as "77.5"
            // that has to be parsed to get a number.
            foreach (var item in new string[]{"50.0","55.0","60.0","65.0","70.0","77.5","85.0","92.5","100.0","110.0","125.0","150.0","175.0","200.0","250.0","300.0","400.0","500.0"})
            {
                ClassPckr.Picker.Items.Add(item);
            }
            // Index 0 preselects "50.0", so the picker does not start with an empty selection.
            ClassPckr.Picker.SelectedIndex = 0;
            Children.Add(ClassPckr);


            ItemWeight = new RLFormEntry("Weight:", "(lbs)");
            ItemWeight.Entry.Keyboard = Keyboard.Numeric;
            Children.Add(ItemWeight);
        }

    }
}
