/*
 * Checks the recommendation list and the stat and error reports of CommonTool against the local
 * server in ServerHost and AppService. The first test deletes the saved list file and clears
 * CommonUtil.mUpdateInfo so the app starts from its defaults. It then registers one update on the
 * server and checks the shown list, the saved file and the stat sent when an item is picked. The
 * other tests send reports directly and check that they arrive unchanged and that established port
 * 80 connections do not pile up.
 */
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Controls;
using CommonTool;
using Microsoft.Phone;
using Microsoft.Phone.Tasks;
using Servers;
using Xunit;

namespace NetworkShortcut.Tests
{
    public class RecommendTests : PhoneTest
    {
        private static string[] Shown()
        {
            var list = (ListBox)PhoneHost.Find("X_RecommendListBox");
            // Returns an empty array while the list is missing or unbound, so a pump condition can
            // test Length before binding happens.
            return list == null || list.ItemsSource == null ? new string[0] : list.ItemsSource.Cast<RecommendAppInfo>().Select(a => a.AppName).ToArray();
        }

        [Fact]
        public void FirstStartWritesDefaultsThenTheUpdateIsShownSavedAndTapped()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                if (store.FileExists("RecommentFillPath.txt")) store.DeleteFile("RecommentFillPath.txt");
            CommonTool.CommonUtil.mUpdateInfo = null;
            ServerHost.Start();
            // The arguments match the saved entry for it: Id=7, Num=9, Show=True and the name,
            // followed by the marketplace ID.
            AppService.SetApp("7", 9, true, "打地鼠", "6e790a74-d6f2-441b-a997-4be32b5d93d9");
            PhoneHost.Start(typeof(App));
            Assert.True(PhoneHost.PumpUntil(() => Shown().Length == 3 && Shown()[2] == "打地鼠"));
            Assert.Equal(new[] { "手电筒", "钢琴", "打地鼠" }, Shown());
            string saved = CommonTool.StorageUtil.GetValueFromFile("RecommentFillPath.txt");
            Assert.Contains("AppInfo:Id=1|;Num=1|;Show=False|;Name=手电筒|;MPId=41421ced-7738-40b5-9b48-3c857c16f692", saved);
            Assert.Contains("AppInfo:Id=2|;Num=2|;Show=True|;Name=快捷方式+|;MPId=3dd033f6-b8c5-4fd2-b1f0-69ed78841bc7", saved);
            Assert.Contains("AppInfo:Id=7|;Num=9|;Show=True|;Name=打地鼠", saved);
            // Selecting the second item launches its detail task and sends a stat carrying app ID
            // 10007 and the item name.
            PhoneHost.Select("X_RecommendListBox", 1);
            Assert.Equal("5b0c2f1e-8d4a-4c6e-9f3b-2a7d1e6c9b84", ((MarketplaceDetailTask)PhoneHost.Launched.Last()).ContentIdentifier);
            Assert.True(PhoneHost.PumpUntil(() => AppService.Stats.Any(r => r.AdditionalInfo == "钢琴" && r.AppId == "10007")));
        }

        [Fact]
        public void StatAndErrorReportsArriveWhole()
        {
            ServerHost.Start();
            // The text contains &, =, ?, parentheses and a newline, and the assert below requires
            // it to arrive exactly as sent.
            string error = "WebException: NotFound (Default.aspx?OperationType=CheckUpdate&id=2)\n   at CommonTool.AppRecomment+<>c__DisplayClass1.<GetBindignInfoList>b__0(RecommendAppInfo item)";
            StatInfo.SendStatInfo("10007", "快捷方式+");
            StatInfo.SendErrorInfo("10007", error);
            // A stat also carries the device's unique ID.
            Assert.True(PhoneHost.PumpUntil(() => AppService.Stats.Any(r => r.AdditionalInfo == "快捷方式+" && r.UniqueId == DeviceInfo.GetDeviceUniqueId())));
            Assert.True(PhoneHost.PumpUntil(() => AppService.Errors.Any(r => r.AdditionalInfo == error)));
        }

        // 本机连到 80 端口、已建立的 TCP 连接数
        private static int Held()
        {
            // GetActiveTcpConnections lists connections of the whole machine, not only this
            // process.
            return System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                .Count(c => c.RemoteEndPoint.Port == 80 && c.State == System.Net.NetworkInformation.TcpState.Established);
        }

        [Fact]
        public void EachStatAndErrorReportReleasesItsConnection()
        {
            ServerHost.Start();
            // A baseline is taken first because other programs may already hold port 80
            // connections.
            int held = Held();
            for (int i = 0; i < 3; i++)
            {
                int stats = AppService.Stats.Count, errors = AppService.Errors.Count;
                StatInfo.SendStatInfo("10007", "钢琴");
                StatInfo.SendErrorInfo("10007", "NotFound");
                Assert.True(PhoneHost.PumpUntil(() => AppService.Stats.Count > stats && AppService.Errors.Count > errors));
                PhoneHost.Pump(0.3);
                // After each round of one stat and one error and a 0.3 s pump, at most two more
                // connections than the baseline may be open, so three rounds cannot add up to six.
                Assert.True(Held() - held <= 2);
            }
        }
    }
}
