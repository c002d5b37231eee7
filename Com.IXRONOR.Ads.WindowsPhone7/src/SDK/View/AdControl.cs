/*
 * Defines the public ad banner. The constructor fixes the banner at 480 by 80. InitAd checks the
 * key, then builds an AdController and re-raises its parameterless events with the banner as
 * sender. LoadAd starts loading and the carousel timer. InitAd must come before LoadAd. If no
 * controller exists at that point, LoadAd raises AdFailedEvent with InternalError instead. That
 * happens when InitAd was skipped, the key failed the check, or Init returned false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.Controller;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.Util;

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.View
{
    /// <summary>广告错误码</summary>
    public enum ErrorCode
    {
        NetError,
        InternalError,
        EmptyAdvertisingError
    }

    public delegate void AdReveiceHandler(AdControl adControl);
    public delegate void AdFailedHandler(ErrorCode errorCode, AdControl adControl);
    public delegate void LeaveApplicationHandler(AdControl adControl);
    public delegate void PresentScreenHandler(AdControl adControl);
    public delegate void DismissScreenHandler(AdControl adControl);

    /// <summary>
    /// 广告控件，宿主页面使用的480×80广告条
    /// </summary>
    public class AdControl : Grid
    {
        public event AdReveiceHandler AdReveiceEvent;
        public event AdFailedHandler AdFailedEvent;
        public event LeaveApplicationHandler LeaveApplicationEvent;
        public event PresentScreenHandler PresentScreenEvent;
        public event DismissScreenHandler DismissScreenEvent;

        PhoneApplicationPage hostPage = null;
        AdController adController = null;
        string[] userKey = null;

        public AdControl(PhoneApplicationPage page)
        {
            this.hostPage = page;
            this.Width = 480;
            this.Height = 80;
        }

        /// <summary>
        /// 初始化广告：位置，用户Key，缓存标志
        /// </summary>
        public void InitAd(Thickness margin, string adId, string cacheFlag)
        {
            this.Margin = margin;
            //验证用户Key，格式不对时不请求广告
            userKey = AdUtil.VerificationUserKey(adId);
            if (null == userKey)
            {
                return;
            }
            adController = new AdController(this, hostPage);
            // Each forwarder checks for subscribers when it fires, not when it is attached, so
            // handlers added after InitAd, as the example page adds them, still get the events.
            adController.AdReveiceEvent += () => { if (null != AdReveiceEvent) AdReveiceEvent(this); };
            adController.AdFailedEvent += (code) => { if (null != AdFailedEvent) AdFailedEvent(code, this); };
            adController.LeaveApplicationEvent += () => { if (null != LeaveApplicationEvent) LeaveApplicationEvent(this); };
            adController.PresentScreenEvent += () => { if (null != PresentScreenEvent) PresentScreenEvent(this); };
            adController.DismissScreenEvent += () => { if (null != DismissScreenEvent) DismissScreenEvent(this); };
            // A false result discards the controller that was just wired, so a later LoadAd fails
            // with InternalError.
            if (!adController.Init(userKey, cacheFlag, "0"))
            {
                adController = null;
            }
        }

        /// <summary>
        /// 开始加载广告
        /// </summary>
        public void LoadAd()
        {
            if (null == adController)
            {
                // Raised synchronously inside LoadAd, so the handler runs before LoadAd returns.
                if (null != AdFailedEvent)
                {
                    AdFailedEvent(ErrorCode.InternalError, this);
                }
                return;
            }
            adController.StartLoadAd();
            //无广告时由轮播定时器隐藏控件
            adController.StartShowAdTimer();
        }
    }
}
