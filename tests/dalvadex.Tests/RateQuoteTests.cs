/*
 * Drives the rate quote tab: zip codes fill city pickers and check the route, items are added and
 * renumbered, missing fields are listed, and a submit leads to a results page that prices each
 * service level, emails the chosen one and leads back to an empty form. Each test starts a fresh
 * phone and reads state on the main looper or from the printed screen.
 */
using System.Globalization;
using System.Linq;
using Display = Android.Views.Display;
using Plugin.Toasts;
using Xamarin.Forms;
using Xunit;
using dalvadex.Elements;
using dalvadex.Elements.CustomRendered;

namespace dalvadex.Tests
{
    public class RateQuoteTests
    {
        /// <summary>
        /// Amounts are formatted in en-US so the expected text matches the dollar amounts the
        /// results page shows, whatever the machine's culture.
        /// </summary>
        static readonly CultureInfo Dollars = new CultureInfo("en-US");

        /// <summary>
        /// The rate quote page is the second tab.
        /// </summary>
        static RateQuotePage Form => Phone.Main.Run(() => (RateQuotePage)Phone.MainPage.tabbedPage.Children[1]);

        /// <summary>
        /// Null until the results page is the current page, so tests wait on it being non-null.
        /// </summary>
        static RateQuoteResultsPage Results => Phone.Main.Run(() => Phone.MainPage.CurrentPage as RateQuoteResultsPage);

        static void Open()
        {
            Phone.Start();
            Assert.True(Phone.Tap("Rate Quote"));
        }

        static void Zip(RLFormEntry entry, string zip) => Phone.Main.Run(() => entry.Entry.Text = zip);

        /// <summary>
        /// Only a non-empty city list is awaited, not a selection; the destination wait also needs
        /// every dialog closed so no loading popup is left open.
        /// </summary>
        static void Route(string origin, string destination)
        {
            Zip(Form.OriginZip, origin);
            Phone.Until(() => Form.OriginCityState.Picker.Items.Count > 0, "the origin cities");
            Zip(Form.DestinationZip, destination);
            Phone.Until(() => Form.DestinationCityState.Picker.Items.Count > 0 && Android.App.Dialog.Open.Count == 0, "the destination cities");
        }

        static RQItem Item(int index) => Phone.Main.Run(() => (RQItem)Form.ItemsLayout.Children[index]);

        static string[] Names => Phone.Main.Run(() => Form.ItemsLayout.Children.Cast<RQItem>().Select(i => i.Namelbl.Text).ToArray());

        [Fact]
        public void ZipCodesFillTheirCitiesAndCheckTheRoute()
        {
            Open();
            // A Canadian postal code as destination brings the required-documentation notice,
            // which a US destination hides again.
            Route("45241", "K1A 0B1");
            Assert.Equal(new[] { "Cincinnati, OH", "Sharonville, OH" }, Form.OriginCityState.Picker.Items);
            // Of the two cities for 45241 the first is selected.
            Assert.Equal(0, Form.OriginCityState.Picker.SelectedIndex);
            Assert.True(Form.OriginCityState.Picker.IsEnabled);
            Assert.Contains("<Ottawa, ON>", Phone.Screen);
            Assert.Contains("REQUIRED DOCUMENTATION", Phone.Screen);

            Zip(Form.DestinationZip, "30303");
            Phone.Until(() => Phone.Screen.Contains("<Atlanta, GA>"), "the destination city");
            Assert.False(Form.CanadianHeader.IsVisible || Form.CanadianMessages.IsVisible);

            // A zip with no cities gives a popup, an empty city list and a disabled picker; Ok
            // closes the popup before the next entry.
            Zip(Form.OriginZip, "12345");
            Phone.Until(() => Phone.Popup("No cities were found for the zip code provided (12345)."), "the no-cities popup");
            Assert.Empty(Form.OriginCityState.Picker.Items);
            Assert.False(Form.OriginCityState.Picker.IsEnabled);
            Assert.True(Phone.Tap("Ok"));

            // The route check runs on the origin change, and its message is shown in the error
            // list.
            Zip(Form.OriginZip, "99950");
            Phone.Until(() => Phone.Screen.Contains("We do not currently service Ketchikan, AK 99950."), "the route's message");
            Assert.True(Form.ErrorMessages.IsVisible);
        }

