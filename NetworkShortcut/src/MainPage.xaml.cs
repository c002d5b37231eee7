/*
 * Entry page that either acts as a launcher for a pinned tile or hosts the Home control. A
 * navigation carrying a "type" query opens the matching connection settings page; when the user
 * comes back, the page refreshes that tile from live state and ends the app by throwing, with
 * mIsExit telling App's unhandled-exception handler not to mark it handled. Without the query it
 * loads Home and removes the periodic agent. On leaving, it schedules the agent again when the
 * user enabled it and a network tile is pinned, then saves settings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Scheduler;
using System;
using Microsoft.Phone.Tasks;

namespace NetworkShortcut
{
    public partial class MainPage : PhoneApplicationPage
    {
        private ConnectionSettingsTask mConnSettingsTask = new ConnectionSettingsTask();
        public MainPage()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Set once Home is added; after that, later navigations to this page skip the launcher
        /// logic.
        /// </summary>
        bool mIsHomeLoaded = false;

        bool mIsFromShotcutTile = false;
        ConnectionSettingsType shotcutType;
        /// <summary>
        /// Static so App's unhandled-exception handler can read it.
        /// </summary>
        internal static bool mIsExit = false;
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            if (!mIsHomeLoaded)
            {
                // A Back navigation while Home is not loaded means the user returned from the
                // settings page a tile opened.
                if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
                {
                    CommonUtil.UpdateTilesWhenChanged(shotcutType);
                    mIsExit = true;
                    // With mIsExit set, App leaves the exception unhandled, which ends the app.
                    throw new Exception();
                }
                else
                {
                    ConnectionSettingsTask connectionSettingsTask = new ConnectionSettingsTask();
                    if (NavigationContext.QueryString.ContainsKey("type"))
                    {
                        // An unknown value leaves the task's type unchanged, but the task is still
                        // shown.
                        switch (NavigationContext.QueryString["type"])
                        {
                            case "WiFi":
                                connectionSettingsTask.ConnectionSettingsType = ConnectionSettingsType.WiFi;
                                break;
                            case "Cellular":
                                connectionSettingsTask.ConnectionSettingsType = ConnectionSettingsType.Cellular;
                                break;
                            case "AirplaneMode":
                                connectionSettingsTask.ConnectionSettingsType = ConnectionSettingsType.AirplaneMode;
                                break;
                            case "Bluetooth":
                                connectionSettingsTask.ConnectionSettingsType = ConnectionSettingsType.Bluetooth;
                                break;
                            default:
                                break;
                        }
                        mIsFromShotcutTile = true;
                        // Remembered so the Back branch refreshes the tile of the same type.
                        this.shotcutType = connectionSettingsTask.ConnectionSettingsType;

                        connectionSettingsTask.Show();

                    }
                    else
                    {
                        // The agent is removed while the app is in the foreground;
                        // StartBackgroundTask adds it back on leaving.
                        this.StopBackgroundTask();
                        //load Home
                        LayoutRoot.Children.Add(new Home());
                        mIsHomeLoaded = true;
                    }
                }
            }
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Launcher visits never load Home, so they neither schedule the agent nor save
            // settings.
            if (mIsHomeLoaded)
            {
                StartBackgroundTask();
                if (this.LayoutRoot.Children.Count > 0)
                {
                    if (this.LayoutRoot.Children[0] is Home)
                    {
                        (this.LayoutRoot.Children[0] as Home).SaveSettingsInfo();
                    }
                }
            }
            base.OnNavigatingFrom(e);
        }


        private void StartBackgroundTask()
        {
            // Removing first means Add never meets an existing agent with the same name, and
            // leaves no agent when the setting is off or no network tile is pinned.
            this.StopBackgroundTask();
            if (!CommonUtil.mSettingsInfo.IsBackgroundTaskOpened) return;
            bool isHaveNetworkTiles = CommonUtil.HasNetworkTile();
            if (isHaveNetworkTiles)
            {
                try
                {
                    PeriodicTask task = new PeriodicTask(CommonUtil.AppName);
                    // The description is required for periodic agents. This is the string that the user
                    // will see in the background services Settings page on the device.
                    task.Description = "更新无线网络以及手机网络的瓷砖状态";
                    // Place the call to Add in a try block in case the user has disabled agents.
                    ScheduledActionService.Add(task);
                }
                catch (InvalidOperationException exception)
                {
                    // Only the agent-disabled message shows a prompt; other
                    // InvalidOperationExceptions are swallowed.
                    if (exception.Message.Contains("BNS Error: The action is disabled"))
                    {
                        MessageBox.Show("快捷方式的后台任务已经被用户禁止，如果想开启后台任务，请去设置里面开启此功能. 设置->应用程序->后台任务");
                    }
                }
            }
        }

        private void StopBackgroundTask()
        {
            // Remove is called only when an action with this name exists.
            ScheduledAction existedTask = ScheduledActionService.Find(CommonUtil.AppName);
            if (existedTask != null)
            {
                ScheduledActionService.Remove(CommonUtil.AppName);
            }
        }
    }
}
