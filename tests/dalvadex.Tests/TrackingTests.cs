/*
 * End-to-end tests of shipment tracing that drive the app through its rendered screen text. They
 * type a number, submit, wait with Phone.Until for the results page, then match rows whose cells
 * are joined with " | " and whose lines are joined with newlines. The tests cover input errors,
 * signed-out against signed-in results (billing parties are expected only when signed in), tracing
 * by other reference types, including one shared by two shipments, and the status toggle, email
 * and track-another actions on the results page. They also cover the clipboard prompt. The helpers
 * all work through the first tab of the tabbed page, and ElementTree flattens the logical tree so
 * the status rows can be found.
 */
using System.Linq;
using Android.Content;
using Plugin.Toasts;
using Xamarin.Forms;
using Xunit;
using dalvadex.Common;
using dalvadex.Elements;
using dalvadex.Elements.CustomRendered;

namespace dalvadex.Tests
{
    public class TrackingTests
    {
        /// <summary>
        /// This is read on the main thread on every use, so each access sees the current first
        /// child of the tabbed page.
        /// </summary>
        static ShipmentTracingPage Tracking => Phone.Main.Run(() => (ShipmentTracingPage)Phone.MainPage.tabbedPage.Children[0]);

        /// <summary>
        /// The results page is recognised only by the "Tracking Results" text on screen.
        /// </summary>
        static bool OnResults => Phone.Screen.Contains("Tracking Results");

        /// <summary>
        /// Type and Tap return false when the labelled control is not on screen, and the assertions
        /// turn that into a test failure.
        /// </summary>
        static void Trace(string number)
        {
            Assert.True(Phone.Type("Tracking Number", number));
            Assert.True(Phone.Tap("SUBMIT"));
        }

        /// <summary>
        /// The test waits for both the error text and a re-enabled Submit button, so it does not
        /// move on while a trace is still running. After that, the results page must not have
        /// opened.
        /// </summary>
        static void SubmitShowsError(string number, string error)
        {
            Trace(number);
            Phone.Until(() => Phone.Screen.Contains(error) && Tracking.btnSubmit.IsEnabled, error);
            Assert.False(OnResults);
        }

        [Fact]
        public void SignedOutTraceShowsTheShipmentWithoutParties()
        {
            Phone.Start();
            SubmitShowsError("", "Tracking Number is required.");
            SubmitShowsError("12345", "Tracking Number must be 9 or 10 digits.");
            SubmitShowsError("999999999", "No shipment was found for PRO 999999999.");

            Assert.True(Phone.Type("Tracking Number", "123456789"));
            // Pressing the keyboard return key in the field is expected to start a trace, just as
            // the SUBMIT button does.
            Assert.True(Xamarin.Forms.Platform.Android.Screen.Return("Tracking Number"));
            Phone.Until(() => OnResults, "the results");
            var screen = Phone.Screen;
            foreach (var row in new[] { "Pro #: | 123456789", "Status: | Delivered", "BOL #: | BOL55120", "Pickup Date: | 12/01/2026",
                "Pieces: | 4", "Weight: | 1,250", "Service Level: | Standard", "HISTORY", "Delivered | to consignee | 12/04/2026 | 10:42 AM" })
                Assert.Contains(row, screen);
            Assert.DoesNotContain("BILLING PARTIES", screen);
            Assert.DoesNotContain("Acme Widgets", screen);
            // This collects every StatusItemGrid under the results page's content, in depth-first
            // order, using the LogicalChildren extension below.
            var history = Phone.Main.Run(() => ((ContentPage)Phone.MainPage.CurrentPage).Content.LogicalChildren().OfType<StatusItemGrid>().ToList());
            Assert.Equal(3, history.Count);
            // Three history rows are expected, with only the last on the blue-gray background:
            // false, false, true.
            Assert.Equal(new[] { false, false, true }, history.Select(h => h.BackgroundColor == ColorRef.RLBlueGray));
            Assert.True(Tracking.btnSubmit.IsEnabled);
        }

