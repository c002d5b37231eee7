/*
 * One connection-type item in Home: shows the image and title for its TileType and pins a matching
 * Start tile. Setting TileType triggers the change callback, which sets the image and plain title;
 * ResetTitle later adds the on/off suffix, and ResetImg redraws the image after the style setting
 * changes. Pinning copies the title currently shown, so a pinned network tile starts with the
 * status the page displayed.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace NetworkShortcut
{
    public partial class TileItem : UserControl
    {
        /// <summary>
        /// Defaults to WiFi; the callback runs only when the value changes, so an item left at WiFi
        /// gets its image from ResetImg on Loaded.
        /// </summary>
        public static readonly DependencyProperty TileTypeProperty = DependencyProperty.Register("TileType", typeof(ConnectionSettingsType),
            typeof(TileItem), new PropertyMetadata(ConnectionSettingsType.WiFi, TileTypeChangedCallback));
        public TileItem()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(TileItem_Loaded);
        }

        void TileItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.IsInDesignTool) return;
            ResetImg();
        }

        internal void ResetImg()
        {
            // Skipped until Home has loaded the settings.
            if (CommonUtil.mSettingsInfo != null)
            {
                string url = CommonUtil.GetImgUrlByType(this.TileType);
                X_Image.Source = new BitmapImage(new Uri(url, UriKind.Relative));
            }
        }

        public ConnectionSettingsType TileType
        {
            get { return (ConnectionSettingsType)GetValue(TileTypeProperty); }
            set { SetValue(TileTypeProperty, value); }
        }

        private static void TileTypeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TileItem tileItem = d as TileItem;
            if (tileItem != null)
            {
                ConnectionSettingsType type = (ConnectionSettingsType)e.NewValue;
                // If this runs before Home sets mSettingsInfo, the transparent path is used;
                // ResetImg corrects it once settings are loaded.
                string url = CommonUtil.GetImgUrlByType(type);
                tileItem.X_Image.Source = new BitmapImage(new Uri(url, UriKind.Relative));
                tileItem.X_Title.Text = CommonUtil.GetTitleString(type);
            }
        }

        internal void ResetTitle(bool isEnabled)
        {
            this.X_Title.Text = CommonUtil.FormatTileTitle(TileType, isEnabled);
        }

        private void Pin_Click(object sender, RoutedEventArgs e)
        {
            CommonUtil.AddTile(TileType, X_Title.Text, CommonUtil.GetImgUrlByType(TileType));
        }

    }
}
