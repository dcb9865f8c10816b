/*
 * Builds a scrollable results screen for one rate quote and lets the user pick a service level,
 * schedule a pickup from it, email the quote or start over. The constructor lays out the origin
 * and destination details, the charge breakdown, the service levels, a net-charge summary, action
 * buttons and notes, all from the supplied result. The Amount field ties these together: it starts
 * as the last charge's amount, the service-level prices are shown relative to it, and each
 * selection replaces it and refreshes the net-charge label. Pickup scheduling and email both read
 * the selected level back from the radio circles, falling back to "STD" when none is checked.
 * Scheduling clears the rate-quote tab, fills the pickup tab with the result, switches tabs and
 * pops to the navigation root.
 */
using System;
using System.Collections.Generic;
using Plugin.Connectivity;
using Plugin.Toasts;
using Xamarin.Forms;
using dalvadex.Common;
using dalvadex.Elements;
using dalvadex.Elements.CustomRendered;
using dalvadex.Helpers;
using dalvadex.Objects;
using dalvadex.Objects.RateQuote;
using dalvadex.Objects.Shared;
using Newtonsoft.Json;

namespace dalvadex
{
    public class RateQuoteResultsPage : ContentPage
    {
        // Layout
        public StackLayout layout, Origin, Destination;

        /// <summary>
        /// On narrow screens these toggle which of the Origin and Destination panels is visible; on
        /// wide screens they are created but never added to the page.
        /// </summary>
        public Button OrgBtn, DestBtn;

        /// <summary>
        /// Holds only SvcLvlItem children; SvcLvlSelect, SchedulePickup and SendEmail cast each
        /// child to SvcLvlItem when they scan it.
        /// </summary>
        public StackLayout SvcLvls;
        /// <summary>
        /// Summary row whose amount label SvcLvlSelect rewrites whenever a service level is chosen.
        /// </summary>
        public StatusItem NetCharge;
        /// <summary>
        /// Net charge of the current selection: set first from the last charge in the breakdown,
        /// then replaced by the tapped level's NetCharge.
        /// </summary>
        public decimal Amount;

        /// <summary>
        /// Every charge except the last; starts hidden and is toggled by tapping the last charge's
        /// row.
        /// </summary>
        public StackLayout CostSection;
        /// <summary>
        /// Email entry and Send button, hidden until the EMAIL button toggles it on.
        /// </summary>
        public StackLayout EmailSection;
        public RLEntry EmailField;

        /// <summary>
        /// Kept as a field so ShowEmailSection can scroll to the email section after it appears.
        /// </summary>
        public ScrollView scrollView;

        // Parameters
        public string ActivityID;
        /// <summary>
        /// Kept so SchedulePickup can pass the whole result to the pickup page.
        /// </summary>
        RateQuoteResult RQResult;

