// Stand-in for the phone's screen and touch: prints what is visible (title, toolbar, tabs,
// labels, entries, pickers, buttons, open dialogs) as text, and finds what a finger would tap.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public static class Screen
    {
        static Application App => Application.Current;

        /// <summary>The roots of what is visible, topmost first: open dialogs, then the page.</summary>
        static IEnumerable<Element> Roots()
        {
            for (int i = Dialog.Open.Count - 1; i >= 0; i--)
                if (Dialog.Open[i].ContentView is FormsViewGroup group)
                    yield return group.Element;
            yield return FormsApplicationActivity.VisiblePage(App);
        }

        static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            if (element is ContentPage page && page.Content != null)
                element = page.Content;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var visible in Visible(child))
                    yield return visible;
        }

        static string Show(Element element)
        {
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    return string.IsNullOrEmpty(text) ? null : text;
                case Entry entry:
                    return "[" + entry.Placeholder + ": " + (entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text) + "]";
                case Editor editor:
                    return "[" + editor.Text + "]";
                case Picker picker:
                    return "<" + picker.SelectedItem + (picker.IsEnabled ? "" : " (disabled)") + ">";
                case DatePicker date:
                    return "<" + date.Date.ToString(date.Format ?? "d") + ">";
                case TimePicker time:
                    return "<" + DateTime.Today.Add(time.Time).ToString("hh:mm tt") + ">";
                case Button button:
                    return "[ " + button.Text + " ]" + (button.IsEnabled ? "" : " (disabled)");
            }
            return null;
        }

        static void Print(Element element, StringBuilder screen)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is ContentPage page)
            {
                if (page.Content != null)
                    Print(page.Content, screen);
                return;
            }
            var shown = Show(element);
            if (shown != null)
            {
                screen.AppendLine(shown);
                return;
            }
            bool row = element is StackLayout stack && stack.Orientation == StackOrientation.Horizontal || element is Grid;
            if (row)
            {
                var cells = Visible(element).Skip(1).Select(Show).Where(s => s != null).ToList();
                var line = string.Join(" | ", cells.Where((s, i) => i == 0 || s != cells[i - 1]));
                if (line.Length > 0)
                    screen.AppendLine(line);
                return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Print(child, screen);
        }

        /// <summary>The screen as text.</summary>
        public static string Print() => Looper.MainLooper.Run(() =>
        {
            var screen = new StringBuilder();
            var page = FormsApplicationActivity.VisiblePage(App);
            var toolbar = App.MainPage.ToolbarItems.Concat(page.ToolbarItems).Select(t => "[" + t.Text + "]");
            screen.AppendLine("== " + page.Title + " ==  " + string.Join(" ", toolbar));
            if (page.Parent is TabbedPage tabs)
                screen.AppendLine("Tabs: " + string.Join(" | ", tabs.Children.Select(c => c == tabs.CurrentPage ? "*" + c.Title + "*" : c.Title)));
            Print(page, screen);
            foreach (var dialog in Dialog.Open)
                if (dialog.ContentView is FormsViewGroup group)
                {
                    screen.AppendLine("-- popup --");
                    Print(group.Element, screen);
                }
            return screen.ToString();
        });

        static string TextOf(Element element) => element switch
        {
            Button button => button.Text,
            Label label => label.FormattedText?.ToString() ?? label.Text,
            _ => null
        };

        /// <summary>
        /// Taps what shows the text, topmost first: a toolbar item, a tab, a button, or a view whose
        /// tap recognizer (on it or a parent) handles it. False when nothing takes the tap.
        /// </summary>
        public static bool Tap(string text) => Looper.MainLooper.Run(() =>
        {
            foreach (var root in Roots())
            {
                if (root is Page && TapPageChrome((Page)root, text))
                    return true;
                foreach (var element in Visible(root).Where(e => TextOf(e) == text))
                {
                    if (element is Button button)
                    {
                        if (!button.IsEnabled)
                            return false;
                        ((IButtonController)button).SendClicked();
                        return true;
                    }
                    for (var view = element as View; view != null; view = view.Parent as View)
                        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        {
                            tap.SendTapped(view);
                            return true;
                        }
                }
                if (root is not Page)
                    return false; // a dialog covers what is below it
            }
            return false;
        });

        static bool TapPageChrome(Page page, string text)
        {
            var item = App.MainPage.ToolbarItems.Concat(page.ToolbarItems).FirstOrDefault(t => t.Text == text);
            if (item != null)
            {
                ((IMenuItemController)item).Activate();
                return true;
            }
            if (page.Parent is TabbedPage tabs && tabs.Children.FirstOrDefault(c => c.Title == text) is Page tab)
            {
                tabs.CurrentPage = tab;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The visible entry with this placeholder, or beside a label with this text, topmost first;
        /// "NAME#2" is the second such entry.
        /// </summary>
        public static Entry Entry(string name) => Looper.MainLooper.Run(() =>
        {
            int hash = name.LastIndexOf('#'), nth = 1;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth))
                name = name.Substring(0, hash);
            else
                nth = 1;
            return Roots().SelectMany(Visible).OfType<Entry>().Where(e => e.Placeholder == name ||
                e.Parent is Layout<View> row && row.Children.OfType<Label>().Any(l => l.Text == name)).Skip(nth - 1).FirstOrDefault();
        });

        /// <summary>Types text into the entry with this placeholder; false when there is none.</summary>
        public static bool Type(string placeholder, string text) => Looper.MainLooper.Run(() =>
        {
            var entry = Entry(placeholder);
            if (entry == null)
                return false;
            entry.Text = text;
            return true;
        });

        /// <summary>Presses the return key in the entry with this placeholder.</summary>
        public static bool Return(string placeholder) => Looper.MainLooper.Run(() =>
        {
            var entry = Entry(placeholder);
            entry?.SendCompleted();
            return entry != null;
        });

        /// <summary>The back key: pops the visible page's navigation stack.</summary>
        public static void Back() => Looper.MainLooper.Run(() => App.MainPage.Navigation.PopAsync());
    }
}
