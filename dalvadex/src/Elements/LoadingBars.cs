/*
 * Setting Animate runs OnAnimateChanged, which either builds one repeating animation named
 * LoadingBars or aborts it. A subscription to the popup close message switches Animate off and
 * unsubscribes once the closing popup is found among this view's ancestors.
 */
using Xamarin.Forms;
using dalvadex.Common;
using dalvadex.XfPopups;

namespace dalvadex.Elements
{
	/// <summary>
	/// A row of bars that grow and shrink one after another while Animate is true, until the popup
	/// they stand in closes.
	/// </summary>
	public class LoadingBars : ContentView
	{
		public static readonly BindableProperty AnimateProperty = BindableProperty.Create(nameof(Animate), typeof(bool), typeof(LoadingBars), false,
			propertyChanged: (bindable, oldValue, newValue) => ((LoadingBars)bindable).OnAnimateChanged((bool)newValue));

		public bool Animate
		{
			get { return (bool)GetValue(AnimateProperty); }
			set { SetValue(AnimateProperty, value); }
		}

		readonly BoxView[] bars = new BoxView[5];

		public LoadingBars()
		{
			var row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4, Padding = PaddingRef.None };
			for (int i = 0; i < bars.Length; i++)
				row.Children.Add(bars[i] = new BoxView { Color = ColorRef.RLGreen, WidthRequest = 15, VerticalOptions = LayoutOptions.Fill, ScaleY = 0.4 });
			Content = row;
			MessagingCenter.Subscribe<PopupBase>(this, PopupBase.CloseMessage, popup =>
			{
				// Any popup's close reaches this handler, so only a popup that is an ancestor of
				// this view stops it. A close from any other popup leaves the subscription in
				// place.
				for (var parent = Parent; parent != null; parent = parent.Parent)
					if (parent == popup)
					{
						Animate = false;
						MessagingCenter.Unsubscribe<PopupBase>(this, PopupBase.CloseMessage);
						return;
					}
			});
		}

		void OnAnimateChanged(bool animate)
		{
			if (!animate)
			{
				this.AbortAnimation("LoadingBars");
				return;
			}
			var animation = new Animation();
			for (int i = 0; i < bars.Length; i++)
			{
				var bar = bars[i];
				// Bar i rises during 0.1i to 0.1i+0.25 of each cycle and falls until 0.1i+0.5. The
				// last bar, i = 4, rises from 0.4 and is back at 0.4 scale by 0.9.
				double start = i * 0.1;
				animation.Add(start, start + 0.25, new Animation(v => bar.ScaleY = v, 0.4, 1));
				animation.Add(start + 0.25, start + 0.5, new Animation(v => bar.ScaleY = v, 1, 0.4));
			}
			// The animation uses 16 ms frames and 1000 ms cycles. The repeat callback reads
			// Animate after each cycle, so the wave keeps looping only while Animate stays true.
			animation.Commit(this, "LoadingBars", 16, 1000, Easing.Linear, null, () => Animate);
		}
	}
}
