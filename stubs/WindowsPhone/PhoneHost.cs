// Stand-in for the phone itself: starts an app, pumps its UI thread, keeps tiles, scheduled actions and device state,
// and takes what a hand does (tap, select, back, set). Used by stubs/PhoneHost and by the tests.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Newtonsoft.Json;

namespace Microsoft.Phone
{
    /// <summary>
    /// Drives an app as the phone would, all on one dispatcher that Pump runs for a set time or
    /// until a condition holds. Start and RunAgent queue the app or agent and then pump. Back, Tap
    /// and Select queue their action and pump briefly through Do, while Launch marks the app as
    /// left for another task. Device settings, tiles and scheduled actions live in one PhoneState,
    /// read lazily from JSON with type names in isolated storage and keyed per app by AppName,
    /// which Start and RunAgent set.
    /// </summary>
    public static class PhoneHost
    {
        private const string StateFile = "__PhoneState";
        private static PhoneState state;
        private static readonly List<Popup> popups = new List<Popup>();

        /// <summary>What the phone keeps across runs: device settings, and each app's tiles and scheduled actions.</summary>
        public class PhoneState
        {
            public Dictionary<string, string> Device = new Dictionary<string, string>();
            public Dictionary<string, List<ShellTile>> AppTiles = new Dictionary<string, List<ShellTile>>();
            public Dictionary<string, List<ScheduledAction>> AppActions = new Dictionary<string, List<ScheduledAction>>();

            [JsonIgnore]
            public List<ShellTile> Tiles
            {
                get
                {
                    if (!AppTiles.ContainsKey(AppName)) AppTiles[AppName] = new List<ShellTile> { new ShellTile { NavigationUri = new Uri("/", UriKind.Relative), Title = AppName } };
                    return AppTiles[AppName];
                }
            }

            [JsonIgnore]
            public List<ScheduledAction> Actions
            {
                get
                {
                    if (!AppActions.ContainsKey(AppName)) AppActions[AppName] = new List<ScheduledAction>();
                    return AppActions[AppName];
                }
            }
        }

        public static string AppName { get; set; } = "App";
        public static bool Ended { get; private set; }
        public static Exception EndedBy { get; private set; }
        public static bool IsExternal { get; private set; }
        /// <summary>Every launcher shown, in order.</summary>
        public static List<object> Launched { get; } = new List<object>();
        /// <summary>Answers for the next message boxes (a test's); the host sets Ask instead.</summary>
        public static Queue<MessageBoxResult> Answers { get; } = new Queue<MessageBoxResult>();
        public static Func<string, string, MessageBoxButton, MessageBoxResult> Ask;
        /// <summary>What the phone does, as it happens (tiles, tasks, message boxes, the end of the app).</summary>
        public static event Action<string> Said;
        /// <summary>Raised when a device setting changes (key, value).</summary>
        public static event Action<string, string> SettingChanged;

        public static PhoneApplicationFrame Frame
        {
            get { return PhoneApplicationFrame.Current; }
        }

        public static PhoneApplicationPage Page
        {
            get { return Frame == null ? null : Frame.Content as PhoneApplicationPage; }
        }

        public static IList<Popup> Popups
        {
            get { return popups; }
        }

        public static PhoneState State
        {
            get
            {
                if (state != null) return state;
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (store.FileExists(StateFile))
                        using (var r = new StreamReader(store.OpenFile(StateFile, FileMode.Open, FileAccess.Read)))
                            state = JsonConvert.DeserializeObject<PhoneState>(r.ReadToEnd(), new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
                }
                return state ?? (state = new PhoneState());
            }
        }

        public static void SaveState()
        {
            string text = JsonConvert.SerializeObject(State, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var w = new StreamWriter(store.OpenFile(StateFile, FileMode.Create, FileAccess.Write)))
                w.Write(text);
        }

        public static string GetSetting(string key, string fallback)
        {
            string v;
            lock (State) return State.Device.TryGetValue(key, out v) ? v : fallback;
        }

        public static bool GetFlag(string key, bool fallback)
        {
            string v = GetSetting(key, null);
            return v == null ? fallback : v == "on" || v == "true" || v == "1";
        }

        /// <summary>Changes the phone's state, as the host's `set KEY VALUE` does (wifi off, cellular on, ...).</summary>
        public static void SetSetting(string key, string value)
        {
            lock (State) State.Device[key] = value;
            SaveState();
            if (SettingChanged != null) SettingChanged(key, value);
        }

        public static void Say(string text)
        {
            if (Said != null) Said(text);
        }

        /// <summary>The app's manifest (WMAppManifest.xml, built into the app).</summary>
        public static XDocument Manifest(Assembly app)
        {
            using (Stream s = app.GetManifestResourceStream("WMAppManifest.xml"))
                return s == null ? null : XDocument.Load(s);
        }