        /// <summary>
        /// The result must already hold origin, destination, both service centers, and non-null
        /// Charges, ServiceLevels and Messages lists, because the constructor reads them all
        /// without checks.
        /// </summary>
        public RateQuoteResultsPage(RateQuoteResult rqResult, string RQID)
        {
            // Pass data to next screen
            ActivityID = RQID;
            // ActivityID is sent with the email request and RQResult is used when scheduling a
            // pickup.
            RQResult = rqResult;

            // Content StackLayout
            layout = new StackLayout() { BackgroundColor = ColorRef.RLBackGray, VerticalOptions = LayoutOptions.Start, Padding = PaddingRef.TinyTop, Spacing = 1 };

            // White card holding the title, the origin/destination headers and the two location
            // panels.
            StackLayout i = new StackLayout() { Padding = PaddingRef.Default, BackgroundColor = Color.White };

            // RQ Label
            i.Children.Add(
                new ContentView()
                {
                    Padding = PaddingRef.LeftRight,
                    Content = new GALVOVELHeaderLabel()
                    {
                        Text = "Rate Quote Results",
                        TextColor = ColorRef.RLBlueGray,
                        FontSize = FontRef.VeryLargeHeader,
                        FontFamily = FontRef.HeaderLabelFont,
                        StyleId = FontRef.HeaderLabelFont
                    }
                });

            // Orig and Dest Btns
            OrgBtn = new Button() { Text = "ORIGIN", HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = ColorRef.RLBlueGray, TextColor = Color.White, BorderColor = ColorRef.RLBlueGray, BorderWidth = 2, BorderRadius = 0 };
            // Origin starts selected (filled background, white text) and destination unselected,
            // matching the initial visibility set further down.
            DestBtn = new Button() { Text = "DESTINATION", HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.White, TextColor = ColorRef.RLBlueGray, BorderColor = ColorRef.RLBlueGray, BorderWidth = 2, BorderRadius = 0 };

            // Create Headers

            StackLayout OrgDestHeader = new StackLayout() { Orientation = StackOrientation.Horizontal, Padding = PaddingRef.Top, BackgroundColor = Color.White, Spacing = 0 };
            // Wider than 700 units shows both panels at once with static headers; anything
            // narrower shows one panel at a time behind the two toggle buttons.
            if (App.ScreenSize.Width > 700)
            {
                OrgDestHeader.Children.Add(
                    new Label()
                    {
                        Text = "ORIGIN",
                        FontSize = FontRef.BiggerHeader,
                        TextColor = ColorRef.RLBlueGray,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        FontAttributes = FontAttributes.Bold,
                        Margin = PaddingRef.LeftRight,
                        WidthRequest = App.ScreenSize.Width / 2
                    });
                OrgDestHeader.Children.Add(
                    new Label()
                    {
                        Text = "DESTINATION",
                        FontSize = FontRef.BiggerHeader,
                        TextColor = ColorRef.RLBlueGray,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        FontAttributes = FontAttributes.Bold,
                        Margin = PaddingRef.LeftRight,
                        WidthRequest = App.ScreenSize.Width / 2
                    });
            }
            else
            {
                // Narrow layout: the buttons act as tabs, wired to OrgDestBtnClick below.
                OrgDestHeader.Children.Add(OrgBtn);
                OrgDestHeader.Children.Add(DestBtn);
            }

            // Each panel is given half the screen width so the two can sit side by side in the
            // wide layout.
            i.Children.Add(OrgDestHeader);

            // Origin
            Origin = new StackLayout() { Padding = PaddingRef.Default, BackgroundColor = Color.White, WidthRequest = App.ScreenSize.Width / 2, Spacing = 1 };

            // Origin panel: postal code, city and state, then service center phone, location and
            // code, then its street address.
            Origin.Children.Add(
                new Label()
                {
                    Text = rqResult.GALVOVELRateQuote.Origin.ZipOrPostalCode,
                    FontSize = FontRef.BigHeader,
                    TextColor = ColorRef.RLBlueGray,
                    FontAttributes = FontAttributes.Bold
                });
            Origin.Children.Add(
                new Label()
                {
                    Text = rqResult.GALVOVELRateQuote.Origin.City + ", " + rqResult.GALVOVELRateQuote.Origin.StateOrProvince,
                    FontAttributes = FontAttributes.Bold
                });
            // Empty padded StackLayouts act as vertical spacers between the groups of labels.
            Origin.Children.Add(new StackLayout() { Padding = PaddingRef.Bottom });

            Origin.Children.Add(
                new Label()
                {
                    Text = "Origin Service Center:",
                    FontAttributes = FontAttributes.Bold
                });
            Origin.Children.Add(
                new Label()
                {
                    Text = "Phone: " + rqResult.GALVOVELRateQuote.OriginServiceCenter.Phone
                });
            Origin.Children.Add(
                new Label()
                {
                    Text = rqResult.GALVOVELRateQuote.OriginServiceCenter.Location + " (" + rqResult.GALVOVELRateQuote.OriginServiceCenter.Code + ")"
                });
            Origin.Children.Add(new StackLayout() { Padding = PaddingRef.Bottom });

            Origin.Children.Add(
                new Label()
                {
                    Text = "Service Center Address:",
                });
            Origin.Children.Add(
                new Label()
                {
                    Text = rqResult.GALVOVELRateQuote.OriginServiceCenter.Address1,
                });
            // The second address line is shown only when it has text, so a blank line never
            // appears.
            if (!string.IsNullOrEmpty(rqResult.GALVOVELRateQuote.OriginServiceCenter.Address2))
            {
                Origin.Children.Add(
                    new Label()
                    {
                        Text = rqResult.GALVOVELRateQuote.OriginServiceCenter.Address2,
                    });
            }
            Origin.Children.Add(
                new Label()
                {
                    Text = rqResult.GALVOVELRateQuote.OriginServiceCenter.Location + " " + rqResult.GALVOVELRateQuote.OriginServiceCenter.ZipCode,
                });

            // Destination

            Destination = new StackLayout() { BackgroundColor = Color.White, Padding = PaddingRef.Default, WidthRequest = App.ScreenSize.Width / 2, Spacing = 1 };

            Destination.Children.Add(
                new Label()
                {
                    Text = rqResult.GALVOVELRateQuote.Destination.ZipOrPostalCode,
                    FontSize = FontRef.BigHeader,
                    TextColor = ColorRef.RLBlueGray,
                    FontAttributes = FontAttributes.Bold
                });
            Destination.Children.Add(new Label() { Text = rqResult.GALVOVELRateQuote.Destination.City + ", " + rqResult.GALVOVELRateQuote.Destination.StateOrProvince, FontAttributes = FontAttributes.Bold });
            Destination.Children.Add(new StackLayout() { Padding = PaddingRef.Bottom });

            Destination.Children.Add(
                new Label()
                {
                    Text = "Destination Service Center:",
                    FontAttributes = FontAttributes.Bold
                });
            Destination.Children.Add(new Label() { Text = "Phone: " + rqResult.GALVOVELRateQuote.DestinationServiceCenter.Phone });
            Destination.Children.Add(
                new Label()
                {
                    Text = rqResult.GALVOVELRateQuote.DestinationServiceCenter.Location + " (" + rqResult.GALVOVELRateQuote.DestinationServiceCenter.Code + ")"
                });
            Destination.Children.Add(new StackLayout() { Padding = PaddingRef.Bottom });

            Destination.Children.Add(
                new Label()
                {
                    Text = "Service Center Address:",
                });
            Destination.Children.Add(
                new Label()
                {
                    Text = rqResult.GALVOVELRateQuote.DestinationServiceCenter.Address1,
                });
            if (!string.IsNullOrEmpty(rqResult.GALVOVELRateQuote.DestinationServiceCenter.Address2))
            {
                Destination.Children.Add(
                    new Label()
                    {
                        Text = rqResult.GALVOVELRateQuote.DestinationServiceCenter.Address2,
                    });
            }
            Destination.Children.Add(
                new Label()
                {
                    Text = rqResult.GALVOVELRateQuote.DestinationServiceCenter.Location + " " + rqResult.GALVOVELRateQuote.DestinationServiceCenter.ZipCode,
                });

            // Same width test as the header, so the headers and panels always use the same layout.
            if (App.ScreenSize.Width > 700)
            {
                i.Children.Add(new StackLayout() { Orientation = StackOrientation.Horizontal, Padding = PaddingRef.None, Children = { Origin, Destination } });
            }
            else
            {
                // Both buttons share one handler, which tells them apart by the sender.
                OrgBtn.Clicked += OrgDestBtnClick;
                DestBtn.Clicked += OrgDestBtnClick;

                // Origin is shown first to match OrgBtn's selected styling.
                Destination.IsVisible = false;
                i.Children.Add(Origin);
                i.Children.Add(Destination);
            }

            layout.Children.Add(i);

            // Costs
            StackLayout SubLayout = new StackLayout() { Padding = PaddingRef.LeftRight, Spacing = 1 };

            // Cost block order: header, the hidden breakdown, then the last charge as the summary
            // row, so an expanded breakdown appears above that row.
            SubLayout.Children.Add(new RLFormHeader("COST"));

            CostSection = new StackLayout() { Padding = PaddingRef.None, Spacing = 1, IsVisible = false };
            SubLayout.Children.Add(CostSection);

            // Every charge but the last goes into the hidden breakdown; the last one becomes the
            // visible, tappable summary row.
            for (int si = 0; si < rqResult.GALVOVELRateQuote.Charges.Count; si++)
            {
                // Rate and weight become the detail text; for weight "500" and rate "25.00" it
                // reads "Weight: 500, Rate: 25.00", and for a blank weight only "Rate: 25.00".
                string rate = rqResult.GALVOVELRateQuote.Charges[si].Rate;
                if (!string.IsNullOrEmpty(rate))
                    rate = "Rate: " + rate;

                string weight = rqResult.GALVOVELRateQuote.Charges[si].Weight;
                if (!string.IsNullOrEmpty(weight)) {

                    string symbol = string.Empty;
                    // For the charge titled "cod fee" the weight value is prefixed with "$".
                    if (rqResult.GALVOVELRateQuote.Charges[si].Title.ToLower() == "cod fee") {
                        symbol = "$";
                    }

                    // The trailing ", " separates weight from rate and is left in place even when
                    // the rate is empty.
                    weight = "Weight: " + symbol + weight + ", ";

                }    
                    

                // The amount is formatted as currency with two decimals under the current culture,
                // e.g. 125.5 becomes "$125.50" under a US culture.
                StatusItem item = new StatusItem(rqResult.GALVOVELRateQuote.Charges[si].Amount.ToString("C2"), "", rqResult.GALVOVELRateQuote.Charges[si].Title, weight + rate );

                // Titles are compared in lower case, so capitalization in the result does not
                // matter; the discount row gets a "- " prefix, e.g. "- $40.00".
                if (rqResult.GALVOVELRateQuote.Charges[si].Title.ToLower() == "r+l discount saves this much")
                {
                    item.Datelbl.TextColor = ColorRef.RLBlue;
                    item.Datelbl.Text = "- " + item.Datelbl.Text;
                } 

                if (rqResult.GALVOVELRateQuote.Charges[si].Title.ToLower() == "discounted freight charge")
                {
                    item.Datelbl.TextColor = ColorRef.RLGreen;
                }

                // The last charge is restyled as the summary, labelled "Standard Service", and its
                // amount seeds Amount for the service-level prices.
                if (si == rqResult.GALVOVELRateQuote.Charges.Count - 1)
                {
                    item.BackgroundColor = ColorRef.RLBlueGray;
                    item.Datelbl.TextColor = Color.White;
                    // Special
                    item.Datelbl.FontSize = FontRef.LargeHeader;
                    item.Timelbl.TextColor = Color.White;
                    item.Titlelbl.TextColor = Color.White;
                    item.Historylbl.TextColor = Color.White;
                    item.Historylbl.Text = "Standard Service";
                    item.LeftLayout.Children.Add(item.Historylbl);
                    Amount = rqResult.GALVOVELRateQuote.Charges[si].Amount;

                    // Tapping the summary row shows or hides the breakdown; ShowCostSection
                    // receives the row itself as sender.
                    TapGestureRecognizer expand = new TapGestureRecognizer();
                    expand.Tapped += (s, e) =>
                    {
                        ShowCostSection(s, e);
                    };
                    item.GestureRecognizers.Add(expand);

                    // The arrow image must stay the row's last child, since ShowCostSection finds
                    // it by position to flip the icon.
                    item.Children.Add(new Image { Source = "icon_collapseDown" });

                    SubLayout.Children.Add(item);
                }
                else
                {
                    // With an empty Charges list no summary row is built and Amount stays 0.
                    CostSection.Children.Add(item);
                }

            }

            SubLayout.Children.Add(new RLFormHeader("SELECT A SERVICE LEVEL"));

            // A single recognizer is shared by every service-level row and its radio circle, so
            // SvcLvlSelect must work out which row was hit from the sender.
            TapGestureRecognizer selectSvcLvl = new TapGestureRecognizer();
            selectSvcLvl.Tapped += (s, e) =>
            {
                SvcLvlSelect(s, e);
            };

            SvcLvls = new StackLayout() { Padding = PaddingRef.None };
            for (int si = 0; si < rqResult.GALVOVELRateQuote.ServiceLevels.Count; si++)
            {
                // Each row keeps its NetCharge and Code so selection and pickup scheduling can
                // read them back later.
                SvcLvlItem item = new SvcLvlItem(rqResult.GALVOVELRateQuote.ServiceLevels[si].Title, "Service Days: " + rqResult.GALVOVELRateQuote.ServiceLevels[si].ServiceDays + " Quote #: " + rqResult.GALVOVELRateQuote.ServiceLevels[si].QuoteNumber, "")
                {
                    Amount = rqResult.GALVOVELRateQuote.ServiceLevels[si].NetCharge,
                    Code = rqResult.GALVOVELRateQuote.ServiceLevels[si].Code
                };
                item.GestureRecognizers.Add(selectSvcLvl);

                // Registered on the circle as well, so a tap on the circle itself selects the row.
                item.RadioCircle.GestureRecognizers.Add(selectSvcLvl);

                // The first level starts checked and reads "In Price" whatever its amount; later
                // rows show their difference from Amount.
                if (si == 0)
                {
                    item.RadioCircle.Checked = true;
                    item.Price.Text = "In Price";
                }
                else
                {
                    // With Amount 100 and a level NetCharge of 130 this shows "+ $30.00"; a
                    // cheaper level shows "+ " before a negative amount.
                    item.Price.Text = "+ " + (item.Amount - Amount).ToString("C2");
                }

                SvcLvls.Children.Add(item);
            }

            SubLayout.Children.Add(SvcLvls);

            layout.Children.Add(SubLayout);

            // Starts showing the last charge's amount, which may differ from the first level's
            // NetCharge until the user taps a level.
            NetCharge = new StatusItem(Amount.ToString("C2"), "", "Net Charges", "") { Padding = PaddingRef.BigLeftBigRight };
            NetCharge.Titlelbl.FontSize = FontRef.BiggerHeader;
            NetCharge.Datelbl.TextColor = ColorRef.RLGreen;
            NetCharge.Datelbl.FontAttributes = FontAttributes.Bold;
            NetCharge.Datelbl.FontSize = FontRef.LargerHeader;

            // Wrapped in a padded StackLayout to space the summary from the cost block above.
            layout.Children.Add(new StackLayout() { Padding = PaddingRef.Top, Children = { NetCharge } });

            // Schedule Pickup btn
            StackLayout SubLayout2 = new StackLayout() { Padding = PaddingRef.Default, Spacing = 10, BackgroundColor = Color.White };

            // Actions: schedule a pickup, get another quote, and an email toggle that reveals the
            // entry and Send button.
            Button PickupBtn = new Button()
            {
                Text = "SCHEDULE PICKUP"
            };
            PickupBtn.Clicked += SchedulePickup;
            SubLayout2.Children.Add(PickupBtn);

            // Get Another
            Button GetAnotherBtn = new Button() { Text = "GET ANOTHER QUOTE", BackgroundColor = ColorRef.RLBlueGray };
            GetAnotherBtn.Clicked += GetAnother;
            SubLayout2.Children.Add(GetAnotherBtn);

            Button EmailBtn = new Button() { Text = "EMAIL", HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = ColorRef.RLBlueGray };
            // ShowEmailSection toggles the section on each press rather than only opening it.
            EmailBtn.Clicked += ShowEmailSection;
            StackLayout SubLayoutEmailBtn = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = PaddingRef.None, Children = { EmailBtn } };

