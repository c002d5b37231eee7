/*
 * Runs the example ad app on PhoneHost against the AdNetwork server and checks what its ad control
 * requests, shows, caches and reports. Each test registers which ads AdNetwork returns for a
 * publisher id, opens the example's MainPage with a base64 key for that publisher, and pumps the
 * phone until the expected events, controls or requests appear. Most tests end by tapping
 * OtherPageButton to leave the ad page. The constructor and Dispose reset the phone's network
 * settings and the control's rotation interval around each test, while the AdFiles fixture removes
 * the control's files once before and once after the class. Parallel runs are disabled because
 * PhoneHost, AdNetwork's lists and the rotation interval are static and shared.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AdExample;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.View;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Servers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ads.Tests
{
    // The SDK's cookie and cache files (one set per AdControl made in this process), removed before and after the tests.
    public class AdFiles : IDisposable
    {
        public AdFiles()
        {
            // Calling Dispose here means the class starts with none of the files an earlier run
            // left behind; xUnit calls Dispose again after the class's last test.
            Dispose();
        }

        public void Dispose()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Each cache directory is emptied file by file first, because
                // IsolatedStorageFile.DeleteDirectory refuses a directory that still holds files.
                foreach (string f in store.GetFileNames("*cookier.txt")) store.DeleteFile(f);
                foreach (string d in store.GetDirectoryNames("allyesfolder*"))
                {
                    foreach (string f in store.GetFileNames(d + "/*")) store.DeleteFile(d + "/" + f);
                    store.DeleteDirectory(d);
                }
            }
        }
    }

    /// <summary>
    /// xUnit makes a new instance of this class for each test, so the constructor and Dispose wrap
    /// every test, while the single AdFiles instance spans the whole class.
    /// </summary>
    public class AdControlTests : IDisposable, IClassFixture<AdFiles>
    {
        /// <summary>
        /// The whole description of ad 102, compared in the text test with the joined text of the
        /// control's 40-high line grids.
        /// </summary>
        const string TextAd = "一键打开WiFi、蜂窝数据、蓝牙和飞行模式的设置页面，常用开关固定到开始屏幕";

        public AdControlTests()
        {
            ServerHost.Start();
            // Dispose doubles as the reset, so each test starts on the same settings whatever the
            // previous test left.
            Dispose();
        }

        // A phone with its network and WiFi on, and the rotation interval of the phone.
        public void Dispose()
        {
            // The interval is a static field, so a test that shortens it would otherwise slow or
            // speed up every later test.
            Interval(30);
            foreach (string key in new[] { "network", "wifi" })
                if (PhoneHost.GetSetting(key, "on") != "on") PhoneHost.SetSetting(key, "on");
        }

        [Fact]
        public void TextAdIsRequestedWithKeyAndDeviceFieldsAndShownWithTitleIconAndTwoDescriptionLines()
        {
            // Publisher 1102 gets only ad 102, the text ad.
            Open("1102", "102");
            Assert.True(PhoneHost.PumpUntil(() => Saw("received") && Texts().Contains("快捷方式+")));
            // The 60-wide image whose source is also 60 pixels wide is the text ad's icon.
            Assert.Contains(Images(), i => i.Width == 60 && ((BitmapSource)i.Source).PixelWidth == 60);
            Assert.Contains(Images(), i => Logo(i));
            var lines = Descendants(Ad()).OfType<Grid>().Where(g => g.Height == 40).SelectMany(g => g.Children.OfType<TextBlock>()).Select(t => t.Text).ToList();
            Assert.Equal(TextAd, string.Concat(lines));
            // Two requests are awaited because the first carries an empty sn and only the next one
            // carries the 32-digit hex value checked below.
            Assert.True(PhoneHost.PumpUntil(() => Asked("1102").Count >= 2));
            var first = Asked("1102")[0];
            // ai, c and ct match the last three fields of the key AdPage builds,
            // "1102|adexample|1|1".
            Assert.Equal(new[] { "adexample", "1", "1", "NOKIA", "Lumia 800", "2", "800|480", "" }, new[] { first["ai"], first["c"], first["ct"], first["mb"], first["mo"], first["n"], first["ss"], first["sn"] });
            Assert.Matches("^[0-9]{60}$", first["im"]);
            Assert.Matches("^[0-9a-f]{32}$", Asked("1102")[1]["sn"]);
            // Leaving the page stops its control from asking for ads, as the rotation test shows,
            // so it cannot add requests to later tests.
            PhoneHost.Tap("OtherPageButton");
        }

        [Fact]
        public void NextAdReplacesTheBannerAfterTheIntervalOnlyWhileThePageIsShown()
        {
            // With 1.5 s, the rotation from ad 101 to ad 102 falls well inside the 8 s wait below.
            Interval(1.5);
            Open("2101", "101", "102");
            // Ad 101 shows as a 480-wide filled banner with the logo beside it.
            Assert.True(PhoneHost.PumpUntil(() => Images().Any(i => i.Width == 480 && i.Stretch == Stretch.Fill && i.Source != null) && Images().Any(Logo)));
            // A single child means the banner was replaced by the text ad, not stacked under it.
            Assert.True(PhoneHost.PumpUntil(() => Texts().Contains("快捷方式+") && Ad().Children.Count == 1, 8));
            PhoneHost.Tap("OtherPageButton");
            int asked = Asked("2101").Count;
            // Four seconds cover more than two 1.5 s intervals, so an unchanged count shows no
            // rotation ran while the page was hidden.
            PhoneHost.Pump(4);
            Assert.Equal(asked, Asked("2101").Count);
            // Coming back to the page must start the requests again within 6 s.
            PhoneHost.Back();
            Assert.True(PhoneHost.PumpUntil(() => Asked("2101").Count > asked, 6));
            PhoneHost.Tap("OtherPageButton");
        }

        [Fact]
        public void APageLeftForGoodIsNotKeptByItsAd()
        {
            Open("2201", "101");
            // ShowAdPage is kept out of line so that no reference to the second page lingers in
            // this method's frame and keeps it alive for the collector.
            WeakReference page = ShowAdPage("2202");
            // Back leaves the second ad page for good.
            PhoneHost.Back();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // If the page is still alive after a full collection, something the ad control set up
            // still holds it.
            Assert.False(page.IsAlive);
            PhoneHost.Tap("OtherPageButton");
        }

        [Fact]
        public void ClicksOpenTheBrowserAtTheTrackerOrLeaveForMarketplaceAndDialerWithAReport()
        {
            Open("3101", "101");
            Assert.True(PhoneHost.PumpUntil(() => Saw("received")));
            // Ad 101 is a browser ad: the tap presents a screen whose web browser opens a tracker
            // address.
            PhoneHost.Tap("Ad");
            Assert.True(Saw("present screen"));
            Assert.True(PhoneHost.PumpUntil(() => Browser() != null && Browser().Source != null));
            Assert.StartsWith("http://ads.example/c?", Browser().Source.ToString());
            var click = Assert.Single(AdNetwork.Clicks, c => c["ad"] == "101" && c["pi"] == "3101");
            // The browser click carries no nf and no d; the Marketplace and dialer clicks below
            // are checked for nf equal to "1".
            Assert.Equal(new[] { "", "adexample", "http://ads.example/p/101", null, null }, new[] { click["rf"], click["a"], click["u"], click["nf"], click["d"] });
            PhoneHost.Back();
            Assert.True(Saw("dismiss screen"));
            // Back must also close the presented screen's popup.
            Assert.Empty(PhoneHost.Popups);

            Open("3102", "102");
            Assert.True(PhoneHost.PumpUntil(() => Saw("received")));
            PhoneHost.Tap("Ad");
            // Ad 102 leaves the app by launching a Marketplace task, and its click report arrives
            // later in the background.
            Assert.True(Saw("leave application"));
            var market = Assert.IsType<MarketplaceDetailTask>(PhoneHost.Launched.Last());
            Assert.Equal("3dd033f6-b8c5-4fd2-b1f0-69ed78841bc7", market.ContentIdentifier);
            Assert.True(PhoneHost.PumpUntil(() => AdNetwork.Clicks.Any(c => c["pi"] == "3102" && c["ad"] == "102" && c["nf"] == "1")));
            PhoneHost.Back();

            Open("3103", "103");
            // Ad 103 shows in a popup, and tapping it starts a call to the ad's number.
            Assert.True(PhoneHost.PumpUntil(() => Saw("present screen") && PhoneHost.Popups.Count == 1));
            PhoneHost.Tap("Ad");
            Assert.Equal("4008001234", Assert.IsType<PhoneCallTask>(PhoneHost.Launched.Last()).PhoneNumber);
            Assert.True(PhoneHost.PumpUntil(() => AdNetwork.Clicks.Any(c => c["pi"] == "3103" && c["nf"] == "1")));
            PhoneHost.Back();
            PhoneHost.Tap("OtherPageButton");
        }

        [Fact]
        public void ClickReportsLetGoOfTheirConnections()
        {
            Open("3202", "102");
            // Waiting for the second request and one more second lets the loading connections
            // settle before the baseline count.
            Assert.True(PhoneHost.PumpUntil(() => Saw("received") && Asked("3202").Count >= 2));
            PhoneHost.Pump(1);
            int before = Connections();
            // Each click on the Marketplace ad sends its report in the background.
            for (int i = 1; i <= 3; i++)
            {
                PhoneHost.Tap("Ad");
                Assert.True(PhoneHost.PumpUntil(() => AdNetwork.Clicks.Count(c => c["pi"] == "3202") == i));
                PhoneHost.Back();
            }
            PhoneHost.Pump(1);
            // Three reports may leave at most one connection more than the baseline, so they do
            // not each hold one open.
            Assert.InRange(Connections(), 0, before + 1);
            PhoneHost.Tap("OtherPageButton");
        }

        [Fact]
        public void UnknownPublisherNoNetworkAndMalformedKeyFailWithTheirCodes()
        {
            // A 1 s interval makes the control retry quickly after the empty answer.
            Interval(1);
            // No ads are given, so whatever AdNetwork holds for 4999, if anything, is left as it
            // is.
            Open("4999");
            Assert.True(PhoneHost.PumpUntil(() => Saw("failed EmptyAdvertisingError") && Ad().Visibility == Visibility.Collapsed));
            Assert.Empty(Ad().Children);

            // A key with only three fields fails before any request, checked a second later by the
            // empty request list.
            PhoneHost.Start(typeof(App), "/MainPage.xaml?key=" + Convert.ToBase64String(Encoding.ASCII.GetBytes("4001|adexample|1")));
            Assert.True(Saw("failed InternalError"));
            PhoneHost.Pump(1);
            Assert.Empty(Asked("4001"));
            // A key that is not base64 at all fails the same way.
            PhoneHost.Start(typeof(App), "/MainPage.xaml?key=YOUR_IXRONOR_AD_ID");
            Assert.True(Saw("failed InternalError"));

            // With the network off, the control's requests find no route; Dispose turns it back
            // on.
            PhoneHost.SetSetting("network", "off");
            Open("4101", "101");
            Assert.True(PhoneHost.PumpUntil(() => Saw("failed NetError")));
            Assert.Empty(Ad().Children);
        }

        [Fact]
        public void RepeatedAdWithCacheFlagTakesItsPictureFromIsolatedStorage()
        {
            AdNetwork.Ads.Add(new AdNetwork.Ad { Id = "501", Type = "img", Picture = "banner501.png", Action = "browser", Target = "http://ads.example/p/501" });
            Interval(1.5);
            Open("5501", "501");
            // Three requests mean ad 501 was shown at least twice, yet its picture must be fetched
            // once.
            Assert.True(PhoneHost.PumpUntil(() => Asked("5501").Count >= 3, 8));
            Assert.Single(AdNetwork.Fetched, f => f == "banner501.png");
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                Assert.Contains(store.GetDirectoryNames("allyesfolder*"), d => store.FileExists(d + "/501imbanner501.png"));
            PhoneHost.Tap("OtherPageButton");
        }

        [Fact]
        public void AnImageThatCannotBeDecodedFailsItsLoadUncachedAndTheNextAdIsShown()
        {
            // ads.example serves a name not ending in ".png" as video bytes, which no image decoder reads.
            AdNetwork.Ads.Add(new AdNetwork.Ad { Id = "521", Type = "img", Picture = "banner521.jpg", Action = "browser", Target = "http://ads.example/p/521" });
            Open("5521", "521", "101");
            Assert.True(PhoneHost.PumpUntil(() => Saw("received")));
            // The failed decode is the first event, reported as a net error before ad 101 is
            // received.
            Assert.Equal("failed NetError", ((MainPage)PhoneHost.Page).Events[0]);
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                Assert.DoesNotContain(store.GetDirectoryNames("allyesfolder*"), d => store.FileExists(d + "/521imbanner521.jpg"));
            PhoneHost.Tap("OtherPageButton");
        }

        [Fact]
        public void AboveTwentyCachedFilesTheAdsOwnCacheIsPrunedSoAnAdComingBackIsFetchedAgain()
        {
            AdNetwork.Ads.Add(new AdNetwork.Ad { Id = "511", Type = "img", Picture = "banner511.png", Action = "browser", Target = "http://ads.example/p/511" });
            AdNetwork.Ads.Add(new AdNetwork.Ad { Id = "512", Type = "img", Picture = "banner512.png", Action = "browser", Target = "http://ads.example/p/512" });
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                store.CreateDirectory("allyesfolder0");
                // Twenty-one empty files in a cache directory put the count above twenty before
                // the control starts.
                for (int i = 0; i < 21; i++) store.CreateFile("allyesfolder0/" + i + "im.png").Dispose();
            }
            Interval(1.5);
            Open("5511", "511", "512");
            Assert.True(PhoneHost.PumpUntil(() => Asked("5511").Count >= 3, 8));
            // A second fetch of 511's picture shows its cached copy was removed before the ad came
            // back after 512.
            Assert.True(PhoneHost.PumpUntil(() => AdNetwork.Fetched.Count(f => f == "banner511.png") == 2));
            PhoneHost.Tap("OtherPageButton");
            // The extra directory is removed at once, as the fixture only cleans up after the
            // whole class.
            new AdFiles().Dispose();
        }

        [Fact]
        public void VideoAdOnWifiPlaysInAPopupClosedWhenThePageIsLeft()
        {
            Open("6103", "103");
            Assert.True(PhoneHost.PumpUntil(() => PhoneHost.Popups.Count == 1 && PhoneHost.Find("mediaElement") != null));
            Assert.Equal(MediaElementState.Playing, ((MediaElement)PhoneHost.Find("mediaElement")).CurrentState);
            // Both the video and its poster are fetched on WiFi.
            Assert.Contains("video103.mp4", AdNetwork.Fetched);
            Assert.Contains("poster103.png", AdNetwork.Fetched);
            PhoneHost.Tap("OtherPageButton");
            // Leaving the page must close the video popup.
            Assert.Empty(PhoneHost.Popups);

            PhoneHost.SetSetting("wifi", "off");
            Open("6203", "103");
            // Without WiFi the video ad fails with a net error and nothing pops up.
            Assert.True(PhoneHost.PumpUntil(() => Saw("failed NetError")));
            Assert.Empty(PhoneHost.Popups);
            // From now on its retries get the empty ad, so its video does not pop up over the next tests.
            string[] gone;
            AdNetwork.Publishers.TryRemove("6203", out gone);
        }

        static void Open(string publisher, params string[] ads)
        {
            // With no ads given, the publisher's entry is left unchanged.
            if (ads.Length > 0) AdNetwork.Publishers[publisher] = ads;
            PhoneHost.Start(typeof(App), AdPage(publisher));
        }

        // The example's page with a key (p|a|c|ct) of this publisher.
        static string AdPage(string publisher)
        {
            // For example "1102" becomes the base64 of "1102|adexample|1|1".
            return "/MainPage.xaml?key=" + Convert.ToBase64String(Encoding.ASCII.GetBytes(publisher + "|adexample|1|1"));
        }

        // Opens a second ad page over the shown one and waits until its ad is shown and the next one is loaded.
        [MethodImpl(MethodImplOptions.NoInlining)]
        static WeakReference ShowAdPage(string publisher)
        {
            // Opens a second ad page with ad 101 over the current one and waits until that ad is
            // shown and the next one is requested, then returns a weak reference to the page.
            AdNetwork.Publishers[publisher] = new[] { "101" };
            PhoneHost.Frame.Navigate(new Uri(AdPage(publisher), UriKind.Relative));
            Assert.True(PhoneHost.PumpUntil(() => Saw("received") && Asked(publisher).Count >= 2));
            PhoneHost.Pump(1);
            return new WeakReference(PhoneHost.Page);
        }

        // Established connections of this process to port 80 (the hosts' stand-ins).
        static int Connections()
        {
            // IPGlobalProperties lists the whole machine's TCP connections, so any other
            // established connection to port 80 is counted too.
            return System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Count(c => c.RemoteEndPoint.Port == 80 && c.State == System.Net.NetworkInformation.TcpState.Established);
        }

        // The rotation interval the next AdControl takes (AdConstants.showTimeSpan, 30 s on the phone).
        static void Interval(double seconds)
        {
            // Only controls created after this call take the new value, so tests set it before
            // Open.
            typeof(AdControl).Assembly.GetType("Com.IXRONOR.Ads.WindowsPhone7.SDK.Model.AdConstants").GetField("showTimeSpan").SetValue(null, TimeSpan.FromSeconds(seconds));
        }

        static List<System.Collections.Specialized.NameValueCollection> Asked(string publisher)
        {
            return AdNetwork.Requests.Where(q => q["pi"] == publisher).ToList();
        }

        static bool Saw(string adEvent)
        {
            // The cast throws when the shown page is not the example's MainPage, so this is only
            // called while an ad page is shown.
            return ((MainPage)PhoneHost.Page).Events.Contains(adEvent);
        }

        static AdControl Ad()
        {
            return (AdControl)PhoneHost.Find("Ad");
        }

        static WebBrowser Browser()
        {
            return (WebBrowser)PhoneHost.Find("webBrowser1");
        }

        static bool Logo(Image i)
        {
            // The logo is recognised by the end of its image's source path.
            return i.Source is BitmapImage && ((BitmapImage)i.Source).UriSource != null && ((BitmapImage)i.Source).UriSource.OriginalString.EndsWith("SDK/Image/IXRONOR.png");
        }

        static IEnumerable<UIElement> Descendants(UIElement e)
        {
            // Walks the visual tree depth-first, yielding each element before its children.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(e); i++)
            {
                var c = (UIElement)VisualTreeHelper.GetChild(e, i);
                yield return c;
                foreach (UIElement d in Descendants(c)) yield return d;
            }
        }

        static List<Image> Images()
        {
            return Descendants(Ad()).OfType<Image>().ToList();
        }

        static List<string> Texts()
        {
            return Descendants(Ad()).OfType<TextBlock>().Select(t => t.Text).ToList();
        }
    }
}
