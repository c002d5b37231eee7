// Stand-in for System.Windows.Media.Animation's Storyboard and DoubleAnimation: no frames, each animation ends after its time with its To value.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;

namespace System.Windows.Media.Animation
{
    public class TimelineCollection : Collection<Timeline>
    {
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
    }

    public class Storyboard : Timeline
    {
        private static readonly DependencyProperty TargetProperty = DependencyProperty.RegisterAttached("Target", typeof(DependencyObject), typeof(Storyboard), null);
        private static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(Storyboard), null);
        private DispatcherTimer[] timers = new DispatcherTimer[0];
        public TimelineCollection Children { get; } = new TimelineCollection();

        public static void SetTarget(Timeline element, DependencyObject value)
        {
            element.SetValue(TargetProperty, value);
        }

        public static void SetTargetProperty(Timeline element, PropertyPath path)
        {
            element.SetValue(TargetPropertyProperty, path);
        }

        /// <summary>Each child ends at BeginTime + Duration with its To value set; the storyboard ends after the last.</summary>
        public void Begin()
        {
            Stop();
            Timeline[] all = Children.ToArray();
            timers = all.Select(c => After(End(c), () => Finish(c))).ToArray();
            timers = timers.Concat(new[] { After(all.Length == 0 ? End(this) : all.Max(End), RaiseCompleted) }).ToArray();
        }

        public void Stop()
        {
            // Only the pending timers are cancelled here, so a To value already written stays set;
            // Silverlight's Stop also returns animated properties to their values from before the
            // animation.
            foreach (DispatcherTimer t in timers) t.Stop();
        }

        private static TimeSpan End(Timeline t)
        {
            return (t.BeginTime ?? TimeSpan.Zero) + (t.Duration == null ? TimeSpan.Zero : t.Duration.TimeSpan);
        }

        private static DispatcherTimer After(TimeSpan time, Action done)
        {
            var timer = new DispatcherTimer { Interval = time };
            timer.Tick += (s, e) => { timer.Stop(); done(); };
            timer.Start();
            return timer;
        }

        private static void Finish(Timeline child)
        {
            var a = child as DoubleAnimation;
            var target = child.GetValue(TargetProperty);
            var path = child.GetValue(TargetPropertyProperty) as PropertyPath;
            // A child with no target, no property path or no To value is skipped without error,
            // where Silverlight's Begin throws for a target it cannot resolve.
            if (a != null && a.To != null && target != null && path != null)
            {
                string name = path.Path.Trim('(', ')');
                target.GetType().GetProperty(name.Substring(name.LastIndexOf('.') + 1)).SetValue(target, a.To.Value);
            }
            child.RaiseCompleted();
        }
    }
}
