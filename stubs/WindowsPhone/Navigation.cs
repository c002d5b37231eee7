// Stand-in for Silverlight navigation (System.Windows.Navigation, Frame) and Microsoft.Phone.Controls' frame and page.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    /// <summary>
    /// Frame turns each Navigate or GoBack into a dispatcher callback. That callback raises
    /// Navigating and then the old page's NavigatingFrom. It then builds the new page from the XAML
    /// resource whose x:Class names it, or reuses the journal's page on Back. On New it pushes the
    /// old page onto a list-kept journal. Finally it sets Content and the query context, then
    /// raises Navigated before the page's NavigatedTo. NavigationService only forwards to its
    /// frame.
    /// </summary>
    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public class NavigationEventArgs : EventArgs
    {
        public object Content { get; private set; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
        public bool IsNavigationInitiator { get; private set; }

        public NavigationEventArgs(object content, Uri uri, NavigationMode mode, bool isNavigationInitiator)
        {
            Content = content;
            Uri = uri;
            NavigationMode = mode;
            IsNavigationInitiator = isNavigationInitiator;
        }
    }

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
        /// <summary>
        /// Always true here, whereas on the phone some navigations, such as leaving the app, report
        /// false and setting Cancel has no effect on them.
        /// </summary>
        public bool IsCancelable { get { return true; } }
        public bool IsNavigationInitiator { get; private set; }

        public NavigatingCancelEventArgs(Uri uri, NavigationMode mode, bool isNavigationInitiator)
        {
            Uri = uri;
            NavigationMode = mode;
            IsNavigationInitiator = isNavigationInitiator;
        }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public Uri Uri { get; internal set; }
        public Exception Exception { get; internal set; }
        public bool Handled { get; set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; private set; }

        internal NavigationContext(IDictionary<string, string> query)
        {
            QueryString = query;
        }
    }

    public class JournalEntry
    {
        public Uri Source { get; internal set; }
        internal Page Page;
    }

    public sealed class NavigationService
    {
        private readonly Frame frame;

        internal NavigationService(Frame frame)
        {
            this.frame = frame;
        }

        public Uri Source { get { return frame.Source; } }
        public Uri CurrentSource { get { return frame.CurrentSource; } }
        public bool CanGoBack { get { return frame.CanGoBack; } }
        public IEnumerable<JournalEntry> BackStack { get { return frame.BackStack; } }
        public bool Navigate(Uri source) { return frame.Navigate(source); }
        public void GoBack() { frame.GoBack(); }
        public JournalEntry RemoveBackEntry() { return frame.RemoveBackEntry(); }
        public event NavigatedEventHandler Navigated { add { frame.Navigated += value; } remove { frame.Navigated -= value; } }
        public event NavigatingCancelEventHandler Navigating { add { frame.Navigating += value; } remove { frame.Navigating -= value; } }
        public event NavigationFailedEventHandler NavigationFailed { add { frame.NavigationFailed += value; } remove { frame.NavigationFailed -= value; } }
    }
}

namespace System.Windows.Controls
{
    public class Frame : ContentControl
    {
        private readonly List<JournalEntry> backStack = new List<JournalEntry>();
        private readonly NavigationService service;
        public Uri Source { get; private set; }
        /// <summary>
        /// Source is set only once a navigation has completed, so CurrentSource always equals it
        /// here. On the platform, Source already gives the target while a navigation is under way.
        /// </summary>
        public Uri CurrentSource { get { return Source; } }
        public bool CanGoBack { get { return backStack.Count > 0; } }
        public IEnumerable<JournalEntry> BackStack { get { return backStack.AsEnumerable().Reverse().ToList(); } }
        public event NavigatedEventHandler Navigated;
        public event NavigatingCancelEventHandler Navigating;
        public event NavigationFailedEventHandler NavigationFailed;

