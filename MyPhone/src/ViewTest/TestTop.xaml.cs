/*
 * Shows the benchmark score beside two remote ranking lists, with a banner ad at the bottom of the
 * page. On arrival the page trims the back stack as the step query asks, then either reuses the
 * ranking JSON cached in the view model or downloads it again. A download sends the full score
 * with device details while Submitted is false and the total is positive; otherwise it sends only
 * the total. The ad area tries one ad control first and swaps in a second ad view if that fails,
 * widening the pivot's bottom margin when an ad appears.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using MyPhone.ViewModel;
using System.Globalization;
using Microsoft.Phone.Info;
using JeffWilcox.Utilities.Silverlight;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.View;

namespace MyPhone.ViewTest
{
    public partial class TestTop : PhoneApplicationPage
    {
        private AdControl adControl;

        public TestTop()
        {
            InitializeComponent();

            // The page binds to shared static view models, so it shows whatever the tests and
            // earlier downloads stored there.
            root.DataContext = ScoreVM.Score;
            listBox.DataContext = ScoreTopVM.ScoreTop;
            listBox2.DataContext = ScoreTopVM.PopularityTop;

            ShowAd();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // The bottom margin is reset to 5 on each visit; the ad handlers raise it to 77 once
            // an ad is shown.
            pivot.Margin = new Thickness(-8, 144, 0, 5);

            if (NavigationContext.QueryString.ContainsKey("step"))
            {
                int step = int.Parse(NavigationContext.QueryString["step"]);
                // Removes step + 1 back entries so Back skips the finished test pages; step=2
                // removes three.
                for (int i = 0; i < step + 1; i++)
                {
                    NavigationService.RemoveBackEntry(); 
                }
            }

            // An empty or "0" cache, or refresh=true in the query, forces a download; otherwise
            // the cached JSON is parsed again, and a parse failure is ignored, leaving the lists
            // as they were.
            if (ScoreTopVM.ScoreTop.ItemsJson == "" || ScoreTopVM.ScoreTop.ItemsJson == "0"
                || (NavigationContext.QueryString.ContainsKey("refresh") && NavigationContext.QueryString["refresh"] == "true"))
            {
                GetRemoteData();
            }
            else
            {
                try
                {
                    ScoreTopVM.Update(ScoreTopVM.ScoreTop.ItemsJson);
                }
                catch
                { }
            }

            base.OnNavigatedTo(e);
        }

        private void GetRemoteData()
        {
            progressBar.Visibility = Visibility.Visible;

            string parameter = "";
            // The hash covers the user id, device maker, device name, total, a fixed salt and the
            // culture name, joined without separators.
            if (!ScoreVM.Score.Submitted && ScoreVM.Score.Total > 0)
            {
                parameter = "?userId=" + Global.UserId;
                parameter = parameter + "&dm=" + DeviceStatus.DeviceManufacturer + "&dn=" + DeviceStatus.DeviceName;
                parameter = parameter + "&score=" + ScoreVM.Score.Total.ToString() + "&region=" + CultureInfo.CurrentCulture.Name;

                //生成 md5 参数，防止浏览器直接访问，加策略后访问无效
                parameter = parameter + "&random=" + MD5.GetMd5String(Global.UserId.ToString() + DeviceStatus.DeviceManufacturer 
                    + DeviceStatus.DeviceName + ScoreVM.Score.Total.ToString() + "YOUR_SIGNATURE_SALT" + CultureInfo.CurrentCulture.Name);
            }
            else
            {
                // Already submitted or zero scores send only the total, without user or device
                // fields.
                parameter = "?score=" + ScoreVM.Score.Total.ToString();
            }

            Uri uri = new Uri(Global.ServiceUrl + parameter, UriKind.Absolute);
            // A new WebClient is made for each request; DownloadStringAsync returns at once and
            // the reply arrives in client_DownloadStringCompleted.
            WebClient client = new WebClient();
            client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(client_DownloadStringCompleted);
            client.DownloadStringAsync(uri);
        }

        void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            progressBar.Visibility = Visibility.Collapsed;

            // After a network error Submitted stays false, so the next download sends the full
            // details again.
            if (e.Error != null)
            {
                MessageBox.Show(MyPhone.Resources.AppResources.RemoteError, MyPhone.Resources.AppResources.NetworkUnavailable, MessageBoxButton.OK);

                return;
            }

            // Submitted is set as soon as a reply arrives, before parsing; if parsing throws, the
            // cache is cleared so the next visit downloads again.
            ScoreVM.Score.Submitted = true;
            try
            {
                ScoreTopVM.ScoreTop.ItemsJson = e.Result;
                ScoreTopVM.Update(e.Result);
            }
            catch
            {
                MessageBox.Show(MyPhone.Resources.AppResources.RemoteError, MyPhone.Resources.AppResources.NetworkUnavailable, MessageBoxButton.OK);
                ScoreTopVM.ScoreTop.ItemsJson = "";
            }
        }

        /// <summary>
        /// Starts the test chain at the 2D GPU test through the main page's navigation service.
        /// </summary>
        private void btnTest_Click_1(object sender, RoutedEventArgs e)
        {
            MainPage.Current.NavigationService.Navigate(new Uri("/ViewTest/Gpu2DTest.xaml", UriKind.Relative));
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
        }

        private void btnRefresh_Click_1(object sender, RoutedEventArgs e)
        {
            GetRemoteData();
        }

        private void listBox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection keeps tapped items from staying highlighted; the
            // SelectionChanged this raises sets -1 again with no change, so it does not loop.
            listBox.SelectedIndex = -1;
        }

        private void listBox2_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            listBox2.SelectedIndex = -1;
        }

        #region AD Methods

        private void ShowAd()
        {
            ShowIxronorAd();
        }

        /// <summary>
        /// IXRONOR Ad
        /// </summary>
        private void ShowIxronorAd()
        {
            string adID = "YOUR_IXRONOR_AD_ID";
            
            // The control is built in code and docked at the bottom of row 1 in ContentPanel, and
            // LoadAd is called only after its handlers are attached.
            adControl = new AdControl(this);
            
            adControl.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            adControl.InitAd(new Thickness(0, 0, 0, 0), adID, "0");
            adControl.AdReveiceEvent += new AdReveiceHandler(adControl_AdReveiceEvent);
            adControl.AdFailedEvent += new AdFailedHandler(adControl_AdFailedEvent);
            adControl.LeaveApplicationEvent += new LeaveApplicationHandler(adControl_LeaveApplicationEvent);
            adControl.PresentScreenEvent += new PresentScreenHandler(adControl_PresentScreenEvent);
            adControl.DismissScreenEvent += new DismissScreenHandler(adControl_DismissScreenEvent);

            Grid.SetRow(adControl, 1);
            ContentPanel.Children.Add(adControl);

            adControl.LoadAd();
        }

        public void adControl_AdReveiceEvent(AdControl adControl)
        {
            // The margin change is posted to the page's dispatcher so that it runs on the UI
            // thread; 77 leaves room for the banner below the pivot.
            this.Dispatcher.BeginInvoke(() =>
            {
                pivot.Margin = new Thickness(-8, 144, 0, 77);
            });
        }

        public void adControl_PresentScreenEvent(AdControl adControl)
        {
        }

        public void adControl_DismissScreenEvent(AdControl adControl)
        {
        }

        public void adControl_AdFailedEvent(ErrorCode errorCode, AdControl adControl)
        {
            // On failure the control is removed and its five handlers are detached before the
            // fallback view is added; removal with new delegate instances works because delegates
            // compare equal by target and method.
            this.Dispatcher.BeginInvoke(() =>
            {
                ContentPanel.Children.Remove(adControl);

                adControl.AdReveiceEvent -= new AdReveiceHandler(adControl_AdReveiceEvent);
                adControl.AdFailedEvent -= new AdFailedHandler(adControl_AdFailedEvent);
                adControl.LeaveApplicationEvent -= new LeaveApplicationHandler(adControl_LeaveApplicationEvent);
                adControl.PresentScreenEvent -= new PresentScreenHandler(adControl_PresentScreenEvent);
                adControl.DismissScreenEvent -= new DismissScreenHandler(adControl_DismissScreenEvent);

                adControl = null;

                ShowSmartMadAd();
            });
        }

        public void adControl_LeaveApplicationEvent(AdControl adControl)
        {
        }

        /// <summary>
        /// SmartMad Ad
        /// </summary>
        private void ShowSmartMadAd()
        {
            SmartMad.Ads.WindowsPhone7.WPF.AdView adView = new SmartMad.Ads.WindowsPhone7.WPF.AdView();
            adView.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            adView.AdPositionID = "YOUR_SMARTMAD_POSITION_ID";
            adView.AdInterval = 30;
            adView.AdAnimation = SmartMad.Ads.WindowsPhone7.WPF.AdAnimationType.SWIPE_TOP_TO_DOWN;
            adView.IsDebugMode = false;
            adView.AdViewEvent += new SmartMad.Ads.WindowsPhone7.WPF.AdView.AdViewEventChanged(adView_AdViewEvent_1);
            adView.AdViewFullscreenEvent += new SmartMad.Ads.WindowsPhone7.WPF.AdView.AdViewFullscreenEventChanged(adView_AdViewFullscreenEvent_1);

            Grid.SetRow(adView, 1);
            ContentPanel.Children.Add(adView);
        }

        private void adView_AdViewEvent_1(object sender, SmartMad.Ads.WindowsPhone7.WPF.AdViewEventArgs args)
        {
            // Any event code except NO_AD counts as an ad being shown and widens the margin.
            if (args.code != SmartMad.Ads.WindowsPhone7.WPF.AdViewEventCode.NO_AD)
            {
                pivot.Margin = new Thickness(-8, 144, 0, 77);
            }
            
        }

        private void adView_AdViewFullscreenEvent_1(object sender, SmartMad.Ads.WindowsPhone7.WPF.AdViewFullscreenEventArgs args)
        {
        }

        #endregion
    }
}
