using Android.App;
using Xamarin.Forms;
using dalvadex.XfPopups;

namespace dalvadex.Droid.Infrastructure
{
    /// <summary>
    /// The Android side of the popups: each popup sent by XfPopups.ShowPopup is shown in a Dialog
    /// until the popup closes.
    /// </summary>
    internal static class Popups
    {
        static readonly object subscriber = new object();

        public static void Init()
        {
            MessagingCenter.Unsubscribe<Page, PopupBase>(subscriber, PopupBase.ShowMessage);
            MessagingCenter.Subscribe<Page, PopupBase>(subscriber, PopupBase.ShowMessage, (page, popup) =>
            {
                var dialog = new Dialog(Forms.Context);
                dialog.SetContentView(FormsViewHelper.ConvertFormsToNative(popup, DisplayHelper.GetSize()));
                MessagingCenter.Subscribe<PopupBase>(dialog, PopupBase.CloseMessage, sender =>
                {
                    dialog.Dismiss();
                    MessagingCenter.Unsubscribe<PopupBase>(dialog, PopupBase.CloseMessage);
                }, popup);
                dialog.Show();
            });
        }
    }
}
