/*
 * Checks the NetworkShortcut scheduled agent. Leaving the app registers a task named
 * "NetworkShortcut" only when the background picker is on and a network tile is pinned. The agent
 * retitles pinned tiles from the current network settings, and the next start removes the task.
 * Each class instance first runs PhoneTest's Reset.
 */
using System.Linq;
using Microsoft.Phone;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Xunit;

namespace NetworkShortcut.Tests
{
    public class BackgroundTaskTests : PhoneTest
    {
        /// <summary>
        /// Pins the WiFi tile or the Bluetooth tile and, when asked, picks index 1 of the
        /// background picker; Back then leaves the app, which is when registration happens.
        /// </summary>
        private static void LeaveWith(bool backgroundOn, bool pinWifi)
        {
            PhoneHost.Start(typeof(App));
            if (pinWifi) PhoneHost.Tap("X_WifiTile/X_PinBtn");
            else PhoneHost.Tap("X_BluetoothTile/X_PinBtn");
            if (backgroundOn) PhoneHost.Select("X_BackgroundTaskPicker", 1);
            PhoneHost.Back();
        }

        [Fact]
        public void LeavingRegistersTheTaskTheAgentRetitlesAndTheNextStartRemovesIt()
        {
            LeaveWith(true, true);
            Assert.NotNull(ScheduledActionService.Find("NetworkShortcut"));
            PhoneHost.SetSetting("wifi", "off");
            PhoneHost.RunAgent(typeof(App).Assembly, 1);
            // With wifi set to "off", the agent run changes the pinned WiFi tile to its off title.
            Assert.Equal("无线网络（关闭）", Tile("WiFi").Title);
            PhoneHost.Start(typeof(App));
            Assert.Null(ScheduledActionService.Find("NetworkShortcut"));
        }

        [Fact]
        public void TheAgentCompletesOnceItHasRetitledThePinnedTiles()
        {
            ShellTile.Create(new System.Uri("/MainPage.xaml?type=Cellular", System.UriKind.Relative), new StandardTileData { Title = "手机网络（开启）" });
            PhoneHost.SetSetting("cellular", "off");
            // The result of RunAgent is asserted true once the agent has retitled the cellular
            // tile.
            Assert.True(PhoneHost.RunAgent(typeof(App).Assembly, 2));
            Assert.Equal("手机网络（关闭）", Tile("Cellular").Title);
        }

        [Fact]
        public void NothingIsRegisteredWhenOffOrWithoutANetworkTile()
        {
            LeaveWith(false, true);
            Assert.Null(ScheduledActionService.Find("NetworkShortcut"));
            // Reset runs again because the constructor cleared state only once for this method.
            Reset();
            LeaveWith(true, false);
            Assert.Null(ScheduledActionService.Find("NetworkShortcut"));
        }

        [Fact]
        public void DisabledAgentsShowTheMessage()
        {
            // With background agents disabled, registration shows a message box instead; the
            // listener keeps only texts that start with "MessageBox".
            PhoneHost.SetSetting("backgroundagents", "off");
            string said = null;
            System.Action<string> listen = s => { if (s.StartsWith("MessageBox")) said = s; };
            PhoneHost.Said += listen;
            LeaveWith(true, true);
            PhoneHost.Said -= listen;
            Assert.Contains("后台任务已经被用户禁止", said);
            Assert.Null(ScheduledActionService.Find("NetworkShortcut"));
        }
    }
}
