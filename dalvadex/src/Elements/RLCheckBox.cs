/*
 * A 30 by 30 tappable checkbox: a blue-backed view padded around a white image. Each tap flips
 * Checked. Its setter swaps the image background and checkmark source, so state changes should go
 * through Checked and not _checked.
 */
using System;
using Xamarin.Forms;
using dalvadex.Common;
namespace dalvadex.Elements
{
	public class RLCheckBox:ContentView
	{
		private bool _checked;
		public bool Checked
		{
			get
			{
				return _checked;
			}
			set
			{
			   // Both branches set the image's background and source, so the look follows the last
			   // value set.
			   _checked = value;
				if (_checked)
				{
					img.BackgroundColor = ColorRef.RLBlue;
					img.Source = "input_checkmark.png";
				}
				else
				{
					img.BackgroundColor = Color.White;
					img.Source = "";
				}
			}
		}
		private Image img;
		public RLCheckBox()
		{
			HeightRequest = 30;
			WidthRequest = 30;
			MinimumWidthRequest = 30;
			// With PaddingRef.BigBorder, this blue shows around the white image as the box's
			// border.
			BackgroundColor = ColorRef.RLBlue;
			Padding = PaddingRef.BigBorder;
			img = new Image {Source = "", BackgroundColor = Color.White, Aspect = Aspect.AspectFit };
			this.Content = img;
			var tapped = new TapGestureRecognizer();
			tapped.Tapped += (s, e) => { toggleChecked(s,e);};
			this.GestureRecognizers.Add(tapped);

		}
		public void toggleChecked(object sender, EventArgs e)
		{
			Checked = !Checked;
		}
	}
}
