/*
 * Event signatures for the controller layer: four take nothing and two take an ErrorCode, so a
 * listener must supply its own sender, as AdControl does.
 */
using Com.IXRONOR.Ads.WindowsPhone7.SDK.View;

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.Controller
{
    //AdController 向 AdControl 发出的事件
    public delegate void AdReveiceHandlerController();
    public delegate void AdFailedHandlerController(ErrorCode errorCode);
    public delegate void PresentScreenHandlerController();
    public delegate void DismissScreenHandlerController();
    public delegate void LeaveApplicationHandlerController();
    public delegate void ErrorCodeHandlerAdController(ErrorCode errorCode);
}
