//广告日志与广告网页视图的命名空间
namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.AdLog
{
}

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.AdSdkwebView
{
}
