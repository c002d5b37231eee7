using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.View;

namespace AdExample
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Base64 of "1001|adexample|1|1": publisher|app|c|ct, a publisher that ads.example knows.
        public const string AdKey = "MTAwMXxhZGV4YW1wbGV8MXwx";
        // The ad's events in order; the last one is shown.
        public readonly List<string> Events = new List<string>();

        public MainPage()
        {
            InitializeComponent();
        }

        // The ad is made on the first visit; "?key=" gives another key, "&cache=0" turns the image cache off.
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Only a new navigation builds the ad, so returning to this page does not add a second
            // AdControl.
            if (e.NavigationMode != NavigationMode.New)
            {
                return;
            }
            string key, cache;
            NavigationContext.QueryString.TryGetValue("key", out key);
            NavigationContext.QueryString.TryGetValue("cache", out cache);
            var adControl = new AdControl(this);
            adControl.Name = "Ad";
            adControl.VerticalAlignment = VerticalAlignment.Bottom;
            // Without a "key" or "cache" query value, AdKey and "1" are used.
            adControl.InitAd(new Thickness(0, 0, 0, 0), key ?? AdKey, cache ?? "1");
            // All handlers are attached before LoadAd.
            adControl.AdReveiceEvent += c => Show("received");
            adControl.AdFailedEvent += (code, c) => Show("failed " + code);
            adControl.PresentScreenEvent += c => Show("present screen");
            adControl.DismissScreenEvent += c => Show("dismiss screen");
            adControl.LeaveApplicationEvent += c => Show("leave application");
            Grid.SetRow(adControl, 1);
            LayoutRoot.Children.Add(adControl);
            adControl.LoadAd();
        }

        // The events may come on the ad's worker thread.
        private void Show(string text)
        {
            // Both updates run in one dispatched call, so Events is changed only on the UI thread
            // and its last item matches EventText.
            Dispatcher.BeginInvoke(() => { Events.Add(text); EventText.Text = text; });
        }

        private void OtherPageButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/OtherPage.xaml", UriKind.Relative));
        }
    }
}