        /// <summary>Starts the app as a tap on its tile does: App, lifetime objects, Launching, then the page.</summary>
        public static Application Start(Type appType, string uri = null)
        {
            Ended = false;
            EndedBy = null;
            IsExternal = false;
            popups.Clear();
            // A start is a new app process: the last one's pages are off the screen, so nothing added to them loads.
            if (Frame != null) Unload(Frame);
            AppName = appType.Assembly.GetName().Name;
            if (uri == null)
            {
                XDocument m = Manifest(appType.Assembly);
                XElement task = m == null ? null : m.Descendants("DefaultTask").FirstOrDefault();
                uri = "/" + (task == null ? "MainPage.xaml" : (string)task.Attribute("NavigationPage"));
            }
            Application app = null;
            Dispatcher.Current.BeginInvoke(() =>
            {
                app = (Application)Activator.CreateInstance(appType);
                foreach (object o in app.ApplicationLifetimeObjects)
                {
                    var service = o as IApplicationService;
                    if (service != null) service.StartService(new ApplicationServiceContext());
                }
                if (PhoneApplicationService.Current != null) PhoneApplicationService.Current.RaiseLaunching();
                Frame.isLoaded = true;
                Frame.Navigate(new Uri(uri, UriKind.Relative));
            });
            Pump(0.5);
            return app;
        }

        /// <summary>Runs the background agent that the app's manifest declares, once, as the phone does.</summary>
        public static bool RunAgent(Assembly app, double seconds = 5)
        {
            AppName = app.GetName().Name;
            Ended = false;
            XElement agent = Manifest(app).Descendants("BackgroundServiceAgent").First();
            Type type = Assembly.Load((string)agent.Attribute("Source")).GetType((string)agent.Attribute("Type"), true);
            if (Application.Current == null) new Application();
            ScheduledTaskAgent instance = null;
            Dispatcher.Current.BeginInvoke(() =>
            {
                instance = (ScheduledTaskAgent)Activator.CreateInstance(type);
                // The agent gets the action registered under the app's name if there is one, else
                // a new PeriodicTask of that name. It runs on the same UI dispatcher as the app,
                // not in a separate agent process as on the phone.
                instance.Invoke((ScheduledTask)ScheduledActionService.Find(AppName) ?? new PeriodicTask(AppName));
            });
            Pump(seconds, () => instance != null && instance.Completed);
            Say(instance != null && instance.Completed ? "the agent completed" : "the agent ran");
            return instance != null && instance.Completed;
        }

        public static void Pump(double seconds, Func<bool> until = null)
        {
            Dispatcher.Current.Pump(TimeSpan.FromSeconds(seconds), until);
        }

        /// <summary>Pumps until the condition holds or the time is over; returns the condition.</summary>
        public static bool PumpUntil(Func<bool> until, double seconds = 10)
        {
            Pump(seconds, until);
            return until();
        }

        private static void Do(Action a)
        {
            Dispatcher.Current.BeginInvoke(a);
            Pump(0.2);
        }

        internal static void Unhandled(Exception e)
        {
            if (Application.Current != null && Application.Current.RaiseUnhandled(e))
            {
                Say("the app handled an exception: " + e.GetType().Name + ": " + e.Message);
                return;
            }
            End(e);
        }

        private static void End(Exception e)
        {
            if (Ended) return;
            Ended = true;
            EndedBy = e;
            if (IsolatedStorageSettings.IsLoaded) IsolatedStorageSettings.ApplicationSettings.Save();
            Say(e == null ? "the app ended" : "the app ended: " + e.GetType().Name + (e.Message.Length > 0 ? ": " + e.Message : ""));
        }

        /// <summary>
        /// Leaving for a launcher only raises NavigatingFrom, NavigatedFrom and Deactivated and
        /// saves settings. The frame, page and App object stay in memory, whereas the phone may end
        /// the process and resume it with a new App when the user comes back.
        /// </summary>
        internal static void Launch(object task)
        {
            Launched.Add(task);
            Say("launched " + task);
            Dispatcher.Current.BeginInvoke(() =>
            {
                if (IsExternal || Ended || Page == null) return;
                IsExternal = true;
                var external = new Uri("app://external/");
                Page.NavigatingFrom(new NavigatingCancelEventArgs(external, NavigationMode.New, false));
                Page.NavigatedFrom(new NavigationEventArgs(null, external, NavigationMode.New, false));
                if (PhoneApplicationService.Current != null) PhoneApplicationService.Current.RaiseDeactivated();
                if (IsolatedStorageSettings.IsLoaded) IsolatedStorageSettings.ApplicationSettings.Save();
            });
        }

