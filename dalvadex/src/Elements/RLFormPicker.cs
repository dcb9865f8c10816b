/*
 * Builds a white horizontal form row pairing a caption label with a picker that fills the
 * remaining width, and tapping the caption focuses the picker. The picker starts with no items;
 * whoever creates the row fills Picker.Items and sets the selection, as RQItem does.
 */
using System;
using dalvadex.Common;
using dalvadex.Elements.CustomRendered;
using Xamarin.Forms;

namespace dalvadex.Elements
{
    public class RLFormPicker : StackLayout
    {
        #region Properties
        public Label Label { get; set; }
        public RLPicker Picker { get; set; }
        #endregion
        #region Initializeling and Loading
        public RLFormPicker()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = Color.White;
            // Order is iOS, Android, Windows Phone: 10 on every side on iOS, horizontal-only
            // padding on the other two.
            Padding = Device.OnPlatform(dalvadex.Common.PaddingRef.Default, dalvadex.Common.PaddingRef.LeftRight, dalvadex.Common.PaddingRef.LeftRight);
            Label = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
            };
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += (s, e) => {
                    LabelTapped(s, e);
            };
            Label.GestureRecognizers.Add(tapGesture);
            Children.Add(Label);

            Picker = new RLPicker()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Children.Add(Picker);
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the label exists when its text is set.
        /// </summary>
        public RLFormPicker(string label)
            : this()
        {
            Label.Text = label;
        }

        #endregion 
        #region Event Handlers
        private void LabelTapped(object sender, EventArgs e)
        {
            Picker.Focus();
        }
        #endregion
    }
}
