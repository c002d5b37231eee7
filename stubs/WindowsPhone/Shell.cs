// Stand-in for Microsoft.Phone.Shell: app lifetime service, start tiles, application bar, system tray.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using Newtonsoft.Json;

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }
    public enum ApplicationBarMode { Default, Minimized }
    public enum DeactivationReason { ApplicationAction, PowerSaving, ResourcesUnavailable }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
        public bool IsApplicationInstancePreserved { get; internal set; }
    }

    public class DeactivatedEventArgs : EventArgs
    {
        public DeactivationReason Reason { get; internal set; }
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService : IApplicationService
    {
        public static PhoneApplicationService Current { get; private set; }
        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public IdleDetectionMode ApplicationIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        public PhoneApplicationService()
        {
            Current = this;
        }

        public void StartService(ApplicationServiceContext context)
        {
        }

        public void StopService()
        {
        }

        internal void RaiseLaunching() { if (Launching != null) Launching(this, new LaunchingEventArgs()); }
        /// <summary>
        /// IsApplicationInstancePreserved is always true here; the phone passes false when the app
        /// comes back after being tombstoned.
        /// </summary>
        internal void RaiseActivated() { if (Activated != null) Activated(this, new ActivatedEventArgs { IsApplicationInstancePreserved = true }); }
        internal void RaiseDeactivated() { if (Deactivated != null) Deactivated(this, new DeactivatedEventArgs()); }
        internal void RaiseClosing() { if (Closing != null) Closing(this, new ClosingEventArgs()); }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }
        public int? Count { get; set; }
        public string BackTitle { get; set; }
        public string BackContent { get; set; }
        public Uri BackBackgroundImage { get; set; }
    }

    /// <summary>A start tile; the phone keeps them across runs (see PhoneHost).</summary>
    public sealed class ShellTile
    {
        [JsonProperty]
        public Uri NavigationUri { get; internal set; }
        [JsonProperty]
        public string Title { get; internal set; }
        [JsonProperty]
        public string BackgroundImage { get; internal set; }
        [JsonProperty]
        public int? Count { get; internal set; }

        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { return PhoneHost.State.Tiles.ToList(); }
        }

        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            // Only a duplicate NavigationUri throws here; the phone also refuses to pin outside
            // the foreground and takes the user to the start screen after pinning, which this stub
            // does not do.
            if (PhoneHost.State.Tiles.Any(t => t.NavigationUri.OriginalString == navigationUri.OriginalString))
                throw new InvalidOperationException("Tiles can only be created when the application is in the foreground");
            var tile = new ShellTile { NavigationUri = navigationUri };
            tile.Apply(initialData);
            PhoneHost.State.Tiles.Add(tile);
            PhoneHost.SaveState();
            PhoneHost.Say("tile pinned: " + tile);
        }

        public void Update(ShellTileData data)
        {
            Apply(data);
            PhoneHost.SaveState();
            PhoneHost.Say("tile updated: " + this);
        }

        public void Delete()
        {
            if (NavigationUri.OriginalString == "/") throw new InvalidOperationException("The primary tile cannot be deleted");
            PhoneHost.State.Tiles.RemoveAll(t => t.NavigationUri.OriginalString == NavigationUri.OriginalString);
            PhoneHost.SaveState();
            PhoneHost.Say("tile deleted: " + NavigationUri.OriginalString);
        }

        private void Apply(ShellTileData data)
        {
            if (data.Title != null) Title = data.Title;
            var std = data as StandardTileData;
            if (std == null) return;
            // BackTitle, BackContent and BackBackgroundImage are ignored here, while the phone
            // shows them on the tile's back.
            if (std.BackgroundImage != null) BackgroundImage = std.BackgroundImage.OriginalString;
            if (std.Count != null) Count = std.Count;
        }

        public override string ToString()
        {
            return NavigationUri.OriginalString + " \"" + Title + "\" " + BackgroundImage + (Count > 0 ? " count " + Count : "");
        }
    }

    public interface IApplicationBar
    {
        IList Buttons { get; }
        IList MenuItems { get; }
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
        ApplicationBarMode Mode { get; set; }
        double Opacity { get; set; }
        Color BackgroundColor { get; set; }
        Color ForegroundColor { get; set; }
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar : IApplicationBar
    {
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;
        public ApplicationBarMode Mode { get; set; }
        public double Opacity { get; set; } = 1;
        public Color BackgroundColor { get; set; }
        public Color ForegroundColor { get; set; }
    }

    public interface IApplicationBarMenuItem
    {
        string Text { get; set; }
        bool IsEnabled { get; set; }
        event EventHandler Click;
    }

    public interface IApplicationBarIconButton : IApplicationBarMenuItem
    {
        Uri IconUri { get; set; }
    }

    public class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Click;

        internal void PerformClick()
        {
            if (IsEnabled && Click != null) Click(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem, IApplicationBarIconButton
    {
        public Uri IconUri { get; set; }

        public ApplicationBarIconButton()
        {
        }

        public ApplicationBarIconButton(Uri iconUri)
        {
            IconUri = iconUri;
        }
    }

    public class ProgressIndicator : DependencyObject
    {
        public bool IsIndeterminate { get; set; }
        public bool IsVisible { get; set; }
        public string Text { get; set; }
        public double? Value { get; set; }
    }

    public class SystemTray : DependencyObject
    {
        private static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));
        private static readonly DependencyProperty OpacityProperty = DependencyProperty.RegisterAttached("Opacity", typeof(double), typeof(SystemTray), new PropertyMetadata(1.0));
        private static readonly DependencyProperty ProgressIndicatorProperty = DependencyProperty.RegisterAttached("ProgressIndicator", typeof(ProgressIndicator), typeof(SystemTray), null);

        public static bool IsVisible { get; set; } = true;

        public static void SetIsVisible(DependencyObject element, bool isVisible) { element.SetValue(IsVisibleProperty, isVisible); }
        public static bool GetIsVisible(DependencyObject element) { return (bool)element.GetValue(IsVisibleProperty); }
        public static void SetOpacity(DependencyObject element, double opacity) { element.SetValue(OpacityProperty, opacity); }
        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator progressIndicator) { element.SetValue(ProgressIndicatorProperty, progressIndicator); }
        public static ProgressIndicator GetProgressIndicator(DependencyObject element) { return (ProgressIndicator)element.GetValue(ProgressIndicatorProperty); }
    }
}
