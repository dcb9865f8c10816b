/*
 * Lets any page show a popup through XfPopups.ShowPopup, rejecting a null popup with
 * ArgumentNullException.
 */
using System;
using System.Threading.Tasks;
using dalvadex.XfPopups;
using Xamarin.Forms;

namespace dalvadex
{
	public static class PageExtension
	{
		public static Task<bool> DisplayPopup(this Page page, PopupBase popup)
		{
			if (popup == null)
				throw new ArgumentNullException ("popup");

			return XfPopups.XfPopups.ShowPopup(page, popup);
		}
	}
}