        [Fact]
        public void SignedInTraceByBolListsBillingParties()
        {
            Phone.Start();
            Phone.SignIn();
            // Picker index 1 switches the trace type before "BOL55120" is typed. That lookup is
            // expected to find the shipment with PRO 123456789.
            Phone.Main.Run(() => Tracking.pickerTrackType.Picker.SelectedIndex = 1);
            Trace("BOL55120");
            Phone.Until(() => OnResults, "the results");
            var screen = Phone.Screen;
            Assert.Contains("Pro #: | 123456789", screen);
            // Each party row lists name, city and state, role and a swipe icon. The block ends
            // directly before HISTORY, and no third-party row appears.
            Assert.Contains("BILLING PARTIES\nAcme Widgets | Cincinnati, OH | Shipper | (icon_swipe_lft.png)\nHarbor Supply Co | Portland, OR | Consignee | (icon_swipe_lft.png)\nHISTORY", screen);
            Assert.DoesNotContain("Third party", screen);

            // Tapping a party opens a page that shows role, PRO, name, street, city and state, and
            // postal code on separate lines.
            Assert.True(Phone.Tap("Acme Widgets"));
            Phone.Until(() => Phone.Screen.Contains("Pro #: 123456789"), "the party page");
            Assert.Contains("Shipper\nPro #: 123456789\nAcme Widgets\n1200 Industrial Pkwy\nCincinnati, OH\n45241", Phone.Screen);

            // Two shipments share PO7781: each shows its own block, and the second's unnamed parties hide no row.
            Xamarin.Forms.Platform.Android.Screen.Back();
            Assert.True(Phone.Tap("TRACK ANOTHER SHIPMENT"));
            Phone.Until(() => Phone.Screen.Contains("Track A Shipment"), "the tracking tab");
            // Index 4 selects the trace type for "PO7781", which matches two shipments. Each one
            // is expected to get its own block.
            Phone.Main.Run(() => Tracking.pickerTrackType.Picker.SelectedIndex = 4);
            Trace("PO7781");
            Phone.Until(() => OnResults, "the results");
            Assert.Contains("Service Level: | Standard\nBILLING PARTIES\nAcme Widgets", Phone.Screen);
            Assert.Contains("Service Level: | Guaranteed\nBILLING PARTIES\nBlue Ridge Foods | Knoxville, TN | Shipper | (icon_swipe_lft.png)\nPeachtree Grocers | Atlanta, GA | Consignee | (icon_swipe_lft.png)\nHISTORY", Phone.Screen);
            // "Acme Widgets" belongs to the first block, so tapping it must open the party page of
            // PRO 123456789, not the second shipment's page.
            Assert.True(Phone.Tap("Acme Widgets"));
            Phone.Until(() => Phone.Screen.Contains("Shipper\nPro #: 123456789"), "the first shipment's party page");
        }

