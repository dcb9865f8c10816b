// Stand-in for Xamarin.Forms.Platform.Android: FormsApplicationActivity (loads the app and, as the
// renderers do, sends Appearing and Disappearing when the visible page changes), renderers and
// FromPixels.
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : Activity
    {
        Application application;
        Page visible;
        bool paused;

        protected void LoadApplication(Application app)
        {
            application = app;
            Application.SetCurrentApplication(app);
            app.SendStart();
            app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Watch(app.MainPage); };
            Watch(app.MainPage);
        }

        protected override void OnPause()
        {
            paused = true;
            application?.SendSleep();
        }

        protected override void OnResume()
        {
            if (paused)
                application?.SendResume();
            paused = false;
        }

        /// <summary>Follows the navigation and tabbed pages from here down.</summary>
        void Watch(Element element)
        {
            if (element is NavigationPage navigation)
            {
                navigation.Pushed += (s, e) => UpdateVisible();
                navigation.Popped += (s, e) => UpdateVisible();
                navigation.PoppedToRoot += (s, e) => UpdateVisible();
            }
            if (element is TabbedPage tabbed)
                tabbed.CurrentPageChanged += (s, e) => UpdateVisible();
            element.ChildAdded += (s, e) => { if (e.Element is Page) Watch(e.Element); };
            foreach (var child in ((IElementController)element).LogicalChildren.OfType<Page>())
                Watch(child);
            UpdateVisible();
        }

        /// <summary>The page the user sees: the current page of each container, the top modal first.</summary>
        public static Page VisiblePage(Application app)
        {
            Page page = app.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
                page = container.CurrentPage;
            return page;
        }

        void UpdateVisible()
        {
            var now = VisiblePage(application);
            if (now == visible)
                return;
            if (visible == null)
                application.MainPage?.SendAppearing();
            visible?.SendDisappearing();
            visible = now;
            now?.SendAppearing();
        }
    }

    public interface IVisualElementRenderer
    {
        ViewGroup ViewGroup { get; }
        VisualElementTracker Tracker { get; }
    }

    public class VisualElementTracker
    {
        readonly VisualElement element;
        public VisualElementTracker(VisualElement element) { this.element = element; }

        /// <summary>Lays the element out at its requested size.</summary>
        public void UpdateLayout()
        {
            var size = element.Measure(element.WidthRequest > 0 ? element.WidthRequest : double.PositiveInfinity, double.PositiveInfinity).Request;
            element.Layout(new Rectangle(0, 0, size.Width, size.Height));
        }
    }

    /// <summary>The native view of a Forms view; Element is the view it shows.</summary>
    public class FormsViewGroup : ViewGroup
    {
        public FormsViewGroup(VisualElement element) { Element = element; }
        public VisualElement Element { get; }
    }

    public static class Platform
    {
        sealed class Renderer : IVisualElementRenderer
        {
            public Renderer(VisualElement element)
            {
                ViewGroup = new FormsViewGroup(element);
                Tracker = new VisualElementTracker(element);
            }
            public ViewGroup ViewGroup { get; }
            public VisualElementTracker Tracker { get; }
        }

        /// <summary>
        /// Every element gets this one renderer, a FormsViewGroup holding the element plus a
        /// tracker, with no native controls, whereas Xamarin.Forms creates the renderer registered
        /// for the element's type.
        /// </summary>
        public static IVisualElementRenderer CreateRenderer(VisualElement element) => new Renderer(element);
    }

    public static class ContextExtensions
    {
        /// <summary>
        /// The context is ignored and the density comes from the settable Display.Default, whereas
        /// Xamarin.Forms reads it from the context's display metrics.
        /// </summary>
        public static double FromPixels(this Context context, double pixels) => pixels / Display.Default.Density;
    }
}
