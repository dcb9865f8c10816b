/*
 * Builds and runs a Xamarin.Forms pickup request form: shipper and optional contact details, up to
 * eight destination items, pickup date and times, load attributes, service options and a service
 * level. Country pickers are filled from a country service; a shipper country change clears the
 * shipper zip and reloads every item's destination countries, and each zip change looks up "City,
 * State" entries through the ServicePoints cities endpoint. Each new city selection asks the
 * PickupRequest ServiceLevels endpoint which guaranteed options apply, then picks a default radio.
 * Submit validates locally, then validates the route, and only then posts the request and opens
 * the result page. Populate prefills from a rate quote by storing its zips, cities and service
 * code in the _rq fields, which those lookups read when choosing defaults; Clear resets
 * everything.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using dalvadex.Objects.PickupRequest;
using dalvadex.Objects.Enums;
using dalvadex.Objects.ServicePoints;
using dalvadex.Helpers;
using dalvadex.XfPopups;
using dalvadex.Objects.Shared;
using dalvadex.Validation;
using dalvadex.Elements;
using dalvadex.Elements.CustomRendered;
using dalvadex.Common;
using dalvadex.Objects.RateQuote;
using Constraint = dalvadex.Objects.PickupRequest.Constraint;
using Microsoft.Azure.Mobile.Analytics;

namespace dalvadex
{
	public class PickupRequestPage : ContentPage
	{
		/// <summary>
		/// Origin countries keyed by the name shown in ShipperCountry; looking up the selected name
		/// gives the Country whose ISO3 goes to the services. Built once by GetCountryLists, with
		/// repeated names skipped.
		/// </summary>
		Dictionary<string, Country> _origins;
		/// <summary>
		/// Destination countries keyed by the name shown in each item's country picker;
		/// ValidateUsingZip decides whether that item's zip field is shown and required. Rebuilt by
		/// GetDestinationCountryList after each shipper country change.
		/// </summary>
		Dictionary<string, Country> _destinations;
		/// <summary>
		/// Prefill values from a rate quote: zips, cities in the same "City, State" form as the
		/// picker entries, and the quoted service code. Empty means no quote, so lookups fall back
		/// to their first entry or to standard service; Populate sets them and Clear empties them.
		/// </summary>
		string _rqOrgZip, _rqDestZip, _rqOrgCity, _rqDestCity, _rqSvcCode;

		public StackLayout 		ErrorMessages;
		public RLFormEntry 		ShipperName, ContactName1, AddressLine1, AddressLine2,
								ShipperZip, ShipperPhone, ShipperPhoneExt, ShipperEmail;
		public RLFormPicker		ShipperCityState, ShipperCountry;
		public RLFormCheckbox	ContactHeader;
		public StackLayout		ContactSection;
		public RLFormEntry 		ContactName2, CompanyName, ContactPhone, ContactPhoneExt, ContactEmail;
		public StackLayout		Destinations;
		public RLFormDate		PickupDate;
		public RLFormTime		ReadyTime, CloseTime;
		public RLFormCheckboxGrid	Food, Poison, Hazmat, Freezable;
		/// <summary>
		/// The four service level radios act as one group only through SvcLevelTapped and
		/// checkDefaultSvcSelection, which uncheck the others.
		/// </summary>
		public RLFormRadio		_gsdsSvc, _gsamSvc, _gshwSvc, _stdSvc;
		public RLEditor			AdditionalInstructions;
		public RLFormCheckboxGrid	InsidePickup, ResidentialPickup, Liftgate, NoRollup, Tradeshow;
		/// <summary>
		/// _gshwBox holds the hourly window radio together with _gshwLayout, the window start and
		/// end pickers, so the service level lookup can hide or show them as one.
		/// </summary>
		public StackLayout		ServiceLevels, _gshwBox, _gshwLayout;
		public TapGestureRecognizer gr;
		public ScrollView		scrollView;
		public RLFormTime		_gshwStart, _gshwEnd;
		/// <summary>
		/// Warning labels set by TestTime and the pickup date handler; they only warn, and whether
		/// Submit goes ahead is decided separately by ValidatePURPage.
		/// </summary>
		public Label			_closeTimeWindowError, _pickupCloseTimeError, _sixDayWindowError;

		/// <summary>
		/// One recognizer is shared by every destination item's delete control;
		/// RemoveDestinationItem finds the tapped item by comparing the sender with each item's
		/// Delete.
		/// </summary>
		TapGestureRecognizer	DeleteGR;
		Button AddItem, ClearBtn, SubmitBtn;

		/// <summary>
		/// Lays out the whole form in order, wires every handler, then starts the async country
		/// load. The shipper country selection made by that load is what first fills the
		/// destination countries, through OnShipperCountryChanged.
		/// </summary>
		public PickupRequestPage()
		{
			_rqOrgZip = string.Empty;
			_rqOrgCity = string.Empty;
			_rqDestZip = string.Empty;
			_rqDestCity = string.Empty;
			_rqSvcCode = string.Empty;

			StackLayout GALVOVELScrollLayout = new StackLayout
			{
				BackgroundColor = ColorRef.RLBackGray,
				VerticalOptions = LayoutOptions.Start,
				Padding = PaddingRef.NoTop,
				Spacing = 1
			};

			// First child of the scrolling layout, so scrolling to the top brings this error list
			// into view.
			GALVOVELScrollLayout.Children.Add(ErrorMessages = new StackLayout(){IsVisible = false });

			//Shipper
			GALVOVELScrollLayout.Children.Add(new RLFormHeader("SHIPPER INFORMATION"));

			//Company Name
			GALVOVELScrollLayout.Children.Add(ShipperName = new RLFormEntry("Name:", ""));
			ShipperName.Entry.Keyboard = Keyboard.Text;

			//Contact Name
			GALVOVELScrollLayout.Children.Add(ContactName1 = new RLFormEntry("Contact Name:", "(optional)"));
			ContactName1.Entry.Keyboard = Keyboard.Text;

			//Street Address
			GALVOVELScrollLayout.Children.Add(AddressLine1 = new RLFormEntry("Address:", ""));

			//Street Address 2
			GALVOVELScrollLayout.Children.Add(AddressLine2 = new RLFormEntry("Address:", "(optional)"));

			//Origins
			GALVOVELScrollLayout.Children.Add(ShipperCountry = new RLFormPicker("Country:"));
			// Fires when GetCountryLists first selects a country and on every later change; the
			// handler empties the shipper zip and reloads the destination countries.
			ShipperCountry.Picker.SelectedIndexChanged += OnShipperCountryChanged;

			//Zip Code
			GALVOVELScrollLayout.Children.Add(ShipperZip = new RLFormEntry("Zip Code:", ""));
			ShipperZip.Entry.Keyboard = Keyboard.Text;
			ShipperZip.Entry.ShowNumbersFirst = true;
			// Every keystroke runs GetCityState, which only calls the cities service once
			// PostalCodes accepts the text; partial input clears and disables the city picker
			// instead.
			ShipperZip.Entry.TextChanged += GetCityState;

			//CityState
			GALVOVELScrollLayout.Children.Add(ShipperCityState = new RLFormPicker("City/State:"));
			// Disabled until a city lookup returns; activateCityStateField enables it again.
			ShipperCityState.Picker.IsEnabled = false;
			// A new shipper city selection requests the guaranteed service levels for the current
			// route.
			ShipperCityState.Picker.SelectedIndexChanged += GetServiceLevels;

			//Phone
			GALVOVELScrollLayout.Children.Add(ShipperPhone = new RLFormEntry("Phone:", ""));
			ShipperPhone.Entry.Keyboard = Keyboard.Telephone;
			// Reformatted through Shared.FormatPhone both when the user completes the entry and
			// when focus leaves it.
			ShipperPhone.Entry.Completed += OnPhoneChanged;
			ShipperPhone.Entry.Unfocused += OnPhoneChanged;
			//Ext
			GALVOVELScrollLayout.Children.Add(ShipperPhoneExt = new RLFormEntry("Ext:", ""));
			ShipperPhoneExt.Entry.Keyboard = Keyboard.Telephone;

			//Email
			GALVOVELScrollLayout.Children.Add(ShipperEmail = new RLFormEntry("Email:", "(optional)"));
			ShipperEmail.Entry.Keyboard = Keyboard.Email;

			//Contact Information Header
			GALVOVELScrollLayout.Children.Add(new StackLayout { Padding = PaddingRef.Top }); //bit of spacing
			// Tapping the checkbox or its text shows the contact section for a requestor other
			// than the shipper.
			GALVOVELScrollLayout.Children.Add(ContactHeader = new RLFormCheckbox("Contact Information", "If different than Shipper Information"));
			var contactGR = new Xamarin.Forms.TapGestureRecognizer ();
			contactGR.Tapped += (s, e) => {
				toggleContactInfo(s, e);
			};
			// Existing recognizers are removed first, so a tap on either part runs only
			// toggleContactInfo, which flips the checkbox and the section visibility together.
			ContactHeader.CheckBox.GestureRecognizers.Clear ();
			ContactHeader.CheckBox.GestureRecognizers.Add (contactGR);
			ContactHeader.tempLayout.GestureRecognizers.Clear ();
			ContactHeader.tempLayout.GestureRecognizers.Add (contactGR);

			// Visibility follows the checkbox at construction; ContactEntered still reads these
			// fields whether or not the section is shown.
			ContactSection = new StackLayout
			{
				Padding = PaddingRef.None,
				Spacing = 1,
				IsVisible = ContactHeader.CheckBox.Checked,
			};

			//Contact Name
			ContactSection.Children.Add(ContactName2 = new RLFormEntry("Name:", ""));
			ContactName2.Entry.Keyboard = Keyboard.Text;

			//Company Name
			ContactSection.Children.Add(CompanyName = new RLFormEntry("Company:", "(optional)"));
			CompanyName.Entry.Keyboard = Keyboard.Text;

			//Phone
			ContactSection.Children.Add(ContactPhone = new RLFormEntry("Phone:", ""));
			ContactPhone.Entry.Keyboard = Keyboard.Telephone;
			ContactPhone.Entry.Completed += OnPhoneChanged;
			ContactPhone.Entry.Unfocused += OnPhoneChanged;
			//Ext
			ContactSection.Children.Add(ContactPhoneExt = new RLFormEntry("Ext:", ""));
			ContactPhoneExt.Entry.Keyboard = Keyboard.Telephone;

			//Email
			ContactSection.Children.Add(ContactEmail = new RLFormEntry("Email:", ""));
			ContactEmail.Entry.Keyboard = Keyboard.Email;

			GALVOVELScrollLayout.Children.Add(ContactSection);

			//Final Destination
			var DestinationLabel = new RLFormHeader("DESTINATION INFORMATION")
			{
				HorizontalOptions = LayoutOptions.StartAndExpand
			};

			GALVOVELScrollLayout.Children.Add(new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children = { DestinationLabel }
			});

			DeleteGR = new TapGestureRecognizer();
			DeleteGR.Tapped += (s, e) => {
				RemoveDestinationItem(s, e);
			};

			// The first destination item: its delete control stays hidden because at least one
			// item must remain, and its city picker waits for a lookup. Its country list is filled
			// later by GetDestinationCountryList.
			var DestinationItem = new DestinationItem();
			DestinationItem.DestinationZip.Entry.TextChanged += GetCityState;
			DestinationItem.DestinationCityState.Picker.SelectedIndexChanged += GetServiceLevels;
			DestinationItem.DestinationCityState.Picker.IsEnabled = false;
			DestinationItem.Delete.IsVisible = false;
			DestinationItem.Delete.GestureRecognizers.Add(DeleteGR);

			// Holds only DestinationItem children; several methods cast each child to
			// DestinationItem and treat index 0 as the item a rate quote prefills.
			Destinations = new StackLayout
			{
				Padding = PaddingRef.Bottom,
				Children = { DestinationItem },
			};

			GALVOVELScrollLayout.Children.Add(Destinations);

			//Item Button
			AddItem = new Button
			{
				Text = "ADD ITEM",
				BackgroundColor = ColorRef.RLBlueGray
			};
			// The add button image is set only on Android.
			if (Device.OS == TargetPlatform.Android)
				AddItem.Image = "btn_add.png";
			AddItem.Clicked += AddAnotherItem;
			GALVOVELScrollLayout.Children.Add(AddItem);

			//Pickup Information
			GALVOVELScrollLayout.Children.Add(new RLFormHeader("PICKUP INFORMATION"));

			//Date
			PickupDate = new RLFormDate("Date:");

			// Dates before today can't be picked.
			this.PickupDate.DatePicker.MinimumDate = DateTime.Today;
			// Compares the picked date, at midnight, with now plus six days including the current
			// time. Example: at 10:00 on a Monday, the next Sunday is not later than Sunday 10:00
			// and shows no warning, while the Monday after does.
			this.PickupDate.DatePicker.PropertyChanged += (sender, e) => {
				if (e.PropertyName == "Date") {
					DateTime sixDays = DateTime.Now.AddDays(6);
					this._sixDayWindowError.Text = string.Format("ATTENTION: The pickup date requested ({0}) is more than 6 days in the future.", this.PickupDate.DatePicker.Date.ToString("MM\\/dd\\/yyyy"));
					this._sixDayWindowError.IsVisible = this.PickupDate.DatePicker.Date > sixDays;
				}
			};

			GALVOVELScrollLayout.Children.Add(PickupDate);
			GALVOVELScrollLayout.Children.Add(_sixDayWindowError = new Label { Text = "ATTENTION: The pickup date requested ({0}) is more than 6 days in the future.", TextColor = ColorRef.RLRed, IsVisible = false });

			//Ready Time
			var timer = DateTime.Now.TimeOfDay;
			// Ready time starts at the current time of day and close time two hours later; only
			// the time of day is kept, so at 22:30 the close time starts at 00:30.
			GALVOVELScrollLayout.Children.Add(ReadyTime = new RLFormTime("Ready Time:", timer));
			// Any change to the ready or close time reruns TestTime so the warning labels follow
			// the pickers.
			ReadyTime.TimePicker.PropertyChanged += (sender, e) => {
				if (e.PropertyName == "Time")
					TestTime();
			};
			//Close Time
			var finalTime = DateTime.Now.AddHours(2);
			GALVOVELScrollLayout.Children.Add(CloseTime = new RLFormTime("Close Time:", finalTime.TimeOfDay));
			CloseTime.TimePicker.PropertyChanged += (sender, e) => {
				if (e.PropertyName == "Time")
					TestTime();
			};
			GALVOVELScrollLayout.Children.Add(_closeTimeWindowError = new Label { Text = "ATTENTION: Pickup time is within 2 hours of the close time. Please call 555-555-0100 for driver availability.", TextColor = ColorRef.RLRed, IsVisible = false });

			GALVOVELScrollLayout.Children.Add(_pickupCloseTimeError = new Label { Text = "ATTENTION: Pickup close time is before pickup ready time.", TextColor = ColorRef.RLRed, IsVisible = false });

			//Food
			GALVOVELScrollLayout.Children.Add(Food = new RLFormCheckboxGrid("Food", ""));

			//Poison
			GALVOVELScrollLayout.Children.Add(Poison = new RLFormCheckboxGrid("Poison", ""));

			//Hazmat
			GALVOVELScrollLayout.Children.Add(Hazmat = new RLFormCheckboxGrid("Hazmat", ""));

			//Freezable
			GALVOVELScrollLayout.Children.Add(Freezable = new RLFormCheckboxGrid("Freezable", "No pickup on Friday") { IsVisible = false });

			AdditionalInstructions = new RLEditor
			{
				HeightRequest = 90,
				BackgroundColor = Color.White
			};

			GALVOVELScrollLayout.Children.Add(
				new StackLayout
				{
					BackgroundColor = Color.White,
					Padding = PaddingRef.Default,
					Children = {
						new Label { Text = "Additional Instructions",  VerticalOptions = LayoutOptions.Center, FontAttributes = FontAttributes.Bold },
						new ContentView {
							Padding = PaddingRef.SmallBorder,
							Content = AdditionalInstructions, BackgroundColor = ColorRef.RLBackGray }
					}
				}
			);

			//Service Options
			GALVOVELScrollLayout.Children.Add(new RLFormHeader("SERVICE OPTIONS"));

			//InsidePickup
			GALVOVELScrollLayout.Children.Add(InsidePickup = new RLFormCheckboxGrid("Inside Pickup", ""));

			//ResidentialPickup
			GALVOVELScrollLayout.Children.Add(ResidentialPickup = new RLFormCheckboxGrid("Residential/Limited Access Pickup", ""));

			//Liftgate
			GALVOVELScrollLayout.Children.Add(Liftgate = new RLFormCheckboxGrid("Liftgate", ""));

			//NoRollup
			GALVOVELScrollLayout.Children.Add(NoRollup = new RLFormCheckboxGrid("No Rollup", ""));

			//Service Levels
			GALVOVELScrollLayout.Children.Add(new RLFormHeader("SELECT A SERVICE LEVEL"));

			// One recognizer serves all four radios; SvcLevelTapped tells them apart by the
			// sender.
			var svcGR = new TapGestureRecognizer();
			svcGR.Tapped += (s, e) => {
				SvcLevelTapped(s, e);
			};

			// Standard service starts checked and is the only level shown before a service level
			// lookup.
			_stdSvc = new RLFormRadio("Standard Service", "The value you've come to expect from Northwind Freight at an affordable price.");
			_stdSvc.RadioCircle.Checked = true;
			_stdSvc.RadioCircle.GestureRecognizers.Add(svcGR);
			_stdSvc.tempLayout.GestureRecognizers.Add(svcGR);

			_gsdsSvc = new RLFormRadio("Guaranteed Service", "Your shipment will arrive by 5:00 PM on the service date. *"){ IsVisible = false };
			_gsdsSvc.RadioCircle.GestureRecognizers.Add(svcGR);
			_gsdsSvc.tempLayout.GestureRecognizers.Add(svcGR);

			_gsamSvc = new RLFormRadio("Guaranteed By Noon", "Your shipment will arrive by 12:00 PM on the service date. *"){ IsVisible = false  };
			// The noon option also takes taps on the whole radio, which is why SvcLevelTapped
			// accepts _gsamSvc itself as a sender.
			_gsamSvc.GestureRecognizers.Add(svcGR);
			_gsamSvc.RadioCircle.GestureRecognizers.Add(svcGR);
			_gsamSvc.tempLayout.GestureRecognizers.Add(svcGR);

			_gshwSvc = new RLFormRadio("Guaranteed Hourly Window", "Your shipment will arrive within hourly window** on the service date. *"){ IsVisible = false };

			_gshwSvc.RadioCircle.GestureRecognizers.Add(svcGR);
			_gshwSvc.tempLayout.GestureRecognizers.Add(svcGR);

			// Both window pickers start at the construction time; their times are only sent when
			// the hourly window radio is checked.
			_gshwStart = new RLFormTime ("Window Start", timer) { BackgroundColor = Color.White };
			_gshwEnd = new RLFormTime ("Window End", timer) { BackgroundColor = Color.White };

			_gshwLayout = new StackLayout {
				Padding = PaddingRef.Default,
				IsVisible = false,
				Children = {
					new ContentView{
						Padding = PaddingRef.SmallBorder,
						BackgroundColor = ColorRef.RLBackGray,
						Content = _gshwStart,
					},
					new ContentView{
						Padding = PaddingRef.SmallBorder,
						BackgroundColor = ColorRef.RLBackGray,
						Content = _gshwEnd,
					}
				}
			};

			_gshwBox = new StackLayout {
				BackgroundColor = Color.White,
				Children = {
					_gshwSvc,
					_gshwLayout
				},
				IsClippedToBounds = true
			};
			// The guaranteed radios start hidden and are shown by GetServiceLevels according to
			// the service's reply.
			ServiceLevels = new StackLayout
			{
				Padding = PaddingRef.Bottom,
				Spacing = 10,
				Children = {
					_stdSvc, _gsdsSvc, _gsamSvc, _gshwBox
				}
			};
			GALVOVELScrollLayout.Children.Add(ServiceLevels);

			//Clear 
			ClearBtn = new Button
			{
				Text = "Clear",
				BackgroundColor = Color.White,
				TextColor = ColorRef.RLGreen,
			};
			// Clear also runs after a successful submit, with null arguments.
			ClearBtn.Clicked += Clear;

			SubmitBtn = new Button
			{
				Text = "SUBMIT",
			};
			// Submit runs through GetPickupRequestResult, which keeps the button disabled until it
			// finishes.
			SubmitBtn.Clicked += (o, args) => { GetPickupRequestResult(o, args); };

			GALVOVELScrollLayout.Children.Add(new StackLayout
			{
				Padding = PaddingRef.None,
				Spacing = 5,
				Children = {
					SubmitBtn, ClearBtn
				}
			});

			// Kept as a field so validation and service errors can scroll back to the error list
			// at the top.
			scrollView = new ScrollView();
			scrollView.Content = new StackLayout
			{
				BackgroundColor = ColorRef.RLBackGray,
				VerticalOptions = LayoutOptions.Start,
				Padding = PaddingRef.None,
				Spacing = 0,
				Children =
				{
					new ContentView () {
						Padding = PaddingRef.BigLeftBigRight,
						BackgroundColor = Color.White,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Content = new GALVOVELHeaderLabel
						{
							Text = "Pickup Request",
							TextColor = ColorRef.RLBlueGray,
							FontSize = FontRef.VeryLargeHeader,
							FontFamily = FontRef.HeaderLabelFont,
							StyleId = FontRef.HeaderLabelFont,
						}
					},
					GALVOVELScrollLayout
				}
			};

			Content = scrollView;

			// GetCountryLists is async void: the constructor moves on before the countries arrive,
			// and the country selection it makes later starts the destination fill.
			GetCountryLists();
			// Sets the warnings for the starting times; the close time was read after the ready
			// time, so their gap is at least two hours and neither label shows.
			TestTime();
			DisplayFreezable();
		}

		/// <summary>
		/// Prefills the form from a rate quote result and the chosen service code. The _rq fields
		/// are stored first because the lookups started by the steps below read them when choosing
		/// the city, destination country and service level defaults.
		/// </summary>
		public void Populate(RateQuoteResult rqResult, string serviceCode)
		{
			_rqOrgZip = rqResult.Request.Origin.ZipOrPostalCode;
			_rqOrgCity = rqResult.Request.Origin.City + ", " + rqResult.Request.Origin.StateOrProvince;
			_rqDestZip = rqResult.Request.Destination.ZipOrPostalCode;
			_rqDestCity = rqResult.Request.Destination.City + ", " + rqResult.Request.Destination.StateOrProvince;
			_rqSvcCode = serviceCode;

			//populate the weight of the destination line
			var item = Destinations.Children[0] as DestinationItem;
			item.Weight.Entry.Text = rqResult.TotalWeight.ToString ();

			// The origin country comes from the quote's origin zip: a zip accepted as domestic
			// selects UNITED STATES, one accepted as Canadian selects CANADA, and anything else
			// leaves an empty name that IndexOf misses, so index 0 is used.
			int porigidx = 0;
			string tempOrgin = string.Empty;
			if (PostalCodes.IsValidDomesticZipCode(rqResult.Request.Origin.ZipOrPostalCode))
				tempOrgin = "UNITED STATES";
			else if (PostalCodes.IsValidCanadianZipCode(rqResult.Request.Origin.ZipOrPostalCode))
				tempOrgin = "CANADA";

			porigidx = ShipperCountry.Picker.Items.IndexOf(tempOrgin);
			porigidx = porigidx >= 0 ? porigidx : 0;
			// Set before the zip below: the country change handler empties the shipper zip and
			// reloads destination countries, so setting the zip first would lose it.
			ShipperCountry.Picker.SelectedIndex = porigidx;

			// Triggers GetCityState, which preselects _rqOrgCity once the cities arrive.
			ShipperZip.Entry.Text = rqResult.Request.Origin.ZipOrPostalCode;

			//Service Options
			foreach (var accessorial in rqResult.Request.Accessorials)
			{
				// Only these five accessorials map to checkboxes and any other value is ignored;
				// checkboxes are only set here, never cleared, so earlier checks stay.
				switch (accessorial)
				{
					case Accessorial.Freezable:
						Freezable.CheckBox.Checked = true;
					    break;
					case Accessorial.Hazmat:
						Hazmat.CheckBox.Checked = true;
					    break;
					case Accessorial.InsidePickup:
						InsidePickup.CheckBox.Checked = true;
					    break;
					case Accessorial.ResidentialPickup:
						ResidentialPickup.CheckBox.Checked = true;
					    break;
					case Accessorial.OriginLiftgate:
						Liftgate.CheckBox.Checked = true;
					    break;
				}

			}

		}

		/// <summary>
		/// Resets every field to its starting state and forgets the rate quote prefill.
		/// </summary>
		public void Clear(object sender, EventArgs e)
		{
			_rqOrgZip = string.Empty;
			_rqOrgCity = string.Empty;
			_rqDestZip = string.Empty;
			_rqDestCity = string.Empty;
			_rqSvcCode = string.Empty;

			ErrorMessages.Children.Clear();
			ErrorMessages.IsVisible = false;

			ShipperName.Entry.Text = "";
			ContactName1.Entry.Text = "";
			AddressLine1.Entry.Text = "";
			AddressLine2.Entry.Text = "";
			// Emptying the zip fires GetCityState, which clears and disables the shipper city
			// picker.
			ShipperZip.Entry.Text = "";
			ShipperPhone.Entry.Text = "";
			ShipperPhoneExt.Entry.Text = "";
			ShipperEmail.Entry.Text = "";

			ContactHeader.CheckBox.Checked = false;
			ContactSection.IsVisible = false;

			ContactName2.Entry.Text = "";
			CompanyName.Entry.Text = "";
			ContactPhone.Entry.Text = "";
			ContactPhoneExt.Entry.Text = "";
			ContactEmail.Entry.Text = "";

			// A fresh first item replaces all destination items, wired as in the constructor with
			// delete hidden; its countries come from the GetDestinationCountryList call below.
			var item = new DestinationItem();
			item.DestinationZip.Entry.TextChanged += GetCityState;
			item.DestinationCityState.Picker.SelectedIndexChanged += GetServiceLevels;
			item.Delete.IsVisible = false;
			item.Delete.GestureRecognizers.Add(DeleteGR);

			Destinations.Children.Clear();
			Destinations.Children.Add(item);

			int porigidx = 0;
			// Back to UNITED STATES, or to the first country when that name is absent.
			porigidx = ShipperCountry.Picker.Items.IndexOf("UNITED STATES");

			porigidx = porigidx >= 0 ? porigidx : 0;
			ShipperCountry.Picker.SelectedIndex = porigidx;
			// Called directly because reassigning the same index raises no change event, and the
			// new item would otherwise get no country list.
			GetDestinationCountryList();

			// Date goes back to today, and the times to now and 17:00, unlike the constructor's
			// two-hour gap.
			PickupDate.DatePicker.Date = DateTime.Now;
			ReadyTime.TimePicker.Time = DateTime.Now.TimeOfDay;
			CloseTime.TimePicker.Time = new System.TimeSpan(17, 0, 0);

			Food.CheckBox.Checked = false;
			Poison.CheckBox.Checked = false;
			Hazmat.CheckBox.Checked = false;
			Freezable.CheckBox.Checked = false;

			// Standard service becomes the only checked level again.
			_gsdsSvc.RadioCircle.Checked = false;
			_gsamSvc.RadioCircle.Checked = false;
			_gshwSvc.RadioCircle.Checked = false;
			_stdSvc.RadioCircle.Checked = true;

			AdditionalInstructions.Text = "";

			InsidePickup.CheckBox.Checked = false;
			ResidentialPickup.CheckBox.Checked = false;
			Liftgate.CheckBox.Checked = false;
			NoRollup.CheckBox.Checked = false;

			//Hide Loading Stuff
			MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");

			// Eight items is the limit, so with one item the add button shows again; the
			// guaranteed options are hidden until a new service level lookup.
			AddItem.IsVisible = true;
			_gsdsSvc.IsVisible = false;
			_gsamSvc.IsVisible = false;
			_gshwBox.IsVisible = false;
			_gshwStart.TimePicker.Time = DateTime.Now.TimeOfDay;
			_gshwEnd.TimePicker.Time = DateTime.Now.TimeOfDay;

			// Not awaited; the page jumps to the top without animation.
			scrollView.ScrollToAsync (0, 0, false);
		}

		/// <summary>
		/// Keeps the contact section's visibility equal to the checkbox after every tap.
		/// </summary>
		public void toggleContactInfo (object sender, EventArgs e)
		{
			ContactHeader.CheckBox.Checked = !(ContactHeader.CheckBox.Checked);
			ContactSection.IsVisible = ContactHeader.CheckBox.Checked;
		}

		/// <summary>
		/// Makes the tapped radio the only checked one: each radio is checked exactly when the
		/// sender is one of its own parts, and unchecked otherwise. The hourly window pickers show
		/// only with their radio.
		/// </summary>
		public void SvcLevelTapped(object sender, EventArgs e)
		{
			if (sender == _stdSvc.tempLayout || sender == _stdSvc.RadioCircle) {
				_stdSvc.RadioCircle.Checked = true;
			} else {
				_stdSvc.RadioCircle.Checked = false;
			}
			if (sender == _gsdsSvc.tempLayout || sender == _gsdsSvc.RadioCircle) {
				_gsdsSvc.RadioCircle.Checked = true;
			} else {
				_gsdsSvc.RadioCircle.Checked = false;
			}
			if (sender == _gsamSvc || sender == _gsamSvc.tempLayout || sender == _gsamSvc.RadioCircle) {
				_gsamSvc.RadioCircle.Checked = true;
			} else {
				_gsamSvc.RadioCircle.Checked = false;
			}
			if (sender == _gshwSvc.tempLayout || sender == _gshwSvc.RadioCircle) {
				_gshwSvc.RadioCircle.Checked = true;
				_gshwLayout.IsVisible = true;
			} else {
				_gshwSvc.RadioCircle.Checked = false;
				_gshwLayout.IsVisible = false;
			}
		}

		/// <summary>
		/// Removes the item whose delete control was tapped and renumbers those after it. Example
		/// with Items 1 to 3, tapping Item 2: it is removed at index 1, i drops to 0, and the next
		/// pass finds the former Item 3 at index 1 and labels it Item 2.
		/// </summary>
		void RemoveDestinationItem(object sender, EventArgs e)
		{
			bool reorganize = false;
			for (int i = 0; i < Destinations.Children.Count; i++)
			{
				var tItem = Destinations.Children[i] as DestinationItem;
				if (sender == tItem.Delete)
				{
					Destinations.Children.Remove(tItem);
					// Steps back so the child that moved into this index is not skipped.
					i--;
					reorganize = true;
				}

				if (reorganize)
				{
					tItem.Namelbl.Text = "Item " + (i + 1);
				}
			}
			// Below the limit of eight the add button shows again; with one item left its delete
			// is hidden, so the list never empties.
			if (Destinations.Children.Count < 8)
				AddItem.IsVisible = true;

			if (Destinations.Children.Count == 1)
			{
				var item = Destinations.Children[0] as DestinationItem;
				item.Delete.IsVisible = false;
			}
		}

		/// <summary>
		/// Adds a destination item while fewer than eight exist. The first item's delete becomes
		/// visible because there are now at least two, and the new one is labelled by its position,
		/// e.g. "Item 3" when two exist.
		/// </summary>
		void AddAnotherItem(object sender, EventArgs e)
		{
			if (Destinations.Children.Count < 8)
			{
				var item = Destinations.Children[0] as DestinationItem;
				item.Delete.IsVisible = true;

				DestinationItem newItem = new DestinationItem();
				newItem.Namelbl.Text = "Item " + (Destinations.Children.Count + 1);
				newItem.DestinationZip.Entry.TextChanged += GetCityState;
				newItem.DestinationCityState.Picker.SelectedIndexChanged += GetServiceLevels;
				newItem.Delete.GestureRecognizers.Add(DeleteGR);

				Destinations.Children.Add(newItem);

				// Reaching eight hides the add button; RemoveDestinationItem shows it again.
				if (Destinations.Children.Count == 8)
					AddItem.IsVisible = false;

				// Gives the new item the current destination countries, defaulting to UNITED
				// STATES, and empties its zip.
				PopulateDestinationCountries(ref newItem);
			}
		}

		/// <summary>
		/// Looks up cities for a zip and fills the matching city picker with "City, State" entries.
		/// The sender picks the target: the shipper zip entry, or a destination zip entry whose
		/// DestinationItem sits two parents up. Runs on every text change and after a destination
		/// country change; each path ends by sending the close-loading message.
		/// </summary>
		async void GetCityState(object sender, TextChangedEventArgs e)
		{
			var page = (MainPageCS)Application.Current.MainPage;

			//Show Loading Spinner
			var loadingPopup = new LoadingPopup();
			// The loading popup shows on every call, including calls that end without a request.
			XfPopups.XfPopups.ShowPopup(this, loadingPopup);

			//Get Cities
			Dictionary<string, string> Params = new Dictionary<string, string>();

			string value = e.NewTextValue;
			string cty = string.Empty;
			string message = string.Empty;
			bool requestCity = false;
			DestinationItem dItem = null;
			if (sender == ShipperZip.Entry)
			{
				// ISO3 of the selected origin country, or USA while nothing is selected yet.
				cty = ShipperCountry.Picker.SelectedIndex >= 0 ? _origins[ShipperCountry.Picker.Items[ShipperCountry.Picker.SelectedIndex]].ISO3 : "USA";

				// Shipper zips are only looked up once PostalCodes accepts them as domestic or
				// Canadian.
				if (PostalCodes.IsValidDomesticZipCode(value) || PostalCodes.IsValidCanadianZipCode(value))
				{
					requestCity = true;
				}
			}
			else
			{
				var dest = (GALVOVELEnhancedEntry)sender;
				// Relies on the entry sitting two levels inside its DestinationItem.
				dItem = (DestinationItem)dest.Parent.Parent;

				cty = dItem.DestinationCountry.Picker.SelectedIndex >= 0 ? _destinations[dItem.DestinationCountry.Picker.Items[dItem.DestinationCountry.Picker.SelectedIndex]].ISO3 : "USA";
				// Countries with ValidateUsingZip need an accepted zip; for other countries the
				// request is sent with whatever text is there, including the empty text
				// OnDestinationCountryChanged passes.
				if (dItem.DestinationCountry.Picker.SelectedIndex >= 0)
				{

					if (_destinations[dItem.DestinationCountry.Picker.Items[dItem.DestinationCountry.Picker.SelectedIndex]].ValidateUsingZip)
					{
						if (PostalCodes.IsValidDomesticZipCode(value) || PostalCodes.IsValidCanadianZipCode(value))
						{
							requestCity = true;
						}
					}
					else
					{
						requestCity = true;
					}
				}
			}

			if (!string.IsNullOrEmpty(cty) && requestCity)
			{
				Params.Add("zipCode", value);
				Params.Add("country", cty);

				// GET to the cities endpoint with zipCode and country, passing Settings.Token.
				var result = await Util.DoRESTGet(Params, Util.envURL + @"Service/ServicePoints.svc/cities/", Settings.Token);

				if (result != null)
				{
					// The reply wraps a Result status and a ToolResult payload; the payload is
					// only read while Util.isSessionStillActive accepts the status.
					var realResult = JsonConvert.DeserializeObject<ResultObject>(result.ToString());
					if(Util.isSessionStillActive(realResult.Result.Level, realResult.Result.Message, true)){
						var tool = JsonConvert.DeserializeObject<List<Objects.RateQuote.ServicePoint>>(realResult.ToolResult.ToString());
						if (sender == ShipperZip.Entry)
						{
							// Old entries are replaced; each city becomes "City, State", the form
							// GetServiceLevels and the submit later split on the comma.
							ShipperCityState.Picker.Items.Clear();

							for (int i = 0; i < tool.Count; i++)
							{
								ShipperCityState.Picker.Items.Add(tool[i].City + ", " + tool[i].State);
							}

							var pshipidx = 0;

							// When the page was filled from a rate quote, preselect the quoted
							// "City, State", built the same way as the picker entries.
							if (!string.IsNullOrEmpty(_rqOrgCity))
								pshipidx = ShipperCityState.Picker.Items.IndexOf(_rqOrgCity);

							// This selection reaches GetServiceLevels through the picker's
							// SelectedIndexChanged handler.
							ShipperCityState.Picker.SelectedIndex = pshipidx >= 0 ? pshipidx : 0;

							activateCityStateField(sender);
							// With no cities found the picker is left empty and an error popup
							// asks the user to check the country.
							if (tool.Count <= 0)
							{
								message = string.Format("No cities were found for the zip code provided ({0}). Please verify the correct country is selected before entering the zip code.", ShipperZip.Entry.Text);
								var Popup = new ErrorPopup(message);
								XfPopups.XfPopups.ShowPopup(page, Popup);
							}

							//Hide Loading Stuff
							MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
							// Returns early because the close-loading message was just sent.
							return;
						}
						else
						{
							if (dItem != null)
							{
								dItem.DestinationCityState.Picker.Items.Clear();

								for (int i = 0; i < tool.Count; i++)
								{
									dItem.DestinationCityState.Picker.Items.Add(tool[i].City + ", " + tool[i].State);
								}

								var pdestidx = 0;

								//automatically select the state if the rate quote form was used - no big deal for other forms
								if (dItem == Destinations.Children[0] && !string.IsNullOrEmpty(_rqDestCity))
									pdestidx = dItem.DestinationCityState.Picker.Items.IndexOf(_rqDestCity);

								dItem.DestinationCityState.Picker.SelectedIndex = pdestidx >= 0 ? pdestidx : 0;

								activateCityStateField(sender);

								if (tool.Count <= 0)
								{
									message = string.Format("No cities were found for the zip code provided ({0}). Please verify the correct country is selected before entering the zip code.", dItem.DestinationZip.Entry.Text);
									var Popup = new ErrorPopup(message);
									XfPopups.XfPopups.ShowPopup(page, Popup);
								}
								//Hide Loading Stuff
								MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
								return;
							}
						}
					}
					else
					{
						// An inactive session, like a missing reply below, clears and disables the
						// picker.
						resetCityStateField(sender);
					}
				}
				else
				{
					resetCityStateField(sender);
				}
			}
			else
			{
				// No lookup was made, so the picker is cleared and disabled, e.g. while a shipper
				// zip is still being typed.
				resetCityStateField(sender);
			}

			//Hide Loading Stuff
			MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");

		}

		/// <summary>
		/// Asks the ServiceLevels endpoint which guaranteed services cover the shipper and every
		/// destination point, then shows those radios and resets the selection. Runs whenever any
		/// city picker's selection changes, and does nothing until the shipper and every item have
		/// a zip and a selected city.
		/// </summary>
		async void GetServiceLevels(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(ShipperZip.Entry.Text) && ShipperCityState.Picker.SelectedIndex >= 0)
			{
				Dictionary<string, string> Params = new Dictionary<string, string>();

				List<Objects.RateQuote.ServicePoint> dest_points = new List<Objects.RateQuote.ServicePoint>();
				// Entries split on the comma: "SPRINGFIELD, IL" gives "SPRINGFIELD" and " IL",
				// trimmed below.
				string[] origarray = ShipperCityState.Picker.Items[ShipperCityState.Picker.SelectedIndex].Trim().Split(',');

				//Shipper service point
				Objects.RateQuote.ServicePoint origin = new Objects.RateQuote.ServicePoint
				{
					Area = null,
					City = origarray[0].Trim(),
					State = origarray[1].Trim(),
					ZipCode = ShipperZip.Entry.Text,
					CountryCode = ShipperCountry.Picker.SelectedIndex >= 0 ? _origins[ShipperCountry.Picker.Items[ShipperCountry.Picker.SelectedIndex]].ISO3 : "USA",
					Terminal = null

				};

				//Individual Destination Service Points
				for (int i = 0; i < Destinations.Children.Count; i++)
				{
					var item = Destinations.Children[i] as DestinationItem;

					if (string.IsNullOrEmpty(item.DestinationZip.Entry.Text) || item.DestinationCityState.Picker.SelectedIndex < 0)
					{
						// One incomplete item stops the whole lookup, leaving the options as they
						// were.
						return;

					}

					string[] destArray = item.DestinationCityState.Picker.Items[item.DestinationCityState.Picker.SelectedIndex].Trim().Split(',');
					Objects.RateQuote.ServicePoint destPoint = new Objects.RateQuote.ServicePoint
					{
						Area = null,
						City = destArray[0].Trim(),
						State = destArray[1].Trim(),
						ZipCode = item.DestinationZip.Entry.Text,
						CountryCode = item.DestinationCountry.Picker.SelectedIndex >= 0 ? _destinations[item.DestinationCountry.Picker.Items[item.DestinationCountry.Picker.SelectedIndex]].ISO3 : "USA",
						Terminal = null
					};

					dest_points.Add(destPoint);
				}

				if (dest_points.Count > 0)
				{
					// Guaranteed options are hidden before the call and only codes in the reply
					// show them again, so a failed call leaves them hidden.
					_gsdsSvc.IsVisible = false;
					_gsamSvc.IsVisible = false;
					_gshwSvc.IsVisible = false;
					_gshwLayout.IsVisible = false;

					// Origin and destinations are sent as JSON strings inside the form parameters.
					string jsonOrigin = JsonConvert.SerializeObject(origin);
					string jsonDest = JsonConvert.SerializeObject(dest_points);

					Params.Add("origin", jsonOrigin);
					Params.Add("destinations", jsonDest);

					var result = await Util.DoRESTPost(Params, Util.envURL + @"Service/PickupRequest.svc/ServiceLevels/", Settings.Token);

					if (result != null)
					{
						var realResult = JsonConvert.DeserializeObject<ResultObject>(result.ToString());
						if(Util.isSessionStillActive(realResult.Result.Level, realResult.Result.Message, true)){
							var tool = JsonConvert.DeserializeObject<List<Objects.ServicePoints.ServiceLevel>>(realResult.ToolResult.ToString());
							foreach (var t in tool)
							{
								// Codes are compared in upper case: GSDS shows guaranteed service,
								// GSDSAM the noon option, and GSDSHW the hourly window radio with
								// its pickers.
								if (t.Code.ToUpper() == "GSDS")
									_gsdsSvc.IsVisible = true;
								if (t.Code.ToUpper() == "GSDSAM")
									_gsamSvc.IsVisible = true;
								if (t.Code.ToUpper() == "GSDSHW") {
									_gshwBox.IsVisible = true;
									_gshwLayout.IsVisible = true;
									_gshwSvc.IsVisible = true;
								}
							}
							// Runs after visibility is set, since the default choice depends on
							// which radios are visible.
							checkDefaultSvcSelection();
						}
					}
				}
			}

		}

		/// <summary>
		/// Picks one service level radio after a lookup: the quoted code wins when its radio is
		/// visible, otherwise standard service. Example: a GSAM quote whose reply lacks GSDSAM
		/// leaves _gsamSvc hidden, tempCheck stays false, and standard is checked.
		/// </summary>
		private void checkDefaultSvcSelection(){
			bool tempCheck = false;
			// Every radio is unchecked first so exactly one is checked after the rules below.
			_stdSvc.RadioCircle.Checked = _gsdsSvc.RadioCircle.Checked = _gsamSvc.RadioCircle.Checked = _gshwSvc.RadioCircle.Checked = false;

			if (!tempCheck && _rqSvcCode == "GSDS")
			{
				_gsdsSvc.RadioCircle.Checked = _gsdsSvc.IsVisible;
				tempCheck = _gsdsSvc.IsVisible;
			}
			if (!tempCheck && _rqSvcCode == "GSAM")
			{
				_gsamSvc.RadioCircle.Checked = _gsamSvc.IsVisible;
				tempCheck = _gsamSvc.IsVisible;
			}
			if (!tempCheck && _rqSvcCode == "GSHW") {
				_gshwSvc.RadioCircle.Checked = _gshwSvc.IsVisible;
				tempCheck = _gshwSvc.IsVisible;
			}
			if (!tempCheck)
			{
				_stdSvc.RadioCircle.Checked = true;
			}
		}

		/// <summary>
		/// Submits the form in two calls: a route check for the origin and destinations, and only
		/// with a valid route the full pickup request. Submit is disabled for the whole run and
		/// enabled again on each exit path; the close-loading message is sent once more at the end
		/// whatever happened.
		/// </summary>
		async void GetPickupRequestResult(object sender, EventArgs e)
		{
			SubmitBtn.IsEnabled = false;
			var loadingPopup = new LoadingPopup();
			XfPopups.XfPopups.ShowPopup(this, loadingPopup);
			// A failed validation has already shown its messages, and no service is called.
			if(ValidatePURPage())
            {
                //BUILD THE PICKUP REQUEST
                var origin = new Objects.ServicePoints.ServicePoint();
                var destinations = new List<Objects.ServicePoints.ServicePoint>();
                var Params = new Dictionary<string, string>();
				// ValidatePURPage has already required a selected shipper city, so SelectedIndex
				// is at least 0 here.
				string[] shipperCityState = ShipperCityState.Picker.Items[ShipperCityState.Picker.SelectedIndex].Trim().Split(',');

                //OBTAIN LOAD ATTRIBUTES
                var loaddets = new List<LoadDetail>();

				origin.CountryCode = Util.GetSafeString(_origins[ShipperCountry.Picker.Items[ShipperCountry.Picker.SelectedIndex]].ISO3);
				origin.ZipCode = Util.GetSafeString(ShipperZip.Entry.Text);
				origin.City = shipperCityState[0].Trim();
				origin.State = shipperCityState[1].Trim();

				// Standard service is the default; each checked radio below overwrites it, and
				// since one radio is checked at a time at most one applies.
				var svList = new Objects.PickupRequest.ServiceLevel{Id = 1, Code = ServiceLevelEnum.Normal, Description = "Standard Service"};

                if (_gsdsSvc.RadioCircle.Checked)
                {
					svList.Id = 2;
					svList.Code = ServiceLevelEnum.GSDS;
					svList.Description = "Guaranteed Service";
                }

                if (_gsamSvc.RadioCircle.Checked)
                {
					svList.Id = 3;
					svList.Code = ServiceLevelEnum.GSAM;
					svList.Description = "Guaranteed By Noon";
                }

                // The hourly window is sent with the GSDS code and id 4, its window carried in the
                // description. Example: start 13:00 and end 14:00 give "GSHW: 01:00 PM - 02:00
                // PM".
                if (_gshwSvc.RadioCircle.Checked)
                {
					svList.Id = 4;
					svList.Code = ServiceLevelEnum.GSDS;
					svList.Description = string.Format("GSHW: {0} - {1}", (DateTime.Today.Add(_gshwStart.TimePicker.Time)).ToString("hh:mm tt", CultureInfo.InvariantCulture), (DateTime.Today.Add(_gshwEnd.TimePicker.Time)).ToString("hh:mm tt", CultureInfo.InvariantCulture));
                }

				// Built once and shared by reference with every load detail.
				var catts = new List<LoadAttributeType>();

				if (Food.CheckBox.Checked)
				{
					catts.Add(new LoadAttributeType { Id = 1, Code = LoadAttributeTypeEnum.Food, Description = "Food" });
				}
				if (Poison.CheckBox.Checked)
				{
					catts.Add(new LoadAttributeType { Id = 4, Code = LoadAttributeTypeEnum.Poison, Description = "Poison" });
				}
				if (Hazmat.CheckBox.Checked)
				{
					catts.Add(new LoadAttributeType { Id = 3, Code = LoadAttributeTypeEnum.Hazardous, Description = "Hazmat" });
				}

				if (Freezable.CheckBox.Checked)
				{
					catts.Add(new LoadAttributeType { Id = 2, Code = LoadAttributeTypeEnum.Freezable, Description = "Freezable" });
				}

                // Every destination item becomes one LoadDetail with the same service level and
                // attributes, plus a ServicePoint for the route check.
                for (int i = 0; i < Destinations.Children.Count; i++)
                {
					var item = Destinations.Children[i] as DestinationItem;
					LoadDetail newitem = new LoadDetail();
					newitem.LoadAttributeTypes = catts;
					newitem.ServiceLevel = svList;

                    string[] destCityState = item.DestinationCityState.Picker.Items[item.DestinationCityState.Picker.SelectedIndex].Trim().Split(',');

                    newitem.LoadDestination = new LoadDestination();
					newitem.LoadDestination.PostalCode = item.DestinationZip.Entry.Text;
					newitem.LoadDestination.City = destCityState[0].Trim();
					newitem.LoadDestination.State = destCityState[1].Trim();
					newitem.LoadDestination.Country = _destinations[item.DestinationCountry.Picker.Items[item.DestinationCountry.Picker.SelectedIndex]].ISO3;

					destinations.Add(new Objects.ServicePoints.ServicePoint { CountryCode = _destinations[item.DestinationCountry.Picker.Items[item.DestinationCountry.Picker.SelectedIndex]].ISO3, ZipCode = item.DestinationZip.Entry.Text, City = destCityState[0].Trim(), State = destCityState[1].Trim() });

					int tweight;
					// TryParse leaves 0 for text that isn't a whole number; validation only
					// checked that the field isn't empty.
					int.TryParse(item.Weight.Entry.Text, out tweight);
					newitem.Weight = tweight;

					int tqty;
					int.TryParse(item.Pieces.Entry.Text, out tqty);
					newitem.HandlingUnits = tqty;
					// Every load is sent as a count of pieces.
					newitem.HandlingUnitType = new HandlingUnitType { Id = 1, Code = HandlingUnitTypeEnum.Pieces };

					loaddets.Add(newitem);

                }

				//VALIDATE ROUTE
				Params.Add("origin", JsonConvert.SerializeObject(origin));
				Params.Add("destinations", JsonConvert.SerializeObject(destinations));

				// Route check POST; its reply must report IsValidRoute before the request is sent.
				var result = await Util.DoRESTPost(Params, Util.envURL + @"Service/ServicePoints.svc/ValidateRoute/", Settings.Token);

				// Stays a default instance when the reply is missing or the session check fails,
				// and the else branch below reads its Messages.
				RouteValidationResult routeResult = new RouteValidationResult();

				if (result != null)
				{
					var realResult = JsonConvert.DeserializeObject<ResultObject>(result.ToString());
					if(Util.isSessionStillActive(realResult.Result.Level, realResult.Result.Message, true)){
						routeResult = JsonConvert.DeserializeObject<RouteValidationResult>(realResult.ToolResult.ToString());
					}
				}

				if (result != null && routeResult.IsValidRoute)
				{
					var Params2 = new Dictionary<string, string>();
                    //CREATE A PICKUP REQUEST 
                    var request = new PickupRequest();

					request.Shipper = new Party
                    {
                        CompanyName = Util.GetSafeString(ShipperName.Entry.Text),
                        ContactName = Util.GetSafeString(ContactName1.Entry.Text),
                        AddressLine1 = Util.GetSafeString(AddressLine1.Entry.Text),
                        AddressLine2 = Util.GetSafeString(AddressLine2.Entry.Text),
                        PhoneNumber = Util.GetSafeString(ShipperPhone.Entry.Text),
                        PhoneExtension = Util.GetSafeString(ShipperPhoneExt.Entry.Text),
                        ContactEmail = Util.GetSafeString(ShipperEmail.Entry.Text),
                        PostalCode = Util.GetSafeString(ShipperZip.Entry.Text),
						City = shipperCityState[0].Trim(),
						State = shipperCityState[1].Trim(),
						Country = Util.GetSafeString(_origins[ShipperCountry.Picker.Items[ShipperCountry.Picker.SelectedIndex]].ISO3),
						CustomerAccountCode = string.Empty
                    };

                    // Built from the contact section even when it is hidden; ContactEntered
                    // decides below whether it counts.
                    request.Requestor = new Party
                    {
                        CompanyName = Util.GetSafeString(CompanyName.Entry.Text),
                        ContactName = Util.GetSafeString(ContactName2.Entry.Text),
                        PhoneNumber = Util.GetSafeString(ContactPhone.Entry.Text),
                        PhoneExtension = Util.GetSafeString(ContactPhoneExt.Entry.Text),
                        ContactEmail = Util.GetSafeString(ContactEmail.Entry.Text),
                    };

                    request.LoadDetails = loaddets.ToArray();

					// Date as MM/dd/yyyy and times as 12-hour "hh:mm tt", all with the invariant
					// culture so the text doesn't follow the device language. Example: 17:00
					// becomes "05:00 PM".
					request.PickupDate = PickupDate.DatePicker.Date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
					request.ReadyTime = (DateTime.Today.Add(ReadyTime.TimePicker.Time)).ToString("hh:mm tt", CultureInfo.InvariantCulture);
					request.CloseTime = (DateTime.Today.Add(CloseTime.TimePicker.Time)).ToString("hh:mm tt", CultureInfo.InvariantCulture);

					var checkconstraints = new List<Constraint>();

					if (InsidePickup.CheckBox.Checked)
					{
						checkconstraints.Add(new Constraint { Id = 5, Code = ConstraintEnum.InsidePickup, Description = "Inside Pickup" });
					}

					if (ResidentialPickup.CheckBox.Checked)
					{
						checkconstraints.Add(new Constraint { Id = 4, Code = ConstraintEnum.LimitedAccess, Description = "Limited Access" });
					}
					if (Liftgate.CheckBox.Checked)
					{
						checkconstraints.Add(new Constraint { Id = 1, Code = ConstraintEnum.LiftGate, Description = "LiftGate" });
					}
					if (NoRollup.CheckBox.Checked)
					{
						checkconstraints.Add(new Constraint { Id = 3, Code = ConstraintEnum.NoRollup, Description = "No Rollup" });
					}

					request.Constraints = checkconstraints.ToArray();
					request.Comment = string.IsNullOrEmpty(AdditionalInstructions.Text) ? "" : AdditionalInstructions.Text;
					// Any filled contact field makes this a third-party request, whether or not
					// the contact section is shown.
					if (ContactEntered())
					{
						request.RequestorType = new RequestorType { Code = RequestorTypeEnum.ThirdParty, Id = 2, Description = "Third Party" };
					}
					else
					{
						request.RequestorType = new RequestorType { Code = RequestorTypeEnum.Shipper, Id = 1, Description = "Shipper" };
					}

					request.VersionNumber = 1;

					//Create new JSON object to send to Service

					var jsonShipper = JsonConvert.SerializeObject(request.Shipper);
					var jsonRequestor = JsonConvert.SerializeObject(request.Requestor);
					var jsonDetails = JsonConvert.SerializeObject(request.LoadDetails);
					// The request goes as form fields with nested objects serialized to JSON
					// strings; hostAddress and sessionID are fixed literals, and userName carries
					// the same Settings.Token passed to the call.
					Params2.Add("Shipper", jsonShipper);
					Params2.Add("Requestor", jsonRequestor);
					Params2.Add("pickupDate", request.PickupDate);
					Params2.Add("readyTime", request.ReadyTime);
					Params2.Add("closeTime", request.CloseTime);
					Params2.Add("Comment", Util.GetSafeString(request.Comment));
					Params2.Add("Constraints", JsonConvert.SerializeObject(request.Constraints));
					Params2.Add("LoadDetails", jsonDetails);
					Params2.Add("hostAddress", "127.0.0.1");
					Params2.Add("sessionID", "xu1xb5kfkvuduafrtjxbmbrg");
					Params2.Add("userName", Settings.Token);
					Params2.Add("requestType", JsonConvert.SerializeObject(request.RequestorType));

					var result2 = await Util.DoRESTPost(Params2, Util.envURL + @"Service/PickupRequest.svc/Request/", Settings.Token);

					if (result2 != null)
					{
						var realResult = JsonConvert.DeserializeObject<ResultObject>(result2.ToString());
						if(Util.isSessionStillActive(realResult.Result.Level, realResult.Result.Message, true)){
							// Level 100 is handled as an error with a message, 0 as success, and
							// any other level as a generic failure.
							if (realResult.Result.Level == 100)
							{
								//Error, display a message
								SubmitBtn.IsEnabled = true;
								// Appended to the list ValidatePURPage emptied at the start of
								// this submit, so only this attempt's messages show.
								ErrorMessages.Children.Add(new Label { Text = realResult.Result.Message, TextColor = Color.Red });
								ErrorMessages.IsVisible = true;
								MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
								await scrollView.ScrollToAsync(0, 0, true);
							}
							else if (realResult.Result.Level == 0)
							{
								//Good to go
								if (realResult.Result.CustomData != null) //PURId
								{
									string PURID = realResult.Result.CustomData.ToString();
									if(Device.OS == TargetPlatform.Android){
										// On Android with osVersion at most 0, or exactly 20 or
										// 21, the result page is pushed without animation; every
										// other case uses the default animated push.
										if(App.osVersion <= 0 || App.osVersion == 20 || App.osVersion == 21)
										{
											// Each success branch records the submit with
											// Analytics.TrackEvent before navigating.
											Analytics.TrackEvent("Pickup Request Submit");
											await Navigation.PushAsync(new PickupRequestResultPage(request, PURID), false);
											SubmitBtn.IsEnabled = true;
											// Reset after navigation so the form is empty when the
											// user comes back.
											Clear(null, null);
										}
										else
										{
											Analytics.TrackEvent("Pickup Request Submit");
											await Navigation.PushAsync(new PickupRequestResultPage(request, PURID));
											SubmitBtn.IsEnabled = true;
											Clear(null, null);
										}
									}
									else
									{
										Analytics.TrackEvent("Pickup Request Submit");
										await Navigation.PushAsync(new PickupRequestResultPage(request, PURID));
										SubmitBtn.IsEnabled = true;
										Clear(null, null);
									}
								}
								else
								{
									SubmitBtn.IsEnabled = true;
									ErrorMessages.Children.Add(new Label { Text = "Error Creating Pickup Request.", TextColor = Color.Red });
									if (!string.IsNullOrEmpty(realResult.Result.Message))
									{
										ErrorMessages.Children.Add(new Label { Text = realResult.Result.Message, TextColor = Color.Red });
									}
									ErrorMessages.IsVisible = true;
									MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
									await scrollView.ScrollToAsync(0, 0, true);
								}
							}
							else
							{
								SubmitBtn.IsEnabled = true;
								ErrorMessages.Children.Add(new Label { Text = "Error Creating Pickup Request.", TextColor = Color.Red });
								if (!string.IsNullOrEmpty(realResult.Result.Message))
								{
									ErrorMessages.Children.Add(new Label { Text = realResult.Result.Message, TextColor = Color.Red });
								}
								ErrorMessages.IsVisible = true;
								MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
								await scrollView.ScrollToAsync(0, 0, true);
							}
						}
					}
					else
					{
						// With no reply to the request call only the generic message is shown.
						SubmitBtn.IsEnabled = true;
						ErrorMessages.Children.Add(new Label { Text = "Error Creating Pickup Request.", TextColor = Color.Red });
						ErrorMessages.IsVisible = true;
						MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
						await scrollView.ScrollToAsync(0, 0, true);
					}

                }
                else
                {
					//Route validation failed; with no reply there is no message from the service
					if (result == null)
						routeResult.Messages.Add("Error Creating Pickup Request.");
					// Shows each route message; when the reply was missing, a generic message was
					// added first.
					foreach (var message in routeResult.Messages)
					{
						ErrorMessages.Children.Add(new Label { Text = message, TextColor = Color.Red });
						ErrorMessages.IsVisible = true;
						
					}
					//Hide Loading Stuff
					MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");
					await scrollView.ScrollToAsync(0, 0, true);
					SubmitBtn.IsEnabled = true;

                }

			}else{
				SubmitBtn.IsEnabled = true;
			}
			//Hide Loading Stuff
			MessagingCenter.Send((MainPageCS)Application.Current.MainPage, "GALVOVEL.App.CloseLoading");

		}

		/// <summary>
		/// Checks the form locally and lists every problem at once instead of stopping at the
		/// first. Returns false when any check fails, after showing the list and scrolling to the
		/// top.
		/// </summary>
		private bool ValidatePURPage()
		{
			bool result = true;

			ErrorMessages.IsVisible = false;
			ErrorMessages.Children.Clear();

			if (string.IsNullOrEmpty(ShipperName.Entry.Text))
			{
				result = false;
				ErrorMessages.Children.Add(new Label { Text = "Shipper Name is required.", TextColor = Color.Red });
			}
			if (string.IsNullOrEmpty(AddressLine1.Entry.Text))
			{
				result = false;
				ErrorMessages.Children.Add(new Label { Text = "Address Line 1 is required.", TextColor = Color.Red });
			}
			if (string.IsNullOrEmpty(ShipperZip.Entry.Text))
			{
				result = false;
				ErrorMessages.Children.Add(new Label { Text = "Shipper Zip Code is required.", TextColor = Color.Red });
			}
			else if (ShipperCityState.Picker.SelectedIndex < 0)
			{
				result = false;
				ErrorMessages.Children.Add(new Label { Text = "Shipper City / State is required.", TextColor = Color.Red });
			}
			if (string.IsNullOrEmpty(ShipperPhone.Entry.Text))
			{
				result = false;
				ErrorMessages.Children.Add(new Label { Text = "Shipper Phone Number is required.", TextColor = Color.Red });
			}
			else if (!Shared.ValidatePhone(ShipperPhone.Entry.Text))
			{
				result = false;
				ErrorMessages.Children.Add(new Label { Text = "Shipper Phone is not in a valid format: (XXX) XXX-XXXX.", TextColor = Color.Red });
			}
			for (int i = 0; i < Destinations.Children.Count; i++)
			{
				var item = Destinations.Children[i] as DestinationItem;

				// Reads each item's selected destination country, which
				// PopulateDestinationCountries set when it filled the picker.
				var selCountry = _destinations[item.DestinationCountry.Picker.Items[item.DestinationCountry.Picker.SelectedIndex]];

				// Checked for each item, so two Canadian items from a Canadian origin give the
				// message twice.
				if (selCountry.ISO3 == "CAN" && _origins[ShipperCountry.Picker.Items[ShipperCountry.Picker.SelectedIndex]].ISO3 == "CAN") {
					result = false;
					ErrorMessages.Children.Add (new Label { Text = "We do not currently ship from the origin country CAN to the destination country CAN.", TextColor = Color.Red });
				}
				// Countries without zip validation skip the zip requirement but still need a
				// selected city.
				if (selCountry.ValidateUsingZip && string.IsNullOrEmpty(item.DestinationZip.Entry.Text))
				{
					result = false;
					ErrorMessages.Children.Add(new Label { Text = "Item " + (i + 1) + " Zip Code is required.", TextColor = Color.Red });
				}
				else if (item.DestinationCityState.Picker.SelectedIndex < 0)
				{
					result = false;
					ErrorMessages.Children.Add(new Label { Text = "Item " + (i + 1) + " City / State is required.", TextColor = Color.Red });
				}
				if (string.IsNullOrEmpty(item.Weight.Entry.Text))
				{
					result = false;
					ErrorMessages.Children.Add(new Label { Text = "Item " + (i + 1) + " Weight is required.", TextColor = Color.Red });
				}
				if (string.IsNullOrEmpty(item.Pieces.Entry.Text))
				{
					result = false;
					ErrorMessages.Children.Add(new Label { Text = "Item " + (i + 1) + " Pieces is required.", TextColor = Color.Red });
				}
			}
			// Only one time error is reported: close before ready, then equal times, then, for a
			// pickup today, a close time already past. Example: at 16:30 with close 16:00 today,
			// the difference is -30 minutes and fails.
			if (ReadyTime.TimePicker.Time > CloseTime.TimePicker.Time)
			{
				result = false;
				ErrorMessages.Children.Add(new Label { Text = "Close Time cannot be before Ready Time.", TextColor = Color.Red });
			}
			else if (ReadyTime.TimePicker.Time == CloseTime.TimePicker.Time)
			{
				result = false;
				ErrorMessages.Children.Add(new Label { Text = "Close Time cannot equal Ready Time.", TextColor = Color.Red });
			}
			else if (PickupDate.DatePicker.Date.Date == DateTime.Now.Date) {
				if ((DateTime.Today.Add(CloseTime.TimePicker.Time) - DateTime.Now).TotalMinutes <= 0) {
					result = false;
					ErrorMessages.Children.Add (new Label { Text = "Close Time cannot be before Now.", TextColor = Color.Red });
				}
			}

			if (!result)
			{
				ErrorMessages.IsVisible = true;
				// Not awaited; the error list is laid out again so the new labels show.
				scrollView.ScrollToAsync(0, 0, true);
				ErrorMessages.ForceLayout();
			}
			return result;
		}

		/// <summary>
		/// Empties and disables the city picker belonging to the sender's zip entry; a destination
		/// entry is resolved to its DestinationItem two parents up.
		/// </summary>
		public void resetCityStateField(object sender){
			if (sender == ShipperZip.Entry) {
				ShipperCityState.Picker.Items.Clear ();
				ShipperCityState.Picker.IsEnabled = false;
			} else {
				var dest = (GALVOVELEnhancedEntry)sender;
				DestinationItem dItem = (DestinationItem)(dest).Parent.Parent;

				dItem.DestinationCityState.Picker.Items.Clear ();
				dItem.DestinationCityState.Picker.IsEnabled = false;
			}
		}

		/// <summary>
		/// Enables the sender's city picker; for destinations it searches the items for the one
		/// whose zip entry is the sender.
		/// </summary>
		public void activateCityStateField(object sender){
			if (sender == ShipperZip.Entry) {
				ShipperCityState.Picker.IsEnabled = true;
			} else {
				for (int i = 0; i < Destinations.Children.Count; i++) {
					var tItem = Destinations.Children [i] as DestinationItem;
					if (sender == tItem.DestinationZip.Entry) {
						tItem.DestinationCityState.Picker.IsEnabled = true;
					}
				}
			}
		}

		/// <summary>
		/// Sets both time warnings from close minus ready. Equal times show neither label, and a
		/// gap of two hours or more shows no warning.
		/// </summary>
		private void TestTime()
		{
			var result = CloseTime.TimePicker.Time.Subtract(ReadyTime.TimePicker.Time);
			// The whole difference counts, minutes included: close 30 minutes before ready shows
			// the "close before ready" label.
			_pickupCloseTimeError.IsVisible = result.TotalHours < 0;
			// Example: ready 13:00, close 14:30 or 13:45 shows the two-hour warning.
			_closeTimeWindowError.IsVisible = result.TotalHours > 0 && result.TotalHours < 2;
		}

		/// <summary>
		/// Loads the pickup origin countries from the country service, skipping repeated names, or
		/// falls back to UNITED STATES alone when the list is missing or empty. Selecting the
		/// default country at the end raises the change handler, which fills the destination
		/// countries.
		/// </summary>
		async void GetCountryLists()
		{
			int porigidx = 0;
			// Both dictionaries are created before the await, so they exist by the time the
			// selection below starts the destination fill.
			_origins = new Dictionary<string, Country>();
			_destinations = new Dictionary<string, Country>();

			var resultList = await Shared.GetCountriesFromSVC("ORIGIN", "PUR", "");
			if (resultList != null && resultList.Count > 0) {
				foreach (var country in resultList) {
					if (!_origins.ContainsKey(country.CountryName))
					{
						ShipperCountry.Picker.Items.Add(country.CountryName);
						_origins.Add(country.CountryName, country);
					}
				}
			}
			else {
				ShipperCountry.Picker.Items.Add("UNITED STATES");
				_origins.Add("UNITED STATES", new Country { CountryName = "UNITED STATES", ISO2 = "US", ISO3 = "USA", ValidateUsingZip = true, ZipLength = 5, ZipMask = "NNNNN", UseServicePointsDomestic = true });
			}

			porigidx = ShipperCountry.Picker.Items.IndexOf("UNITED STATES");
			porigidx = porigidx >= 0 ? porigidx : 0;
			ShipperCountry.Picker.SelectedIndex = porigidx;
		}
		/// <summary>
		/// Reloads the destination countries allowed from the selected origin, by its ISO3 or USA
		/// when the origin picker is empty, then refreshes every item's country picker.
		/// </summary>
		async void GetDestinationCountryList()
		{
			string tempOrigin = string.Empty;

			// When the picker has entries, GetCountryLists has already selected one of them.
			tempOrigin = ShipperCountry.Picker.Items.Count > 0 ? _origins[ShipperCountry.Picker.Items[ShipperCountry.Picker.SelectedIndex]].ISO3 : "USA";

			var resultList = await Shared.GetCountriesFromSVC("DESTINATION", "PUR", tempOrigin);
			// Cleared on success and on the fallback alike, so a second fallback finds no key left.
			_destinations.Clear();
			if (resultList != null && resultList.Count > 0)
			{
				foreach (var country in resultList)
				{
					if (!_destinations.ContainsKey(country.CountryName))
					{
						_destinations.Add(country.CountryName, country);
					}
				}
			}
			else
			{
				// Fallback when the service returns nothing: UNITED STATES only, validated by a
				// five-digit zip.
				_destinations.Add("UNITED STATES", new Country { CountryName = "UNITED STATES", ISO2 = "US", ISO3 = "USA", ValidateUsingZip = true, ZipLength = 5, ZipMask = "NNNNN", UseServicePointsDomestic = true });
			}

			// Every existing item gets the new list, which replaces its earlier entries.
			foreach (var item in Destinations.Children)
			{
				var desItem = (DestinationItem)item;
				PopulateDestinationCountries(ref desItem);
			}
		}

		/// <summary>
		/// Refills one item's country picker from _destinations and picks its country: the first
		/// item of a quoted form follows the quote's destination zip, and other items keep their
		/// earlier country or take UNITED STATES. The zip is then set to the quoted zip for that
		/// first item or emptied, which starts a new city lookup.
		/// </summary>
		private void PopulateDestinationCountries(ref DestinationItem item)
		{
			int pdestidx = 0;
			var selValue = string.Empty;
			var previous = item.DestinationCountry.Picker.SelectedItem as string;

			// The handler is detached while the entries are replaced and attached once below; a
			// country other than the one shown before is then set up as when the user picks it.
			item.DestinationCountry.Picker.SelectedIndexChanged -= OnDestinationCountryChanged;
			item.DestinationCountry.Picker.Items.Clear();
			foreach (var tCountry in _destinations.Values) {
				item.DestinationCountry.Picker.Items.Add (tCountry.CountryName);
			}

			// A quoted zip accepted as neither domestic nor Canadian leaves selValue empty, so
			// IndexOf misses and index 0 is used.
			if (Destinations.Children [0] == item && !string.IsNullOrEmpty (_rqDestZip)) {
				if (PostalCodes.IsValidDomesticZipCode (_rqDestZip)) {
					selValue = "UNITED STATES";
				}
				else if (PostalCodes.IsValidCanadianZipCode (_rqDestZip)) {
					selValue = "CANADA";
				}
			}
			else {
				// A country no longer in the list also falls back to index 0.
				selValue = previous ?? "UNITED STATES";
			}

			pdestidx = item.DestinationCountry.Picker.Items.IndexOf(selValue);
			pdestidx = pdestidx >= 0 ? pdestidx : 0;
			item.DestinationCountry.Picker.SelectedIndex = pdestidx;

			item.DestinationCountry.Picker.SelectedIndexChanged += OnDestinationCountryChanged;
			// Example: an item on CANADA whose new list lacks it lands on index 0, so the handler
			// runs and resets its zip field for the new country.
			if (previous != null && previous != (string)item.DestinationCountry.Picker.SelectedItem)
				OnDestinationCountryChanged(item.DestinationCountry.Picker, EventArgs.Empty);

			if (Destinations.Children[0] == item && !string.IsNullOrEmpty(_rqDestZip))
			{
				item.DestinationZip.Entry.Text = _rqDestZip;
			}
			else {
				item.DestinationZip.Entry.Text = string.Empty;
			}
		}

		/// <summary>
		/// Shows the Freezable option only when Shared.EnableFreezable returns true.
		/// </summary>
		private async void DisplayFreezable()
		{
			Freezable.IsVisible = await Shared.EnableFreezable();
		}

		/// <summary>
		/// Emptying the shipper zip resets its city picker through GetCityState; the destination
		/// list is then reloaded for the new origin.
		/// </summary>
		private void OnShipperCountryChanged(object sender, EventArgs e)
		{
			string cty = ShipperCountry.Picker.Items.Count > 0 ? ShipperCountry.Picker.Items[ShipperCountry.Picker.SelectedIndex] : string.Empty;
			string zipentry = ShipperZip.Entry.Text == null ? string.Empty : ShipperZip.Entry.Text;

			ShipperZip.Entry.Text = string.Empty;
			GetDestinationCountryList();
		}

		/// <summary>
		/// Shows the zip field only for countries that validate by zip and empties it in both
		/// cases, then runs a city lookup with empty text. Zip countries end with a cleared,
		/// disabled picker; other countries send the lookup without a zip.
		/// </summary>
		private void OnDestinationCountryChanged(object sender, EventArgs e)
		{
			var dItem = (RLPicker)sender;
			// The picker sits two levels inside its DestinationItem.
			var pItem = (DestinationItem)(dItem.Parent).Parent;

			if (!_destinations[dItem.Items[dItem.SelectedIndex]].ValidateUsingZip)
			{
				pItem.DestinationZip.Entry.Text = string.Empty;
				pItem.DestinationZip.IsVisible = false;
			}
			else {
				pItem.DestinationZip.Entry.Text = string.Empty;
				pItem.DestinationZip.IsVisible = true;
			}

			GetCityState(pItem.DestinationZip.Entry, new TextChangedEventArgs(string.Empty, string.Empty));
		}

		/// <summary>
		/// Serves all four phone handlers; the sender's text is replaced with Shared.FormatPhone's
		/// result.
		/// </summary>
		private void OnPhoneChanged(object sender, EventArgs e)
		{
			var phone = (GALVOVELEnhancedEntry)sender;

			var newPhone = Shared.FormatPhone(phone.Text);
			phone.Text = newPhone;
		}

		/// <summary>
		/// True as soon as any contact section field has text; the checkbox state is not consulted.
		/// </summary>
		private bool ContactEntered()
		{
			if (!string.IsNullOrEmpty(CompanyName.Entry.Text))
			{
				return true;
			}
			if (!string.IsNullOrEmpty(ContactName2.Entry.Text))
			{
				return true;
			}
			if (!string.IsNullOrEmpty(ContactPhone.Entry.Text))
			{
				return true;
			}
			if (!string.IsNullOrEmpty(ContactPhoneExt.Entry.Text))
			{
				return true;
			}
			if (!string.IsNullOrEmpty(ContactEmail.Entry.Text))
			{
				return true;
			}
			return false;
		}
	}
}
