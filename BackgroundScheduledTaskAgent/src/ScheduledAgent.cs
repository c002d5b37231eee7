/*
 * Refreshes the titles of pinned Start tiles to show whether Wi-Fi and cellular data are enabled,
 * each time the scheduled task runs. OnInvoke calls StartUpdate, which finds each tile by the text
 * after the first '=' in its navigation URI, reads the matching network flag and queues a title
 * update on the dispatcher. Completion is reported only after those queued updates, because
 * NotifyComplete is queued behind them. The constructor also attaches an unhandled-exception
 * handler, guarded by a static flag.
 */
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace BackgroundScheduledTaskAgent
{
    public class ScheduledAgent : ScheduledTaskAgent
    {
        /// <summary>
        /// Static and shared by all instances, so the handler is attached by the first instance
        /// that sees it false rather than by every agent constructed.
        /// </summary>
        private static volatile bool _classInitialized;

        /// <remarks>
        /// ScheduledAgent constructor, initializes the UnhandledException handler
        /// </remarks>
        public ScheduledAgent()
        {
            if (!_classInitialized)
            {
                _classInitialized = true;
                // The registration is queued on the dispatcher thread instead of running inside
                // the constructor.
                Deployment.Current.Dispatcher.BeginInvoke(delegate()
                {
                    Application.Current.UnhandledException +=ScheduledAgent_UnhandledException;
                });
            }
        }

        /// Code to execute on Unhandled Exceptions
        private void ScheduledAgent_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Without an attached debugger nothing is done here, and the exception is left to the
            // default handling.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        /// <summary>
        /// Agent that runs a scheduled task
        /// </summary>
        /// <param name="task">
        /// The invoked task
        /// </param>
        /// <remarks>
        /// This method is called when a periodic or resource intensive task is invoked
        /// </remarks>
        protected override void OnInvoke(ScheduledTask task)
        {
            StartUpdate();
        }

        private delegate void UpdateNetworkStatus(); 

        private delegate void UpdateTileDelegate(ShellTile tile, string title);

        private void StartUpdate()
        {
            ShellTile wifiTile = GetShellTileByName("WiFi");
            if (null != wifiTile)
            {
                bool isWifiEnabled = DeviceNetworkInformation.IsWiFiEnabled;
                // The title is a fixed label plus one of two suffixes chosen by the flag.
                string title = "无线网络" + (isWifiEnabled ? "（开启）" : "（关闭）");
                Deployment.Current.Dispatcher.BeginInvoke(new UpdateTileDelegate(UpdateTile), wifiTile, title);
            }

            ShellTile celluarTile = GetShellTileByName("Cellular");
            if (null != celluarTile)
            {
                bool isCelluarDataEnabled = DeviceNetworkInformation.IsCellularDataEnabled;
                string title = "手机网络" + (isCelluarDataEnabled ? "（开启）" : "（关闭）");
                Deployment.Current.Dispatcher.BeginInvoke(new UpdateTileDelegate(UpdateTile), celluarTile, title);
            }

            // When neither tile is pinned, no work has been queued, so the task can report
            // completion at once.
            if (null == wifiTile && null == celluarTile) 
            {
                NotifyComplete();
            }         
            else
            {
                // 瓷砖的更新已排在 UI 线程上，排在其后通知完成
                Deployment.Current.Dispatcher.BeginInvoke(delegate() { NotifyComplete(); });
            }
        }

        public void UpdateTile(ShellTile tile, string title)
        {
            if (null != tile) 
            {
                StandardTileData tileData = new StandardTileData
                {
                    Title = title
                };

                tile.Update(tileData);
            } 
        }

        public void UpdateTile(ShellTile tile, string title,string imgUrl)
        {
            if (null != tile)
            {
                StandardTileData tileData = new StandardTileData
                {
                    Title = title
                };

                tile.Update(tileData);
            }
        }

        public ShellTile GetShellTileByName(string name)
        {
            ShellTile result = null;

            foreach (ShellTile shellTile in ShellTile.ActiveTiles)
            {
                // Example: a URI ending in "?name=WiFi" splits into two parts, and the second
                // part, "WiFi", is compared case-sensitively with name. If more '=' follow, only
                // the text between the first two counts. The first match wins, and null means no
                // pinned tile matched.
                string[] uriparts = shellTile.NavigationUri.ToString().Split('=');
                if (uriparts != null && uriparts.Length > 1)
                {
                    string sectionName = uriparts[1];
                    if (!string.IsNullOrEmpty(sectionName) && sectionName.Equals(name)) 
                    {
                        result = shellTile;
                        break;
                    }
                }
            }

            return result;
        }
    }
}
