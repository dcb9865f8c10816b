/*
 * Drives the pickup form the way a user would: each test starts a fresh phone through Phone, opens
 * the Pickup tab, then fills views on the main looper and reads back picker items, error labels or
 * the printed screen. Helpers such as Route and FillValidRequest wait for the service's city and
 * level replies before the next step, because each zip change starts a lookup that fills pickers
 * and may show a loading popup. The tests cover countries, cities, guaranteed levels, warnings,
 * validation, submit and email, and the hand-off from a rate quote.
 */
using System;
using System.Linq;
using Plugin.Toasts;
using Xamarin.Forms;
using Xunit;
using dalvadex.Elements;
using dalvadex.Elements.CustomRendered;
using dalvadex.Helpers;

namespace dalvadex.Tests
{
    public class PickupTests
    {
        /// <summary>
        /// The pickup page is the third tab; reading it on the main looper keeps the cast and the
        /// child lookup on the thread where the app builds and changes its pages.
        /// </summary>
        static PickupRequestPage Form => Phone.Main.Run(() => (PickupRequestPage)Phone.MainPage.tabbedPage.Children[2]);

        /// <summary>
        /// Index 0 is "Item 1"; rows are children of the Destinations stack in their shown order.
        /// </summary>
        static DestinationItem Destination(int index) => Phone.Main.Run(() => (DestinationItem)Form.Destinations.Children[index]);

        static string[] Items(Picker picker) => Phone.Main.Run(() => picker.Items.ToArray());

        /// <summary>
        /// Runs a change on the main looper, where the app's own handlers run, so that text or
        /// picker changes fire their handlers as a user's would.
        /// </summary>
        static void Set(Action action) => Phone.Main.Run(action);

        /// <summary>
        /// Phone.Start already waits for the countries on a fresh phone; the wait is repeated after
        /// the tab tap so each test starts from a loaded form.
        /// </summary>
        static void Open()
        {
            Phone.Start();
            Assert.True(Phone.Tap("Pickup"));
            Phone.Until(() => Destination(0).DestinationCountry.Picker.Items.Count > 0, "the countries");
        }

        /// <summary>
        /// Picker.Items.IndexOf gives -1 for a name not in the list, and setting SelectedIndex to
        /// -1 leaves nothing selected.
        /// </summary>
        static void Pick(Picker picker, string item) => Set(() => picker.SelectedIndex = picker.Items.IndexOf(item));

        /// <summary>
        /// A zip entry starts a city lookup; each wait holds until a city is chosen, and the
        /// destination wait also needs every dialog closed so that no loading popup covers the next
        /// tap.
        /// </summary>
        static void Route(string shipperZip, string destinationZip)
        {
            Set(() => Form.ShipperZip.Entry.Text = shipperZip);
            Phone.Until(() => Form.ShipperCityState.Picker.SelectedIndex >= 0, "the shipper city");
            Set(() => Destination(0).DestinationZip.Entry.Text = destinationZip);
            Phone.Until(() => Destination(0).DestinationCityState.Picker.SelectedIndex >= 0 && Android.App.Dialog.Open.Count == 0, "the destination city");
        }

        /// <summary>The next Tuesday, Wednesday or Thursday within six days.</summary>
        static DateTime Weekday(DayOfWeek day = DayOfWeek.Wednesday) => Enumerable.Range(1, 7).Select(d => DateTime.Today.AddDays(d)).First(d => d.DayOfWeek == day);

        /// <summary>
        /// Fills every field the validation test below reports as required, with a phone in the
        /// (XXX) XXX-XXXX form and a 09:00 to 17:00 window, so a submit can only fail on the date
        /// or the route.
        /// </summary>
        static void FillValidRequest(DateTime date)
        {
            // Cincinnati, OH to Knoxville, TN, a route on which the guaranteed levels are offered.
            Route("45241", "37917");
            Set(() =>
            {
                Form.ShipperName.Entry.Text = "Acme Widgets";
                Form.AddressLine1.Entry.Text = "1200 Industrial Pkwy";
                Form.ShipperPhone.Entry.Text = "(513) 555-0142";
                Destination(0).Weight.Entry.Text = "500";
                Destination(0).Pieces.Entry.Text = "2";
                Form.PickupDate.DatePicker.Date = date;
                Form.ReadyTime.TimePicker.Time = new TimeSpan(9, 0, 0);
                Form.CloseTime.TimePicker.Time = new TimeSpan(17, 0, 0);
            });
        }

