/*
 * An ImageCircle at 30 by 30 with RLBlue fill. Checked shows input_radio.png when true and clears
 * Source when false.
 */
using dalvadex.Elements.CustomRendered;
using Xamarin.Forms;
using dalvadex.Common;
namespace dalvadex.Elements
{
	public class RLRadioCircle: ImageCircle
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
				_checked = value;
				if (_checked)
				{
					// Only the setter changes Source, so Checked and the image stay in step.
					Source = "input_radio.png";
				}
				else
				{
					Source = "";
				}
			}
		}
		public RLRadioCircle()
		{
			FillColor = ColorRef.RLBlue;
			HeightRequest=30;
			WidthRequest=30;
			MinimumWidthRequest = 30;
			Aspect = Aspect.AspectFit;
		}
	}
}
