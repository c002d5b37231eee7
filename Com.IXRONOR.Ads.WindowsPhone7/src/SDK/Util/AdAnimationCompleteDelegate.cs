namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.Util
{
    //轮播动画完成
    internal delegate void AdAnimationCompleteDelegate();
}
