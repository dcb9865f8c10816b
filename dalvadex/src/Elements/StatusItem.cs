/*
 * Builds a white horizontal status row: a left column with a bold title and optional history line,
 * and a right column with a bold date and optional time line. The parameterless constructor
 * creates all four labels but places only title and date; the four-string constructor adds history
 * and time only when they are non-empty. Data is an untyped slot the row carries and does not
 * read.
 */
using dalvadex.Common;
using Xamarin.Forms;

namespace dalvadex.Elements
{
    public class StatusItem : StackLayout
    {
        /// <summary>
        /// The four-string constructor appends the optional labels to these two columns after the
        /// base layout is built.
        /// </summary>
        public StackLayout LeftLayout;
        public StackLayout RightLayout;
        public Label Datelbl { get; set; }
        public Label Timelbl { get; set; } 
        public Label Titlelbl { get; set; } 
        public Label Historylbl { get; set; } 
        public object Data { get; set; }
        public StatusItem()
        {
            Orientation = StackOrientation.Horizontal;
            BackgroundColor = Color.White;
            Padding = PaddingRef.Default;
            Titlelbl = new Label { FontAttributes = FontAttributes.Bold};
            Historylbl = new Label { FontSize = FontRef.Subheader};
            LeftLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Children = {Titlelbl},
                };
            Children.Add(LeftLayout);

            Datelbl = new Label { FontAttributes = FontAttributes.Bold };
            Timelbl = new Label { FontSize = FontRef.Subheader };
            RightLayout = 
                new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End,
                    Children = {Datelbl }
                };
            Children.Add(RightLayout);
        }

        public StatusItem(string date, string time, string title, string history)
            : this()
        {
            Datelbl.Text = date;
            Timelbl.Text = time;
            Titlelbl.Text = title;
            Historylbl.Text = history;
            // A label skipped here is never in the tree, so setting Historylbl.Text or
            // Timelbl.Text later does not make it appear.
            if (!string.IsNullOrEmpty(Historylbl.Text))
            {
                LeftLayout.Children.Add(Historylbl);
            }
            if (!string.IsNullOrEmpty(Timelbl.Text))
            {
                RightLayout.Children.Add(Timelbl);
            }

        }
    }
}
