/*
 * Builds a white horizontal form row pairing a caption label with a time picker that fills the
 * remaining width; tapping the caption focuses the picker. The three constructors chain from most
 * to least specific, so the layout is built first, then the caption is set, then the optional
 * starting time.
 */
using System;
using dalvadex.Common;
using dalvadex.Elements.CustomRendered;
using Xamarin.Forms;

namespace dalvadex.Elements
{
    public class RLFormTime: StackLayout
    {
        #region Properties
        public Label Label { get; set; }
        public RLTimePicker TimePicker { get; set; }
        #endregion
        #region Initializeling and Loading
        public RLFormTime()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = Color.White;
            // iOS gets 10 on every side; Android and Windows Phone get left and right padding
            // only.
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

            TimePicker = new RLTimePicker()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Children.Add(TimePicker);
        }

        public RLFormTime(string label)
            : this()
        {
            Label.Text = label;
        }

        /// <summary>
        /// The TimeSpan is assigned straight to the picker; without this overload the picker keeps
        /// its default time.
        /// </summary>
        public RLFormTime(string label, TimeSpan time)
            : this(label)
        {
            TimePicker.Time = time;
        }

        #endregion
        #region Event Handlers
        private void LabelTapped(object sender, EventArgs e)
        {
            TimePicker.Focus();
        }
        #endregion
    }
}