            SubLayout2.Children.Add(SubLayoutEmailBtn);

            // Email keyboard layout only; the address is not validated here before SendEmail posts
            // it.
            EmailField = new RLEntry() { Placeholder = "Email Address", HorizontalOptions = LayoutOptions.FillAndExpand };
            EmailField.Keyboard = Keyboard.Email;
            Button EmailSendBtn = new Button() { Text = "Send", HorizontalOptions = LayoutOptions.End };
            EmailSendBtn.Clicked += SendEmail;

            // Hidden at first; shown and hidden by the EMAIL button.
            EmailSection = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = PaddingRef.TopBottom, IsVisible = false, Children = { EmailField, EmailSendBtn } };

            SubLayout2.Children.Add(EmailSection);

            StackLayout Notes = new StackLayout() { Padding = PaddingRef.Default };

            Notes.Children.Add(new Label() { Text = "* All amounts are in USD." });
            Notes.Children.Add(new Label() { Text = "* Based on standard service." });
            Notes.Children.Add(new Label() { Text = "** Regular business hours are 9:00 AM - 5:00 PM Mon - Fri. One hour window required." });

            // Three fixed notes come first, then one label for each message in the quote result,
            // in order.
            for (int si = 0; si < rqResult.GALVOVELRateQuote.Messages.Count; si++)
            {
                Notes.Children.Add(new Label() { Text = rqResult.GALVOVELRateQuote.Messages[si].Text }); 
            }

