// Stand-in for System.Windows.Threading (Silverlight): one UI-thread queue with timers, pumped by the host or a test.
using System;
using System.Collections.Generic;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal static readonly Dispatcher Current = new Dispatcher();
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly AutoResetEvent signal = new AutoResetEvent(false);
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        internal Thread UiThread;

        public bool CheckAccess()
        {
            // Before the first Pump any thread passes this check here, whereas the real dispatcher
            // grants access only on its own UI thread.
            return UiThread == null || UiThread == Thread.CurrentThread;
        }

        public DispatcherOperation BeginInvoke(Action a)
        {
            // Queued work runs only while something calls Pump, not on a thread that keeps running
            // as on the phone.
            lock (queue) queue.Enqueue(a);
            signal.Set();
            return new DispatcherOperation();
        }

        public DispatcherOperation BeginInvoke(Delegate d, params object[] args)
        {
            return BeginInvoke(() => d.DynamicInvoke(args));
        }

        /// <summary>Runs the UI thread for the given time: queued actions, timers and frames.</summary>
        internal void Pump(TimeSpan time, Func<bool> until)
        {
            UiThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            DateTime end = DateTime.UtcNow + time;
            DateTime lastFrame = DateTime.MinValue;
            while (!Microsoft.Phone.PhoneHost.Ended)
            {
                if (until != null && until()) return;
                Action a = null;
                lock (queue) if (queue.Count > 0) a = queue.Dequeue();
                if (a != null) { Run(a); continue; }
                DateTime now = DateTime.UtcNow;
                foreach (DispatcherTimer t in Timers.ToArray())
                    if (t.IsEnabled && now >= t.Due) { t.Due = now + t.Interval; Run(t.RaiseTick); }
                // Rendering fires here at most once per 16 ms and only inside Pump, standing in
                // for the phone's per-frame callback.
                if (System.Windows.Media.CompositionTarget.HasListeners && (now - lastFrame).TotalMilliseconds >= 16)
                {
                    lastFrame = now;
                    Run(System.Windows.Media.CompositionTarget.RaiseRendering);
                }
                if (now >= end) return;
                signal.WaitOne(System.Windows.Media.CompositionTarget.HasListeners ? 2 : 10);
            }
        }

        private static void Run(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Microsoft.Phone.PhoneHost.Unhandled(e);
            }
        }
    }

    public class DispatcherOperation
    {
    }

    public class DispatcherSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state)
        {
            Dispatcher.Current.BeginInvoke(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Dispatcher.Current.CheckAccess()) { d(state); return; }
            var done = new ManualResetEvent(false);
            Dispatcher.Current.BeginInvoke(() => { try { d(state); } finally { done.Set(); } });
            done.WaitOne();
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }

    public class DispatcherTimer
    {
        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        internal DateTime Due;
        public event EventHandler Tick;

        public void Start()
        {
            Due = DateTime.UtcNow + Interval;
            IsEnabled = true;
            if (!Dispatcher.Current.Timers.Contains(this)) Dispatcher.Current.Timers.Add(this);
        }

        public void Stop()
        {
            IsEnabled = false;
            Dispatcher.Current.Timers.Remove(this);
        }

        internal void RaiseTick()
        {
            if (IsEnabled && Tick != null) Tick(this, EventArgs.Empty);
        }
    }
}

namespace System.Windows.Media
{
    public static class CompositionTarget
    {
        private static EventHandler rendering;
        internal static bool HasListeners { get { return rendering != null; } }

        public static event EventHandler Rendering
        {
            add { rendering += value; }
            remove { rendering -= value; }
        }

        internal static void RaiseRendering()
        {
            EventHandler r = rendering;
            if (r != null) r(null, new RenderingEventArgs());
        }
    }

    public class RenderingEventArgs : EventArgs
    {
    }
}
