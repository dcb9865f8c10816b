/*
 * Builds a white horizontal form row with a check box on the left and a text column holding a bold
 * title and, when given, a smaller description. Tapping the text column flips the check box
 * through toggleChecked, so the label area works as a larger hit target; the recognizer is
 * attached to that column only. The titled constructor chains to the parameterless one, so every
 * part exists before any text is set.
 */
using System;
using dalvadex.Common;
using Xamarin.Forms;

namespace dalvadex.Elements
{
    public class RLFormCheckbox : StackLayout
    {
        #region Properties
        public RLCheckBox CheckBox { get; set; }
        public Label Title { get; set; }
        public Label ShortDescription { get; set; }
        public StackLayout tempLayout { get; set; }
        #endregion
        #region Initializeling and Loading
        public RLFormCheckbox()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = Color.White;
            Padding = new Thickness(15, 10, 15, 10);
            Spacing = 15;
           
            var tapGesture = new TapGestureRecognizer();
            // The lambda forwards sender and args unchanged; toggleChecked ignores both, so any
            // tap on the column has the same effect.
            tapGesture.Tapped += (s, e) => {
                toggleChecked(s, e);
            };
                
            CheckBox = new RLCheckBox
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
            };
            Children.Add(CheckBox);

            Title = new Label
            {
                FontAttributes = FontAttributes.Bold,

            };
            ShortDescription = new Label
            {
                FontSize = FontRef.Standard,

            };
            // Only the title goes in at first; the description label stays out of the tree until a
            // non-empty description is supplied.
            tempLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, Children = { Title} };
            tempLayout.GestureRecognizers.Add(tapGesture);
            Children.Add(tempLayout);
        }
        public RLFormCheckbox(string title, string shortDescription = ""): this()
        {
            Title.Text = title;
            ShortDescription.Text = shortDescription;
            // A null or empty description adds nothing, so no blank line is left under the title.
            if (!string.IsNullOrEmpty(ShortDescription.Text))
            {
              tempLayout.Children.Add(ShortDescription);
            }

        }

        #endregion
        #region Event Handlers
        public void toggleChecked(object sender, EventArgs e)
        {
            // Negates the current state, so two taps restore the original value.
            CheckBox.Checked = !CheckBox.Checked; 
        }
        #endregion
    }
}