                SubLayout2.Children.Add(Notes);

            layout.Children.Add(SubLayout2);

            // Everything goes in a ScrollView because the page can be taller than the screen.
            scrollView = new ScrollView();
            scrollView.Content = layout;

            Content = scrollView;
        }

        /// <summary>
        /// Switches the narrow-layout panels; a tap on the button already selected changes nothing
        /// because of the visibility checks.
        /// </summary>
        private void OrgDestBtnClick(object sender, EventArgs e)
        {
            // Any sender that is not OrgBtn is treated as DestBtn.
            if (sender == OrgBtn)
            {
                if (!Origin.IsVisible)
                {
                    Origin.IsVisible = true;
                    Destination.IsVisible = false;

                    OrgBtn.TextColor = Color.White;
                    OrgBtn.BackgroundColor = ColorRef.RLBlueGray;
                    DestBtn.TextColor = ColorRef.RLBlueGray;
                    DestBtn.BackgroundColor = Color.White;
                }
            }
            else
            {
                if (!Destination.IsVisible)
                {
                    Origin.IsVisible = false;
                    Destination.IsVisible = true;

                    OrgBtn.TextColor = ColorRef.RLBlueGray;
                    OrgBtn.BackgroundColor = Color.White;
                    DestBtn.TextColor =  Color.White;
                    DestBtn.BackgroundColor = ColorRef.RLBlueGray;
                }
            }
        }

        /// <summary>
        /// Called by the shared tap recognizer with either a row or its radio circle as sender.
        /// </summary>
        void SvcLvlSelect(object sender, EventArgs e)
        {
			SvcLvlItem item;

			// A tapped circle is mapped to its row through Parent, so the circle must be a direct
			// child of the SvcLvlItem.
			if (sender is RLRadioCircle) {
				item = (sender as RLRadioCircle).Parent as SvcLvlItem;
			} else {
				item = sender as SvcLvlItem;
			}

            // The chosen level's NetCharge becomes the net charge shown at the bottom.
            Amount = item.Amount;
            NetCharge.Datelbl.Text = Amount.ToString("C2");

            // Each row is re-labelled against the new Amount: with Amount 130, a 100 row shows "-
            // $30.00", a 150 row "+ $20.00", and any row equal to 130 is checked and reads "In
            // Price".
            for (int i = 0; i < SvcLvls.Children.Count; i++)
            {
                SvcLvlItem si = SvcLvls.Children[i] as SvcLvlItem;
                // Because the check is by amount, two levels with the same NetCharge are both
                // checked, and the scans in SchedulePickup and SendEmail then take the later one's
                // Code.
                if (Amount > si.Amount)
                {
                    si.RadioCircle.Checked = false;
                    si.Price.TextColor = ColorRef.RLDarkGray;
                    si.Price.Text = "- " + (Amount - si.Amount).ToString("C2");
                }
                else if (Amount < si.Amount)
                {
                    si.RadioCircle.Checked = false;
                    si.Price.TextColor = ColorRef.RLDarkGray;
                    si.Price.Text = "+ " + (si.Amount - Amount).ToString("C2");
                }
                else
                {
                    si.RadioCircle.Checked = true;
                    si.Price.TextColor = ColorRef.RLGreen;
                    si.Price.Text = "In Price";
                }
            }

        }

        /// <summary>
        /// Expects the app's main page to be a MainPageCS whose tabbed page has the rate-quote form
        /// at index 1 and the pickup form at index 2.
        /// </summary>
        async void SchedulePickup(object sender, EventArgs e)
        {
            // Clear All Data when schedulig new pickup
            MainPageCS tp = Application.Current.MainPage as MainPageCS;

            // "STD" is used when no row is checked; otherwise the last checked row's Code wins.
            string lvl = "STD";
            // Clear all fields
            (tp.tabbedPage.Children[1] as RateQuotePage).Clear(null, null);

            // Every row is scanned with no early exit, so the last checked row sets the level.
            for (int i = 0; i < SvcLvls.Children.Count; i++)
            {
                SvcLvlItem si = SvcLvls.Children[i] as SvcLvlItem;
                if (si.RadioCircle.Checked)
                {
                    lvl = si.Code;
                }
            }

            // Clear runs before Populate so no earlier pickup data is left on the form.
            PickupRequestPage RQPage = tp.tabbedPage.Children[2] as PickupRequestPage;

            // Clear all fields
            RQPage.Clear(null, null);

            // Populate with new data
            RQPage.Populate(RQResult, lvl);

            // The pickup tab is selected before popping, so the user lands on it once this page
            // and the pages above the root are gone.
            tp.tabbedPage.CurrentPage = tp.tabbedPage.Children[2];

            // On Android, when App.osVersion is 0 or less, 20 or 21, the pop is done without
            // animation; every other case uses the animated pop.
            if (Device.OS == TargetPlatform.Android)
            {
                if (App.osVersion <= 0 || App.osVersion == 20 || App.osVersion == 21)
                {
                    await Navigation.PopToRootAsync(false);
                }
                else
                {
                    await Navigation.PopToRootAsync();
                }
            }
            else
            {
                await Navigation.PopToRootAsync();
            }

        }

        /// <summary>
        /// Resets the rate-quote form on tab 1 and pops back to the root, using the same Android
        /// animation rule as SchedulePickup.
        /// </summary>
        async void GetAnother(object sender, EventArgs e)
        {
            // Clear all fields
            MainPageCS tp = Application.Current.MainPage as MainPageCS;
            (tp.tabbedPage.Children[1] as RateQuotePage).Clear(null, null);

            if (Device.OS == TargetPlatform.Android)
            {
                if (App.osVersion <= 0 || App.osVersion == 20 || App.osVersion == 21)
                {
                    await Navigation.PopToRootAsync(false);
                }
                else
                {
                    await Navigation.PopToRootAsync();
                }
            }
            else
            {
                await Navigation.PopToRootAsync();
            }

        }

        /// <summary>
        /// Each press flips the email section's visibility; opening it may also scroll it into
        /// view.
        /// </summary>
        void ShowEmailSection(object sender, EventArgs e)
        {
            EmailSection.IsVisible = !EmailSection.IsVisible;

            if (EmailSection.IsVisible)
            {
                // Scrolls only when the content is taller than the screen; the scroll is started
                // without being awaited and without animation.
                if (layout.Height > App.ScreenSize.Height)
                {
                    scrollView.ScrollToAsync(EmailSection, ScrollToPosition.MakeVisible, false);
                }
            }
        }

        /// <summary>
        /// The sender is the summary row, because the tap recognizer was attached to that
        /// StatusItem.
        /// </summary>
        void ShowCostSection(object sender, EventArgs e)
        {
            CostSection.IsVisible = !CostSection.IsVisible;

            // The icon is updated after the toggle, so an open breakdown shows the up arrow and a
            // closed one the down arrow.
            StatusItem expand = sender as StatusItem;

            (expand.Children[expand.Children.Count - 1] as Image).Source = CostSection.IsVisible ? "icon_collapseUp" : "icon_collapseDown";
        }

        /// <summary>
        /// Posts the quote email request and shows a success or error toast; a null response shows
        /// nothing and leaves the field unchanged.
        /// </summary>
        async void SendEmail(object sender, EventArgs e)
        {
            // Same selection rule as SchedulePickup: "STD" when nothing is checked, otherwise the
            // last checked row's Code.
            string lvl = "STD";

            for (int i = 0; i < SvcLvls.Children.Count; i++)
            {
                SvcLvlItem si = SvcLvls.Children[i] as SvcLvlItem;
                if (si.RadioCircle.Checked)
                {
                    lvl = si.Code;
                }
            }

            // Form values for the email service: the recipient from the entry, empty subject and
            // message, the activity ID given to the constructor, and the selected level code.
            Dictionary<string, string> RQVars = new Dictionary<string, string>();

            RQVars.Add("recipient", Util.GetSafeString(EmailField.Text));
            RQVars.Add("subject", "");
            RQVars.Add("message", "");
            RQVars.Add("activityID", ActivityID);
            RQVars.Add("selectedLevel", lvl);

            // Sent to the RateQuote email endpoint under Util.envURL with the stored settings
            // token.
            string response = await Util.DoRESTPost(RQVars, Util.envURL + "Service/RateQuote.svc/Email/", Settings.Token);

            if (response != null)
            {
                // The reply is read as a ResultObject; Result.Level 0 counts as success and any
                // other level as failure.
                ResultObject result = JsonConvert.DeserializeObject<ResultObject>(response.ToString());

                if (result.Result.Level == 0)
                {
					// On success the field is cleared; iOS uses the built-in success toast and
					// Android a custom one, while other platforms get no toast.
					var notificator = DependencyService.Get<IToastNotificator>();
                    EmailField.Text = "";
                    if (Xamarin.Forms.Device.OS == TargetPlatform.iOS)
                    {
    					await notificator.Notify(ToastNotificationType.Success, "Success", "Email Sent", TimeSpan.FromSeconds(2), null);
                    }
                    else if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
                    {
						await notificator.Notify(ToastNotificationType.Custom, "Success", "Email Sent", TimeSpan.FromSeconds(2), GALVOVELToastTypes.Success);
                    }
                }
                else
                {
					// On failure the entered address is kept so the user can resend; the toast
					// follows the same per-platform rule as on success.
					var notificator = DependencyService.Get<IToastNotificator>();
                    if (Xamarin.Forms.Device.OS == TargetPlatform.iOS)
                    {
						await notificator.Notify(ToastNotificationType.Error, "Error", "Error Sending Email", TimeSpan.FromSeconds(2), null);
                    }
                    else if (Xamarin.Forms.Device.OS == TargetPlatform.Android)
                    {
						await notificator.Notify(ToastNotificationType.Custom, "Error", "Error Sending Email", TimeSpan.FromSeconds(2), GALVOVELToastTypes.Error);
                    }
                }
            }
        }
    }
}
