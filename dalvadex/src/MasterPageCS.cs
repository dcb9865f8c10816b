/*
 * A white menu page whose list shows each item's title and icon. The list is exposed so the owner
 * can handle selections.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using dalvadex.Common;
using dalvadex.Elements;

namespace dalvadex
{
	public class MasterPageCS : ContentPage
	{
		ListView listView;

		/// <summary>
		/// Exposed so the hosting page can react to item selection.
		/// </summary>
		public ListView ListView { get { return listView; } }

		public MasterPageCS ()
		{
			var masterPageItems = new List<MasterPageItem> ();
			// The top padding is 20 on iOS and 10 on Android and Windows Phone.
			Padding = new Thickness (10, Device.OnPlatform (20, 10, 10), 10, 10);
			Icon = "hamburger.png";
			Title = "RL Carriers";
			BackgroundColor = Color.White;

			listView = new ListView {
				ItemsSource = masterPageItems,
				ItemTemplate = new DataTemplate (() => {
					// Each cell binds the item's Title and IconSource properties by name, so items
					// must expose both.
					var cell = new ImageCell ();
					cell.SetBinding (TextCell.TextProperty, "Title");
					cell.SetBinding (ImageCell.ImageSourceProperty, "IconSource");
					cell.TextColor = ColorRef.RLDarkGray;
					return cell;
				}), 
				VerticalOptions = LayoutOptions.FillAndExpand, 
				IsGroupingEnabled = false, 
				SeparatorVisibility = SeparatorVisibility.None,

			};
			var StackLayout = new StackLayout {
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = {
					listView, 
				},
				BackgroundColor = Color.White,
			};
			Content = StackLayout;
		}
	}
}
