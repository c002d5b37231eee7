/*
 * Event signatures for the advertising layer: five take nothing and one takes an ErrorCode; Util
 * declares another DismissScreenHandlerAdvertisement taking a PopupCotainer, so imports decide
 * which one applies.
 */
using Com.IXRONOR.Ads.WindowsPhone7.SDK.View;

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.Model
{
    //Advertising 向 AdController 发出的事件
    public delegate void AdReveiceHandlerAdvertisement();
    public delegate void AdFailedHandlerAdvertisement(ErrorCode errorCode);
    public delegate void PresentScreenHandlerAdvertisement();
    public delegate void DismissScreenHandlerAdvertisement();
    public delegate void LeaveApplicationHandlerAdvertisement();
    public delegate void HideHandlerView();
}
