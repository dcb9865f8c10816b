// Stand-in for Android.Content and Android.Graphics: Context, the clipboard and Point.
using System;

namespace Android.Content
{
    public abstract class Context
    {
        readonly ClipboardManager clipboard = new ClipboardManager();

        /// <summary>
        /// Only "clipboard" works in this stub and any other name throws, whereas Android returns
        /// null for an unknown service.
        /// </summary>
        public object GetSystemService(string name) =>
            name == "clipboard" ? clipboard : throw new NotSupportedException("no system service " + name + " on the headless phone");
    }

    public class ClipboardManager
    {
        public ClipData PrimaryClip { get; set; }
    }

    public class ClipData
    {
        readonly Item[] items;

        ClipData(params Item[] items) { this.items = items; }

        public static ClipData NewPlainText(string label, string text) => new ClipData(new Item(text));

        public Item GetItemAt(int index) => items[index];

        public class Item
        {
            public Item(string text) { Text = text; }
            public string Text { get; }
        }
    }
}

namespace Android.Graphics
{
    public class Point
    {
        public int X { get; set; }
        public int Y { get; set; }
    }
}
