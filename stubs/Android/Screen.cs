// Stand-in for the phone's screen and touch: prints what is visible (title, toolbar, tabs,
// labels, entries, editors, pickers, images, check boxes, buttons, open dialogs) as text, and
// finds what a finger would tap, type into or pick.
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

        /// <summary>A view with a Checked state (a check box, a radio circle): "(x)" or "( )".</summary>
        static string Check(Element element) =>
            element.GetType().GetProperty("Checked")?.GetValue(element) is bool on ? (on ? "(x)" : "( )") : null;

        /// <summary>The file an image shows, or null when it shows none.</summary>
        static string FileOf(Image image) =>
            image.Source is FileImageSource file && !string.IsNullOrEmpty(file.File) ? file.File : null;

        static string Show(Element element)
        {
            var check = Check(element);
            if (check != null)
                return check;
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
                case Image image:
                    var shows = FileOf(image);
                    return shows == null ? null : "(" + shows + ")";
            }
            return null;
        }

        /// <summary>What a row shows, left to right: each visible view that shows something.</summary>
        static IEnumerable<string> Cells(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (child is VisualElement visual && !visual.IsVisible)
                    continue;
                var shown = Show(child);
                foreach (var cell in shown != null ? new[] { shown } : Cells(child))
                    yield return cell;
            }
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
                var cells = Cells(element).ToList();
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
            Image image when Check(image) == null => FileOf(image),
            _ => null
        };

        /// <summary>"NAME#2" names the second such view: gives the name and the number.</summary>
        static string Nth(string name, out int nth)
        {
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth))
                return name.Substring(0, hash);
            nth = 1;
            return name;
        }

        /// <summary>
        /// Taps what shows the text (or the image's file), topmost first: a toolbar item, a tab, a
        /// button, or a view whose tap recognizer (on it or a parent) handles it; "TEXT#2" taps the
        /// second view showing it. False when nothing takes the tap.
        /// </summary>
        public static bool Tap(string text) => Looper.MainLooper.Run(() =>
        {
            var name = Nth(text, out int nth);
            foreach (var root in Roots())
            {
                if (root is Page && TapPageChrome((Page)root, text))
                    return true;
                foreach (var element in Visible(root).Where(e => TextOf(e) == name).Skip(nth - 1))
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

        /// <summary>Whether a label with this text stands in the view's row (the view may sit in a frame).</summary>
        static bool Beside(View view, string name)
        {
            var row = view.Parent;
            while (row is ContentView)
                row = row.Parent;
            return row is Layout<View> layout && layout.Children.OfType<Label>().Any(l => l.Text == name);
        }

        /// <summary>
        /// The visible view of this kind whose own text (placeholder, title) is the name, or beside a
        /// label with this text, topmost first; "NAME#2" is the second such view.
        /// </summary>
        static T Find<T>(string name, Func<T, string> own) where T : View
        {
            name = Nth(name, out int nth);
            return Roots().SelectMany(Visible).OfType<T>().Where(v => own(v) == name || Beside(v, name)).Skip(nth - 1).FirstOrDefault();
        }

        /// <summary>The visible entry with this placeholder, or beside a label with this text.</summary>
        public static Entry Entry(string name) => Looper.MainLooper.Run(() => Find<Entry>(name, e => e.Placeholder));

        /// <summary>Types text into the entry or editor found as Entry finds one; false when there is none.</summary>
        public static bool Type(string placeholder, string text) => Looper.MainLooper.Run(() =>
        {
            var input = Find<InputView>(placeholder, v => v.Placeholder);
            if (input is not (Xamarin.Forms.Entry or Editor))
                return false;
            input.Text = text;
            return true;
        });

        /// <summary>The enabled picker, date or time picker found as Entry finds one, given to set.</summary>
        static bool Set<T>(string name, Func<T, string> own, Func<T, bool> set) where T : View => Looper.MainLooper.Run(() =>
        {
            var view = Find(name, own);
            return view != null && view.IsEnabled && set(view);
        });

        /// <summary>Chooses the item in the picker, as its dialog does; false when it has no such item.</summary>
        public static bool Pick(string name, string item) => Set<Picker>(name, p => p.Title, p =>
        {
            int index = p.Items.IndexOf(item);
            if (index >= 0)
                p.SelectedIndex = index;
            return index >= 0;
        });

        /// <summary>The picker's items as its dialog lists them, "NAME: A | B"; null when it can't open.</summary>
        public static string Items(string name) => Looper.MainLooper.Run(() =>
            Find<Picker>(name, p => p.Title) is Picker p && p.IsEnabled ? Nth(name, out _).TrimEnd(':') + ": " + string.Join(" | ", p.Items) : null);

        /// <summary>Sets the date picker, as its dialog does.</summary>
        public static bool Date(string name, DateTime date) => Set<DatePicker>(name, p => null, p => { p.Date = date; return true; });

        /// <summary>Sets the time picker, as its dialog does.</summary>
        public static bool Time(string name, TimeSpan time) => Set<TimePicker>(name, p => null, p => { p.Time = time; return true; });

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
