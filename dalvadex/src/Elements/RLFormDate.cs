/*
 * Builds a white horizontal form row pairing a caption label with a date picker that stretches
 * over the remaining width. Tapping the caption moves focus to the picker, so the caption also
 * serves as a way to reach it.
 */
using System;
using dalvadex.Common;
using dalvadex.Elements.CustomRendered;
using Xamarin.Forms;

namespace dalvadex.Elements
{
    public class RLFormDate : StackLayout
    {
        #region Properties
        public Label Label { get; set; }
        public RLDatePicker DatePicker { get; set; }
        #endregion
        #region Initializeling and Loading
        public RLFormDate()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = Color.White;
            // Device.OnPlatform takes iOS, Android, then Windows Phone values: iOS gets 10 on all
            // sides, the other two get 10 only on the left and right.
            Padding = Device.OnPlatform(dalvadex.Common.PaddingRef.Default, dalvadex.Common.PaddingRef.LeftRight, dalvadex.Common.PaddingRef.LeftRight);
            Label = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
            };
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += (s, e) => {
                LabelTapped(s,e);
            };
            Label.GestureRecognizers.Add(tapGesture);
            Children.Add(Label);

            // The format uses .NET custom date specifiers: two-digit month, two-digit day and
            // four-digit year, separated by slashes.
            DatePicker = new RLDatePicker()
            {
                Format = "MM/dd/yyyy",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Children.Add(DatePicker);
        }

        public RLFormDate(string label)
            : this()
        {
            Label.Text = label;
        }

        #endregion
        #region Event Handlers
        private void LabelTapped(object sender, EventArgs e)
        {
            DatePicker.Focus();
        }
        #endregion
    }
}
