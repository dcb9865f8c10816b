// Stand-in for Android.OS: the main looper (the one UI thread every Forms call runs on), Bundle
// and Build.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Android.OS
{
    public sealed class Looper
    {
        public static Looper MainLooper { get; } = new Looper();

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;

        /// <summary>Exceptions that reached the looper; on a phone each would end the app.</summary>
        public List<Exception> Errors { get; } = new List<Exception>();

        Looper()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        void Loop()
        {
            // The phone's locale.
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            SynchronizationContext.SetSynchronizationContext(new LooperContext(this));
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Errors.Add(e); Console.Error.WriteLine("[main] " + e); }
            }
        }

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        public void Post(Action action) => queue.Add(action);

        /// <summary>Runs the function on the main thread and waits for its result.</summary>
        public T Run<T>(Func<T> function)
        {
            if (IsCurrentThread)
                return function();
            var done = new TaskCompletionSource<T>();
            Post(() => { try { done.SetResult(function()); } catch (Exception e) { done.SetException(e); } });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Run(Action action) => Run(() => { action(); return true; });

        /// <summary>Checks the condition on the main thread until it holds or the time is up.</summary>
        public bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!Run(condition))
            {
                if (DateTime.UtcNow > end)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>Waits until everything queued so far, and what it queued at once, has run.</summary>
        public void Idle()
        {
            for (int i = 0; i < 3; i++)
                Run(() => { });
        }

        sealed class LooperContext : SynchronizationContext
        {
            readonly Looper looper;
            public LooperContext(Looper looper) { this.looper = looper; }
            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => looper.Run(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Bundle
    {
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The API level.</summary>
            public static int SdkInt { get; } = 25;
        }
    }
}
