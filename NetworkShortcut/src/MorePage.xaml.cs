/*
 * Settings and links panel inside Home: two pickers edit the shared CommonUtil.mSettingsInfo, and
 * buttons open Marketplace review or detail pages. Pickers are set from stored settings before
 * their change handlers are attached, so the initial selection is not handled as a user change. A
 * style change calls back into the parent Home to redraw images and pinned tiles; changes reach
 * storage only when MainPage saves on leaving.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Tasks;

namespace NetworkShortcut
{
    public partial class MorePage : UserControl
    {
        public MorePage()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(MorePage_Loaded);
        }

        void MorePage_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer no settings are loaded, so mSettingsInfo would be null.
            if (DesignerProperties.IsInDesignTool) return;
            // Index 1 means Colorful for the style picker and enabled for the background picker;
            // index 0 is Metro or disabled.
            if (CommonUtil.mSettingsInfo.ImgType == TileImgType.Colorful)
            {
                this.X_TileStylePicker.SelectedIndex = 1;
            }
            if (CommonUtil.mSettingsInfo.IsBackgroundTaskOpened)
            {
                this.X_BackgroundTaskPicker.SelectedIndex = 1;
            }
            this.X_TileStylePicker.SelectionChanged += new SelectionChangedEventHandler(X_TileStylePicker_SelectionChanged);
            this.X_BackgroundTaskPicker.SelectionChanged += new SelectionChangedEventHandler(X_BackgroundTaskPicker_SelectionChanged);
            // Detached so a later Loaded event does not attach the change handlers a second time.
            this.Loaded -= new RoutedEventHandler(MorePage_Loaded);
        }

        void X_BackgroundTaskPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CommonUtil.mSettingsInfo.IsBackgroundTaskOpened = this.X_BackgroundTaskPicker.SelectedIndex == 1;
        }

        void X_TileStylePicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 maps to Metro and any other index to Colorful, then Home redraws its items
            // and all four pinned tile types.
            CommonUtil.mSettingsInfo.ImgType = this.X_TileStylePicker.SelectedIndex == 0 ? TileImgType.Metro : TileImgType.Colorful;
            if (this.mParentPage != null)
            {
                this.mParentPage.ResetImgs();
                this.mParentPage.UpdateAllTilesAfterImgChanged();
            }
        }

        private void CommentBtn_Click(object sender, RoutedEventArgs e)
        {
            MarketplaceReviewTask task = new MarketplaceReviewTask();
            task.Show();
        }

        private void PianoBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenMarketDetail("PIANO_APP_MARKETPLACE_ID");
        }

        private void RainbowWeatherBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenMarketDetail("RAINBOW_WEATHER_APP_MARKETPLACE_ID");
        }

        private void OpenMarketDetail(string id)
        {
            // An empty id is ignored, and any exception from showing the task is swallowed.
            if (string.IsNullOrEmpty(id)) return;
            try
            {
                MarketplaceDetailTask task = new MarketplaceDetailTask();
                task.ContentType = Microsoft.Phone.Tasks.MarketplaceContentType.Applications;
                task.ContentIdentifier = id;
                task.Show();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Assigned by Home_Loaded; null until then, in which case style changes only update the
        /// setting.
        /// </summary>
        internal Home mParentPage;
    }
}