        [Fact]
        public void ItemsAreAddedUpToEightAndRenumberedWhenDeleted()
        {
            Open();
            // A lone item has no delete icon.
            Assert.False(Item(0).Delete.IsVisible);
            for (int i = 0; i < 7; i++)
                Assert.True(Phone.Tap("ADD ITEM"));
            Assert.Equal(Enumerable.Range(1, 8).Select(n => "Item " + n), Names);
            Assert.DoesNotContain("[ ADD ITEM ]", Phone.Screen);

            // Deleting the third item renumbers the rest as Item 1 to Item 7 and brings ADD ITEM
            // back.
            Phone.TapView(Item(2).Delete);
            Assert.Equal(Enumerable.Range(1, 7).Select(n => "Item " + n), Names);
            Assert.Contains("[ ADD ITEM ]", Phone.Screen);
            while (Names.Length > 1)
                Phone.TapView(Item(Names.Length - 1).Delete);
            Assert.False(Item(0).Delete.IsVisible);

            // The pieces entry shows only once Overdimensions is checked.
            Assert.DoesNotContain("Pieces:", Phone.Screen);
            Assert.True(Phone.Tap("Overdimensions"));
            Assert.True(Form.OverDimensions.CheckBox.Checked);
            Assert.Contains("Pieces: | [: ]", Phone.Screen);

            // The third child of the Hazmat row carries a tap recognizer that opens the option's
            // own page; the first screen line is skipped before the name and description are
            // compared.
            Phone.TapView(Phone.Main.Run(() => Form.Hazmat.Children[2]));
            Phone.Until(() => Phone.MainPage.CurrentPage is AccessorialPage, "the option's page");
            Assert.StartsWith("Hazmat\nSelect this option if your freight is classified as hazardous.", Phone.Screen.Split('\n', 2)[1]);

            Phone.Until(() => Form.Freezable.IsVisible, "Freezable shown");
        }

        [Fact]
        public void SubmitListsWhatTheFormLacks()
        {
            Open();
            Assert.True(Phone.Tap("SUBMIT"));
            // The errors are read only once SUBMIT is enabled again.
            Phone.Until(() => Form.SubmitBtn.IsEnabled, "SUBMIT usable");
            Assert.Contains("Origin Zipcode is required.\nDestination Zipcode is required.\nItem 1 weight is required.\n", Phone.Screen);

            Zip(Form.OriginZip, "12345");
            Phone.Until(() => Phone.Popup("No cities were found"), "the no-cities popup");
            Assert.True(Phone.Tap("Ok"));
            Zip(Form.DestinationZip, "30303");
            Phone.Until(() => Form.DestinationCityState.Picker.Items.Count > 0, "the destination cities");
            Phone.Main.Run(() => Item(0).ItemWeight.Entry.Text = "500");
            Assert.True(Phone.Tap("Overdimensions"));
            Assert.True(Phone.Tap("SUBMIT"));
            Phone.Until(() => Form.SubmitBtn.IsEnabled, "SUBMIT usable");
            var errors = Phone.Main.Run(() => Form.ErrorMessages.Children.Cast<Label>().Select(l => l.Text).ToArray());
            // The two messages are compared as exact texts, spaces included.
            Assert.Equal(new[] { "Origin City / State  is required.", "Overdimension Pieces is required." }, errors);
        }

        static void SubmitQuote(string weight)
        {
            Open();
            Route("45241", "30303");
            Phone.Main.Run(() => Item(0).ItemWeight.Entry.Text = weight);
            // The screen is given as the failure message if SUBMIT can't be tapped.
            Assert.True(Phone.Tap("SUBMIT"), Phone.Screen);
        }

        [Fact]
        public void SubmitShowsTheQuoteAndClearsTheForm()
        {
            SubmitQuote("1200");
            Phone.Until(() => Results != null, "the results");
            var screen = Phone.Screen;
            // The origin tab shows first, with the origin terminal; tapping DESTINATION switches
            // to the destination city and hides the origin terminal.
            Assert.Contains("45241\nCincinnati, OH\n", screen);
            Assert.Contains("Cincinnati, OH (CIN)", screen);
            Assert.DoesNotContain("Atlanta, GA (ATL)", screen);
            Assert.True(Phone.Tap("DESTINATION"));
            Assert.Contains("30303\nAtlanta, GA\n", Phone.Screen);
            Assert.DoesNotContain("Cincinnati, OH (CIN)", Phone.Screen);

            var results = Results;
            var total = results.Amount;
            Assert.Contains("Net Charge | Standard Service | " + total.ToString("C2", Dollars), Phone.Screen);
            Assert.DoesNotContain("Gross Charge", Phone.Screen);
            // A level's gross charge and class line show only once that level is tapped.
            Assert.True(Phone.Tap("Standard Service"));
            Assert.Contains("Gross Charge", Phone.Screen);
            Assert.Contains("Class 50.0 | Weight: 1,200 lbs, Rate:", Phone.Screen);

            var levels = Phone.Main.Run(() => results.SvcLvls.Children.Cast<SvcLvlItem>().ToList());
            Assert.Equal(new[] { "STD", "GSDS", "GSAM", "GSHW" }, levels.Select(l => l.Code));
            Assert.Equal("In Price", levels[0].Price.Text);
            // Prices are relative to the chosen level: with STD at $100.00 and GSAM at $135.50,
            // GSAM reads "+ $35.50"; once GSAM is chosen it reads "In Price", the net charge
            // becomes $135.50 and STD reads "- $35.50".
            Assert.Equal("+ " + (levels[2].Amount - total).ToString("C2", Dollars), levels[2].Price.Text);
            Assert.True(Phone.Tap("Guaranteed By Noon"));
            Assert.Equal(levels[2].Amount.ToString("C2", Dollars), results.NetCharge.Datelbl.Text);
            Assert.Equal("In Price", levels[2].Price.Text);
            Assert.Equal("- " + (levels[2].Amount - levels[0].Amount).ToString("C2", Dollars), levels[0].Price.Text);
            Assert.Contains("* Quote is valid through", Phone.Screen);

            // A successful quote clears the form behind the results, down to one item.
            Assert.Equal("", Form.OriginZip.Entry.Text);
            Assert.Single(Names);
        }

