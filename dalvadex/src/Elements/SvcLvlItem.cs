/*
 * Lays out a selectable service-level row on a three-column, two-row grid: a radio circle on the
 * left, a bold title above a smaller description in the middle, and a bold price on the right.
 * Amount and Code are plain properties not set here, so the displayed Price text and the Amount
 * value are set independently.
 */
using dalvadex.Common;
using dalvadex.Elements.CustomRendered;
using Xamarin.Forms;

namespace dalvadex.Elements
{
    public class SvcLvlItem : Grid
    {
        public RLRadioCircle RadioCircle { get; set; }
        public  Label Title { get; set; }
        public Label Description { get; set; }
        public  Label Price { get; set; }
        public decimal Amount { get; set; }
        public string Code { get; set; }

        public SvcLvlItem()
        {
            BackgroundColor = Color.White;
            Padding = PaddingRef.Default;

            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // The middle star column takes all width left after the auto-sized radio and price
            // columns, giving title and description the leftover space.
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });


            RadioCircle = new RLRadioCircle
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                };
            // Children.Add(view, left, right, top, bottom) uses exclusive end indices: 0,1,0,2
            // puts the circle in column 0 spanning rows 0 and 1.
            Children.Add(RadioCircle, 0, 1, 0, 2);

            Title = new Label
            {
                 FontAttributes = FontAttributes.Bold,
            };
            Children.Add(Title, 1, 2, 0, 1);
            Description = new Label
            {
                FontSize = FontRef.Subheader,
            };
            Children.Add(Description, 1, 2, 1, 2);
            Price = new Label()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                FontAttributes = FontAttributes.Bold,
            };
            // Columns 2 to 3 and rows 0 to 2 place the price in the last column spanning both
            // rows, centered vertically.
            Children.Add(Price, 2, 3, 0, 2);
        }

        public SvcLvlItem(string title, string description, string price)
            : this()
        {

            Title.Text = title;
            Description.Text = description;
            Price.Text = price;
        }
    
    }
}