        /// <summary>
        /// Each child of ErrorMessages is cast to Label, so the array holds the messages in their
        /// shown order.
        /// </summary>
        static string[] Errors => Phone.Main.Run(() => Form.ErrorMessages.Children.Cast<Label>().Select(l => l.Text).ToArray());

        static bool OnConfirmation => Phone.Screen.Contains("Pickup Confirmation");

        [Fact]
        public void CountriesComeFromTheServiceOrFallBackToUnitedStates()
        {
            Open();
            // The shipper side lists two countries and the destination side three, so the two
            // lists come from different replies.
            Assert.Equal(new[] { "UNITED STATES", "CANADA" }, Items(Form.ShipperCountry.Picker));
            Assert.Equal("UNITED STATES", Form.ShipperCountry.Picker.SelectedItem);
            Assert.Equal(new[] { "UNITED STATES", "CANADA", "MEXICO" }, Items(Destination(0).DestinationCountry.Picker));
            // A second item is added first so the shipper-country change can be seen reaching a
            // row made after start as well as the first row.
            Assert.True(Phone.Tap("ADD ITEM"));
            Pick(Form.ShipperCountry.Picker, "CANADA");
            Phone.Until(() => Items(Destination(1).DestinationCountry.Picker).Length == 2, "the destinations from Canada");
            Assert.Equal(new[] { "UNITED STATES", "CANADA" }, Items(Destination(0).DestinationCountry.Picker));

            // The working service address is kept so the finally block can restore it for later
            // tests.
            var url = Util.envURL;
            // Touching Service makes sure the host is already started; otherwise the lazy getter,
            // reached again through Phone.Start, would write its own address over the one set on
            // the next line.
            _ = Phone.Service;
            Util.envURL = "http://127.0.0.1:9/";
            try
            {
                // The second start builds a new app whose calls to the service all fail, so the
                // pickers show only the built-in United States entry.
                Phone.Start();
                Assert.True(Phone.Tap("Pickup"));
                Phone.Until(() => Destination(0).DestinationCountry.Picker.Items.Count > 0, "the fallback");
                Assert.Equal(new[] { "UNITED STATES" }, Items(Form.ShipperCountry.Picker));
                Assert.Equal(new[] { "UNITED STATES" }, Items(Destination(0).DestinationCountry.Picker));
                // The main looper's error count is taken before Clear so the test can show that
                // clearing, with the service out of reach, adds no error.
                var errors = Phone.Main.Errors.Count;
                Assert.True(Phone.Tap("Clear"));
                // The condition never turns true, so this only lets time pass for any late reply
                // before the count is compared.
                Phone.Main.WaitFor(() => false, 300);
                Assert.Equal(errors, Phone.Main.Errors.Count);
                Assert.Equal(new[] { "UNITED STATES" }, Items(Destination(0).DestinationCountry.Picker));
            }
            finally
            {
                // Restored in finally so that a failed assertion above doesn't leave later tests
                // pointed at the address the service isn't on.
                Util.envURL = url;
            }
        }

