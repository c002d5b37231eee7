// Stand-in for Microsoft.Phone.Controls.WebBrowser: fetches the page it is sent to (no rendering), records scripts.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Windows;
using System.Net;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    public class NavigatingEventArgs : CancelEventArgs
    {
        public Uri Uri { get; internal set; }
    }

    public class NotifyEventArgs : EventArgs
    {
        public string Value { get; internal set; }
    }

    public class WebBrowser : System.Windows.Controls.Control
    {
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { Proxy = new PhoneNetwork() });
        public bool IsScriptEnabled { get; set; }
        public Uri Source { get; private set; }
        /// <summary>The scripts run in the page, in order.</summary>
        public List<string> Scripts { get; } = new List<string>();
        public event EventHandler<NavigatingEventArgs> Navigating;
        public event EventHandler<NavigationEventArgs> Navigated;
        public event NavigationFailedEventHandler NavigationFailed;
        /// <summary>
        /// Never raised in this stub; the phone raises it when the page calls
        /// window.external.notify.
        /// </summary>
        public event EventHandler<NotifyEventArgs> ScriptNotify;

        /// <summary>Navigating, then the page is fetched; Navigated or NavigationFailed come on the UI thread.</summary>
        public async void Navigate(Uri uri)
        {
            var e = new NavigatingEventArgs { Uri = uri };
            if (Navigating != null) Navigating(this, e);
            if (e.Cancel) return;
            try
            {
                using (HttpResponseMessage r = await client.GetAsync(uri)) r.EnsureSuccessStatusCode();
                Source = uri;
                if (Navigated != null) Navigated(this, new NavigationEventArgs(null, uri, NavigationMode.New, false));
            }
            catch (Exception ex)
            {
                if (NavigationFailed != null) NavigationFailed(this, new NavigationFailedEventArgs { Uri = uri, Exception = ex });
            }
        }

        public object InvokeScript(string scriptName, params string[] args)
        {
            // Nothing runs here and null comes back, while the phone's browser calls the page's
            // named script function and returns its result.
            Scripts.Add(scriptName + "(" + string.Join(", ", args) + ")");
            return null;
        }
    }
}
