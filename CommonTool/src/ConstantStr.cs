/*
 * Shared string constants: the service endpoints for update checks, statistics and error logs, the
 * markers that frame the saved recommendation file, and the code sent when a recommended app is
 * tapped.
 */
namespace CommonTool
{
    internal class ConstantStr
    {
        public static readonly string SettingsInfo_All = "SettingsInfo_All";
        public static readonly string CheckAppUpdateInfo = "http://appservice.example/AppUpdateInfo/Default.aspx";
        public static readonly string SplitTimeAndApp = "|TimeAndAppSplit|";
        public static readonly string SplitRecommendAppTimeTicks = "LastCheckRecommendAppUpdateTimeTicks=";
        public static readonly string SplitRecommendAppList = "RecommendAppInfoList=";

        public static readonly string AppRecommendApp = "10007";

        public static readonly string StatServer = "http://appservice.example/StatInfo/Default.aspx";

        public static readonly string ErrorLogServer = "http://appservice.example/ErrorLog/Default.aspx";     
    }
}
