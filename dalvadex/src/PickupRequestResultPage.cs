/*
 * Shows a confirmation for a submitted pickup request, listing its ID, date, ready and close times
 * and service level, and offers to start another request or email the confirmation. The
 * constructor builds the whole view tree once and wraps it in a scroll view. The email row starts
 * hidden and the EMAIL button toggles it. SEND posts the stored request ID and the typed address
 * to the pickup-request email service and reports the outcome with a platform-specific toast.
 * REQUEST ANOTHER PICKUP clears the request form on the main tabbed page and returns navigation to
 * the root.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Plugin.Messaging;
using dalvadex.Objects.Shared;
using dalvadex.Elements;
using dalvadex.Common;
using Newtonsoft.Json;
using Plugin.Toasts;
using dalvadex.Elements.CustomRendered;
using dalvadex.Helpers;

namespace dalvadex
{
    public class PickupRequestResultPage : ContentPage
    {
        public StackLayout layout;
        /// <summary>
        /// Hidden row holding the address entry and SEND button; ShowEmailSection toggles it and
        /// scrolls to it.
        /// </summary>
        public StackLayout EmailSection;
        public RLEntry EmailField;
        /// <summary>
        /// Kept as a field so ShowEmailSection can scroll the email row into view.
        /// </summary>
        public ScrollView scrollView;

        /// <summary>
        /// Request ID from the caller, shown in the details and sent as "purID" when emailing.
        /// </summary>
        string PURID;
		public PickupRequestResultPage(Objects.PickupRequest.PickupRequest request, string PURID)
        {
            this.PURID = PURID;

            // The service-level row reads request.LoadDetails[0], so the request must carry at
            // least one load detail or construction throws.
            layout = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = PaddingRef.BigLeftBigRight,
                Children = {
                    new GALVOVELHeaderLabel
                    {
                        Text = "Pickup Confirmation",
                        TextColor = ColorRef.RLBlueGray,
                        FontSize = FontRef.VeryLargeHeader,
                        FontFamily = FontRef.HeaderLabelFont,
                        StyleId = FontRef.HeaderLabelFont
                    },
                    new ContentView
                    {
                        Padding = PaddingRef.Bottom
                    },
                    new Label
                    {
                        Text = "Success!",
                        FontAttributes = FontAttributes.Bold,
                        FontSize = FontRef.BigHeader
					},
                    new Label
                    {
                        Text = "Your pickup request has been sent!"
					},
                    new ContentView
                    {
                        Padding = PaddingRef.Bottom
                    },
                    new Label
                    {
                        Text = "For more information, please contact us toll-free at 800-555-0100."
					},
                    new ContentView
                    {
                        Padding = PaddingRef.Bottom
                    },
                    new DetailItem("Request ID:", PURID),
                    new DetailItem("Pickup Date:", request.PickupDate),
                    new DetailItem("Ready Time:", request.ReadyTime),
                    new DetailItem("Close Time:", request.CloseTime),
                    new DetailItem("Service Level:", request.LoadDetails[0].ServiceLevel.Description)
                }
			};

            var btnRequestAnother = new Button
            {
                Text = "REQUEST ANOTHER PICKUP"
            };
            btnRequestAnother.Clicked += GetAnother;
            // Button rows are appended after the initializer, so they sit below the detail items
            // in this order: request-another, email toggle, then the hidden email row.
            layout.Children.Add(btnRequestAnother);

            var btnGoToEmail = new Button
            {
                Text = "EMAIL",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = ColorRef.RLBlueGray
			};
            btnGoToEmail.Clicked += ShowEmailSection;
            var goToEmail = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = PaddingRef.None,
                Children = {
                    btnGoToEmail
                }
			};
            layout.Children.Add(goToEmail);

            EmailField = new RLEntry
            {
                Placeholder = "Email Address",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Email
			};
            var btnSendEmail = new Button
            {
                Text = "SEND",
                HorizontalOptions = LayoutOptions.End,
            };
            btnSendEmail.Clicked += SendEmail;
            EmailSection = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = PaddingRef.TopBottom,
                IsVisible = false,
                Children = {
                    EmailField,
                    btnSendEmail
                }
			};
            layout.Children.Add(EmailSection);


            scrollView = new ScrollView
            {
                Content = layout
            };
            Content = scrollView;
        }

        /// <summary>
        /// Requires the main page to be MainPageCS whose third tab is a PickupRequestPage;
        /// otherwise the cast or the null from 'as' throws before navigation.
        /// </summary>
        async void GetAnother(object sender, EventArgs e)
        {
            (((MainPageCS)Application.Current.MainPage).tabbedPage.Children[2] as PickupRequestPage).Clear(null, null);

            // On Android, when App.osVersion is 0 or below, 20 or 21, the pop runs without
            // animation; every other case animates.
            if ((Device.OS == TargetPlatform.Android) && ((App.osVersion <= 0) || (App.osVersion == 20) || (App.osVersion == 21)))
                await Navigation.PopToRootAsync(false);
            else
                await Navigation.PopToRootAsync();
        }

        void ShowEmailSection(object sender, EventArgs e)
        {
            // Each tap flips visibility, so a second tap hides the row again.
            EmailSection.IsVisible = !EmailSection.IsVisible;

            // Scrolls only when the row was just shown and the content is taller than
            // App.ScreenSize; the scroll is started but not awaited.
            if(EmailSection.IsVisible)
                if (layout.Height > App.ScreenSize.Height)
                    scrollView.ScrollToAsync(EmailSection, ScrollToPosition.MakeVisible, false);
        }

        async void SendEmail(object sender, EventArgs e)
        {
            // Form values for the email service: an empty subject and message go with the request
            // ID and address.
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("purID", PURID.ToString());
            // The typed address goes through Util.GetSafeString before being sent.
            values.Add("recipient", Util.GetSafeString(EmailField.Text));
            values.Add("subject", "");
            values.Add("message", "");

            // Posts with the saved Settings.Token; a null response leaves the page unchanged with
            // no toast.
            var Response = await Util.DoRESTPost(values, Util.envURL + "Service/PickupRequest.svc/Email/", Helpers.Settings.Token);
            if (Response != null)
            {
                var result = JsonConvert.DeserializeObject<ResultObject>(Response.ToString());
                // A Result.Level of 0 counts as success; any other level shows the error toast and
                // keeps the typed address.
                if (result.Result.Level == 0)
                {
                    var notificator = DependencyService.Get<IToastNotificator>();
                    // Clears the entry only on success, so a failed send leaves the address in
                    // place for another try.
                    EmailField.Text = "";

                    // Android uses a custom toast styled with GALVOVELToastTypes, iOS uses the
                    // plugin's built-in success type, and other platforms get no toast.
                    if (Device.OS == TargetPlatform.Android)
                        await notificator.Notify(ToastNotificationType.Custom, "Success", "Email Sent", TimeSpan.FromSeconds(2), GALVOVELToastTypes.Success);
                    else if (Device.OS == TargetPlatform.iOS)
                        await notificator.Notify(ToastNotificationType.Success, "Success", "Email Sent", TimeSpan.FromSeconds(2));
                    // Returns early so the success path ends before the error branch.
                    return;
                }
                else
                {
                    var notificator = DependencyService.Get<IToastNotificator>();
                    if (Device.OS == TargetPlatform.Android)
                        await notificator.Notify(ToastNotificationType.Custom, "Error", "Error Sending Email", TimeSpan.FromSeconds(2), GALVOVELToastTypes.Error);
                    else if (Device.OS == TargetPlatform.iOS)
                        await notificator.Notify(ToastNotificationType.Error, "Error", "Error Sending Email", TimeSpan.FromSeconds(2));
                }
            }
        }
	}
}
