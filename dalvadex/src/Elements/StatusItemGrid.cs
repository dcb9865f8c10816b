/*
 * A white two-by-two grid for one status entry. Title and history sit in the star-width left
 * column, and date and time sit right-aligned in the auto right column. The default constructor
 * only creates the labels. The four-string constructor places them, so a label spans both rows
 * when its partner text is empty. Data holds any object a caller attaches.
 */
using System;
using Xamarin.Forms;
using dalvadex.Common;
namespace dalvadex.Elements
{
	public class StatusItemGrid:Grid
	{
		public Label Datelbl{get;set;}
		public Label Timelbl{get;set;}
		public Label Titlelbl{get;set;}
		public Label Historylbl{get;set;}
		public Object Data { get; set; }
		/// <summary>
		/// Adds no children; a grid made with only this constructor shows nothing until a caller
		/// places the labels.
		/// </summary>
		public StatusItemGrid()
		{	
			BackgroundColor = Color.White;
			Padding = PaddingRef.Default;
			RowSpacing = 5;
			ColumnSpacing = 5;
			ColumnDefinitions.Add(new ColumnDefinition{Width = new GridLength(1,GridUnitType.Star)});
			ColumnDefinitions.Add(new ColumnDefinition{Width = GridLength.Auto });
			RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			Titlelbl = new Label { FontAttributes = FontAttributes.Bold,VerticalTextAlignment = TextAlignment.Center };
			Historylbl = new Label { FontSize = FontRef.Subheader };
			Datelbl = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.End ,VerticalTextAlignment= TextAlignment.Center};
			// Device.OnPlatform takes iOS, Android and Windows Phone values in that order, so time
			// uses Header size on Android and Subheader elsewhere.
			Timelbl = new Label { FontSize = Device.OnPlatform(FontRef.Subheader, FontRef.Header, FontRef.Subheader), HorizontalTextAlignment = TextAlignment.End };
		}
		public StatusItemGrid(string date,string time,string title,string history)
			:this()
		{
			
			Datelbl.Text = date;
			Timelbl.Text = time;
			Titlelbl.Text = title;
			Historylbl.Text = history;
			if (String.IsNullOrEmpty(Historylbl.Text))
			{
				// Add(view, left, right, top, bottom) with 0,1,0,2 fills column 0 across both
				// rows, centering the title when there is no history.
				this.Children.Add(Titlelbl, 0, 1, 0, 2);
				
			}
			else
			{
				this.Children.Add(Titlelbl, 0, 0);
				this.Children.Add(Historylbl, 0, 1);
			}
			if (String.IsNullOrEmpty(Timelbl.Text))
			{
				// Same spanning for the date: column 1 across rows 0 and 1 when no time is given.
				this.Children.Add(Datelbl,1,2,0,2);
			}
			else
			{
				this.Children.Add(Datelbl,1,0);
				this.Children.Add(Timelbl, 1, 1);	
			}

		}
	}
}
