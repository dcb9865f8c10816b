using dalvadex.Common;
using dalvadex.Helpers;
using Xamarin.Forms;

namespace dalvadex.Elements.CustomRendered
{
    /// <summary>
    /// CUSTOM RENDERED TOAST TYPES
    /// </summary>
    public enum GALVOVELToastTypes
    {
        Success,
        Error
    }
    /// <summary>
    /// OVERRIDE XAMARIN TABBED PAGE TO CUSTOM RENDERED TABBED PAGE
    /// </summary>
    public class RLTabbedPage : TabbedPage
    {
    }

    /// <summary>
    /// OVERRIDE XAMARIN ENTRY TO CUSTOM RENDERED ENTRY, THIS WAY WE CAN ADD SPECIIC PLATFORM PROPERTIES
    /// </summary>
    public class GALVOVELEnhancedEntry : Entry
    {
        /// <summary>
        /// Plain property rather than a bindable property, so it has no change notification; it
        /// defaults to false.
        /// </summary>
        public bool ShowNumbersFirst { get; set; }

        #region Initializeling and Loading
        public GALVOVELEnhancedEntry()
            : base()
        {
            ShowNumbersFirst = false;
        }
        #endregion
    }

    /// <summary>
    /// OVERRIDE XAMARIN TIMEPICKER TO CUSTOM RENDERED TIMEPICKER
    /// </summary>
    public class RLTimePicker : TimePicker
    {
        public RLTimePicker()
            : base()
        {

        }

    }

    /// <summary>
    /// OVERRIDE XAMARIN DATEPICKER TO CUSTOM RENDERED DATEPICKER
    /// </summary>
    public class RLDatePicker : DatePicker
    {
        #region Inilization and Loading
        public RLDatePicker()
            : base()
        {

        }
        #endregion

    }
 
    /// <summary>
    /// OVERRIDE XAMARIN PICKER TO CUSTOM RENDERED PICKER
    /// </summary>
    public class RLPicker : Picker
    {
        #region Inilization and Loading
        public RLPicker()
            : base()
        {

        }
        #endregion
    }

    /// <summary>
    /// OVERRIDE CIRCLE IMAGE
    /// </summary>
    public class ImageCircle : Image
    {
        #region Inilization and Loading
        /// <summary>
        /// Border and fill are plain properties with no change notification, so changes after the
        /// view is shown may not take effect.
        /// </summary>
        public ImageCircle()
            : base()
        {
            BorderThickness = 0;
            BorderColor = Color.White;
            FillColor = Color.Transparent;
        }
        #endregion
        #region Properties

        public int BorderThickness
        {
            get;
            set;
        }

        public Color BorderColor
        {
            get;
            set;
        }

        public Color FillColor
        {
            get;
            set;
        }
        #endregion
    }
}
