/*
 * Builds a white horizontal form row pairing a caption label with a text entry that fills the
 * remaining width. Tapping the caption moves focus into the entry. The label-and-placeholder
 * constructor chains to the parameterless one, so both parts exist before their text is set.
 */
using System;
using dalvadex.Common;
using dalvadex.Elements.CustomRendered;
using Xamarin.Forms;

namespace dalvadex.Elements
{
    public class RLFormEntry : StackLayout
    {
        #region Properties
        public Label Label { get; set; }
        public GALVOVELEnhancedEntry Entry { get; set; }
        #endregion
        #region Initializeling and Loading
        public RLFormEntry()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = Color.White;
            // Same per-platform rule as the other form rows: 10 all round on iOS, left and right
            // only on Android and Windows Phone.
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

            // Uses GALVOVELEnhancedEntry rather than a plain Entry, so ShowNumbersFirst is
            // available and starts as false.
            Entry = new GALVOVELEnhancedEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Children.Add(Entry);
        }

        public RLFormEntry(string label, string placeholder = "")
            : this()
        {
            Label.Text = label;
            Entry.Placeholder = placeholder;
        }

        #endregion
        #region Event Handlers
        private void LabelTapped(object sender, EventArgs e)
        {
            Entry.Focus();
        }
        #endregion
    }
}
