// Stand-in for Plugin.Toasts: the notificator records each toast (type, title, text, custom data).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Toasts
{
    public enum ToastNotificationType { Info, Success, Warning, Error, Custom }

    public interface IToastNotificator
    {
        Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration, object context = null, bool clickable = true);
    }

    public class Toast
    {
        public ToastNotificationType Type;
        public string Title, Description;
        public object Context;
    }

    public class ToastNotificator : IToastNotificator
    {
        public static List<Toast> Shown { get; } = new List<Toast>();

        /// <summary>
        /// Nothing is displayed, duration and clickable are ignored and the task completes at once
        /// with true, whereas the plugin shows the toast for the given duration.
        /// </summary>
        public Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration, object context = null, bool clickable = true)
        {
            Shown.Add(new Toast { Type = type, Title = title, Description = description, Context = context });
            Console.WriteLine($"[toast] {title}: {description}");
            return Task.FromResult(true);
        }
    }
}
