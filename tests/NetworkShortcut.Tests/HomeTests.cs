/*
 * Holds PhoneTest, the base of every NetworkShortcut test class, and the home page tests.
 * PhoneTest's constructor calls Reset, which keeps only the tile whose URI is "/", clears
 * scheduled actions and device settings, saves that state, drops the stored settings and clears
 * MainPage.mIsExit. Each xUnit test instance therefore begins on a clean phone. Title reads an
 * item's X_Title text, and Tile finds a pinned tile by its type query. The home tests cover titles
 * reflecting network state, pinning, starting from a tile, the tile style and the marketplace
 * buttons.
 */
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using NetworkShortcut;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NetworkShortcut.Tests
{
    public abstract class PhoneTest
    {
        protected PhoneTest()
        {
            Reset();
        }

        internal static void Reset()
        {
            // 每个测试从一部干净的手机开始
            PhoneHost.AppName = "NetworkShortcut";
            // Removes every secondary tile and keeps the application tile at "/".
            PhoneHost.State.Tiles.RemoveAll(t => t.NavigationUri.OriginalString != "/");
            PhoneHost.State.Actions.Clear();
            PhoneHost.State.Device.Clear();
            PhoneHost.SaveState();
            IsolatedStorageSettings.ApplicationSettings.Remove("Settings_Info");
            // The static flag survives from one test to the next in the same process, so it is
            // cleared here.
            MainPage.mIsExit = false;
        }

        internal static string Title(string item)
        {
            return ((TextBlock)PhoneHost.Find(item + "/X_Title")).Text;
        }

        internal static ShellTile Tile(string type)
        {
            // Returns null when no tile of that type is pinned.
            return ShellTile.ActiveTiles.FirstOrDefault(t => t.NavigationUri.OriginalString == "/MainPage.xaml?type=" + type);
        }
    }

    public class HomeTests : PhoneTest
    {
        [Fact]
        public void StartWithoutQueryShowsHomeWithItsFourItems()
        {
            PhoneHost.Start(typeof(App));
            var panel = (Panel)PhoneHost.Find("ContentPanel");
            Assert.Equal(new[] { "X_WifiTile", "X_Cellular", "X_BluetoothTile", "X_AirplaneModeTile" }, panel.Children.Cast<TileItem>().Select(t => t.Name));
            // The WiFi title first reads the plain name; the wait ends once a state suffix has
            // been added.
            Assert.True(PhoneHost.PumpUntil(() => Title("X_WifiTile") != "无线网络"));
            // Bluetooth and airplane mode keep their plain names.
            Assert.Equal(new[] { "无线网络（开启）", "手机网络（开启）", "蓝牙", "飞行模式" }, panel.Children.Cast<TileItem>().Select(t => Title(t.Name)));
        }

        [Fact]
        public void PinCreatesTheTileAndPinningAgainReplacesIt()
        {
            PhoneHost.Start(typeof(App));
            PhoneHost.Tap("X_BluetoothTile/X_PinBtn");
            PhoneHost.Tap("X_BluetoothTile/X_PinBtn");
            ShellTile tile = Tile("Bluetooth");
            Assert.Equal("蓝牙", tile.Title);
            Assert.Equal("Images/Transparent/BluetoothTile.png", tile.BackgroundImage);
            // Pinning twice leaves one Bluetooth tile, so the count is that tile plus the
            // application tile.
            Assert.Equal(2, ShellTile.ActiveTiles.Count());
        }

        [Fact]
        public void NetworkStateShowsOnItemsAndPinnedTiles()
        {
            // The tile is pinned before start, so the start has to retitle it along with the item.
            ShellTile.Create(new System.Uri("/MainPage.xaml?type=WiFi", System.UriKind.Relative), new StandardTileData { Title = "无线网络" });
            PhoneHost.SetSetting("wifi", "off");
            PhoneHost.Start(typeof(App));
            Assert.True(PhoneHost.PumpUntil(() => Title("X_WifiTile") == "无线网络（关闭）" && Tile("WiFi").Title == "无线网络（关闭）"));
            Assert.Equal("手机网络（开启）", Title("X_Cellular"));
        }

        [Fact]
        public void StartFromTileOpensSettingsAndBackRetitlesTheTileAndExits()
        {
            ShellTile.Create(new System.Uri("/MainPage.xaml?type=Cellular", System.UriKind.Relative), new StandardTileData { Title = "手机网络（开启）" });
            PhoneHost.Start(typeof(App), "/MainPage.xaml?type=Cellular");
            // A start with a type query launches the settings task of that type, shows no content
            // and leaves the app.
            var task = (ConnectionSettingsTask)PhoneHost.Launched.Last();
            Assert.Equal(ConnectionSettingsType.Cellular, task.ConnectionSettingsType);
            Assert.True(PhoneHost.IsExternal);
            Assert.Empty(((MainPage)PhoneHost.Page).LayoutRoot.Children);
            PhoneHost.SetSetting("cellular", "off");
            PhoneHost.Back();
            // Returning after the cellular setting changed retitles the tile, and the app ends.
            Assert.Equal("手机网络（关闭）", Tile("Cellular").Title);
            Assert.True(PhoneHost.Ended);
        }

        [Fact]
        public void ColorfulStyleReskinsItemsAndTilesAndIsKeptForTheNextStart()
        {
            PhoneHost.Start(typeof(App));
            PhoneHost.Tap("X_WifiTile/X_PinBtn");
            // Index 1 of the style picker is Colorful; it changes the pinned tile and the item
            // images at once.
            PhoneHost.Select("X_TileStylePicker", 1);
            Assert.Equal("Images/Colorful/WiFiTile.png", Tile("WiFi").BackgroundImage);
            Assert.Equal("Images/Colorful/CellularTile.png", ((Image)PhoneHost.Find("X_Cellular/X_Image")).Source.ToString());
            PhoneHost.Back();
            // Leaving stores the choice under "Settings_Info".
            Assert.Equal(TileImgType.Colorful, ((SettingsInfo)IsolatedStorageSettings.ApplicationSettings["Settings_Info"]).ImgType);
            PhoneHost.Start(typeof(App));
            // The pump lets the restarted page load its saved style before the image and the
            // picker are read.
            PhoneHost.Pump(0.5);
            Assert.Equal("Images/Colorful/AirplaneModeTile.png", ((Image)PhoneHost.Find("X_AirplaneModeTile/X_Image")).Source.ToString());
            Assert.Equal(1, ((ListPicker)PhoneHost.Find("X_TileStylePicker")).SelectedIndex);
        }

        [Fact]
        public void MoreButtonsLaunchMarketplaceTasks()
        {
            PhoneHost.Start(typeof(App));
            PhoneHost.Tap("X_CommentBtn");
            Assert.IsType<MarketplaceReviewTask>(PhoneHost.Launched.Last());
            // Back returns from the launched review task before the next button is tapped.
            PhoneHost.Back();
            PhoneHost.Tap("X_RainbowWeatherBtn");
            Assert.Equal("RAINBOW_WEATHER_APP_MARKETPLACE_ID", ((MarketplaceDetailTask)PhoneHost.Launched.Last()).ContentIdentifier);
        }
    }
}