        [Fact]
        public void CitiesThenOfferedGuaranteedLevels()
        {
            Open();
            Route("45241", "37917");
            // The hourly-window level appears only once the route reply for both cities has
            // arrived.
            Phone.Until(() => Form._gshwSvc.IsVisible, "the guaranteed levels");
            Assert.Equal("Cincinnati, OH", Form.ShipperCityState.Picker.SelectedItem);
            Assert.Contains("<Knoxville, TN>", Phone.Screen);
            Assert.Contains("Guaranteed Service", Phone.Screen);
            Assert.Contains("Guaranteed By Noon", Phone.Screen);
            Assert.Contains("Window Start", Phone.Screen);
            Assert.Contains("Window End", Phone.Screen);

            // The service levels act as one radio group: checking one clears the one checked
            // before.
            Assert.True(Phone.Tap("Guaranteed By Noon"));
            Assert.True(Form._gsamSvc.RadioCircle.Checked);
            Assert.False(Form._stdSvc.RadioCircle.Checked);
            Assert.True(Phone.Tap("Guaranteed Hourly Window"));
            Assert.True(Form._gshwSvc.RadioCircle.Checked);
            Assert.False(Form._gsamSvc.RadioCircle.Checked);

            // Portland, OR is a route without guaranteed levels, so every "Guaranteed" text must
            // leave the screen.
            Set(() => Destination(0).DestinationZip.Entry.Text = "97217");
            Phone.Until(() => Phone.Screen.Contains("<Portland, OR>") && Android.App.Dialog.Open.Count == 0, "the far city");
            Phone.Until(() => !Phone.Screen.Contains("Guaranteed"), "no guaranteed levels");

            // For Mexico the cities come by country alone, so the zip entry is hidden and the
            // picker holds the two cities of the reply.
            Pick(Destination(0).DestinationCountry.Picker, "MEXICO");
            Phone.Until(() => Items(Destination(0).DestinationCityState.Picker).SequenceEqual(new[] { "Monterrey, NL", "Saltillo, CO" }), "the cities of Mexico");
            Assert.False(Destination(0).DestinationZip.IsVisible);
        }

        [Fact]
        public void ARouteChangeBooksTheLevelItShows()
        {
            Open();
            FillValidRequest(Weekday());
            Phone.Until(() => Form._gsamSvc.IsVisible, "the guaranteed levels");
            Assert.True(Phone.Tap("Guaranteed By Noon"));
            // The level picked for Knoxville is no longer offered for Portland; the form must fall
            // back to Standard Service, shown as "(x)", and the submit must book that level rather
            // than the hidden one.
            Set(() => Destination(0).DestinationZip.Entry.Text = "97217");
            Phone.Until(() => !Phone.Screen.Contains("Guaranteed") && Phone.Screen.Contains("<Portland, OR>") && Phone.Screen.Contains("(x) | Standard Service") && Android.App.Dialog.Open.Count == 0, "Standard Service alone");
            Assert.True(Phone.Tap("SUBMIT"));
            Phone.Until(() => OnConfirmation, "the confirmation");
            Assert.Contains("Service Level: | Standard Service", Phone.Screen);
        }

        [Fact]
        public void ACountryRefreshSetsUpTheDestinationsNewCountry()
        {
            Open();
            // Mexico is chosen first so that the later shipper change has a destination to reset.
            Pick(Destination(0).DestinationCountry.Picker, "MEXICO");
            Phone.Until(() => Items(Destination(0).DestinationCityState.Picker).Contains("Monterrey, NL") && Android.App.Dialog.Open.Count == 0, "the cities of Mexico");
            Pick(Form.ShipperCountry.Picker, "CANADA");
            // With Canada as shipper only two destination countries remain; the row drops Mexico
            // for United States, shows its zip entry again and clears the cities it held for
            // Mexico.
            Phone.Until(() => Items(Destination(0).DestinationCountry.Picker).Length == 2 && Android.App.Dialog.Open.Count == 0, "the destinations from Canada");
            Assert.Equal("UNITED STATES", Destination(0).DestinationCountry.Picker.SelectedItem);
            Assert.True(Destination(0).DestinationZip.IsVisible);
            Assert.Empty(Items(Destination(0).DestinationCityState.Picker));
        }

        [Fact]
        public void ContactPhonesAndItems()
        {
            Open();
            Assert.True(Phone.Tap("Contact Information"));
            Assert.True(Form.ContactSection.IsVisible);
            // The contact phone is reformatted on Completed: "513.555.0199" becomes "(513)
            // 555-0199".
            Set(() => Form.ContactPhone.Entry.Text = "513.555.0199");
            Set(() => Form.ContactPhone.Entry.SendCompleted());
            Assert.Equal("(513) 555-0199", Form.ContactPhone.Entry.Text);
            Assert.True(Phone.Tap("Contact Information"));
            Assert.False(Form.ContactSection.IsVisible);

            Set(() => Form.ShipperPhone.Entry.Text = "5135550142");
            // IsFocused is read-only, so it is set through the renderer interface; going from true
            // to false gives the entry the unfocus a user's leaving it would, which triggers the
            // shipper phone's reformatting.
            Set(() => ((IVisualElementController)Form.ShipperPhone.Entry).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true));
            Set(() => ((IVisualElementController)Form.ShipperPhone.Entry).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false));
            Assert.Equal("(513) 555-0142", Form.ShipperPhone.Entry.Text);

