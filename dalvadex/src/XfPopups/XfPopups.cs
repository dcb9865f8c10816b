using System.Threading.Tasks;
using Xamarin.Forms;

namespace dalvadex.XfPopups
{
	/// <summary>
	/// Content shown over a page; the platform side shows it and removes it on Close.
	/// </summary>
	public class PopupBase : ContentView
	{
		public const string ShowMessage = "XfPopups.Show", CloseMessage = "XfPopups.Close";

		internal readonly TaskCompletionSource<bool> closed = new TaskCompletionSource<bool>();

		public void Close()
		{
			MessagingCenter.Send(this, CloseMessage);
			closed.TrySetResult(true);
		}
	}

	public static class XfPopups
	{
		/// <summary>
		/// Hands the popup to the platform side; the task ends true when the popup closes.
		/// </summary>
		public static Task<bool> ShowPopup<T>(Page page, T popup) where T : PopupBase
		{
			MessagingCenter.Send<Page, PopupBase>(page, PopupBase.ShowMessage, popup);
			return popup.closed.Task;
		}
	}
}
