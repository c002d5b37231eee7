/*
 * Holds the SDK's fixed settings: a client version string, the ad request endpoint, a 30-second
 * display span and a value named db.
 */
using System;

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.Model
{
    static class AdConstants
    {
       //客户端版本号
       public const string version = "IXRONOR_SDK_WindowsPhone7_1.3";
       //API地址
  
       public const string requestUrl = "http://adserver.example/m?";
       public static TimeSpan showTimeSpan = TimeSpan.FromSeconds(30);

       public const string db = "a3ms";

     }
}
