/*
 * Builds and runs a freight rate quote form: origin and destination postal codes, one to eight
 * items of class and weight, optional COD and discount amounts, and checkboxes for extra services.
 * Typing a postal code runs GetCityState, which marks it as US or Canadian, fetches matching
 * cities into that side's City/State picker and, when any are found, calls ValidateRoute to have
 * the service check the route. Submitting runs ValidateRQPage first, because it fills
 * OriginCountry and DestinationCountry, which GetRateQuoteResult then copies into the request it
 * serializes and posts. A level-0 reply opens the results page and clears the form. The request
 * paths open a loading popup and then send the close-loading message to the main page.
 * ErrorMessages is the shared list where validation, route and quote errors are shown at the top
 * of the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

using Xamarin.Forms;
using Newtonsoft.Json;
using dalvadex.Helpers;
using dalvadex.Common;
using dalvadex.Validation;
using dalvadex.Elements;
using System.Net.Http;
using Plugin.Connectivity;
using dalvadex.XfPopups;
using Microsoft.Azure.Mobile.Analytics;

namespace dalvadex
{
	/// <summary>
	/// The fields are the form's controls; the handlers below read and reset them directly instead
	/// of through bindings.
	/// </summary>
	public class RateQuotePage : ContentPage
	{
		/// <summary>
		/// Red error labels are added here by validation, route checks and failed quotes; it is
		/// hidden while empty and shown when errors are added.
		/// </summary>
		public StackLayout ErrorMessages;
		/// <summary>
		/// Shipping-document notice shown together with CanadianHeader while a Canadian postal code
		/// is entered on either side.
		/// </summary>
		public StackLayout CanadianMessages;
		public RLFormHeader CanadianHeader;
		public RLFormEntry OriginZip;
		public RLFormEntry DestinationZip;
		public RLFormPicker OriginCityState;
		public RLFormPicker DestinationCityState;
		/// <summary>
		/// Both country fields are rewritten by ValidateRQPage on every submit ("USA", "CAN" or
		/// empty) and cleared by Clear.
		/// </summary>
		public string OriginCountry;
		public string DestinationCountry;
		/// <summary>
		/// Holds only RQItem children, between one and eight; the item handlers and validation cast
		/// every child to RQItem.
		/// </summary>
		public StackLayout ItemsLayout;
		public Button AddItem;
		public Button ClearBtn;
		public Button SubmitBtn;
		public RLFormEntry CODAmount;
		public RLFormEntry CustDiscount;
		public RLFormEntry OverDimPieces;
		/// <summary>
		/// One recognizer is shared by every item's Delete control, so RemoveRateQuoteItem finds
		/// the item to remove by comparing the tap's sender with each item's Delete.
		/// </summary>
		public TapGestureRecognizer gr;
		public ScrollView scrollView;
		public ListView requiredDocs;

		public RLFormCheckboxGrid OriginLiftgate;
		public RLFormCheckboxGrid ResidentialPickup;
		public RLFormCheckboxGrid InsidePickup;
		public RLFormCheckboxGrid DestinationLiftgate;
		public RLFormCheckboxGrid ResidentialDelivery;
		public RLFormCheckboxGrid InsideDelivery;
		public RLFormCheckboxGrid DeliveryNotification;
		public RLFormCheckboxGrid SortAndSegregate;
		public RLFormCheckboxGrid Freezable;
		public RLFormCheckboxGrid Hazmat;
		public RLFormCheckboxGrid OverDimensions;

		public RateQuotePage()
		{
			// On a session timeout the discount field is shown again and emptied.
			MessagingCenter.Subscribe<MainPageCS>(this, "GALVOVEL.Session.Timeout", (sender) =>
			{
				CustDiscount.IsVisible = true;
				CustDiscount.Entry.Text = "";
			});
			var stack = new StackLayout
			{
				BackgroundColor = ColorRef.RLBackGray,
				VerticalOptions = LayoutOptions.Start,
				Padding = PaddingRef.LeftRight,
				Spacing = 1
			};
			// Starts hidden; it is shown only after at least one error label has been added.
			ErrorMessages = new StackLayout
			{
				IsVisible = false
			};
			stack.Children.Add(ErrorMessages);
			stack.Children.Add(new RLFormHeader("ORIGIN"));
			OriginZip = new RLFormEntry("Zip Code:", "");
			OriginZip.Entry.ShowNumbersFirst = true;
			// Both zip entries share one handler, which tells origin from destination by comparing
			// the sender with OriginZip.Entry.
			OriginZip.Entry.TextChanged += GetCityState;
			stack.Children.Add(OriginZip);
			OriginCityState = new RLFormPicker("City/State:");
			// The picker stays disabled until a city lookup for this zip returns at least one
			// city.
			OriginCityState.Picker.IsEnabled = false;
			stack.Children.Add(OriginCityState);
			stack.Children.Add(new RLFormHeader("DESTINATION"));
			DestinationZip = new RLFormEntry("Zip Code:", "");
			DestinationZip.Entry.ShowNumbersFirst = true;
			DestinationZip.Entry.TextChanged += GetCityState;
			stack.Children.Add(DestinationZip);
			DestinationCityState = new RLFormPicker("City/State:");
			DestinationCityState.Picker.IsEnabled = false;
			stack.Children.Add(DestinationCityState);
			// Hidden until GetCityState sees a Canadian postal code.
			CanadianHeader = new RLFormHeader("REQUIRED DOCUMENTATION")
			{
				IsVisible = false
			};
			stack.Children.Add(CanadianHeader);
			var indicationText = new FormattedString();
			indicationText.Spans.Add(new Span() { Text = "Invoice", FontAttributes = FontAttributes.Bold });
			indicationText.Spans.Add(new Span() { Text = " (Commercial or Custom)" });
			CanadianMessages = new StackLayout
			{
				Padding = PaddingRef.Default,
				BackgroundColor = Color.White,
				Spacing = 0,
				Children = {
						new Label { Text = "Bill of Lading", FontAttributes = FontAttributes.Bold },
						new ContentView { Padding = PaddingRef.Top },
						new Label { FormattedText = indicationText},
						new Label { Text = "- Invoice must include shipment value"},
						new Label { Text = "- Invoice must include broker information"},
						new ContentView { Padding = PaddingRef.Top },
						new Label { Text = "NAFTA or Certificate of Origin", FontAttributes = FontAttributes.Bold},
						new Label { Text = "(Only necessary if product is exempt from duties and taxes)"},
						new ContentView { Padding = PaddingRef.Top },
						new Label { Text = "Need Assistance?", FontAttributes = FontAttributes.Bold, TextColor = ColorRef.RLBlueGray},
						new Label { Text = "Transborder Specialist: 888-555-0100", FontAttributes = FontAttributes.Italic}
					},
				IsVisible = false
			};
			stack.Children.Add(CanadianMessages);
			stack.Children.Add(new RLFormHeader("ADD ITEMS"));
			gr = new TapGestureRecognizer();
			gr.Tapped += (s, e) =>
			{
				RemoveRateQuoteItem(s, e);
			};
			// The form starts with one item whose Delete control is hidden, so the last remaining
			// item can't be removed.
			var item = new RQItem();
			item.Delete.IsVisible = false;
			item.Delete.GestureRecognizers.Add(gr);
			ItemsLayout = new StackLayout
			{
				Padding = PaddingRef.Bottom,
				Children = {
					item
				}
			};
			stack.Children.Add(ItemsLayout);

			AddItem = new Button
			{
				Text = "ADD ITEM",
				BackgroundColor = ColorRef.RLBlueGray

			};
			// Only Android gets an icon on the add button.
			if (Device.OS == TargetPlatform.Android)
				AddItem.Image = new FileImageSource { File = "btn_add.png" };

			AddItem.Clicked += AddRateQuoteItem;
			stack.Children.Add(AddItem);
			stack.Children.Add(new RLFormHeader("OPTIONAL"));
			CODAmount = new RLFormEntry("COD Amount:", "($)");
			CODAmount.Entry.Keyboard = Keyboard.Numeric;
			stack.Children.Add(CODAmount);
			CustDiscount = new RLFormEntry("Customer Discount:", "(%)");
			CustDiscount.Entry.Keyboard = Keyboard.Numeric;
			// Both tests hold only when the token is null or empty, so the discount field starts
			// hidden then; OnAppearing recomputes this visibility each time the page shows.
			if (Settings.Token != "0" && string.IsNullOrEmpty(Settings.Token))
			{
				CustDiscount.IsVisible = false;
			}
			stack.Children.Add(CustDiscount);
			stack.Children.Add(new ContentView
			{
				Padding = PaddingRef.BigTopNoBottom,
				Content = new GALVOVELHeaderLabel
				{
					Text = "Additional Services",
					TextColor = ColorRef.RLBlueGray,
					FontSize = FontRef.VeryLargeHeader,
					FontFamily = FontRef.HeaderLabelFont,
					StyleId = FontRef.HeaderLabelFont
				},
			});
			stack.Children.Add(new RLFormHeader("ORIGIN OPTIONS")
			{
				Padding = PaddingRef.SmallBottomSmallTop
			});
			OriginLiftgate = new RLFormCheckboxGrid("Origin Liftgate", "", "Select this service when a loading dock is not available. A liftgate is a mechanical platform at the back of some trucks that is used to raise the freight from the ground onto the bed of the truck.  Additional fees apply for this service.");
			stack.Children.Add(OriginLiftgate);
			ResidentialPickup = new RLFormCheckboxGrid("Residential/Limited Access Pickup", "", "Select this option if you are shipping from non-commercial, residential and/or private locations. For more see Rules Tariff #753. Additional fees apply for this service.");
			stack.Children.Add(ResidentialPickup);
			InsidePickup = new RLFormCheckboxGrid("Inside Pickup", "", "Select this option if you need the driver to go inside (beyond the loading area described in Item 750 of the Rules Tariff) to pickup your shipment. Additional fees apply for this service.");
			stack.Children.Add(InsidePickup);
			stack.Children.Add(new RLFormHeader("DESTINATION OPTIONS"));
			DestinationLiftgate = new RLFormCheckboxGrid("Destination Liftgate", "", "Select this service when a loading dock is not available. A liftgate is a platform at the back of certain trucks that can lower the shipment from the truck to the ground.  Additional fees apply for this service.");
			stack.Children.Add(DestinationLiftgate);
			ResidentialDelivery = new RLFormCheckboxGrid("Residential/Limited Access Delivery", "", "Select this option if you are shipping to non-commercial, residential and/or private locations. For a complete list of locations that are considered residential/limited access, please see Rules Tariff #753. Additional fees apply for this service. *Some residential deliveries may require additional days of service. *Note: Some residential deliveries may require additional days of service.");
			stack.Children.Add(ResidentialDelivery);
			InsideDelivery = new RLFormCheckboxGrid("Inside Delivery", "", "Select this option if you need the driver to go inside (beyond the unloading area described in Item 750 of the Rules Tariff) to deliver your shipment.  Additional fees apply for this service.");
			stack.Children.Add(InsideDelivery);
			DeliveryNotification = new RLFormCheckboxGrid("Delivery Notification", "", "Select this option if you need Northline Freight to contact the shipper or consignee to schedule a delivery appointment. Additional fees apply for this service.");
			stack.Children.Add(DeliveryNotification);
			SortAndSegregate = new RLFormCheckboxGrid("Sort and Segregate", "", "Choose this option if you would like your shipment loaded according to sizes, brands, flavors and/or other distinguishing characteristics rather than by lots or units destined to each consignee. Item 882 of the Rules Tariff.");
			stack.Children.Add(SortAndSegregate);
			stack.Children.Add(new RLFormHeader("SHIPMENT OPTIONS"));
			Freezable = new RLFormCheckboxGrid("Freezable", "")
			{
				IsVisible = false
			};
			stack.Children.Add(Freezable);
			Hazmat = new RLFormCheckboxGrid("Hazmat", "", "Select this option if your freight is classified as hazardous.  Hazmat, or hazardous materials, are any substance or material that can adversely affect the safety of the public, handlers, or carriers during transportation.  Hazmat freight is regulated by the Department of Transportation and requires special handling and placarding.  Additional fees apply for this service.");
			stack.Children.Add(Hazmat);
			var dimGR = new TapGestureRecognizer();
			dimGR.Tapped += (s, e) =>
			{
				toggleOverdimPieces(s, e);
			};
			// Shown only while the overdimension box is checked; ValidateRQPage uses its
			// visibility to decide whether a piece count is required.
			OverDimPieces = new RLFormEntry("Pieces:", "")
			{
				IsVisible = false
			};
			OverDimPieces.Entry.Keyboard = Keyboard.Numeric;
			OverDimensions = new RLFormCheckboxGrid("Overdimensions", "", "Select over dimension if any of the articles being shipped are fourteen (14) feet or greater in length. Item 670 of the Rules Tariff.");
			// The box's and title's recognizers are replaced, so a tap on either goes through
			// toggleOverdimPieces, which flips the check and shows or hides the pieces entry in
			// one step.
			OverDimensions.CheckBox.GestureRecognizers.Clear();
			OverDimensions.CheckBox.GestureRecognizers.Add(dimGR);
			OverDimensions.Title.GestureRecognizers.Clear();
			OverDimensions.Title.GestureRecognizers.Add(dimGR);
			stack.Children.Add(new StackLayout
			{
				BackgroundColor = Color.White,
				Children = { OverDimensions, OverDimPieces },
				IsClippedToBounds = true
			});
			ClearBtn = new Button
			{
				Text = "Clear",
				BackgroundColor = Color.White,
				TextColor = ColorRef.RLGreen
			};
			ClearBtn.Clicked += Clear;
			SubmitBtn = new Button
			{
				Text = "SUBMIT"
			};
			SubmitBtn.Clicked += GetRateQuoteResult;
			stack.Children.Add(
				new StackLayout
				{
					Padding = PaddingRef.Top,
					Spacing = 5,
					Children = {
						SubmitBtn,
						ClearBtn
					}
				}
			);
			scrollView = new ScrollView();
			scrollView.Content = stack;

			// The final scroll content wraps the form stack under a white "Get a Rate Quote" title
			// banner.
			scrollView.Content = new StackLayout
			{
				BackgroundColor = ColorRef.RLBackGray,
				VerticalOptions = LayoutOptions.Start,
				Padding = PaddingRef.Bottom,
				Spacing = 0,
				Children = {
					new ContentView{
						Padding = PaddingRef.BigLeftBigRight,
						BackgroundColor = Color.White,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Content = new GALVOVELHeaderLabel
						{
							Text = "Get a Rate Quote",
							TextColor = ColorRef.RLBlueGray,
							FontSize = FontRef.VeryLargeHeader,
							FontFamily = FontRef.HeaderLabelFont,
							StyleId = FontRef.HeaderLabelFont
						},
					},
					stack
				}
			};
			Content = scrollView;

			// Not awaited; the Freezable row stays hidden until Shared.EnableFreezable answers.
			DisplayFreezable();
		}

		/// <summary>
		/// Submit handler: validates, builds the request from the form, posts it, and either opens
		/// the results page or lists the error; the submit button is disabled for the duration so a
		/// second tap can't send a second request.
		/// </summary>
		async void GetRateQuoteResult(object sender, EventArgs e)
		{
			SubmitBtn.IsEnabled = false;
			XfPopups.XfPopups.ShowPopup(this, new LoadingPopup());

			Dictionary<string, string> dict = new Dictionary<string, string>();

			// ValidateRQPage must run before the request is built, because it sets the country
			// fields used below and guarantees both pickers have a selection.
			if (ValidateRQPage())
			{
				// Picker entries are built by GetCityState as "City, State", so splitting on the
				// comma gives the city at index 0 and the state at index 1.
				var originPiece = OriginCityState.Picker.Items[OriginCityState.Picker.SelectedIndex].Trim().Split(',');
				var destinationPiece = DestinationCityState.Picker.Items[DestinationCityState.Picker.SelectedIndex].Trim().Split(',');

				var rateQuote = new dalvadex.Objects.RateQuote.RateQuoteRequest();
				rateQuote.Origin = new dalvadex.Objects.RateQuote.RQServicePoint()
				{
					City = originPiece[0].Trim(),
					StateOrProvince = originPiece[1].Trim(),
					ZipOrPostalCode = OriginZip.Entry.Text,
					CountryCode = OriginCountry
				};

				rateQuote.Destination = new dalvadex.Objects.RateQuote.RQServicePoint()
				{
					City = destinationPiece[0].Trim(),
					StateOrProvince = destinationPiece[1].Trim(),
					ZipOrPostalCode = DestinationZip.Entry.Text,
					CountryCode = DestinationCountry
				};

				// The total is not sent; it is kept locally and attached to the parsed result so
				// the results page can show it.
				float totalWeight = 0;

				for (int i = 0; i < ItemsLayout.Children.Count; i++)
				{
					RQItem item = ItemsLayout.Children[i] as RQItem;


					float itemWeight;
					// Validation only checks that a weight was typed, so text that doesn't parse
					// becomes a weight of 0 here.
					float.TryParse(item.ItemWeight.Entry.Text, out itemWeight);

					rateQuote.HandlingUnits.Add(new dalvadex.Objects.RateQuote.HandlingUnit()
					{
						Class = item.ClassPckr.Picker.Items[item.ClassPckr.Picker.SelectedIndex],
						Weight = itemWeight,
					});

					totalWeight += itemWeight;
				}
				// Blank or unparsable COD and discount values are sent as 0.
				decimal cod;
				decimal.TryParse(CODAmount.Entry.Text, out cod);
				rateQuote.CODAmount = cod;

				decimal custDiscount;
				decimal.TryParse(CustDiscount.Entry.Text, out custDiscount);
				rateQuote.CustomerDiscount = custDiscount;

				rateQuote.Accessorials = new List<dalvadex.Objects.RateQuote.Accessorial>();
				if (OriginLiftgate.CheckBox.Checked)
					rateQuote.Accessorials.Add(dalvadex.Objects.RateQuote.Accessorial.OriginLiftgate);
				if (ResidentialPickup.CheckBox.Checked)
					rateQuote.Accessorials.Add(dalvadex.Objects.RateQuote.Accessorial.ResidentialPickup);
				if (InsidePickup.CheckBox.Checked)
					rateQuote.Accessorials.Add(dalvadex.Objects.RateQuote.Accessorial.InsidePickup);
				if (DestinationLiftgate.CheckBox.Checked)
					rateQuote.Accessorials.Add(dalvadex.Objects.RateQuote.Accessorial.DestinationLiftgate);
				if (ResidentialDelivery.CheckBox.Checked)
					rateQuote.Accessorials.Add(dalvadex.Objects.RateQuote.Accessorial.ResidentialDelivery);
				if (InsideDelivery.CheckBox.Checked)
					rateQuote.Accessorials.Add(dalvadex.Objects.RateQuote.Accessorial.InsideDelivery);
				if (DeliveryNotification.CheckBox.Checked)
					rateQuote.Accessorials.Add(dalvadex.Objects.RateQuote.Accessorial.DeliveryNotification);
				if (SortAndSegregate.CheckBox.Checked)
					rateQuote.Accessorials.Add(dalvadex.Objects.RateQuote.Accessorial.SortAndSegregate);
				if (Freezable.CheckBox.Checked)
					rateQuote.Accessorials.Add(dalvadex.Objects.RateQuote.Accessorial.Freezable);
				if (Hazmat.CheckBox.Checked)
					rateQuote.Accessorials.Add(dalvadex.Objects.RateQuote.Accessorial.Hazmat);
				// The piece count is sent only with the overdimension accessorial; unparsable text
				// gives 0.
				if (OverDimensions.CheckBox.Checked)
				{
					rateQuote.Accessorials.Add(dalvadex.Objects.RateQuote.Accessorial.OverDimension);

					int overDimPieces = 0;
					int.TryParse(OverDimPieces.Entry.Text, out overDimPieces);
					rateQuote.OverDimensionPcs = overDimPieces;
				}

				string payload;

				// The token is sent as the customer id, and the value "0" is sent as an empty
				// string instead.
				rateQuote.MyRLCID = Settings.Token;

				if (rateQuote.MyRLCID == "0")
					rateQuote.MyRLCID = "";

				dict.Add("request", JsonConvert.SerializeObject(rateQuote));

				// The request JSON travels as one form value named "request"; a null payload is
				// handled as a failed call.
				payload = await Util.DoRESTPost(dict, Util.envURL + "Service/RateQuote.svc/Domestic/", Settings.Token);
				if (payload != null)
				{
					//success
					dalvadex.Objects.Shared.ResultObject realResult = JsonConvert.DeserializeObject<dalvadex.Objects.Shared.ResultObject>(payload.ToString());

					// When the session check fails nothing is shown here; the close-loading
					// message after this block still runs.
					if (Util.isSessionStillActive(realResult.Result.Level, realResult.Result.Message, true))
					{
						// alert user on failure or response failure
						try
						{
							// Any exception in this block, such as a null CustomData or a
							// ToolResult that doesn't parse, falls to the catch, which shows the
							// same error as a non-zero level.
							string RQID = realResult.Result.CustomData.ToString();
							// Level 0 means success; any other level lists the server's message
							// under a generic error line.
							if (realResult.Result.Level == 0)
							{
								dalvadex.Objects.RateQuote.RateQuoteResult rqResult = JsonConvert.DeserializeObject<dalvadex.Objects.RateQuote.RateQuoteResult>(realResult.ToolResult.ToString());

								rqResult.TotalWeight = totalWeight;

								if (Device.OS == TargetPlatform.Android)
								{
									// On Android versions 20 and 21, or when the version is not
									// above 0, the results page is pushed without animation; other
									// versions animate.
									if (App.osVersion > 0 && App.osVersion != 20 && App.osVersion != 21)
									{
										Analytics.TrackEvent("Rate Quote Submit", null);
										await Navigation.PushAsync(new RateQuoteResultsPage(rqResult, RQID));
									}
									else
									{
										Analytics.TrackEvent("Rate Quote Submit", null);
										await Navigation.PushAsync(new RateQuoteResultsPage(rqResult, RQID), false);
									}
									// After navigating, the form is reset so returning to it shows
									// an empty quote.
									SubmitBtn.IsEnabled = true;
									Clear(null, null);
								}
								else
								{
									Analytics.TrackEvent("Rate Quote Submit", null);
									await Navigation.PushAsync(new RateQuoteResultsPage(rqResult, RQID));
									SubmitBtn.IsEnabled = true;
									Clear(null, null);
								}
							}
							else
							{
								// ValidateRQPage cleared ErrorMessages at the start of this
								// submit, so these labels are the only ones listed.
								ErrorMessages.Children.Add(new Label { Text = "Error Generating Rate Quote.", TextColor = Color.Red });
								if (!string.IsNullOrEmpty(realResult.Result.Message))
									ErrorMessages.Children.Add(new Label { Text = realResult.Result.Message, TextColor = Color.Red });
								MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
								SubmitBtn.IsEnabled = true;
								ErrorMessages.IsVisible = true;
								await scrollView.ScrollToAsync(0, 0, true);
							}
						}
						catch (Exception ex)
						{
							// Same error display as a non-zero level, so the user always sees a
							// message when the reply can't be read.
							ErrorMessages.Children.Add(new Label { Text = "Error Generating Rate Quote.", TextColor = Color.Red });
							if (!string.IsNullOrEmpty(realResult.Result.Message))
								ErrorMessages.Children.Add(new Label { Text = realResult.Result.Message, TextColor = Color.Red });
							MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
							SubmitBtn.IsEnabled = true;
							ErrorMessages.IsVisible = true;
							await scrollView.ScrollToAsync(0, 0, true);
						}
					}
				}
				else
				{
					ErrorMessages.Children.Add(new Label { Text = "Error Generating Rate Quote.", TextColor = Color.Red });
					ErrorMessages.IsVisible = true;
					MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
					SubmitBtn.IsEnabled = true;
					await scrollView.ScrollToAsync(0, 0, true);
				}
				// Runs after every outcome of a validated submit, so the loading popup is closed
				// and the button re-enabled even when the session check failed.
				MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
				SubmitBtn.IsEnabled = true;
			}
			else
			{
				// Validation failed; its messages are already listed, so only the popup and button
				// are restored.
				MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
				SubmitBtn.IsEnabled = true;
			}
		}

		/// <summary>
		/// Asks the service whether freight can move from the origin to the destination; it runs
		/// only when both zips are entered and both pickers have a selected entry, and otherwise
		/// just closes the loading popup opened by GetCityState.
		/// </summary>
		async void ValidateRoute(object sender, EventArgs e)
		{
			var origin = new dalvadex.Objects.ServicePoints.ServicePoint();
			var destination = new dalvadex.Objects.ServicePoints.ServicePoint();
			var destinations = new List<dalvadex.Objects.ServicePoints.ServicePoint>();
			Dictionary<string, string> dict = new Dictionary<string, string>();

			string originZipCode = OriginZip.Entry.Text;
			string destZipCode = DestinationZip.Entry.Text;
			string originCity = "";
			string originState = "";
			string destCity = "";
			string destState = "";

			if (!string.IsNullOrEmpty(originZipCode) && !string.IsNullOrEmpty(destZipCode))
			{
				// Route checking waits until the second side is also filled in, so the first zip
				// entered never triggers it.
				if (OriginCityState.Picker.SelectedIndex >= 0 && DestinationCityState.Picker.SelectedIndex >= 0 &&
						!string.IsNullOrEmpty(OriginCityState.Picker.Items[OriginCityState.Picker.SelectedIndex]) &&
						!string.IsNullOrEmpty(DestinationCityState.Picker.Items[DestinationCityState.Picker.SelectedIndex]))
				{
					originCity = OriginCityState.Picker.Items[OriginCityState.Picker.SelectedIndex];
					destCity = DestinationCityState.Picker.Items[DestinationCityState.Picker.SelectedIndex];
					// Entries without a comma go through whole as the city with no state.
					var pieces = originCity.Split(',');
					if (pieces.Count() > 1)
					{
						origin.City = pieces[0].Trim();
						origin.State = pieces[1].Trim();
					}
					else
					{
						origin.City = originCity;
					}
					var pieces2 = destCity.Split(',');
					if (pieces2.Count() > 1)
					{
						destination.City = pieces2[0].Trim();
						destination.State = pieces2[1].Trim();
					}
					else
					{
						destination.City = destCity;
					}

					// The zip is sent upper-cased and trimmed, while the country test runs on the
					// raw text; "CAN" is used only when it passes the Canadian check, and anything
					// else is sent as "USA".
					origin.ZipCode = originZipCode.ToUpper().Trim();
					origin.CountryCode = PostalCodes.IsValidCanadianZipCode(originZipCode) ? "CAN" : "USA";
					destination.ZipCode = destZipCode.ToUpper().Trim();
					destination.CountryCode = PostalCodes.IsValidCanadianZipCode(destZipCode) ? "CAN" : "USA";

					// The service takes a list of destinations, so the single destination is
					// wrapped in a one-item list.
					destinations.Add(destination);

					dict.Add("origin", JsonConvert.SerializeObject(origin));
					dict.Add("destinations", JsonConvert.SerializeObject(destinations));

					var payload = await Util.DoRESTPost(dict, Util.envURL + "Service/ServicePoints.svc/ValidateRoute/", Settings.Token);
					if (payload != null)
					{
						//success
						var resultObject = JsonConvert.DeserializeObject<dalvadex.Objects.Shared.ResultObject>(payload.ToString());

						if (Util.isSessionStillActive(resultObject.Result.Level, resultObject.Result.Message, true))
						{
							var result = JsonConvert.DeserializeObject<dalvadex.Objects.ServicePoints.RouteValidationResult>(resultObject.ToolResult.ToString());

							// An invalid route replaces any earlier errors with the service's
							// messages; if it sends none, the list is cleared but stays as it was
							// in visibility.
							if (!result.IsValidRoute)
							{
								ErrorMessages.Children.Clear();

								if (result.Messages != null && result.Messages.Count > 0)
								{
									foreach (string message in result.Messages)
									{
										ErrorMessages.Children.Add(new Label { Text = message, TextColor = Color.Red });
										ErrorMessages.IsVisible = true;
									}

									MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
									await scrollView.ScrollToAsync(0, 0, true);
								}

								MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
							}
							else
							{
								// A valid route hides the error list without removing its labels;
								// the next validation clears them.
								ErrorMessages.IsVisible = false;
								MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
							}
						}
						else
						{
							//session is no longer active
							MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
						}
					}
					else
					{
						MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
						//something really bad happened here
					}
				}
				else
				{
					MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
					//need to let user know needs more than zip code
				}
			}
			else
			{
				MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
				//they didn't enter a zip code
			}
		}

		/// <summary>
		/// async void so the constructor can start it without waiting; the visibility is set
		/// whenever the check completes.
		/// </summary>
		async void DisplayFreezable()
		{
			Freezable.IsVisible = await Shared.EnableFreezable();
		}

		/// <summary>
		/// Puts the form back to its starting state; it is both the Clear button handler and called
		/// after a successful quote with null arguments.
		/// </summary>
		public void Clear(object sender, EventArgs e)
		{
			ErrorMessages.Children.Clear();
			ErrorMessages.IsVisible = false;
			// Setting the zip text fires GetCityState when the text actually changes; with an
			// empty zip that handler only opens and then closes the loading popup.
			OriginZip.Entry.Text = "";
			DestinationZip.Entry.Text = "";
			resetCityStateField(true);
			resetCityStateField(false);
			OriginCountry = "";
			DestinationCountry = "";
			// A fresh single item replaces all items, with Delete hidden and the shared recognizer
			// attached, matching the constructor's setup.
			var item = new RQItem();
			item.Delete.IsVisible = false;
			item.Delete.GestureRecognizers.Add(gr);
			ItemsLayout.Children.Clear();
			ItemsLayout.Children.Add(item);
			AddItem.IsVisible = true;
			CODAmount.Entry.Text = "";
			CustDiscount.Entry.Text = "";
			OverDimPieces.Entry.Text = "";
			OverDimPieces.IsVisible = false;
			// Sent here because the results path and the button tap may leave the loading popup
			// open.
			MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
			OriginLiftgate.CheckBox.Checked = false;
			ResidentialPickup.CheckBox.Checked = false;
			InsidePickup.CheckBox.Checked = false;
			DestinationLiftgate.CheckBox.Checked = false;
			ResidentialDelivery.CheckBox.Checked = false;
			InsideDelivery.CheckBox.Checked = false;
			DeliveryNotification.CheckBox.Checked = false;
			SortAndSegregate.CheckBox.Checked = false;
			Freezable.CheckBox.Checked = false;
			Hazmat.CheckBox.Checked = false;
			OverDimensions.CheckBox.Checked = false;
			// Not awaited; the scroll back to the top runs after Clear returns.
			scrollView.ScrollToAsync(0, 0, false);
		}

		/// <summary>
		/// Runs on every text change of either zip entry, so each keystroke opens the loading
		/// popup; it is closed again by ValidateRoute or by one of the close-loading messages
		/// below.
		/// </summary>
		private async void GetCityState(object sender, TextChangedEventArgs e)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			MainPageCS page = (MainPageCS)Application.Current.MainPage;

			XfPopups.XfPopups.ShowPopup(this, new LoadingPopup());

			string zipCode = e.NewTextValue;
			string country = string.Empty;
			if (!string.IsNullOrEmpty(zipCode))
			{
				// US codes are tested first, so "USA" wins if a code were to pass both tests; text
				// that passes neither leaves country empty, and the picker is left as it was.
				if (PostalCodes.IsValidDomesticZipCode(zipCode))
				{
					country = "USA";
					if (sender == OriginZip.Entry)
					{
						// Switching to a US code hides the Canadian notice only if the other zip
						// is non-empty and not Canadian; if the other zip is empty, the notice
						// keeps its current visibility.
						if (!string.IsNullOrEmpty(DestinationZip.Entry.Text) && !PostalCodes.IsValidCanadianZipCode(DestinationZip.Entry.Text))
						{
							// remove warning
							CanadianMessages.IsVisible = false;
							CanadianHeader.IsVisible = false;
						}
					}
					else if (!string.IsNullOrEmpty(OriginZip.Entry.Text) && !PostalCodes.IsValidCanadianZipCode(OriginZip.Entry.Text))
					{
						// remove warning
						CanadianMessages.IsVisible = false;
						CanadianHeader.IsVisible = false;
					}
				}
				else if (PostalCodes.IsValidCanadianZipCode(zipCode))
				{
					// A Canadian code on either side shows the document notice.
					country = "CAN";

					// show warning
					CanadianMessages.IsVisible = true;
					CanadianHeader.IsVisible = true;
				}
			}

			if (!string.IsNullOrEmpty(country))
			{
				dict.Add("zipCode", zipCode);
				dict.Add("country", country);

				// The lookup is a GET with zipCode and country as the parameters.
				var payload = await Util.DoRESTGet(dict, Util.envURL + "Service/ServicePoints.svc/cities/", Settings.Token);
				if (payload != null)
				{
					//success
					var resultObject = JsonConvert.DeserializeObject<dalvadex.Objects.Shared.ResultObject>(payload.ToString());

					if (Util.isSessionStillActive(resultObject.Result.Level, resultObject.Result.Message, true))
					{
						// Each returned point becomes a "City, State" picker entry, the format
						// that GetRateQuoteResult and ValidateRoute later split on the comma.
						var cityState = JsonConvert.DeserializeObject<System.Collections.Generic.List<dalvadex.Objects.RateQuote.ServicePoint>>(resultObject.ToolResult.ToString());

						if (sender == OriginZip.Entry)
						{
							OriginCityState.Picker.Items.Clear();
							for (int i = 0; i < cityState.Count; i++)
							{
								OriginCityState.Picker.Items.Add(cityState[i].City + ", " + cityState[i].State);
							}
							// Each new list selects its first city, so a single match needs no
							// user choice.
							OriginCityState.Picker.SelectedIndex = 0;
						}
						else if (sender == DestinationZip.Entry)
						{
							DestinationCityState.Picker.Items.Clear();
							for (int i = 0; i < cityState.Count; i++)
							{
								DestinationCityState.Picker.Items.Add(cityState[i].City + ", " + cityState[i].State);
							}
							DestinationCityState.Picker.SelectedIndex = 0;
						}

						// Found cities enable the picker and start the route check, which closes
						// the loading popup itself; no cities clears and disables the picker and
						// shows an error popup.
						if (cityState.Count > 0)
						{
							activateCityStateField(sender == OriginZip.Entry ? true : false);
							ValidateRoute(sender, e);
						}
						else
						{
							resetCityStateField(sender == OriginZip.Entry ? true : false);
							string message = string.Format("No cities were found for the zip code provided ({0}). Please verify the correct country is selected before entering the zip code.", sender == OriginZip.Entry ? OriginZip.Entry.Text : DestinationZip.Entry.Text);
							XfPopups.XfPopups.ShowPopup(page, new ErrorPopup(message));
							MessagingCenter.Send(page, "GALVOVEL.App.CloseLoading");
						}
					}
					else
					{
						//session is no longer active
						resetCityStateField(sender == OriginZip.Entry ? true : false);
						MessagingCenter.Send(page, "GALVOVEL.App.CloseLoading");
					}
				}
				else
				{
					resetCityStateField(sender == OriginZip.Entry ? true : false);
					MessagingCenter.Send(page, "GALVOVEL.App.CloseLoading");
					//something really bad happened here
				}
			}
			else
			{
				MessagingCenter.Send(page, "GALVOVEL.App.CloseLoading");
			}
		}

		/// <summary>
		/// Adds one item up to a limit of eight; the first item's Delete becomes visible because a
		/// second item now exists.
		/// </summary>
		private void AddRateQuoteItem(object sender, EventArgs e)
		{
			if (ItemsLayout.Children.Count < 8)
			{
				(ItemsLayout.Children[0] as RQItem).Delete.IsVisible = true;

				var item = new RQItem();
				// Numbers the new item from the count before adding; with three items the new one
				// is labelled "Item 4".
				item.Namelbl.Text = "Item " + (ItemsLayout.Children.Count + 1);
				item.Delete.GestureRecognizers.Add(gr);
				ItemsLayout.Children.Add(item);

				if (ItemsLayout.Children.Count == 8)
				{
					AddItem.IsVisible = false;
				}
			}
		}
		/// <summary>
		/// Removes the item whose Delete was tapped and renumbers the items after it, then restores
		/// the add button and hides Delete when one item is left.
		/// </summary>
		private void RemoveRateQuoteItem(object sender, EventArgs e)
		{
			bool renumber = false;

			for (int i = 0; i < ItemsLayout.Children.Count; i++)
			{
				var item = ItemsLayout.Children[i] as RQItem;
				// The sender is the tapped Delete control, because every Delete carries the shared
				// recognizer gr.
				if (sender == item.Delete)
				{
					ItemsLayout.Children.Remove(item);
					// Stepping i back keeps the loop on the item that slid into the removed slot;
					// removing item 2 of 4 leaves i at 0, so the next pass relabels old item 3 as
					// "Item 2" and old item 4 as "Item 3".
					i--;
					renumber = true;
				}

				if (renumber)
				{
					item.Namelbl.Text = "Item " + (i + 1);
				}
			}

			if (ItemsLayout.Children.Count < 8)
			{
				AddItem.IsVisible = true;
			}

			// With one item left its Delete is hidden, so the list can't become empty.
			if (ItemsLayout.Children.Count == 1)
			{
				((RQItem)ItemsLayout.Children[0]).Delete.IsVisible = false;
			}
		}

		/// <summary>
		/// Keeps the check state and the pieces entry's visibility in step; ValidateRQPage relies
		/// on that link.
		/// </summary>
		public void toggleOverdimPieces(object sender, EventArgs e)
		{
			OverDimensions.CheckBox.Checked = !OverDimensions.CheckBox.Checked;
			OverDimPieces.IsVisible = OverDimensions.CheckBox.Checked;
		}
		/// <summary>
		/// Empties and disables one side's City/State picker; isOrigin picks the side.
		/// </summary>
		public void resetCityStateField(bool isOrigin)
		{
			if (isOrigin)
			{
				OriginCityState.Picker.Items.Clear();
				OriginCityState.Picker.IsEnabled = false;
			}
			else
			{
				DestinationCityState.Picker.Items.Clear();
				DestinationCityState.Picker.IsEnabled = false;
			}
		}
		public void activateCityStateField(bool isOrigin)
		{
			if (isOrigin)
			{
				OriginCityState.Picker.IsEnabled = true;
			}
			else
			{
				DestinationCityState.Picker.IsEnabled = true;
			}
		}
		/// <summary>
		/// Checks the form, lists every problem found in ErrorMessages, and returns false if any
		/// exist; as a side effect it sets OriginCountry and DestinationCountry for the request.
		/// </summary>
		private bool ValidateRQPage()
		{
			bool isValid = true;
			// The countries are reset here, so a zip that fails both code tests always reaches the
			// "invalid" message in its final branch.
			OriginCountry = string.Empty;
			DestinationCountry = string.Empty;

			ErrorMessages.IsVisible = false;

			// Clear error messages if they exist.
			ErrorMessages.Children.Clear();

			// Origin Zip Code
			if (string.IsNullOrEmpty(OriginZip.Entry.Text))
			{
				isValid = false;
				ErrorMessages.Children.Add(new Label { Text = "Origin Zipcode is required.", TextColor = Color.Red });
			}
			else if (PostalCodes.IsValidDomesticZipCode(OriginZip.Entry.Text))
			{
				OriginCountry = "USA";
			}
			else if (PostalCodes.IsValidCanadianZipCode(OriginZip.Entry.Text))
			{
				OriginCountry = "CAN";
			}
			else
			{
				if (string.IsNullOrEmpty(OriginCountry))
				{
					isValid = false;
					ErrorMessages.Children.Add(new Label { Text = "Origin Zipcode is invalid.", TextColor = Color.Red });
				}
			}
			// The city/state check runs for every code entered.
			if (!string.IsNullOrEmpty(OriginZip.Entry.Text) && (OriginCityState.Picker.SelectedIndex < 0 || string.IsNullOrEmpty(OriginCityState.Picker.Items[OriginCityState.Picker.SelectedIndex])))
			{
				isValid = false;
				ErrorMessages.Children.Add(new Label { Text = "Origin City / State  is required.", TextColor = Color.Red });
			}

			// Destination Zip Code
			if (string.IsNullOrEmpty(DestinationZip.Entry.Text))
			{
				isValid = false;
				ErrorMessages.Children.Add(new Label { Text = "Destination Zipcode is required.", TextColor = Color.Red });
			}
			else if (PostalCodes.IsValidDomesticZipCode(DestinationZip.Entry.Text))
			{
				DestinationCountry = "USA";
			}
			else if (PostalCodes.IsValidCanadianZipCode(DestinationZip.Entry.Text))
			{
				DestinationCountry = "CAN";
			}
			else
			{
				if (string.IsNullOrEmpty(DestinationCountry))
				{
					isValid = false;
					ErrorMessages.Children.Add(new Label { Text = "Destination Zipcode is invalid.", TextColor = Color.Red });
				}
			}
			// The city/state rule applies whenever a zip is entered, even an invalid one, so one
			// bad zip can give two messages.
			if (!string.IsNullOrEmpty(DestinationZip.Entry.Text) && (DestinationCityState.Picker.SelectedIndex < 0 || string.IsNullOrEmpty(DestinationCityState.Picker.Items[DestinationCityState.Picker.SelectedIndex])))
			{
				isValid = false;
				ErrorMessages.Children.Add(new Label { Text = "Destination City / State  is required.", TextColor = Color.Red });
			}

			// Items
			for (int i = 0; i < ItemsLayout.Children.Count; i++)
			{
				// Messages use 1-based item numbers to match the "Item N" labels.
				RQItem item = ItemsLayout.Children[i] as RQItem;

				//freight class
				if (item.ClassPckr.Picker.SelectedIndex < 0 || string.IsNullOrEmpty(item.ClassPckr.Picker.Items[item.ClassPckr.Picker.SelectedIndex]))
				{
					isValid = false;
					ErrorMessages.Children.Add(new Label { Text = "Item " + (i + 1).ToString() + " class is required.", TextColor = Color.Red });
				}

				//weight
				if (string.IsNullOrEmpty(item.ItemWeight.Entry.Text))
				{
					// Only presence is checked; non-numeric weight text passes here and is sent as
					// 0.
					isValid = false;
					ErrorMessages.Children.Add(new Label { Text = "Item " + (i + 1).ToString() + " weight is required.", TextColor = Color.Red });
				}

			}

			// Visibility of the pieces entry stands in for the overdimension check state, which
			// toggleOverdimPieces keeps in step.
			if (OverDimPieces.IsVisible == true)
			{
				if (string.IsNullOrEmpty(OverDimPieces.Entry.Text))
				{
					isValid = false;
					ErrorMessages.Children.Add(new Label { Text = "Overdimension Pieces is required.", TextColor = Color.Red });
				}
			}

			if (!isValid)
			{
				ErrorMessages.IsVisible = true;
				// Not awaited; the page scrolls to the errors while the caller continues.
				scrollView.ScrollToAsync(0, 0, true);
			}

			return isValid;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The discount field shows when the token is "0" or empty and hides otherwise, and its
			// text is cleared each time the page appears.
			CustDiscount.IsVisible = (Settings.Token == "0" || string.IsNullOrEmpty(Settings.Token)) ? true : false;
			CustDiscount.Entry.Text = "";

			// Without a connection a no-network popup is shown, but the form stays usable.
			if (!CrossConnectivity.Current.IsConnected)
			{
				XfPopups.XfPopups.ShowPopup(this, new NoNetPage());
			}
		}
	}
}