        internal static MessageBoxResult AskMessageBox(string text, string caption, MessageBoxButton button)
        {
            Say("MessageBox: " + (string.IsNullOrEmpty(caption) ? "" : caption + ": ") + text + (button == MessageBoxButton.OKCancel ? " [OK/Cancel]" : " [OK]"));
            if (Ask != null) return Ask(text, caption, button);
            // With no Ask and no queued answer, every message box gets OK at once, whereas the
            // phone's MessageBox.Show waits until the user chooses.
            return Answers.Count > 0 ? Answers.Dequeue() : MessageBoxResult.OK;
        }

        /// <summary>The back key: back to the app from a launcher, back a page, or out of the app.</summary>
        public static void Back()
        {
            Do(() =>
            {
                if (Ended) return;
                PhoneApplicationPage page = Page;
                if (IsExternal)
                {
                    IsExternal = false;
                    if (PhoneApplicationService.Current != null) PhoneApplicationService.Current.RaiseActivated();
                    var back = new NavigationEventArgs(page, Frame.Source, NavigationMode.Back, false);
                    Frame.RaiseNavigated(back);
                    if (page != null) page.NavigatedTo(back);
                    return;
                }
                var cancel = new CancelEventArgs();
                if (Frame.RaiseBackKeyPress(cancel)) return;
                if (page != null) page.BackKey(cancel);
                if (cancel.Cancel) return;
                if (Frame.CanGoBack)
                {
                    Frame.GoBack();
                    return;
                }
                var external = new Uri("app://external/");
                if (page != null)
                {
                    page.NavigatingFrom(new NavigatingCancelEventArgs(external, NavigationMode.Back, false));
                    page.NavigatedFrom(new NavigationEventArgs(null, external, NavigationMode.Back, false));
                }
                // Backing out of the root page raises Closing and then only marks the app ended.
                // The App object and its pages stay in memory rather than the process ending as on
                // the phone.
                if (PhoneApplicationService.Current != null) PhoneApplicationService.Current.RaiseClosing();
                End(null);
            });
        }

        /// <summary>Finds a shown element by name; "Control/Inner" reaches inside a user control, "List/N" is a list's item N.</summary>
        public static UIElement Find(string path)
        {
            if (IsExternal || Ended) return null;
            IEnumerable<UIElement> roots = new UIElement[] { Page }.Concat(popups).Where(r => r != null).ToList();
            UIElement found = null;
            foreach (string name in path.Split('/'))
            {
                int n;
                var items = found as ItemsControl;
                if (items != null && int.TryParse(name, out n)) found = n < items.Realised.Count ? items.Realised[n] : null;
                else found = roots.SelectMany(Descendants).OfType<FrameworkElement>().FirstOrDefault(e => e.Name == name);
                if (found == null) return null;
                roots = new[] { found };
            }
            return found;
        }

        private static IEnumerable<UIElement> Descendants(UIElement e)
        {
            foreach (UIElement c in e.ChildElements.ToList())
            {
                yield return c;
                foreach (UIElement d in Descendants(c)) yield return d;
            }
        }

        private static ApplicationBarMenuItem FindBarItem(string text)
        {
            IApplicationBar bar = Page == null ? null : Page.ApplicationBar;
            if (bar == null) return null;
            return bar.Buttons.Cast<object>().Concat(bar.MenuItems.Cast<object>()).OfType<ApplicationBarMenuItem>().FirstOrDefault(b => b.Text == text);
        }

        /// <summary>A tap: a button clicks, an app bar button (by its text) clicks, a list item is selected, anything else gets Tap.</summary>
        public static void Tap(string path)
        {
            UIElement e = Find(path);
            ApplicationBarMenuItem item = e == null ? FindBarItem(path) : null;
            if (e == null && item == null) throw new ArgumentException("Nothing named " + path + " is shown");
            Do(() =>
            {
                if (item != null) { item.PerformClick(); return; }
                var button = e as ButtonBase;
                if (button != null) { button.PerformClick(); return; }
                e.RaiseTap();
                for (UIElement c = e; c != null && c.parent != null; c = c.parent)
                {
                    var selector = c.parent as Selector;
                    if (selector != null && selector.Realised.Contains(c)) { selector.SelectedIndex = selector.Realised.IndexOf(c); break; }
                }
            });
        }

        /// <summary>Picks an item of a list or picker, or sets a slider's value.</summary>
        public static void Select(string path, double value)
        {
            Do(() =>
            {
                UIElement e = Find(path);
                if (e is RangeBase) ((RangeBase)e).Value = value;
                else if (e is Selector) ((Selector)e).SelectedIndex = (int)value;
                else throw new ArgumentException("Nothing to select in " + path);
            });
        }

