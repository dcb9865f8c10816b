/*
 * Builds a page that describes one shipment party. The party type is the large header, followed by
 * the pro number, the party name and the primary address over three lines. Empty padded
 * ContentViews act as spacers between these groups.
 */
using System;

using Xamarin.Forms;
using dalvadex.Objects.Shipments;

namespace dalvadex
{
	public class PartyPage : ContentPage
	{
		/// <summary>
		/// party and party.PrimaryAddress must not be null, because their members are read directly
		/// with no checks.
		/// </summary>
		public PartyPage(Party party, string pro)
		{
			StackLayout sl = new StackLayout {
				BackgroundColor = Color.White, 
				Padding = Common.PaddingRef.BigLeftBigRight};
				
			sl.Children.Add(new Elements.GALVOVELHeaderLabel { 
				Text = party.Type, 
				TextColor = Common.ColorRef.RLBlueGray, 
				FontSize = Common.FontRef.VeryLargeHeader,
				FontFamily = Common.FontRef.HeaderLabelFont,
				StyleId = Common.FontRef.HeaderLabelFont
			});
			sl.Children.Add(new ContentView { Padding = Common.PaddingRef.Bottom });
			sl.Children.Add(new Label { 
				Text =  "Pro #: " + pro, 
				TextColor = Common.ColorRef.RLBlueGray, 
				FontSize = Common.FontRef.LargeHeader,
				FontAttributes = FontAttributes.Bold
			});
			sl.Children.Add(new ContentView { Padding = Common.PaddingRef.HalfBottom });
			sl.Children.Add(new Label { 
				Text = party.Name, 
				FontSize = Common.FontRef.Header, 
				FontAttributes = FontAttributes.Bold
			});
			sl.Children.Add(new ContentView { Padding = Common.PaddingRef.HalfBottom });
			sl.Children.Add(new Label { 
				Text = party.PrimaryAddress.Address1
			});
			// City and state are joined as "City, State", so Austin and TX give "Austin, TX".
			sl.Children.Add(new Label { 
				Text = party.PrimaryAddress.City + ", " + party.PrimaryAddress.State
			});
			sl.Children.Add(new Label { 
				Text = party.PrimaryAddress.Zip
			});

			Content = sl;
		}
	}
}