            // Seven taps give eight items, the most the form allows, after which ADD ITEM is no
            // longer shown.
            for (int i = 0; i < 7; i++)
                Assert.True(Phone.Tap("ADD ITEM"));
            Assert.DoesNotContain("[ ADD ITEM ]", Phone.Screen);
            // Deleting the second row renumbers the rest, so the labels read Item 1 to Item 7 with
            // no gap, and ADD ITEM returns.
            Phone.TapView(Destination(1).Delete);
            Assert.Equal(Enumerable.Range(1, 7).Select(n => "Item " + n), Phone.Main.Run(() => Form.Destinations.Children.Cast<DestinationItem>().Select(d => d.Namelbl.Text).ToArray()));
            Assert.Contains("[ ADD ITEM ]", Phone.Screen);
            // The count is read anew on each pass; the last remaining row has no delete icon,
            // which the closing assertion checks.
            while (Phone.Main.Run(() => Form.Destinations.Children.Count) > 1)
                Phone.TapView(Destination(0).Delete);
            Assert.False(Destination(0).Delete.IsVisible);
        }

        [Fact]
        public void TimesAndDatesWarn()
        {
            Open();
            // A 13:00 to 14:30 window, 90 minutes, shows the narrow-window warning; 13:45 still
            // does, and 12:30, before the ready time, swaps it for the close-before-ready warning;
            // 17:00 clears both.
            Set(() => { Form.ReadyTime.TimePicker.Time = new TimeSpan(13, 0, 0); Form.CloseTime.TimePicker.Time = new TimeSpan(14, 30, 0); });
            Assert.True(Form._closeTimeWindowError.IsVisible);
            Set(() => Form.CloseTime.TimePicker.Time = new TimeSpan(13, 45, 0));
            Assert.True(Form._closeTimeWindowError.IsVisible);
            Assert.False(Form._pickupCloseTimeError.IsVisible);
            Set(() => Form.CloseTime.TimePicker.Time = new TimeSpan(12, 30, 0));
            Assert.True(Form._pickupCloseTimeError.IsVisible);
            Assert.False(Form._closeTimeWindowError.IsVisible);
            Set(() => Form.CloseTime.TimePicker.Time = new TimeSpan(17, 0, 0));
            Assert.False(Form._pickupCloseTimeError.IsVisible || Form._closeTimeWindowError.IsVisible);

            // Eight days out passes the six-day limit and shows the warning with the date as
            // MM/dd/yyyy; three days out clears it.
            var far = DateTime.Today.AddDays(8);
            Set(() => Form.PickupDate.DatePicker.Date = far);
            Assert.Contains("ATTENTION: The pickup date requested (" + far.ToString("MM/dd/yyyy") + ") is more than 6 days in the future.", Phone.Screen);
            Set(() => Form.PickupDate.DatePicker.Date = DateTime.Today.AddDays(3));
            Assert.DoesNotContain("is more than 6 days in the future", Phone.Screen);
        }

        [Fact]
        public void ValidationListsWhatTheFormLacks()
        {
            Open();
            // Equal ready and close times add their own message after the required fields, in the
            // order the form checks them.
            Set(() => { Form.ReadyTime.TimePicker.Time = new TimeSpan(9, 0, 0); Form.CloseTime.TimePicker.Time = new TimeSpan(9, 0, 0); });
            Assert.True(Phone.Tap("SUBMIT"));
            Assert.Equal(new[] { "Shipper Name is required.", "Address Line 1 is required.", "Shipper Zip Code is required.", "Shipper Phone Number is required.",
                "Item 1 Zip Code is required.", "Item 1 Weight is required.", "Item 1 Pieces is required.", "Close Time cannot equal Ready Time." }, Errors);

            // A seven-digit phone fails the (XXX) XXX-XXXX format, and an 08:00 close falls before
            // the 09:00 ready time.
            Set(() => { Form.ShipperPhone.Entry.Text = "555-0142"; Form.CloseTime.TimePicker.Time = new TimeSpan(8, 0, 0); });
            Assert.True(Phone.Tap("SUBMIT"));
            Assert.Contains("Shipper Phone is not in a valid format: (XXX) XXX-XXXX.", Errors);
            Assert.Contains("Close Time cannot be before Ready Time.", Errors);

            // Today with a window from midnight to one minute past gives a close time already
            // gone.
            Set(() => { Form.PickupDate.DatePicker.Date = DateTime.Today; Form.ReadyTime.TimePicker.Time = TimeSpan.Zero; Form.CloseTime.TimePicker.Time = new TimeSpan(0, 1, 0); });
            Assert.True(Phone.Tap("SUBMIT"));
            Assert.Contains("Close Time cannot be before Now.", Errors);

            // Four-digit zips find no city, so each side reports a missing City / State instead of
            // a missing zip.
            Set(() => { Form.ShipperZip.Entry.Text = "4524"; Destination(0).DestinationZip.Entry.Text = "3791"; });
            Assert.True(Phone.Tap("SUBMIT"));
            Assert.Contains("Shipper City / State is required.", Errors);
            Assert.Contains("Item 1 City / State is required.", Errors);

            // The wait lets the shipper change reset the destination row before Canada is picked;
            // picking first would be undone by that reset.
            Pick(Form.ShipperCountry.Picker, "CANADA");
            Phone.Until(() => Items(Destination(0).DestinationCountry.Picker).Length == 2, "the destinations from Canada");
            Pick(Destination(0).DestinationCountry.Picker, "CANADA");
            Assert.True(Phone.Tap("SUBMIT"));
            // The refusal names both countries by their three-letter codes.
            Assert.Contains("We do not currently ship from the origin country CAN to the destination country CAN.", Errors);
        }

        [Fact]
        public void SubmitConfirmsTheRequestThenEmailsIt()
        {
            Open();
            FillValidRequest(Weekday());
            // The same-day guaranteed level is awaited before its label is tapped, since the
            // levels arrive with the route reply.
            Phone.Until(() => Form._gsdsSvc.IsVisible, "the guaranteed levels");
            Assert.True(Phone.Tap("Guaranteed Service"));
            Assert.True(Phone.Tap("SUBMIT"));
            Phone.Until(() => OnConfirmation, "the confirmation");
            var screen = Phone.Screen;
            Assert.Matches(@"Request ID: \| PUR\d+", screen);
            Assert.Contains("Pickup Date: | " + Weekday().ToString("MM/dd/yyyy"), screen);
            // Times are shown as hh:mm AM/PM, so 09:00 and 17:00 read "09:00 AM" and "05:00 PM".
            Assert.Contains("Ready Time: | 09:00 AM\nClose Time: | 05:00 PM\nService Level: | Guaranteed Service", screen);
            // A successful submit empties the form behind the confirmation.
            Assert.Equal("", Form.ShipperName.Entry.Text);

            Assert.True(Phone.Tap("EMAIL"));
            Assert.True(Phone.Type("Email Address", "x"));
            Assert.True(Phone.Tap("SEND"));
            // The first invalid address shows an error toast; LastOrDefault with ?. covers the
            // time before any toast has been shown.
            Phone.Until(() => ToastNotificator.Shown.LastOrDefault()?.Context is GALVOVELToastTypes.Error, "the error toast");
            // Mail is counted after the failed send, so only the valid one adds to it.
            var mails = Phone.Service.Mail.Count;
            Assert.True(Phone.Type("Email Address", "dock@example.com"));
            Assert.True(Phone.Tap("SEND"));
            Phone.Until(() => Phone.Service.Mail.Count == mails + 1, "the mail");
            Assert.Contains("for Acme Widgets, Cincinnati, OH on " + Weekday().ToString("MM/dd/yyyy") + " between 09:00 AM and 05:00 PM", Phone.Service.Mail.Last().Body);
            Phone.Until(() => ToastNotificator.Shown.Last().Context is GALVOVELToastTypes.Success, "the success toast");

            Assert.True(Phone.Tap("REQUEST ANOTHER PICKUP"));
            Phone.Until(() => Phone.Screen.Contains("SHIPPER INFORMATION"), "the form");
            // "[: ]" is how the screen prints an empty entry, so the name field is cleared again.
            Assert.Contains("Name: | [: ]", Phone.Screen);
        }

        [Fact]
        public void SubmitListsTheRoutesAndTheRefusalsMessages()
        {
            Open();
            // The service refuses Saturdays; its message lands in the form's error list and the
            // page stays on the form.
            FillValidRequest(Weekday(DayOfWeek.Saturday));
            Assert.True(Phone.Tap("SUBMIT"));
            Phone.Until(() => Errors.Contains("We do not pick up on Saturdays; please choose another date."), "the refusal");
            Assert.False(OnConfirmation);

            // Ketchikan, AK is a destination the service turns down by route, reported after the
            // date is moved to a weekday.
            Set(() => Destination(0).DestinationZip.Entry.Text = "99950");
            Phone.Until(() => Destination(0).DestinationCityState.Picker.SelectedItem as string == "Ketchikan, AK" && Android.App.Dialog.Open.Count == 0, "the city");
            Set(() => Form.PickupDate.DatePicker.Date = Weekday());
            Assert.True(Phone.Tap("SUBMIT"));
            Phone.Until(() => Errors.Contains("We do not currently service Ketchikan, AK 99950."), "the route's message");
            Assert.False(OnConfirmation);
        }

        [Fact]
        public void SchedulePickupFromAQuoteFillsTheForm()
        {
            Phone.Start();
            Assert.True(Phone.Tap("Rate Quote"));
            var quote = Phone.Main.Run(() => (RateQuotePage)Phone.MainPage.tabbedPage.Children[1]);
            Set(() => quote.OriginZip.Entry.Text = "45241");
            Phone.Until(() => quote.OriginCityState.Picker.Items.Count == 2, "the origin cities");
            // Index 1 picks the second of 45241's two cities, so the pickup form must carry
            // Sharonville rather than the first city, Cincinnati.
            Set(() => quote.OriginCityState.Picker.SelectedIndex = 1);
            Set(() => quote.DestinationZip.Entry.Text = "30303");
            Phone.Until(() => quote.DestinationCityState.Picker.Items.Count == 1 && Android.App.Dialog.Open.Count == 0, "the destination city");
            Set(() => ((RQItem)quote.ItemsLayout.Children[0]).ItemWeight.Entry.Text = "1200");
            foreach (var option in new[] { "Hazmat", "Origin Liftgate", "Inside Pickup" })
                Assert.True(Phone.Tap(option));
            Assert.True(Phone.Tap("SUBMIT"));
            Phone.Until(() => Phone.Screen.Contains("Rate Quote Results"), "the quote");
            // The quoted level must travel to the pickup form along with the cities, the weight
            // and the three options.
            Assert.True(Phone.Tap("Guaranteed By Noon"));

            Assert.True(Phone.Tap("SCHEDULE PICKUP"));
            // The printed tab bar marks the current tab with asterisks.
            Phone.Until(() => Phone.Screen.Contains("Tabs: Tracking | Rate Quote | *Pickup*"), "the pickup tab");
            Phone.Until(() => Form.ShipperCityState.Picker.SelectedItem as string == "Sharonville, OH" && Destination(0).DestinationCityState.Picker.SelectedItem as string == "Atlanta, GA", "the quoted cities");
            Assert.Equal("45241", Form.ShipperZip.Entry.Text);
            Assert.Equal("30303", Destination(0).DestinationZip.Entry.Text);
            Assert.Equal("1200", Destination(0).Weight.Entry.Text);
            Assert.True(Form.Hazmat.CheckBox.Checked && Form.Liftgate.CheckBox.Checked && Form.InsidePickup.CheckBox.Checked);
            Assert.False(Form.Freezable.CheckBox.Checked || Form.ResidentialPickup.CheckBox.Checked);
            Phone.Until(() => Form._gsamSvc.RadioCircle.Checked, "the quoted level");
            Assert.False(Form._stdSvc.RadioCircle.Checked);
        }
    }
}