        [Fact]
        public void ResultsPageTogglesStatusTracksAnotherAndEmails()
        {
            Phone.Start();
            Trace("345678912");
            Phone.Until(() => OnResults, "the results");
            Assert.Contains("Service Level: | Guaranteed By Noon", Phone.Screen);
            // The long status text stays hidden until its status row is tapped, and a second tap
            // hides it again.
            const string longStatus = "On the truck for delivery today before noon.";
            Assert.DoesNotContain(longStatus, Phone.Screen);
            Assert.True(Phone.Tap("Out For Delivery"));
            Assert.Contains(longStatus, Phone.Screen);
            Assert.True(Phone.Tap("Out For Delivery"));
            Assert.DoesNotContain(longStatus, Phone.Screen);

            // The email field only appears after EMAIL is tapped.
            Assert.DoesNotContain("[Email Address: ]", Phone.Screen);
            Assert.True(Phone.Tap("EMAIL"));
            Assert.True(Phone.Type("Email Address", "not an address"));
            Assert.True(Phone.Tap("SEND"));
            // An invalid address raises a toast with Error context and leaves the typed text in
            // the field.
            Phone.Until(() => ToastNotificator.Shown.LastOrDefault()?.Description == "Error Sending Email", "the error toast");
            Assert.Equal(GALVOVELToastTypes.Error, ToastNotificator.Shown.Last().Context);
            Assert.Contains("[Email Address: not an address]", Phone.Screen);

            // The mail already received is counted first, so the wait below matches only this
            // send.
            var mails = Phone.Service.Mail.Count;
            Assert.True(Phone.Type("Email Address", "ann@example.com"));
            Assert.True(Phone.Tap("SEND"));
            Phone.Until(() => Phone.Service.Mail.Count == mails + 1, "the mail");
            var mail = Phone.Service.Mail.Last();
            Assert.Equal("ann@example.com", mail.Recipient);
            Assert.Contains("Pro # 345678912: Out For Delivery", mail.Body);
            // Success is reported with a Custom toast whose context is Success, and the address
            // field is cleared afterwards.
            Phone.Until(() => ToastNotificator.Shown.Last().Description == "Email Sent", "the success toast");
            Assert.Equal(ToastNotificationType.Custom, ToastNotificator.Shown.Last().Type);
            Assert.Equal(GALVOVELToastTypes.Success, ToastNotificator.Shown.Last().Context);
            Assert.Contains("[Email Address: ]", Phone.Screen);

            Assert.True(Phone.Tap("TRACK ANOTHER SHIPMENT"));
            Phone.Until(() => Phone.Screen.Contains("Track A Shipment"), "the tracking tab");
            Assert.Contains("[Tracking Number: ]", Phone.Screen);
        }

        [Fact]
        public void ProOnTheClipboardOffersToTraceIt()
        {
            Phone.Start();
            var clipboard = Phone.Main.Run(() => (ClipboardManager)Forms.Context.GetSystemService("clipboard"));
            // Switching to Pickup and back makes the Tracking tab appear again, which is when the
            // clipboard is checked.
            void Reappear()
            {
                Assert.True(Phone.Tap("Pickup"));
                Assert.True(Phone.Tap("Tracking"));
            }

            clipboard.PrimaryClip = ClipData.NewPlainText("", "567891234");
            Reappear();
            Assert.True(Phone.Popup("Trace Shipment?"));
            Assert.True(Phone.Popup("567891234"));
            // After No, the same clip is not offered again when the tab reappears.
            Assert.True(Phone.Tap("No"));
            Assert.False(Phone.Popup("Trace Shipment?"));
            Reappear();
            Assert.False(Phone.Popup("Trace Shipment?"));

            // Clipboard text that is not a tracking number raises no prompt.
            clipboard.PrimaryClip = ClipData.NewPlainText("", "not a pro");
            Reappear();
            Assert.False(Phone.Popup("Trace Shipment?"));

            // A 10-digit number is offered as well, and tapping Yes traces it straight to the
            // results page.
            clipboard.PrimaryClip = ClipData.NewPlainText("", "2345678901");
            Reappear();
            Assert.True(Phone.Tap("Yes"));
            Phone.Until(() => OnResults, "the results");
            Assert.Contains("Pro #: | 2345678901", Phone.Screen);
            Assert.Contains("Service Level: | Guaranteed", Phone.Screen);
        }
    }

    /// <summary>
    /// This extension flattens an element's logical tree into a depth-first pre-order sequence:
    /// each child comes first, followed recursively by its own descendants. The element itself is
    /// not included, and the walk is lazy, so it only runs while the result is enumerated.
    /// </summary>
    static class ElementTree
    {
        public static System.Collections.Generic.IEnumerable<Element> LogicalChildren(this Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(c => new[] { c }.Concat(c.LogicalChildren()));
    }
}
