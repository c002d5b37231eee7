/*
 * Drives the MyPhone device pages inside PhoneHost: the network info rows, gyroscope, GPS,
 * multitouch and vibration. Each test starts the app, sometimes at a deep link such as
 * "/ViewDevice/MyView.xaml?type=gps", feeds readings through PhoneHost.SetSetting, and pumps the
 * dispatcher until the shown texts change. The texts are read with the Text and Texts helpers
 * imported from HomeTests. Tests that change a setting or subscribe to PhoneHost.Said undo it in a
 * finally block, so the next test starts from empty settings and no stale listener.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Microsoft.Phone;
using MyPhone.Model;
using MyPhone.ViewModel;
using Xunit;
using static MyPhone.Tests.HomeTests;

namespace MyPhone.Tests
{
    public class DeviceTests
    {
        /// <summary>A new NetworkInfoVM made on the UI thread, as MainPage makes it; its IP row once it is known.</summary>
        private static string FetchIp()
        {
            // Stays null until the dispatcher runs the lambda, and the pump condition checks that
            // first, so no row is read before the view model exists.
            ObservableCollection<Info> infos = null;
            PhoneHost.Start(typeof(App));
            // The view model is built through the dispatcher rather than on the test thread, which
            // is what puts it on the UI thread.
            Deployment.Current.Dispatcher.BeginInvoke(() => infos = new NetworkInfoVM().Infos);
            // The wait ends once row 0 (the address) and row 6 both no longer read "...". The rows
            // in between are not waited on.
            PhoneHost.PumpUntil(() => infos != null && infos[0].Content != "..." && infos[6].Content != "...");
            Assert.Equal(7, infos.Count);
            // Row 1 is compared to a fixed operator name, so the host must report exactly that
            // operator.
            Assert.Equal("China Mobile", infos[1].Content);
            return infos[0].Content;
        }

        [Fact]
        public void NetworkShowsSevenRowsWithTheAddressFromTheMyIpService()
        {
            // Starts the local server that the address lookup reaches; the address it reports for
            // the app is expected to be loopback.
            Servers.ServerHost.Start();
            Assert.Equal("127.0.0.1", FetchIp());
        }

        [Fact]
        public void NetworkShowsFailedToGetIpWhenTheServiceCannotBeReached()
        {
            // With the server down the lookup fails and row 0 shows the failure text. The finally
            // block restarts the server for later tests.
            Servers.ServerHost.Stop();
            try
            {
                Assert.Equal("Failed to get ip", FetchIp());
            }
            finally
            {
                Servers.ServerHost.Start();
            }
        }

        [Fact]
        public void GyroscopeShowsTheRatesTheHostSets()
        {
            PhoneHost.Start(typeof(App), "/ViewDevice/MyView.xaml?type=gyroscope");
            Assert.Equal("Gyroscope", Text("title"));
            try
            {
                // The setting holds the X, Y and Z rates separated by spaces, and each is shown
                // with two decimals: "1" becomes "1.00", while "-0.25" stays "-0.25".
                PhoneHost.SetSetting("gyroscope", "0.5 -0.25 1");
                // ContentPanel texts alternate label and value, so index 3 is the X value after
                // "State", "Support" and "X", and index 7 is Z.
                Assert.True(PhoneHost.PumpUntil(() => Texts("ContentPanel")[3] == "0.50"));
                Assert.Equal(new[] { "State", "Support", "X", "0.50", "Y", "-0.25", "Z", "1.00" }, Texts("ContentPanel"));
                PhoneHost.SetSetting("gyroscope", "0 0 0.75");
                Assert.True(PhoneHost.PumpUntil(() => Texts("ContentPanel")[7] == "0.75"));
            }
            finally
            {
                // An empty setting removes the reading so no later test sees it.
                PhoneHost.SetSetting("gyroscope", "");
            }
        }

        [Fact]
        public void GpsStartsFromTheAppBarShowsThePositionAndCloseStopsIt()
        {
            PhoneHost.Start(typeof(App), "/ViewDevice/MyView.xaml?type=gps");
            try
            {
                // The position is "latitude longitude"; the page shows each with three decimals,
                // longitude at index 5 and latitude at index 7, so 118.78 becomes "118.780".
                PhoneHost.SetSetting("gps", "32.05 118.78");
                // A second start replaces the first watcher, so Close stops the only one running.
                PhoneHost.Tap("Low accuracy");
                Assert.True(PhoneHost.PumpUntil(() => Texts("ContentPanel")[5] == "118.780"));
                PhoneHost.Tap("High accuracy");
                Assert.True(PhoneHost.PumpUntil(() => Texts("ContentPanel")[5] == "118.780"));
                // Skip(3) together with the even positions picks indices 3, 5 and 7: the status,
                // the longitude and the latitude.
                Assert.Equal(new[] { "GPS Ready", "118.780", "32.050" }, Texts("ContentPanel").Skip(3).Where((t, i) => i % 2 == 0));
                PhoneHost.SetSetting("gps", "31.5 120.25");
                // A new position has to reach the page while the watcher runs; 31.5 shows as
                // "31.500" at index 7.
                Assert.True(PhoneHost.PumpUntil(() => Texts("ContentPanel")[7] == "31.500"));
                PhoneHost.Tap("Close");
                // Close blanks both values to a single space and changes the status.
                Assert.Equal(new[] { "GPS Closed", " ", " " }, Texts("ContentPanel").Skip(3).Where((t, i) => i % 2 == 0));
                PhoneHost.SetSetting("gps", "30 119");
                // After Close a new position is set and 0.3 s pumped; index 5 must stay blank, so
                // no watcher is still delivering.
                PhoneHost.Pump(0.3);
                Assert.Equal(" ", Texts("ContentPanel")[5]);
            }
            finally
            {
                PhoneHost.SetSetting("gps", "");
            }
        }

        [Fact]
        public void GpsShowsDeniedWhenTheLocationServiceIsOff()
        {
            PhoneHost.Start(typeof(App), "/ViewDevice/MyView.xaml?type=gps");
            try
            {
                // With the gps setting "off" the start fails, the status shows the failure and the
                // longitude stays blank.
                PhoneHost.SetSetting("gps", "off");
                PhoneHost.Tap("Low accuracy");
                Assert.True(PhoneHost.PumpUntil(() => Texts("ContentPanel")[3] == "GPS Failed to launch"));
                Assert.Equal(" ", Texts("ContentPanel")[5]);
            }
            finally
            {
                PhoneHost.SetSetting("gps", "");
            }
        }

        [Fact]
        public void MultitouchShowsTheFingersOnTheScreenEachFrame()
        {
            PhoneHost.Start(typeof(App), "/ViewDevice/MyView.xaml?type=multitouch");
            // Fingers are space-separated "x,y" pairs. Each finger fills one value slot at an odd
            // index, so the first is at 1 and the second at 3, shown as "X：100\nY：200".
            PhoneHost.SetSetting("touch", "100,200 300,400");
            Assert.True(PhoneHost.PumpUntil(() => Texts("ContentPanel")[3] == "X：300\nY：400"));
            Assert.Equal("X：100\nY：200", Texts("ContentPanel")[1]);
            PhoneHost.SetSetting("touch", "");
            // With no fingers every odd-index slot must be a single space.
            Assert.True(PhoneHost.PumpUntil(() => Texts("ContentPanel").Where((t, i) => i % 2 == 1).All(t => t == " ")));
            PhoneHost.Back();
        }

        [Fact]
        public void LeavingTheMultitouchPageStopsReadingTheFingersAndOpeningItAgainStartsAgain()
        {
            PhoneHost.Start(typeof(App));
            // Item 8 of the device list opens the multitouch page. Infos comes from the shared
            // VMLocator instance, so it can still be read after Back.
            PhoneHost.Tap("deviceView/listBox/8");
            ObservableCollection<Info> infos = VMLocator.Instance.MultiTouchVM.Infos;
            PhoneHost.Back();
            try
            {
                PhoneHost.SetSetting("touch", "100,200");
                // A finger is down for 0.3 s while the page is closed; slot 0 stays blank because
                // reading stopped on leaving.
                PhoneHost.Pump(0.3);
                Assert.Equal(" ", infos[0].Content);
                PhoneHost.Tap("deviceView/listBox/8");
                // Reopening the page resumes reading and shows the finger that is still set.
                Assert.True(PhoneHost.PumpUntil(() => Texts("ContentPanel")[1] == "X：100\nY：200"));
                PhoneHost.Back();
            }
            finally
            {
                PhoneHost.SetSetting("touch", "");
            }
        }

        [Fact]
        public void VibrateToggleStartsThePatternAndStopsIt()
        {
            var said = new List<string>();
            // The handler locks the list before adding, guarding against Said being raised from
            // more than one thread.
            System.Action<string> listen = s => { lock (said) said.Add(s); };
            PhoneHost.Start(typeof(App), "/ViewDevice/VibrateView.xaml");
            PhoneHost.Said += listen;
            try
            {
                PhoneHost.Tap("btnVibration");
                Assert.Equal("Stop vibrate", ((System.Windows.Controls.ContentControl)PhoneHost.Find("btnVibration")).Content);
                // The pattern begins 800, 800, 300 ms, and up to 5 s are allowed for the first
                // three messages.
                Assert.True(PhoneHost.PumpUntil(() => said.Count >= 3, 5));
                Assert.Equal(new[] { "vibrate 800 ms", "vibrate 800 ms", "vibrate 300 ms" }, said.Take(3));
                PhoneHost.Tap("btnVibration");
                // The count is taken after the stopping tap, so any message sent during the
                // following 1.2 s pump would fail the next assert.
                int count = said.Count;
                PhoneHost.Pump(1.2);
                Assert.Equal(count, said.Count);
                Assert.Equal("Start vibrate", ((System.Windows.Controls.ContentControl)PhoneHost.Find("btnVibration")).Content);
            }
            finally
            {
                // Unsubscribes so that Said in later tests does not feed this list.
                PhoneHost.Said -= listen;
            }
        }

        [Fact]
        public void LeavingTheVibratePageStopsTheVibration()
        {
            var said = new List<string>();
            System.Action<string> listen = s => { lock (said) said.Add(s); };
            PhoneHost.Start(typeof(App));
            // Item 10 of the device list opens the vibrate page.
            PhoneHost.Tap("deviceView/listBox/10");
            PhoneHost.Said += listen;
            try
            {
                PhoneHost.Tap("btnVibration");
                Assert.True(PhoneHost.PumpUntil(() => said.Count >= 1));
                PhoneHost.Back();
                Assert.IsType<MainPage>(PhoneHost.Page);
                int count = said.Count;
                PhoneHost.Pump(1.2);
                // After Back to MainPage, 1.2 s pass with no new vibrate message.
                Assert.Equal(count, said.Count);
            }
            finally
            {
                PhoneHost.Said -= listen;
            }
        }
    }
}
