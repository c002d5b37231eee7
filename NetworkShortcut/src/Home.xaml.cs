/*
 * Main content control: loads stored settings into CommonUtil.mSettingsInfo, shows the WiFi and
 * cellular on/off state on its tile items, and pushes that state to pinned tiles. Settings are
 * loaded before the background worker starts, because the worker's tile updates build image paths
 * from them. The worker reads network status off the UI thread, sends the on-screen title refresh
 * back through the Dispatcher, and updates pinned tiles directly. MorePage calls ResetImgs and
 * UpdateAllTilesAfterImgChanged when the tile style changes, and MainPage calls SaveSettingsInfo
 * when leaving.
 */
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using CommonTool;

namespace NetworkShortcut
{
    public partial class Home : UserControl
    {
        /// <summary>
        /// Isolated-storage key under which the SettingsInfo object is kept.
        /// </summary>
        private string Settings_Info = "Settings_Info";
        public Home()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Home_Loaded);
            // Must run before StartBackgroundWorker so mSettingsInfo is set when the worker builds
            // tile image paths.
            InitSettings();
            this.StartBackgroundWorker();
        }

        private void InitSettings()
        {
            object storageInfo = StorageUtil.GetStoragInfo(Settings_Info);
            if (storageInfo == null)
            {
                // First run with nothing stored: Metro images and background agent off.
                SettingsInfo settingsInfo = new SettingsInfo { ImgType = TileImgType.Metro, IsBackgroundTaskOpened = false };
                CommonUtil.mSettingsInfo = settingsInfo;
            }
            else
            {
                CommonUtil.mSettingsInfo = (SettingsInfo)storageInfo;
            }
            this.ResetImgs();
        }

        internal void ResetImgs()
        {
            // Each TileItem also calls ResetImg from its own Loaded handler, so this pass matters
            // mainly when the style changes after loading.
            if (this.ContentPanel != null)
            {
                foreach (UIElement element in this.ContentPanel.Children)
                {
                    if (element is TileItem)
                    {
                        (element as TileItem).ResetImg();
                    }
                }
            }
        }

        void Home_Loaded(object sender, RoutedEventArgs e)
        {
            // The status fields may still be false if the worker has not finished; the worker
            // calls ResetNetStatus again once it has read real values.
            ResetNetStatus();
            this.X_MorePage.mParentPage = this;
            // The recommendation control is added once, two seconds after loading; the Count check
            // stops later Loaded events from adding another.
            if (X_RecommendPageContainer.Children.Count == 0)
            {

                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(2);
                timer.Tick += new EventHandler(timer_Tick);
                timer.Start();
            }
        }

        void timer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            // Stopped on the first tick so the timer acts as a one-shot delay.
            timer.Stop();
            this.AddRecommendPage();
        }

        private void AddRecommendPage()
        {
            AppRecomment recomment = new AppRecomment { AppId = "RECOMMEND_APP_ID", AppName = "快捷方式+" };
            recomment.SetHeight(490);
            recomment.SetWidth(380);
            this.X_RecommendPageContainer.Children.Add(recomment);
        }

        internal void SaveSettingsInfo()
        {
            StorageUtil.AddOrUpdateStoragInfo(CommonUtil.mSettingsInfo, Settings_Info);
        }

        private void StartBackgroundWorker()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerAsync();
        }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread; these fields are later read on the UI thread by
            // ResetNetStatus and UpdateTile.
            this.isWifienabled = DeviceNetworkInformation.IsWiFiEnabled;
            this.isCellularEnabled = DeviceNetworkInformation.IsCellularDataEnabled;
            // Tile controls can only be touched on the UI thread, so the title refresh is queued
            // there, while the pinned-tile update below runs on this thread.
            this.Dispatcher.BeginInvoke(new Action(delegate()
            {
                ResetNetStatus();
            }));
            CommonUtil.UpdateNetTiles(isWifienabled, isCellularEnabled);
        }

        private void ResetNetStatus()
        {
            this.X_WifiTile.ResetTitle(this.isWifienabled);
            this.X_Cellular.ResetTitle(this.isCellularEnabled);
        }

        bool isWifienabled;
        bool isCellularEnabled;

        public void UpdateAllTilesAfterImgChanged()
        {
            UpdateTile(ConnectionSettingsType.WiFi);
            UpdateTile(ConnectionSettingsType.Cellular);
            UpdateTile(ConnectionSettingsType.Bluetooth);
            UpdateTile(ConnectionSettingsType.AirplaneMode);
        }

        /// <summary>
        /// WiFi and Cellular titles carry the last-read status suffix; Bluetooth and AirplaneMode
        /// get the plain title.
        /// </summary>
        private void UpdateTile(ConnectionSettingsType type)
        {
            string title = string.Empty;
            if (type == ConnectionSettingsType.WiFi)
            {
                title = CommonUtil.FormatTileTitle(type, isWifienabled);
            }
            else if (type == ConnectionSettingsType.Cellular)
            {
                title = CommonUtil.FormatTileTitle(type, isCellularEnabled);
            }
            else
            {
                title = CommonUtil.GetTitleString(type);
            }
            CommonUtil.UpdateTile(type.ToString(), title, CommonUtil.GetImgUrlByType(type));
        }
    }
}
