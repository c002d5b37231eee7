/*
 * Runs the MyPhone benchmark and ranking pages on PhoneHost against the MyPhoneScore service.
 * Dispose, run from the constructor and again after each test, removes the settings a benchmark
 * run leaves, clears the static score view models and the service's scores, and restarts the
 * servers that some tests stop. OpenTestTop reaches TestTop from MainPage the way a person would
 * and waits for loading to finish, and Holds seeds the service with other users' scores. Each
 * message PhoneHost reports through Said is collected, so tests can check that no message box was
 * shown.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone;
using MyPhone.Capability;
using MyPhone.Model;
using MyPhone.ViewModel;
using MyPhone.ViewTest;
using Servers;
using Xunit;
using static MyPhone.Tests.HomeTests;

namespace MyPhone.Tests
{
    public class BenchmarkTests : IDisposable
    {
        /// <summary>
        /// Every setting a run or a submission leaves, removed in Dispose.
        /// </summary>
        private static readonly string[] Keys = { "cpuInt", "cpuFloat", "gpu2D", "gpu3D", "total", "ranking", "submitted", "userId" };
        private static IsolatedStorageSettings Settings { get { return IsolatedStorageSettings.ApplicationSettings; } }
        private readonly List<string> said = new List<string>();

        /// <summary>A phone that has not run the benchmark, the score service up and holding no score.</summary>
        public BenchmarkTests()
        {
            // Dispose also unsubscribes Listen first, which does nothing when it was never
            // subscribed.
            Dispose();
            PhoneHost.Said += Listen;
        }

        private void Listen(string s)
        {
            lock (said) said.Add(s);
        }

        /// <summary>The score service holds these other users' scores (device, score, ...).</summary>
        private static void Holds(params object[] deviceScore)
        {
            // Takes device and score in pairs under the keys "user0", "user2" and so on;
            // Holds("A", 1, "B", 2) stores A with 1 as user0 and B with 2 as user2.
            for (int i = 0; i < deviceScore.Length; i += 2) MyPhoneScore.Scores["user" + i] = new MyPhoneScore.Entry { Device = (string)deviceScore[i], Score = (int)deviceScore[i + 1] };
        }

        /// <summary>MainPage, then TestTop by the home button, as a person gets there (after a run that left the total given).</summary>
        private static void OpenTestTop(int total = 0, bool submitted = false)
        {
            // A total of 0 stands for no earlier run, so neither total nor submitted is stored.
            if (total > 0)
            {
                Settings["total"] = total;
                Settings["submitted"] = submitted;
            }
            PhoneHost.Start(typeof(App));
            PhoneHost.Tap("homeView/btnTest");
            Assert.IsType<TestTop>(PhoneHost.Page);
            // The collapsed progress bar marks the end of TestTop's loading.
            Assert.True(PhoneHost.PumpUntil(() => PhoneHost.Find("progressBar").Visibility == Visibility.Collapsed));
        }

        public void Dispose()
        {
            PhoneHost.Said -= Listen;
            ScoreVM.Score.Total = 0;
            foreach (string k in Keys) Settings.Remove(k);
            Settings.Save();
            ScoreTopVM.ScoreTop.ItemsJson = "";
            ScoreTopVM.ScoreTop.Items = new List<ScoreTop>();
            ScoreTopVM.PopularityTop.Items = new List<ScoreTop>();
            MyPhoneScore.Scores.Clear();
            // Restarts the servers after tests that stop them.
            ServerHost.Start();
        }

        private static int Setting(string key)
        {
            // Throws when the key is missing, so it is only read after a run stored it.
            return (int)Settings[key];
        }

        private static string[] BackStack()
        {
            return PhoneHost.Frame.BackStack.Select(j => j.Source.ToString()).ToArray();
        }

        [Fact]
        public void TheTestButtonRunsTheFourTestsInTurnThenTestTopShowsAndSubmitsTheScores()
        {
            OpenTestTop();
            var pages = new List<Type>();
            PhoneHost.Tap("btnTest");
            Assert.True(PhoneHost.PumpUntil(() =>
            {
                // Records each page type once as the frame moves on, giving the order of the test
                // pages.
                if (pages.LastOrDefault() != PhoneHost.Page.GetType()) pages.Add(PhoneHost.Page.GetType());
                return PhoneHost.Frame.Source.ToString() == "/ViewTest/TestTop.xaml?refresh=true&step=4";
            }, 60));
            Assert.Equal(new[] { typeof(Gpu2DTest), typeof(Gpu3DTest), typeof(CpuIntTest), typeof(CpuFloatTest), typeof(TestTop) }, pages);
            // Only MainPage stays on the back stack, so none of the test pages is stacked.
            Assert.Equal(new[] { "/MainPage.xaml" }, BackStack());
            // The GPU scores weigh five times the CPU ones and integer division drops the rest:
            // 1200, 1200, 1200 and 1200 give (2400 + 12000) / 12 = 1200.
            int total = (Setting("cpuInt") + Setting("cpuFloat") + 5 * Setting("gpu2D") + 5 * Setting("gpu3D")) / 12;
            Assert.All(new[] { "cpuInt", "cpuFloat", "gpu2D", "gpu3D" }, k => Assert.True(Setting(k) > 0, k));
            Assert.Equal(total, Setting("total"));
            // Every odd text under root is a value following its label.
            Assert.Equal(new object[] { total, Setting("cpuInt"), Setting("cpuFloat"), Setting("gpu2D"), Setting("gpu3D") }.Select(o => o.ToString()),
                Texts("root").Where((t, i) => i % 2 == 1).Take(5));
            Assert.True(PhoneHost.PumpUntil(() => Texts("listBox").Contains("Your phone")));
            Assert.Equal(total, MyPhoneScore.Scores[Global.UserId].Score);
            Assert.True((bool)Settings["submitted"]);
        }

        [Fact]
        public void BackOnAGpuTestStopsItsTimerAndReturnsToTestTop()
        {
            OpenTestTop();
            PhoneHost.Tap("btnTest");
            Assert.IsType<Gpu2DTest>(PhoneHost.Page);
            PhoneHost.Pump(1);
            PhoneHost.Back();
            Assert.Equal("/ViewTest/TestTop.xaml?step=1", PhoneHost.Frame.Source.ToString());
            Assert.Equal(new[] { "/MainPage.xaml" }, BackStack());
            // A timer left running would end its test after 10 s and go on to Gpu3DTest.
            PhoneHost.Pump(10.5);
            Assert.IsType<TestTop>(PhoneHost.Page);
            Assert.False(Settings.Contains("gpu2D"));
        }

        [Fact]
        public void BackOnACpuTestEndsItsThreadsAndReturnsToTestTop()
        {
            OpenTestTop();
            PhoneHost.Tap("btnTest");
            Cpu cpu = null;
            // Reads private fields of whichever Cpu the wait below captures.
            Func<string, object> field = name => typeof(Cpu).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cpu);
            // Under way: each of the CPU test's 16 threads has passed its start and counted.
            Assert.True(PhoneHost.PumpUntil(() => PhoneHost.Page is CpuIntTest && (cpu = (Cpu)typeof(CpuIntTest).GetField("_cpu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PhoneHost.Page)) != null && ((int[])field("_runningCounts")).All(c => c > 0), 60));
            PhoneHost.Back();
            Assert.Equal("/ViewTest/TestTop.xaml?step=3", PhoneHost.Frame.Source.ToString());
            Assert.Equal(new[] { "/MainPage.xaml" }, BackStack());
            // Left running, the threads would end only with the test's own 5 s run.
            Assert.True(PhoneHost.PumpUntil(() => (int)field("_runningThreadCount") == 0, 3));
            Assert.IsType<TestTop>(PhoneHost.Page);
        }

        [Fact]
        public void CancellingTheGpuDataBeforeAnyLoadReturns()
        {
            // Cancel runs on a task of its own, so one that never returns fails the test instead of hanging it.
            Assert.True(System.Threading.Tasks.Task.Run(new Gpu().Cancel).Wait(3000));
            Assert.Empty(Gpu.Sprite2Ds);
        }

        [Fact]
        public void TestTopOnAServiceHoldingNoScoresShowsZeroAndEmptyListsWithoutAMessage()
        {
            OpenTestTop();
            // Text 11 under root is the share of users scoring below this phone.
            Assert.Equal("0", Texts("root")[11]);
            Assert.Empty(Texts("listBox"));
            Assert.Empty(Texts("listBox2"));
            Assert.DoesNotContain(said, s => s.StartsWith("MessageBox"));
        }

        [Fact]
        public void TestTopSubmitsTheSignedScoreShowsRankAndTopListsAndKeepsTheAnswer()
        {
            Holds("HTC Titan", 20000, "Samsung Omnia 7", 9000);
            // Nothing submitted yet, so opening TestTop submits 12000 under this user.
            OpenTestTop(12000);
            Assert.Equal("NOKIA Lumia 800", MyPhoneScore.Scores[Global.UserId].Device);
            Assert.Equal(12000, MyPhoneScore.Scores[Global.UserId].Score);
            Assert.True((bool)Settings["submitted"]);
            // One of three scores lies below 12000, giving 33.3.
            Assert.Equal(new[] { "More than", "33.3", "Of users" }, Texts("root").Skip(10).Take(3));
            // The submitted entry appears under its device name and again as "Your phone".
            Assert.Equal(new[] { "HTC Titan", "20000", "NOKIA Lumia 800", "12000", "Your phone", "12000", "Samsung Omnia 7", "9000" }, Texts("listBox"));
            Assert.Equal(new[] { "HTC Titan", "NOKIA Lumia 800", "Samsung Omnia 7" }, Texts("listBox2").Where((t, i) => i % 2 == 0));
            PhoneHost.Back();
            // With the service stopped, the page reopens with the same lists and share, and no
            // message.
            ServerHost.Stop();
            PhoneHost.Tap("homeView/btnTest");
            PhoneHost.Pump(0.5);
            Assert.Equal(8, Texts("listBox").Count);
            Assert.Equal("33.3", Texts("root")[11]);
            Assert.DoesNotContain(said, s => s.StartsWith("MessageBox"));
        }

        [Fact]
        public void RefreshAsksTheServiceAgainAndShowsRemoteErrorWhenItIsUnreachable()
        {
            Holds("HTC Titan", 20000);
            OpenTestTop(12000, true);
            Assert.Equal(new[] { "HTC Titan", "Your phone" }, Texts("listBox").Where((t, i) => i % 2 == 0));
            // Already submitted, so nothing is sent and the single other score is higher: 0.
            Assert.Equal("0", Texts("root")[11]);
            Holds("HTC Titan", 20000, "Samsung Omnia 7", 9000);
            PhoneHost.Tap("btnRefresh");
            Assert.True(PhoneHost.PumpUntil(() => Texts("listBox").Count == 6));
            Assert.Equal(new[] { "HTC Titan", "Your phone", "Samsung Omnia 7" }, Texts("listBox").Where((t, i) => i % 2 == 0));
            // One of the two other scores lies below 12000: 50.
            Assert.Equal("50", Texts("root")[11]);
            Assert.False(MyPhoneScore.Scores.ContainsKey(Global.UserId));
            ServerHost.Stop();
            PhoneHost.Tap("btnRefresh");
            // An unreachable service shows this message and keeps the lists as they were.
            Assert.True(PhoneHost.PumpUntil(() => said.Contains("MessageBox: Network unavailable: Remote error [OK]")));
            Assert.Equal(6, Texts("listBox").Count);
        }

        [Fact]
        public void TheIxronorAdFailsOnThePlaceholderIdAndSmartMadHasNoAdSoThePageShowsWithout()
        {
            OpenTestTop();
            var panel = (Grid)PhoneHost.Find("ContentPanel");
            // The page holds no AdControl and keeps the other ad view in row 1.
            Assert.Empty(panel.Children.OfType<Com.IXRONOR.Ads.WindowsPhone7.SDK.View.AdControl>());
            var ad = panel.Children.OfType<SmartMad.Ads.WindowsPhone7.WPF.AdView>().Single();
            Assert.Equal(1, Grid.GetRow(ad));
            Assert.Equal(5, ((FrameworkElement)PhoneHost.Find("pivot")).Margin.Bottom);
        }
    }
}
