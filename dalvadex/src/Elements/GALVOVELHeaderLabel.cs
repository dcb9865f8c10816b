/*
 * A plain Label subclass that adds no behavior of its own.
 */
using Xamarin.Forms;
namespace dalvadex.Elements
{
	public class GALVOVELHeaderLabel:Label
	{
		public GALVOVELHeaderLabel()
			:base()
		{
		}
	}
}
