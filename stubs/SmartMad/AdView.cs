// Stand-in for the SmartMad ad SDK's banner view: shown on a page, it answers "no ad" (AdViewEventCode.NO_AD).
using System;
using System.Windows;
using System.Windows.Controls;

namespace SmartMad.Ads.WindowsPhone7.WPF
{
    public enum AdAnimationType { NONE, SWIPE_TOP_TO_DOWN }
    public enum AdViewEventCode { NO_AD, AD_RECEIVED }

    public class AdViewEventArgs : EventArgs
    {
        public AdViewEventCode code;
    }

    public class AdViewFullscreenEventArgs : EventArgs
    {
    }

    public class AdView : Grid
    {
        public delegate void AdViewEventChanged(object sender, AdViewEventArgs args);
        public delegate void AdViewFullscreenEventChanged(object sender, AdViewFullscreenEventArgs args);
        public event AdViewEventChanged AdViewEvent;
        public event AdViewFullscreenEventChanged AdViewFullscreenEvent;
        public string AdPositionID { get; set; }
        public int AdInterval { get; set; }
        public AdAnimationType AdAnimation { get; set; }
        public bool IsDebugMode { get; set; }

        public AdView()
        {
            Loaded += (s, e) => { if (AdViewEvent != null) AdViewEvent(this, new AdViewEventArgs { code = AdViewEventCode.NO_AD }); };
        }
    }
}