        internal static void PostLoaded(UIElement e)
        {
            Dispatcher.Current.BeginInvoke(() =>
            {
                if (e.parent != null && !e.parent.isLoaded) return;
                RaiseLoaded(e);
            });
        }

        private static void RaiseLoaded(UIElement e)
        {
            if (!e.isLoaded)
            {
                e.isLoaded = true;
                var fe = e as FrameworkElement;
                if (fe != null) fe.RaiseLoaded();
            }
            foreach (UIElement c in e.ChildElements.ToList()) RaiseLoaded(c);
        }

        internal static void Unload(UIElement e)
        {
            if (!e.isLoaded) return;
            e.isLoaded = false;
            var fe = e as FrameworkElement;
            if (fe != null) fe.RaiseUnloaded();
            foreach (UIElement c in e.ChildElements.ToList()) Unload(c);
        }

        internal static void PopupChanged(Popup p)
        {
            if (p.IsOpen)
            {
                popups.Add(p);
                PostLoaded(p);
            }
            else
            {
                popups.Remove(p);
                if (p.parent == null) Unload(p);
            }
        }

        /// <summary>The screen as text: the shown page's elements, popups, app bar, tray, and the phone's tiles and actions.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            if (Ended) sb.AppendLine("== the app has ended");
            else if (IsExternal) sb.AppendLine("== the app is left for " + Launched.LastOrDefault());
            else if (Page != null)
            {
                sb.AppendLine("== " + Frame.Source + " (" + Page.GetType().FullName + ")");
                Print(Page, 1, sb);
                ProgressIndicator pi = SystemTray.GetProgressIndicator(Page);
                if (pi != null && pi.IsVisible) sb.AppendLine("  tray: " + pi.Text + (pi.IsIndeterminate ? " ..." : ""));
                IApplicationBar bar = Page.ApplicationBar;
                if (bar != null && bar.IsVisible)
                    sb.AppendLine("  app bar:" + string.Concat(bar.Buttons.Cast<object>().Concat(bar.MenuItems.Cast<object>()).OfType<ApplicationBarMenuItem>()
                        .Select(b => " [" + b.Text + (b is ApplicationBarIconButton ? " " + ((ApplicationBarIconButton)b).IconUri : "") + (b.IsEnabled ? "" : " disabled") + "]")));
                foreach (Popup p in popups)
                {
                    sb.AppendLine("  popup:");
                    Print(p, 2, sb);
                }
            }
            foreach (ShellTile t in State.Tiles) sb.AppendLine("tile " + t);
            foreach (ScheduledAction a in State.Actions) sb.AppendLine("scheduled " + a.GetType().Name + " \"" + a.Name + "\"");
            return sb.ToString();
        }

        private static void Print(UIElement e, int depth, StringBuilder sb)
        {
            var fe = e as FrameworkElement;
            string line = Describe(e);
            bool show = line.Length > 0 || (fe != null && !string.IsNullOrEmpty(fe.Name));
            if (show)
                sb.Append(' ', depth * 2).AppendLine(((fe != null && !string.IsNullOrEmpty(fe.Name)) ? fe.Name + " " : "") + e.GetType().Name + line + (e.Visibility == Visibility.Collapsed ? " (collapsed)" : ""));
            if (e.Visibility == Visibility.Collapsed) return;
            foreach (UIElement c in e.ChildElements.ToList()) Print(c, show ? depth + 1 : depth, sb);
        }

        private static string Describe(UIElement e)
        {
            var s = new StringBuilder();
            if (e is TextBlock) s.Append(" \"" + ((TextBlock)e).Text + "\"");
            if (e is Image && ((Image)e).Source != null) s.Append(" " + ((Image)e).Source);
            var cc = e as ContentControl;
            if (cc != null && cc.Content != null && !(cc.Content is UIElement) && cc.ContentTemplate == null) s.Append(" \"" + cc.Content + "\"");
            if (e is ToggleButton) s.Append(((ToggleButton)e).IsChecked == true ? " checked" : " unchecked");
            if (e is RangeBase && !(e is ProgressBar)) s.Append(" value " + ((RangeBase)e).Value);
            if (e is ProgressBar) s.Append(((ProgressBar)e).IsIndeterminate ? " busy" : " " + ((ProgressBar)e).Value);
            if (e is Selector) s.Append(" selected " + ((Selector)e).SelectedIndex + " of " + ((Selector)e).Realised.Count);
            if (e is PivotItem) s.Append(" \"" + ((PivotItem)e).Header + "\"");
            if (e is WebBrowser && ((WebBrowser)e).Source != null) s.Append(" " + ((WebBrowser)e).Source);
            if (e is MediaElement) s.Append(" " + e);
            return s.ToString();
        }
    }
}
