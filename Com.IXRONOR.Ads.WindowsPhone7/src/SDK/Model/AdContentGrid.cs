/*
 * A Grid subclass whose only additions are two settable references: the ad's parsed entity and an
 * AdTextSlide.
 */
using System.Windows.Controls;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.Entity;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.Util;

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.Model
{
    /// <summary>
    /// 一条广告的显示内容，带有广告实体和滑动文字
    /// </summary>
    internal class AdContentGrid : Grid
    {
        public AdvertisingEntity AdEtity { get; set; }

        public AdTextSlide AdText { get; set; }
    }
}
