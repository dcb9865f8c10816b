using Android.Content;
using dalvadex.Helpers;
using Xamarin.Forms;

namespace dalvadex.Droid.Helpers
{
    public class ClipBoard : IClipBoard
    {
        public string GetTextFromClipBoard()
        {
            var clipBoard = (ClipboardManager)Forms.Context.GetSystemService("clipboard");
            // Only the first clip item is read; with no clip, or no text in it, the result is empty.
            return clipBoard.PrimaryClip != null ? clipBoard.PrimaryClip.GetItemAt(0).Text ?? string.Empty : string.Empty;
        }
    }
}
