/*
 * A horizontal row of four labels for item, weight, rate and charge, which callers fill through
 * the exposed label properties; Amount is a decimal carried with the row but not shown or computed
 * here.
 */
using Xamarin.Forms;
namespace dalvadex.Elements
{
	public class ChargeItem : StackLayout
	{
		public Label Itemlbl { get;set; }
		public Label Weightlbl { get;set; }
		public Label Ratelbl { get;set; }
		public Label Chargelbl { get;set; }
		/// <summary>
		/// Held beside the labels only; nothing in this class reads it or writes it into Chargelbl.
		/// </summary>
		public decimal Amount { get; set; }
		public ChargeItem()
		{
			Orientation = StackOrientation.Horizontal;
			VerticalOptions = LayoutOptions.StartAndExpand;
			HorizontalOptions = LayoutOptions.FillAndExpand;
			// Each label asks for a sixth of App.ScreenSize.Width, so all four ask for two thirds
			// of the width (360 wide gives 60 each, 240 in all), and FillAndExpand spreads the
			// rest between them.
			Itemlbl = new Label { Text = "",HorizontalOptions=LayoutOptions.FillAndExpand, VerticalTextAlignment = TextAlignment.Center, WidthRequest=App.ScreenSize.Width/6};
			this.Children.Add(Itemlbl);
			Weightlbl = new Label { Text = "",HorizontalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment=TextAlignment.Center, WidthRequest=App.ScreenSize.Width/6 };
			this.Children.Add(Weightlbl);
			Ratelbl = new Label { Text = "", HorizontalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, WidthRequest=App.ScreenSize.Width/6 };
			this.Children.Add(Ratelbl);
			Chargelbl = new Label { Text = "", HorizontalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, WidthRequest=App.ScreenSize.Width/6 };
			this.Children.Add(Chargelbl);
		}
	}
}
