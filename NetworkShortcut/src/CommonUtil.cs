/*
 * Creates, finds and refreshes pinned Start tiles for the connection settings, and builds their
 * titles and image paths. A pinned tile is identified by the text after '=' in its navigation URI,
 * which AddTile sets to the connection type name, so GetShellTileByName is the lookup every create
 * and update goes through. Image paths depend on the shared mSettingsInfo, which Home assigns from
 * storage. Titles for WiFi and Cellular get an on/off suffix from status values the caller
 * supplies. Updates do nothing when no tile of that type is pinned.
 */
using System;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;

namespace NetworkShortcut
{
    public class CommonUtil
    {
        public static readonly string AppName = "NetworkShortcut";

        /// <summary>
        /// Shared settings read by every image-path lookup; null until Home.InitSettings assigns
        /// it, and GetImgUrlByType treats null like the transparent set.
        /// </summary>
        public static SettingsInfo mSettingsInfo;

        public static void AddTile(ConnectionSettingsType type, string title, string imgUrl)
        {
            StandardTileData standardTileData = new StandardTileData { Title = title, BackgroundImage = new Uri(imgUrl, UriKind.Relative) };
            string typeString = type.ToString();
            // An existing tile for the same type is deleted first, so pinning again replaces it
            // with the new title and image instead of adding a second tile.
            ShellTile tileToDelete = GetShellTileByName(typeString);
            if (tileToDelete != null)
            {
                tileToDelete.Delete();
            }
            // For example, WiFi gives "/MainPage.xaml?type=WiFi"; MainPage reads the "type" query
            // key to open that settings page, and GetShellTileByName matches the part after '='.
            ShellTile.Create(new Uri("/MainPage.xaml?type=" + typeString, UriKind.Relative), standardTileData);
        }

        /// <summary>
        /// Title-only update, so the tile keeps its current background image.
        /// </summary>
        public static void UpdateTile(string type, string title)
        {
            ShellTile shellTile = GetShellTileByName(type);
            if (shellTile != null)
            {
                StandardTileData standardTileData = new StandardTileData { Title = title };
                shellTile.Update(standardTileData);
            }
        }

        public static void UpdateTile(string type, string title, string imgUrl)
        {
            ShellTile shellTile = GetShellTileByName(type);
            if (shellTile != null)
            {
                StandardTileData standardTileData = new StandardTileData { Title = title, BackgroundImage = new Uri(imgUrl, UriKind.Relative) };
                shellTile.Update(standardTileData);
            }
        }

        public static ShellTile GetShellTileByName(string name)
        {
            ShellTile shellTile = null;
            foreach (var item in ShellTile.ActiveTiles)
            {
                // For "/MainPage.xaml?type=Cellular" element 1 is "Cellular"; tiles whose URI has
                // no '=' give a one-element array and are skipped.
                string[] navStringArray = item.NavigationUri.ToString().Split(new char[] { '=' });
                if (navStringArray != null && navStringArray.Length > 1 && !string.IsNullOrEmpty(navStringArray[1]) && navStringArray[1].Equals(name))
                {
                    shellTile = item;
                    break;
                }
            }
            return shellTile;
        }

        public static string GetImgUrlByType(ConnectionSettingsType type)
        {
            // Example: Bluetooth with Colorful settings gives "Images/Colorful/BluetoothTile.png";
            // Metro, None or null settings keep the Transparent folder.
            string imgUrl = "Images/Transparent/" + type.ToString() + "Tile.png";
            if (mSettingsInfo != null && mSettingsInfo.ImgType == TileImgType.Colorful)
            {
                imgUrl = imgUrl.Replace("Transparent", "Colorful");
            }
            return imgUrl;
        }

        public static string GetTitleString(ConnectionSettingsType type)
        {
            switch (type)
            {
                case ConnectionSettingsType.WiFi:
                    return "无线网络";
                case ConnectionSettingsType.Cellular:
                    return "手机网络";
                case ConnectionSettingsType.Bluetooth:
                    return "蓝牙";
                case ConnectionSettingsType.AirplaneMode:
                    return "飞行模式";
                default:
                    // Any other value falls back to the WiFi title.
                    return "无线网络";
            }
        }

        /// <summary>
        /// Only WiFi and Cellular read live device state here; other types leave their tile
        /// unchanged. Only the title is updated.
        /// </summary>
        public static void UpdateTilesWhenChanged(ConnectionSettingsType type)
        {
            if (type == ConnectionSettingsType.WiFi)
            {
                bool isEnabled = DeviceNetworkInformation.IsWiFiEnabled;
                string title = FormatTileTitle(type, isEnabled);
                UpdateTile(type.ToString(), title);
            }
            else if (type == ConnectionSettingsType.Cellular)
            {
                bool isEnabled = DeviceNetworkInformation.IsCellularDataEnabled;
                string title = FormatTileTitle(type, isEnabled);
                UpdateTile(type.ToString(), title);
            }
        }

        /// <summary>
        /// Sets both network tiles' title and image from status the caller already read; Home's
        /// background worker supplies it.
        /// </summary>
        public static void UpdateNetTiles(bool isWifiEnabled, bool isCellarEnabled)
        {
            UpdateTiles(ConnectionSettingsType.WiFi, isWifiEnabled);
            UpdateTiles(ConnectionSettingsType.Cellular, isCellarEnabled);
        }

        private static void UpdateTiles(ConnectionSettingsType type, bool isEnabled)
        {
            string title = FormatTileTitle(type, isEnabled);
            UpdateTile(type.ToString(), title, GetImgUrlByType(type));
        }

        public static string FormatTileTitle(ConnectionSettingsType type, bool isEnabled)
        {
            // isEnabled picks one of two fixed suffixes, which is appended to the type's plain
            // title.
            string status = isEnabled ? "（开启）" : "（关闭）";
            string title = GetTitleString(type) + status;
            return title;
        }

        /// <summary>
        /// True when a WiFi or a Cellular tile is pinned; MainPage schedules the periodic agent
        /// only in that case.
        /// </summary>
        public static bool HasNetworkTile()
        {
            ShellTile wifiTle = GetShellTileByName(ConnectionSettingsType.WiFi.ToString());
            if (wifiTle != null)
            {
                return true;
            }
            ShellTile cellularTile = GetShellTileByName(ConnectionSettingsType.Cellular.ToString());
            if (cellularTile != null)
            {
                return true;
            }
            return false;
        }
    }
}
