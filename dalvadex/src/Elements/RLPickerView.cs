/*
 * Wraps a white picker in a ContentView with a light gray background and one unit of padding, so
 * the gray shows as a thin outline around the picker.
 */
using dalvadex.Common;
using dalvadex.Elements.CustomRendered;
using Xamarin.Forms;

namespace dalvadex.Elements
{
    public class RLPickerView : ContentView
    {
        #region Properties
        public RLPicker DropDown { get; set; }
        /// <summary>
        /// Title stores nothing itself; it reads and writes DropDown.Title, so DropDown must be
        /// non-null whenever Title is used.
        /// </summary>
        public string Title { get
            {
                return DropDown.Title;
            }
            set
            {
                DropDown.Title = value;
            }
        }
        #endregion
        #region Initializeling and Loading
        public RLPickerView()
        {
            BackgroundColor = ColorRef.RLLightGray;
            Padding = PaddingRef.SmallBorder;

            DropDown = new RLPicker
            {
                BackgroundColor = Color.White,
            };
            Content = DropDown;
        }
        #endregion 
    }
}
