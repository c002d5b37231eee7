using System.Linq;
using System.Windows.Controls;
using Microsoft.Phone;
using NetworkShortcut;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NetworkShortcut.Tests
{
    public class HomeTests
    {
        [Fact]
        public void StartWithoutQueryShowsHomeWithItsFourItems()
        {
            PhoneHost.Start(typeof(App));
            var panel = (Panel)PhoneHost.Find("ContentPanel");
            Assert.Equal(new[] { "X_WifiTile", "X_Cellular", "X_BluetoothTile", "X_AirplaneModeTile" }, panel.Children.Cast<TileItem>().Select(t => t.Name));
            Assert.True(PhoneHost.PumpUntil(() => Title("X_WifiTile") != "无线网络"));
            Assert.Equal(new[] { "无线网络（开启）", "手机网络（开启）", "蓝牙", "飞行模式" }, panel.Children.Cast<TileItem>().Select(t => Title(t.Name)));
        }

        internal static string Title(string item)
        {
            return ((TextBlock)PhoneHost.Find(item + "/X_Title")).Text;
        }
    }
}