        public Frame()
        {
            service = new NavigationService(this);
        }

        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => NavigateNow(source, NavigationMode.New, null));
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("Cannot go back");
            Dispatcher.BeginInvoke(() =>
            {
                JournalEntry e = backStack[backStack.Count - 1];
                if (NavigateNow(e.Source, NavigationMode.Back, e.Page)) backStack.Remove(e);
            });
        }

        public JournalEntry RemoveBackEntry()
        {
            if (backStack.Count == 0) return null;
            JournalEntry e = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            return e;
        }

        private bool NavigateNow(Uri uri, NavigationMode mode, Page reuse)
        {
            var old = Content as Page;
            if (old != null)
            {
                var cancel = new NavigatingCancelEventArgs(uri, mode, true);
                if (Navigating != null) Navigating(this, cancel);
                if (!cancel.Cancel) old.NavigatingFrom(cancel);
                if (cancel.Cancel) return false;
            }
            Page page = reuse;
            if (page == null)
            {
                try
                {
                    page = CreatePage(uri);
                }
                catch (Exception ex)
                {
                    while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                    var failed = new NavigationFailedEventArgs { Uri = uri, Exception = ex };
                    if (NavigationFailed != null) NavigationFailed(this, failed);
                    if (!failed.Handled) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
                    return false;
                }
            }
            var args = new NavigationEventArgs(page, uri, mode, true);
            if (old != null)
            {
                old.NavigatedFrom(args);
                if (mode == NavigationMode.New) backStack.Add(new JournalEntry { Source = Source, Page = old });
            }
            Source = uri;
            page.NavigationService = service;
            page.NavigationContext = new NavigationContext(ParseQuery(uri));
            Content = page;
            RaiseNavigated(args);
            page.NavigatedTo(args);
            return true;
        }

        internal void RaiseNavigated(NavigationEventArgs args)
        {
            if (Navigated != null) Navigated(this, args);
        }

        private static Dictionary<string, string> ParseQuery(Uri uri)
        {
            var q = new Dictionary<string, string>();
            string s = uri.OriginalString;
            int i = s.IndexOf('?');
            if (i < 0) return q;
            foreach (string pair in s.Substring(i + 1).Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                if (eq < 0) q[Uri.UnescapeDataString(pair)] = "";
                else q[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return q;
        }

        /// <summary>Opens the page whose XAML has the URI's logical path, as the phone does.</summary>
        private static Page CreatePage(Uri uri)
        {
            string path = uri.OriginalString.Split('?')[0].TrimStart('/');
            var assemblies = new List<Assembly> { Application.Current.GetType().Assembly };
            assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic));
            foreach (Assembly a in assemblies)
            {
                int sep = path.IndexOf(";component/", StringComparison.Ordinal);
                if (sep >= 0 && a.GetName().Name != path.Substring(0, sep)) continue;
                using (Stream s = a.GetManifestResourceStream(sep >= 0 ? path.Substring(sep + 11) : path))
                {
                    if (s == null) continue;
                    string cls = (string)XDocument.Load(s).Root.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml"));
                    return (Page)Activator.CreateInstance(a.GetType(cls, true));
                }
            }
            throw new InvalidOperationException("No XAML was found at the location '/" + path + "'.");
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34 }

    public class PhoneApplicationFrame : Frame
    {
        internal static PhoneApplicationFrame Current;
        /// <summary>
        /// Fixed at PortraitUp in this stub, whereas the phone's frame reports the device's current
        /// orientation.
        /// </summary>
        public PageOrientation Orientation { get { return PageOrientation.PortraitUp; } }
        public event EventHandler<CancelEventArgs> BackKeyPress;

        public PhoneApplicationFrame()
        {
            Current = this;
        }

        internal bool RaiseBackKeyPress(CancelEventArgs e)
        {
            if (BackKeyPress != null) BackKeyPress(this, e);
            return e.Cancel;
        }
    }

    public class PhoneApplicationPage : Page
    {
        public IApplicationBar ApplicationBar { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; } = SupportedPageOrientation.Portrait;
        public PageOrientation Orientation { get; set; } = PageOrientation.Portrait;
        /// <summary>
        /// Readable at any time here and kept only in memory for the page object's life. The phone
        /// throws when it is read outside the span from OnNavigatedTo to OnNavigatedFrom, and it
        /// keeps the dictionary across tombstoning.
        /// </summary>
        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();
        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }

        internal void BackKey(CancelEventArgs e)
        {
            if (BackKeyPress != null) BackKeyPress(this, e);
            OnBackKeyPress(e);
        }
    }
}
