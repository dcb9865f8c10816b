/*
 * Shows a section heading as a single bold blue-gray label inside a ContentView, padded 25 above
 * and 5 below so it separates from earlier content and stays close to what follows. The text
 * constructor chains to the parameterless one before setting the label.
 */
using dalvadex.Common;
using Xamarin.Forms;

namespace dalvadex.Elements
{
    public class RLFormHeader : ContentView
    {
        #region Properties
        public Label Label { get; set; }
        #endregion
        #region Initializeling and Loading
        public RLFormHeader()
        {
            Padding = PaddingRef.SmallBottomBigTop;


            Label = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.Bold,
                TextColor = ColorRef.RLBlueGray,

            };
            Content = Label;
        }

        public RLFormHeader(string label)
            : this()
        {
            Label.Text = label;
        }

        #endregion


    }
}
