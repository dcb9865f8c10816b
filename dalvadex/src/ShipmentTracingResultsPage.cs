/*
 * Builds a scrollable page of tracking results for a list of shipments. Each shipment gets a
 * details block with a collapsible long status, then an extras block with billing parties (only
 * when a token is set) and its status history. ToggleStatus relies on the child order built in the
 * constructor, and each party tap carries its shipment number to ShowPartyInfo. The buttons at the
 * bottom either clear the tracing page in the first tab and pop to root, or reveal an email entry.
 * Its SEND button posts the trace ID to the tracing email service and shows a toast with the
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;

using Xamarin.Forms;

using dalvadex.Helpers;
using dalvadex.Objects.Shipments;
using dalvadex.Common;
using Plugin.Toasts;
using Newtonsoft.Json;

namespace dalvadex
{
	public class ShipmentTracingResultsPage : ContentPage
	{
        /// <summary>
        /// Holds, in page order, each shipment's results block and extras block, then the button
        /// block. ShowEmailSection compares its height with the screen height.
        /// </summary>
        public StackLayout layout;
        public StackLayout EmailSection;
        public Elements.RLEntry EmailField;
        public ScrollView scrollView;
        /// <summary>
        /// Sent by SendEmail wrapped in square brackets as the traceIDs parameter.
        /// </summary>
        public string trackID;
        string proNum;

		public ShipmentTracingResultsPage (List<Shipment> shipments, string traceID)
		{
            trackID = traceID;
            layout = new StackLayout { BackgroundColor = ColorRef.RLBackGray, Padding = PaddingRef.TinyTop, Spacing = 1 };
            var resultsLayout = new StackLayout { Padding = PaddingRef.Default, VerticalOptions = LayoutOptions.Start, BackgroundColor = Color.White, Spacing = 1 };
            // Goes into the first results block only, so the header appears once, above the first
            // shipment.
            resultsLayout.Children.Add(new ContentView { Padding = PaddingRef.NoTop, Content = new Elements.GALVOVELHeaderLabel { Text = "Tracking Results", TextColor = ColorRef.RLBlueGray, FontSize = FontRef.VeryLargeHeader, FontFamily = FontRef.HeaderLabelFont, StyleId = FontRef.HeaderLabelFont } });
            for (int i = 0; i < shipments.Count; i++)
			{
                // Overwritten on each pass, so after the loop it holds the number of the last
                // shipment. ShowPartyInfo passes on the number its party's tap carries instead.
                proNum = shipments[i].ShipmentNumber;
                // Each shipment after the first gets a block of its own, below the previous one's extras.
                if (i > 0)
                    resultsLayout = new StackLayout { Padding = PaddingRef.Default, VerticalOptions = LayoutOptions.Start, BackgroundColor = Color.White, Spacing = 1 };
                resultsLayout.Children.Add(new Elements.DetailItem("Pro #:", shipments[i].ShipmentNumber, ColorRef.RLBlueGray, FontRef.LargeHeader) { Padding = PaddingRef.Default, Valuelbl = { FontAttributes = FontAttributes.Bold } });
                // ToggleStatus reads Children[2] of this item as the arrow image, so the image
                // added next has to land at that index.
                Elements.DetailItem status = new Elements.DetailItem("Status:", shipments[i].ShortStatus, Color.White, FontRef.LargeHeader) { Padding = PaddingRef.None, BackgroundColor = ColorRef.RLBlueGray, Namelbl = { MinimumWidthRequest = 70 }, Valuelbl = { FontAttributes = FontAttributes.Bold } };
                status.Children.Add(new Image { Source = "icon_collapseDown", HorizontalOptions = LayoutOptions.End });
                TapGestureRecognizer tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => { ToggleStatus(s, e); };
                status.GestureRecognizers.Add(tap);
                // Index 1 of longStatusLayout. ToggleStatus shows and hides index 1 and index 2
                // together, so the order of the three Adds below must stay as it is.
                ContentView alwaysHidden = new ContentView { BackgroundColor = Color.White, Padding = new Thickness(0, 1, 0, 0), IsVisible = false };
                StackLayout longStat = new StackLayout { Padding = PaddingRef.Top, BackgroundColor = ColorRef.RLBlueGray, IsVisible = false };
                longStat.Children.Add(new Label { TextColor = Color.White, Text = shipments[i].LongStatus });
                StackLayout longStatusLayout = new StackLayout { Padding = PaddingRef.Default, BackgroundColor = ColorRef.RLBlueGray, Spacing = 0 };
                longStatusLayout.Children.Add(status);
                longStatusLayout.Children.Add(alwaysHidden);
                longStatusLayout.Children.Add(longStat);
                resultsLayout.Children.Add(longStatusLayout);
				// The type match is case-insensitive through ToLower. SingleOrDefault throws if a
				// shipment has more than one BOL reference. With none, an empty ReferenceNumber
				// supplies the Number shown.
				Elements.DetailItem bolItem = new Elements.DetailItem("BOL #:", (shipments[i].ReferenceNumbers.SingleOrDefault(num => num.Type.ToLower() == "bol") ?? new ReferenceNumber()).Number) { Padding = PaddingRef.NoBottom };
				// The row is hidden when the BOL number is null or empty.
				bolItem.IsVisible = !string.IsNullOrEmpty(bolItem.Valuelbl.Text);
				resultsLayout.Children.Add(bolItem);
                Elements.DetailItem pickupDate = new Elements.DetailItem("Pickup Date:", (shipments[i].ShipmentDates.SingleOrDefault(date => date.Type.ToLower() == "pickup date") ?? new ShipmentDate()).Date);
                // With the BOL row hidden, pickup date takes over its NoBottom padding, so the
                // spacing under the status block stays the same.
                if (!bolItem.IsVisible)
                {
                    pickupDate.Padding = PaddingRef.NoBottom;
                }
				resultsLayout.Children.Add(pickupDate);
                resultsLayout.Children.Add(new Elements.DetailItem("Pieces:", shipments[i].Piece) { Padding = PaddingRef.LeftRight });
                resultsLayout.Children.Add(new Elements.DetailItem("Weight:", shipments[i].Weight) { Padding = PaddingRef.LeftRight });
                // Maps service level codes to display text, e.g. "GSDSAM" becomes "Guaranteed By
                // Noon". A null or empty level shows as Standard. A code not listed leaves sls
                // empty, so the row shows a blank value.
                string sls = "";
                if (string.IsNullOrEmpty(shipments[i].ServiceLevel))
                {
                    sls = "Standard";
                }
                else
                {
                    switch (shipments[i].ServiceLevel)
                    {
                        case "STD":
                            sls = "Standard";
                            break;
                        case "GSDS":
                            sls = "Guaranteed";
                            break;
                        case "GSDSAM":
                            sls = "Guaranteed By Noon";
                            break;
                        case "GSDSHW":
                            sls = "Guaranteed Hourly Window";
                            break;
                        case "EXPD":
                            sls = "Expedited";
                            break;
                    }
                }
                resultsLayout.Children.Add(new Elements.DetailItem("Service Level:", sls) { Padding = PaddingRef.LeftRight });
				// The first pass adds the layout that holds the header; each later pass adds its own.
				layout.Children.Add(resultsLayout);

                StackLayout extrasLayout = new StackLayout
                {
                    Padding = PaddingRef.LeftRight,
                    Spacing = 1,
                };

				// Billing parties are shown only when Settings.Token is neither "0" nor empty.
				if (Settings.Token != "0" && !string.IsNullOrEmpty(Settings.Token))
				{
					extrasLayout.Children.Add(new Elements.RLFormHeader("BILLING PARTIES"));

					for (int partyCount = 0; partyCount < shipments[i].Parties.Length; partyCount++)
					{
						if (!string.IsNullOrEmpty(shipments[i].Parties[partyCount].Name))
						{
							// Rewrites Type on the shipment's own Party object, e.g. "SHIPPER"
							// becomes "Shipper". That object is also what the tap later hands to
							// PartyPage. An empty Type would throw at Substring(0, 1).
							shipments[i].Parties[partyCount].Type = shipments[i].Parties[partyCount].Type.Substring(0, 1).ToUpper() + shipments[i].Parties[partyCount].Type.Substring(1).ToLower();
							// The name is HTML-decoded, and the second line reads "City, State"
							// from the primary address.
							Elements.StatusItem partyItem = new Elements.StatusItem(shipments[i].Parties[partyCount].Type, "", WebUtility.HtmlDecode(shipments[i].Parties[partyCount].Name), shipments[i].Parties[partyCount].PrimaryAddress.City + ", " + shipments[i].Parties[partyCount].PrimaryAddress.State);
                            partyItem.Children.Add(new Image { Source = "icon_swipe_lft.png" });
							partyItem.Data = shipments[i].Parties[partyCount];
							// CommandParameter carries this shipment's number, which ShowPartyInfo
							// reads back from TappedEventArgs.Parameter.
							TapGestureRecognizer tgr = new TapGestureRecognizer { CommandParameter = shipments[i].ShipmentNumber };
							tgr.Tapped += (s, e) => { this.ShowPartyInfo(s, e); };
							partyItem.GestureRecognizers.Add(tgr);
							extrasLayout.Children.Add(partyItem);

							// A spacer follows every party except the one at the last index.
							if (partyCount < shipments[i].Parties.Length - 1)
							{
								extrasLayout.Children.Add(new ContentView { Padding = PaddingRef.Bottom });
							}
						}
						else if (partyCount == shipments[i].Parties.Length - 1 && extrasLayout.Children.Count > 1)
						{
							// A party with no name is not shown. When it is the last party, the
							// spacer that follows the last party shown goes too; the header stays.
							extrasLayout.Children.RemoveAt(extrasLayout.Children.Count - 1);
						}
					}
				}

				extrasLayout.Children.Add(new Elements.RLFormHeader("HISTORY"));
				for (int j = 0; j < shipments[i].StatusHistory.Length; j++)
				{
					Status status1 = shipments[i].StatusHistory[j];
					// Splits the description at its first space. For example, "Delivered at dock"
					// gives title "Delivered" and extra "at dock". Text with no space becomes the
					// whole title, with an empty extra.
					int breakPoint = status1.Description.IndexOf(" ");
					string statusDesc = "";
					string extraDesc = "";
					if (breakPoint > -1)
					{
						statusDesc = status1.Description.Substring(0, breakPoint);
						extraDesc = status1.Description.Substring(breakPoint + 1, status1.Description.Length - breakPoint - 1);
					}
					else
					{
						statusDesc = status1.Description;
					}
					Elements.StatusItemGrid historyItem = new Elements.StatusItemGrid(status1.Date, status1.Time, statusDesc, extraDesc);
					// The last history entry is highlighted with a blue-gray background and white
					// text.
					if (j == shipments[i].StatusHistory.Length - 1)
					{
						historyItem.BackgroundColor = ColorRef.RLBlueGray;
						historyItem.Datelbl.TextColor = Color.White;
						historyItem.Timelbl.TextColor = Color.White;
						historyItem.Titlelbl.TextColor = Color.White;
						historyItem.Historylbl.TextColor = Color.White;
					}
					extrasLayout.Children.Add(historyItem);
				}

                layout.Children.Add(extrasLayout);
            }


            var buttonLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = PaddingRef.Default,
                Spacing = 10
            };

            var trackAnotherButton = new Button { Text = "TRACK ANOTHER SHIPMENT" };
            trackAnotherButton.Clicked += this.GetAnother;
			buttonLayout.Children.Add(trackAnotherButton);
			var emailButton = new Button { Text = "EMAIL", HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = ColorRef.RLBlueGray };
			emailButton.Clicked += this.ShowEmailSection;
			StackLayout emailButtonLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions= LayoutOptions.FillAndExpand, Padding = PaddingRef.None, Children = { emailButton } };
			buttonLayout.Children.Add(emailButtonLayout);
			EmailField = new Elements.RLEntry { Placeholder = "Email Address", HorizontalOptions = LayoutOptions.FillAndExpand };
			EmailField.Keyboard = Keyboard.Email;
			Button sendEmail = new Button { Text = "SEND", HorizontalOptions = LayoutOptions.End };
			sendEmail.Clicked += this.SendEmail;
            // Stays hidden until the EMAIL button toggles it through ShowEmailSection.
            EmailSection = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = PaddingRef.TopBottom, IsVisible = false, Children = { EmailField, sendEmail } };
			buttonLayout.Children.Add(EmailSection);
			layout.Children.Add(buttonLayout);

            scrollView = new ScrollView()
            {
                Content = layout,
            };
			Content = scrollView;
        }

		/// <summary>
		/// The sender is the status row; its parent is the longStatusLayout built in the
		/// constructor. Whether index 1 is visible decides the direction. Collapsing removes the
		/// padding, hides indexes 1 and 2 and shows the down arrow. Expanding adds bottom padding,
		/// shows both and switches to the up arrow.
		/// </summary>
		void ToggleStatus(object sender, EventArgs e)
		{
			Elements.DetailItem item = sender as Elements.DetailItem;
			Image expandCollapse = item.Children[2] as Image;
			StackLayout parentLayout = item.Parent as StackLayout;

			if (parentLayout.Children[1].IsVisible)
			{
				item.Padding = PaddingRef.None;
				parentLayout.Children[1].IsVisible = false;
				parentLayout.Children[2].IsVisible = false;
				expandCollapse.Source = "icon_collapseDown";
			}
			else
			{
				item.Padding = PaddingRef.Bottom;
				parentLayout.Children[1].IsVisible = true;
				parentLayout.Children[2].IsVisible = true;
				expandCollapse.Source = "icon_collapseUp";
			}
		}

        /// <summary>
        /// Data was set to the Party in the constructor, and the tap parameter is the shipment
        /// number of that party's block.
        /// </summary>
        async void ShowPartyInfo(object sender, EventArgs e)
        {
            Party party = (sender as Elements.StatusItem).Data as Party;
            await Navigation.PushAsync(new PartyPage(party, (string)((TappedEventArgs)e).Parameter));
        }

		/// <summary>
		/// Casts the main page to MainPageCS and its first tab to ShipmentTracingPage, then clears
		/// that page before popping back to root.
		/// </summary>
		async void GetAnother(object sender, EventArgs e)
		{
			(((App.Current.MainPage as MainPageCS).tabbedPage.Children[0]) as ShipmentTracingPage).Clear();
            if (Device.OS == TargetPlatform.Android)
            {
                // On Android, pops with animation only when osVersion is positive and neither 20
                // nor 21. Otherwise the pop is not animated.
                if (App.osVersion > 0 && App.osVersion != 20 && App.osVersion != 21)
                {
                    await Navigation.PopToRootAsync();
                }
                else
                {
                    await Navigation.PopToRootAsync(false);
                }
            }
            else
            {
                await Navigation.PopToRootAsync();
            }
		}

		/// <summary>
		/// Each click flips the entry's visibility.
		/// </summary>
		void ShowEmailSection(object sender, EventArgs e)
        {
			EmailSection.IsVisible = !EmailSection.IsVisible;
			if (EmailSection.IsVisible)
			{
				// Scrolls to the entry only when the content is taller than the screen.
				// ScrollToAsync runs without animation and is not awaited.
				if (layout.Height > App.ScreenSize.Height)
				{
					scrollView.ScrollToAsync(EmailSection, ScrollToPosition.MakeVisible, false);
				}
			}

        }

        /// <summary>
        /// Posts the recipient, an empty message and subject, and the trace ID in brackets, e.g.
        /// trackID "123" is sent as "[123]".
        /// </summary>
        async void SendEmail(object sender, EventArgs e)
        {
			var parameters = new Dictionary<string, string>
			{
				{ "recipient", Util.GetSafeString(EmailField.Text) },
				{ "message", "" },
				{ "subject", "" },
				{ "traceIDs", "[" + trackID + "]" },
			};

			// The stored token goes with the request.
			var results = await Util.DoRESTPost(parameters, Util.envURL + "Service/ShipmentTracing.svc/Email/", Settings.Token);
			// A null response shows nothing and leaves the entry as typed.
			if (results != null)
			{
				var resultsWrapper = JsonConvert.DeserializeObject<Objects.Shared.ResultObject>(results.ToString());
				// Level 0 counts as success: the entry is cleared and a success toast shows for
				// two seconds. Any other level shows an error toast. Both cases toast only on
				// Android or iOS.
				if (resultsWrapper.Result.Level == 0)
				{
					var notificator = DependencyService.Get<IToastNotificator>();
					EmailField.Text = "";
					if (Device.OS == TargetPlatform.Android) {
						await notificator.Notify(ToastNotificationType.Custom, "Success", "Email Sent", TimeSpan.FromSeconds(2), Elements.CustomRendered.GALVOVELToastTypes.Success, true);
					} else if (Device.OS == TargetPlatform.iOS) {
						await notificator.Notify(ToastNotificationType.Success, "Success", "Email Sent", TimeSpan.FromSeconds(2));
					}
				}
				else
				{
					var notificator = DependencyService.Get<IToastNotificator>();
					if (Device.OS == TargetPlatform.Android)
					{
						await notificator.Notify(ToastNotificationType.Custom, "Error", "Error Sending Email", TimeSpan.FromSeconds(2), Elements.CustomRendered.GALVOVELToastTypes.Error, true);
					}
					else if (Device.OS == TargetPlatform.iOS)
					{
						await notificator.Notify(ToastNotificationType.Warning, "Error", "Error Sending Email", TimeSpan.FromSeconds(2));
					}
				}
			}
        }
	}
}