        [Fact]
        public void WideDisplayShowsOriginAndDestinationTogether()
        {
            // The width is restored in finally so later tests get the narrow layout; the
            // assertions after it read the page already laid out at 2400.
            Display.Default.WidthPixels = 2400;
            try
            {
                SubmitQuote("800");
                Phone.Until(() => Results != null, "the results");
            }
            finally
            {
                Display.Default.WidthPixels = 1080;
            }
            Assert.DoesNotContain("[ DESTINATION ]", Phone.Screen);
            Assert.Contains("ORIGIN | DESTINATION", Phone.Screen);
            Assert.Contains("Cincinnati, OH (CIN)", Phone.Screen);
            Assert.Contains("Atlanta, GA (ATL)", Phone.Screen);
        }

        [Fact]
        public void RefusedQuoteShowsTheServiceMessage()
        {
            SubmitQuote("25000");
            // A refused quote keeps the form as entered and enables SUBMIT again, unlike a
            // success.
            Phone.Until(() => Phone.Screen.Contains("Error Generating Rate Quote.\nShipments over 20,000 lbs need a volume quote; call us."), "the refusal");
            Assert.True(Form.SubmitBtn.IsEnabled);
            Assert.Equal("25000", Item(0).ItemWeight.Entry.Text);
        }

        [Fact]
        public void ResultsEmailTheSelectedLevelAndGetAnotherQuote()
        {
            SubmitQuote("1200");
            Phone.Until(() => Results != null, "the results");
            Assert.True(Phone.Tap("Guaranteed Service"));
            Assert.True(Phone.Tap("EMAIL"));
            Assert.True(Phone.Type("Email Address", "nope"));
            Assert.True(Phone.Tap("Send"));
            Phone.Until(() => ToastNotificator.Shown.LastOrDefault()?.Context is GALVOVELToastTypes.Error, "the error toast");

            // Mail is counted after the failed send, so only the valid address adds to it, and the
            // body names the chosen level with its code.
            var mails = Phone.Service.Mail.Count;
            Assert.True(Phone.Type("Email Address", "bo@example.com"));
            Assert.True(Phone.Tap("Send"));
            Phone.Until(() => Phone.Service.Mail.Count == mails + 1, "the mail");
            Assert.Contains("Guaranteed Service (GSDS)", Phone.Service.Mail.Last().Body);
            Phone.Until(() => ToastNotificator.Shown.Last().Context is GALVOVELToastTypes.Success, "the success toast");

            Assert.True(Phone.Tap("GET ANOTHER QUOTE"));
            Phone.Until(() => Phone.Screen.Contains("Get a Rate Quote"), "the form");
            Assert.Contains("Zip Code: | [: ]", Phone.Screen);
        }

        [Fact]
        public void ClearEmptiesTheForm()
        {
            Open();
            Route("45241", "30303");
            Assert.True(Phone.Tap("ADD ITEM"));
            Phone.Main.Run(() => { Item(1).ItemWeight.Entry.Text = "40"; Form.CODAmount.Entry.Text = "100"; });
            Assert.True(Phone.Tap("Hazmat"));
            // Clear returns to one item and empties the zips, city list, COD amount and options.
            Assert.True(Phone.Tap("Clear"));
            Assert.Equal(new[] { "Item 1" }, Names);
            Assert.Equal("", Form.OriginZip.Entry.Text);
            Assert.Empty(Form.DestinationCityState.Picker.Items);
            Assert.Equal("", Form.CODAmount.Entry.Text);
            Assert.False(Form.Hazmat.CheckBox.Checked);
        }
    }
}
