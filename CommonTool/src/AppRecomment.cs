/*
 * A user control that lists recommended apps and opens the marketplace detail page for the one
 * tapped. On its first Loaded event it has CommonUtil load the shared saved list, binds that list
 * at once, and asks the server whether the list changed since the stored timestamp. If the server
 * answers "1", a second request fetches entries that are merged into the shared list, saved, and
 * rebound on the UI thread. The bound list is the saved list sorted by DisplayNum, keeping only
 * shown entries whose name differs from AppName.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;

namespace CommonTool
{
    public partial class AppRecomment : UserControl
    {
        /// <summary>
        /// Any entry whose AppName equals this value exactly is left out of the bound list.
        /// </summary>
        private static readonly DependencyProperty AppNameProperty =
            DependencyProperty.Register("AppName", typeof(string), typeof(AppRecomment), new PropertyMetadata(""));
        
        public string AppName
        {
            get { return (string)GetValue(AppNameProperty); }
            set { SetValue(AppNameProperty, value); }
        }

        /// <summary>
        /// The change callback copies each new value into mAppId, which the update request sends as
        /// its mAppId parameter.
        /// </summary>
        private static readonly DependencyProperty AppIdProperty =
            DependencyProperty.Register("AppId", typeof(string), typeof(AppRecomment), new PropertyMetadata("", AppIdChanged));

        public string AppId
        {
            get { return (string)GetValue(AppIdProperty); }
            set { SetValue(AppIdProperty, value); }
        }

        private static void AppIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AppRecomment rec = d as AppRecomment;
            rec.mAppId = e.NewValue.ToString();
        }

        #region Constructor
        /// <summary>
        /// 构造函数
        /// </summary>
        public AppRecomment()
        {
            InitializeComponent();
            // Takes whatever AppId holds right after InitializeComponent; values assigned later
            // reach mAppId through AppIdChanged.
            mAppId = AppId;
            this.Loaded += AppRecomment_Loaded;
        }

        void AppRecomment_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control is re-added to the visual tree; the flag
            // limits loading, the update check and binding to the first time.
            if (!_Hasloaded)
            {
                // Init must run before the update check, because GetRecommendAppUpdateTimeTicks
                // reads the shared info without loading it.
                _Hasloaded = true;
                //初始化
                CommonUtil.Init();
                //检查更新
                CheckRecommendAppListUpdate();
                //显示更新
                SetRecommendInfo();
            }
        }

        #endregion

        private string mAppId;
        private bool _Hasloaded;

        public void SetWidth(double width)
        {
            this.X_RecommendListBox.Width = width;
        }

        public void SetHeight(double height)
        {
            this.X_RecommendListBox.Height = height;
        }

        private void SetRecommendInfo()
        {
            var bindignInfoList = GetBindignInfoList();
            SetRecommendInfo(bindignInfoList);
        }

        private void SetRecommendInfo(List<RecommendAppInfo> bindignInfoList)
        {
            // Clearing ItemsSource first makes the ListBox rebuild its items even when it gets the
            // same list instance again.
            this.X_RecommendListBox.ItemsSource = null;
            this.X_RecommendListBox.ItemsSource = bindignInfoList;
        }

        /// <summary>
        /// 获取需求绑定的对象
        /// </summary>
        /// <returns></returns>
        private List<RecommendAppInfo> GetBindignInfoList()
        {
            SavedRecommendInfo info = CommonUtil.GetAppUpdateInfo();
            var bindignInfoList = new List<RecommendAppInfo>();
            try
            {
                try
                {
                    // Sorts the shared saved list in place by ascending DisplayNum: 1 vs 3 gives
                    // -1, 3 vs 1 gives 1, equal gives 0. List.Sort is not stable, so entries with
                    // equal DisplayNum may swap.
                    info.RecommendAppInfoList.Sort((info1, info2) =>
                                                       {
                                                           return info1.DisplayNum <= info2.DisplayNum
                                                                      ?
                                                                          info1.DisplayNum < info2.DisplayNum
                                                                              ? -1
                                                                              : 0
                                                                      : 1;
                                                       });
                }
                catch
                {
                }

                info.RecommendAppInfoList.ForEach(item =>
                                                      {
                                                          // With the default list (DisplayNum 1 hidden, then
                                                          // 2, 1, 3 shown) and an AppName matching none, three
                                                          // entries bind in the order 1, 2, 3.
                                                          if (item.IsShow && !string.Equals(item.AppName, AppName))
                                                          {
                                                              bindignInfoList.Add(item);
                                                          }
                                                      });
            }
            catch(Exception e)
            {
                // If filtering throws, the unfiltered shared list is bound, hidden entries
                // included.
                bindignInfoList = info.RecommendAppInfoList;
            }

            return bindignInfoList;
        }

        /// <summary>
        /// 版本检测
        /// </summary>
        private void CheckRecommendAppListUpdate()
        {
            // Each request uses a fresh operation whose FinishEvent fires on a background thread
            // with the response text as sender.
            AppUpdateOperation op = new AppUpdateOperation();
            op.FinishEvent += checkIsRecommendListUpdate_FinishEvent;
            // Sends the stored LastCheckRecommendAppUpdateTimeTicks as appModityTime.
            string updateStr = string.Format("{0}?OperationType=CheckUpdate&id=2&appModityTime={1}",
                ConstantStr.CheckAppUpdateInfo,
                CommonUtil.GetRecommendAppUpdateTimeTicks());
            op.StartGetInfo(updateStr);
        }

        //检测是否有更新的事件，并发出请求相关的推荐信息
        private void checkIsRecommendListUpdate_FinishEvent(object sender, EventArgs e)
        {
            try
            {
                // Only a response of exactly "1" starts the second request; any other text leaves
                // the saved list unchanged.
                if ("1".Equals(sender.ToString()))
                {
                    AppUpdateOperation op = new AppUpdateOperation();

                    SavedRecommendInfo info = CommonUtil.GetAppUpdateInfo();
                    string ids = string.Empty;
                    // Builds ids with a leading separator: stored ids 1, 2, 6 and 7 give
                    // "|1|2|6|7".
                    info.RecommendAppInfoList.ForEach(item =>
                                                          {
                                                              ids = ids + "|" + item.AppId;
                                                          });

                    op.FinishEvent += getRecommendAppInfo_FinishEvent;
                    string updateStr = ConstantStr.CheckAppUpdateInfo + "?OperationType=Update&id=2&appIds=" + ids +
                                       "&mAppId=" + mAppId;
                    op.StartGetInfo(updateStr);
                }
            }
            catch (Exception ex)
            {
                string info = ex.Message;
            }
        }
        //获取推荐相关的推荐信息
        private void getRecommendAppInfo_FinishEvent(object sender, EventArgs e)
        {
            try
            {
                SavedRecommendInfo info = CommonUtil.GetAppUpdateInfo();
                // Entries in the reply that carry an MPId are appended; entries without one only
                // update DisplayNum and IsShow of the stored entry with the same AppId.
                CommonUtil.FillRecommendAppInfo(info.RecommendAppInfoList, sender.ToString());
                // The next CheckUpdate sends this moment as appModityTime. UpdateInfo then writes
                // the whole shared info to the storage file.
                info.LastCheckRecommendAppUpdateTimeTicks = DateTime.Now.Ticks;
                CommonUtil.UpdateInfo();

                // This handler runs on the web response thread, so the ListBox is rebound through
                // the dispatcher on the UI thread.
                this.Dispatcher.BeginInvoke(() =>
                                                {
                                                    SetRecommendInfo();
                                                });
            }
            catch
            {
            }
        }

        private void X_RecommendListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var list = sender as ListBox;
            if (null == list)
            {
                return;
            }
            var selectItem = list.SelectedItem as RecommendAppInfo;
            if (null != selectItem)
            {
                OpenMarketDetail(selectItem.MarketSpaceId, selectItem.AppName);
            }
        }

        /// <summary>
        /// 打开推广的详细页面
        /// </summary>
        /// <param name="id"></param>
        /// <param name="appName"></param>
        private void OpenMarketDetail(string id, string appName)
        {
            // Entries without a marketplace id open nothing and send no report.
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            try
            {
                // The tap is reported with the AppRecommendApp code and the app name. The report
                // goes out asynchronously and does not delay the detail page.
                StatInfo.SendStatInfo(ConstantStr.AppRecommendApp, appName);
                MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                marketplaceDetailTask.ContentIdentifier = id;
                marketplaceDetailTask.Show();
            }
            catch (Exception e)
            {
                
            }
        }

    }
}
