/*
 * Builds a plain white page that shows the given title as a large blue-gray header with the
 * description below it, stacked 20 units apart inside wide side padding.
 */
using Xamarin.Forms;

namespace dalvadex
{
	public class AccessorialPage : ContentPage
	{
		public AccessorialPage(string title, string description)
		{
			StackLayout sl = new StackLayout {
				BackgroundColor = Color.White, 
				Padding = Common.PaddingRef.BigLeftBigRight,
				Spacing = 20
			};
				
			sl.Children.Add(new Elements.GALVOVELHeaderLabel { 
				Text = title, 
				TextColor = Common.ColorRef.RLBlueGray, 
				FontSize = Common.FontRef.VeryLargeHeader,
				FontFamily = Common.FontRef.HeaderLabelFont,
				StyleId = Common.FontRef.HeaderLabelFont
			});
		
			sl.Children.Add(new Label { 
				Text =  description, 
				FontSize = Common.FontRef.BigHeader
			});

			Content = sl;
		}
	}
}
