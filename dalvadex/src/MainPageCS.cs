/*
 * A NavigationPage root that pushes a three-tab page (tracking, rate quote, pickup) and keeps one
 * toolbar item toggling between Sign In and Sign Out from the stored token. Connectivity changes
 * either show a no-network popup or broadcast a restored message. Each sign-in or sign-out click
 * subscribes once to a message from the login or logout page. That handler then shows or hides
 * controls on the first two tabs.
 */
using dalvadex.Elements.CustomRendered;
using dalvadex.XfPopups;
using System;
using Xamarin.Forms;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace dalvadex
{
	public class MainPageCS : NavigationPage
	{
		public RLTabbedPage tabbedPage;

		public MainPageCS ()
		{
			// Losing the connection shows a NoNetPage popup over this page; regaining it sends
			// "GALVOVEL.Connection.Restored" with true so other pages can react.
			CrossConnectivity.Current.ConnectivityChanged += (sender, args) => {
				var page = (MainPageCS)Application.Current.MainPage;
				if (!args.IsConnected) {
					XfPopups.XfPopups.ShowPopup (this, new NoNetPage ());
				} else {
					MessagingCenter.Send (this, "GALVOVEL.Connection.Restored", true);
				}
			};
			tabbedPage = new RLTabbedPage {
				Children = {
					new ShipmentTracingPage () {
						Title = "Tracking",
						Icon="nav_icon_track.png",
					},
					new RateQuotePage () {
						Title = "Rate Quote",
						Icon="nav_icon_rq.png",
					},
					new PickupRequestPage () {
						Title = "Pickup",
						Icon="nav_icon_pickup.png",
					}
				}
			};

			// Pushed without animation so the tabs are the first visible page; the title icon is
			// set on the pushed page afterwards.
			PushAsync (tabbedPage, false);
			SetTitleIcon (tabbedPage, "logo_hd_dalvadex.png");
			// No toolbar item exists yet here, so this call creates it.
			setToolbarItems ();
		}

		async void onSignInClick (object sender, EventArgs e)
		{
			// One-shot subscription: it unsubscribes after the first message whatever its value.
			// Indices 0 and 1 rely on the child order built in the constructor.
			MessagingCenter.Subscribe<LoginPage, bool> (this, "GALVOVEL.Session.Signin", (senderw, isAuthenticated) => {
				if (isAuthenticated) {
					var page0 = (ShipmentTracingPage)tabbedPage.Children [0];
					var page1 = (RateQuotePage)tabbedPage.Children [1];
					page0.pickerTrackType.IsVisible = true;
					page1.CustDiscount.IsVisible = false;
				}
				MessagingCenter.Unsubscribe<LoginPage, bool> (this, "GALVOVEL.Session.Signin");
			}, null);
			var page = (MainPageCS)Application.Current.MainPage;
			// Blanking the text and detaching the handler keeps repeated taps from pushing more
			// login pages until setToolbarItems restores the item.
			ToolbarItems [0].Text = "";
			ToolbarItems [0].Clicked -= onSignInClick;
			// On Android with osVersion at or below 0, or equal to 20 or 21, the login page is
			// pushed without animation.
			if (Device.OS == TargetPlatform.Android && (App.osVersion <= 0 || App.osVersion == 20 || App.osVersion == 21))
				await page.CurrentPage.Navigation.PushAsync (new LoginPage (), false);
			else
				await page.CurrentPage.Navigation.PushAsync (new LoginPage ());
		}

		async void onSignOutClick (object sender, EventArgs e)
		{
			// Also one-shot; on sign-out it rebuilds the toolbar and reverses the visibility
			// changes made on sign-in.
			MessagingCenter.Subscribe<LogoutPage> (this, "GALVOVEL.Session.Signout", (senderw) => {
				//signout
				setToolbarItems ();
				var page0 = (ShipmentTracingPage)tabbedPage.Children [0];
				var page1 = (RateQuotePage)tabbedPage.Children [1];
				page0.pickerTrackType.IsVisible = false;
				page1.CustDiscount.IsVisible = true;
				MessagingCenter.Unsubscribe<LogoutPage> (this, "GALVOVEL.Session.Signout");
			}, null);
			await XfPopups.XfPopups.ShowPopup (this, new LogoutPage ());
		}

		/// <summary>
		/// Set to login if no session, and viceversa
		/// </summary>
		public void setToolbarItems ()
		{
			// A session counts as active unless the token is null, empty or "0".
			var isLogin = !(Helpers.Settings.Token == "0" || String.IsNullOrEmpty (Helpers.Settings.Token));
			if (ToolbarItems.Count > 0) {
				if (isLogin) {
					ToolbarItems [0].Text = "Sign Out";
					// Both handlers are removed before one is added, so repeated calls leave
					// exactly one Clicked handler attached.
					ToolbarItems [0].Clicked -= onSignOutClick;
					ToolbarItems [0].Clicked -= onSignInClick;
					ToolbarItems [0].Clicked += onSignOutClick;
				} else {
					ToolbarItems [0].Text = "Sign In";
					ToolbarItems [0].Clicked -= onSignInClick;
					ToolbarItems [0].Clicked -= onSignOutClick;
					ToolbarItems [0].Clicked += onSignInClick;
				}
			} else {
				var toolbarItem = new ToolbarItem { Text = "Sign In", Order = ToolbarItemOrder.Primary, };
				if (isLogin) {
					toolbarItem.Clicked += onSignOutClick;
					toolbarItem.Text = "Sign Out";
				} else {
					toolbarItem.Clicked += onSignInClick;
				}
				ToolbarItems.Add (toolbarItem);
				ForceLayout ();
			}
		}

		/// <summary>
		/// Set UI login <-> logout when a session times out.
		/// </summary>
		public void onTimeout ()
		{
			// setToolbarItems rereads the token, then the Timeout message lets subscribers reset
			// their own state.
			setToolbarItems ();
			ForceLayout ();
			MessagingCenter.Send (this, "GALVOVEL.Session.Timeout");
		} 

	}
}
