/*
 * Keeps the saved recommendation info in one static instance shared by every AppRecomment control.
 * It loads that instance from a text file in isolated storage on first use and writes it back
 * through UpdateInfo. The file holds the recommend-check ticks, the SplitTimeAndApp separator, the
 * RecommendAppInfoList marker, and then one "AppInfo:" record per app with fields joined by "|;".
 * The converter methods write and read this format. FillRecommendAppInfo also merges server
 * replies written in the same format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.IsolatedStorage;

namespace CommonTool
{
    internal class CommonUtil
    {
        internal static readonly string RecommentFilePath = "RecommentFillPath.txt";
      

        /// <summary>
        /// Null until Init runs; GetRecommendAppUpdateTimeTicks reads it without checking.
        /// </summary>
        internal static SavedRecommendInfo mUpdateInfo;

        internal static void Init()
        {
            if (mUpdateInfo == null)
            {
                // Reading creates an empty file if none exists, so a first run takes the default
                // branch.
                string infoStr = StorageUtil.GetValueFromFile(RecommentFilePath);
                if (!string.IsNullOrEmpty(infoStr))
                {
                    mUpdateInfo = ConverterStrToUpdateInfo(infoStr);                    
                }
                else
                {
                    // On a first run the default list is written at once, so later reads find a
                    // file.
                    mUpdateInfo = GetDefaultInfo();
                    UpdateInfo();
                }
            }
        }
        /// <summary>
        /// 获取默认的更新状态
        /// </summary>
        /// <returns></returns>
        private static SavedRecommendInfo GetDefaultInfo()
        {
            var defaultTime = new DateTime(2012, 4, 1);
            var info = new SavedRecommendInfo()
            {
                LastCheckAppUpdateTimeTicks =defaultTime.Ticks,
                LastCheckRecommendAppUpdateTimeTicks = defaultTime.Ticks,
                RecommendAppInfoList = GetDefaultRecommendAppInfoList()
            };
            return info;
        }

        internal static void UpdateInfo()
        {
            string updateInfo = ConverterUpdateInfoToStr(mUpdateInfo);
            StorageUtil.UpdateStorageFile(RecommentFilePath, updateInfo);
        }

        internal static SavedRecommendInfo GetAppUpdateInfo()
        {
            if (mUpdateInfo == null)
            {
                Init();
            }
            return mUpdateInfo;
        }

        internal static long GetRecommendAppUpdateTimeTicks()
        {
            return mUpdateInfo.LastCheckRecommendAppUpdateTimeTicks;
        }

        private static List<RecommendAppInfo> GetDefaultRecommendAppInfoList()
        {
            return new List<RecommendAppInfo>()
                       {                           
                           new RecommendAppInfo() {AppId="1", AppName = "手电筒", DisplayNum=1,IsShow=false,MarketSpaceId="41421ced-7738-40b5-9b48-3c857c16f692"},
                           new RecommendAppInfo() {AppId="2", AppName = "快捷方式+", DisplayNum=2, IsShow = true ,MarketSpaceId="3dd033f6-b8c5-4fd2-b1f0-69ed78841bc7"},
                           new RecommendAppInfo() {AppId="6", AppName = "手电筒", DisplayNum=1, IsShow = true ,MarketSpaceId="e049aac8-8498-4e10-aeb0-8521cd7872a9"},
                           new RecommendAppInfo() {AppId="7", AppName = "打地鼠", DisplayNum=3, IsShow = true ,MarketSpaceId="6e790a74-d6f2-441b-a997-4be32b5d93d9"}
                       };        
        }

        private static SavedRecommendInfo ConverterStrToUpdateInfo(string value)
        {
            var info = new SavedRecommendInfo();

            info.RecommendAppInfoList = new List<RecommendAppInfo>();
            string[] strArray = value.Split(new string[] { ConstantStr.SplitTimeAndApp }, StringSplitOptions.RemoveEmptyEntries);
            if (strArray.Length > 0)
            {
                if (strArray[0].Contains(ConstantStr.SplitRecommendAppTimeTicks))
                {
                    string timeTicksStr = GetRecommendAppInfo(strArray[0],ConstantStr.SplitRecommendAppTimeTicks);
                    // A value that does not parse leaves the ticks at 0.
                    // LastCheckAppUpdateTimeTicks is not stored in the file and stays 0 after
                    // loading.
                    long.TryParse(timeTicksStr,out info.LastCheckRecommendAppUpdateTimeTicks);
                }
                if (strArray.Length >1)
                {
                    // Example:
                    // "LastCheckRecommendAppUpdateTimeTicks=5|TimeAndAppSplit|RecommendAppInfoList=AppInfo:Id=2|;..."
                    // yields ticks "5" and the record text after the list marker.
                    string recommendListStr = GetRecommendAppInfo(strArray[1], ConstantStr.SplitRecommendAppList);
                    FillRecommendAppInfo(info.RecommendAppInfoList, recommendListStr);
                }
            }

            return info;
        }

        private static string ConverterUpdateInfoToStr(SavedRecommendInfo info)
        {
            string valueStr = ConstantStr.SplitRecommendAppTimeTicks + info.LastCheckRecommendAppUpdateTimeTicks + ConstantStr.SplitTimeAndApp;
            if (null == info.RecommendAppInfoList || info.RecommendAppInfoList.Count == 0)
            {
                // An empty or missing list is replaced by the defaults on the info object itself,
                // so the in-memory list changes too.
                info.RecommendAppInfoList = GetDefaultRecommendAppInfoList();
            }
            valueStr = valueStr + ConstantStr.SplitRecommendAppList + ConverRecommendAppInfoToStr(info.RecommendAppInfoList);
            return valueStr;
        }

        internal static string ConverRecommendAppInfoToStr(List<RecommendAppInfo> appInfoList)
        {
            string str=string.Empty;
            try
            {
                if (appInfoList.Count > 0)
                {
                    foreach (var app in appInfoList)
                    {
                        // Each record starts with "AppInfo:". IsShow is written as True or False,
                        // which bool.TryParse reads back. A null list throws inside the try, and
                        // the method returns an empty string.
                        str = str + "AppInfo:" + "Id=" + app.AppId + "|;" + "Num=" + app.DisplayNum + "|;" + "Show=" + app.IsShow + "|;" + "Name=" + app.AppName + "|;" + "MPId=" + app.MarketSpaceId;
                    }
                }
            }
            catch (Exception e)
            {                
            }
            return str;
        }

        internal static void FillRecommendAppInfo(List<RecommendAppInfo> appInfoList, string appInfoListStr)
        {
            // Each piece after an "AppInfo:" marker is one record. A record that fails to parse is
            // dropped while the rest are still processed.
            var appInfoArray = appInfoListStr.Split(new string[] { "AppInfo:" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var appInfoStr in appInfoArray)
            {
                UpdateRecommendAppInfoList(appInfoList, appInfoStr);
              
            }
        }

        private static void UpdateRecommendAppInfoList(List<RecommendAppInfo> appInfoList, string appInfoStr)
        {
            try
            {
                RecommendAppInfo info = new RecommendAppInfo();
                // Fields are read by position. Id, Num and Show are required, and Name and MPId
                // are read only when more than three fields exist. A record with fewer than three
                // fields throws on indexing and is dropped.
                string[] appParam = appInfoStr.Split(new string[] { "|;" }, StringSplitOptions.RemoveEmptyEntries);
                info.AppId = GetRecommendAppInfo(appParam[0], "Id=");
                string num = GetRecommendAppInfo(appParam[1], "Num=");
                // TryParse writes 0 or false on failure, so an unparsable value gives DisplayNum 0
                // or a hidden entry.
                int.TryParse(num, out info.DisplayNum);
                string show = GetRecommendAppInfo(appParam[2], "Show=");
                bool.TryParse(show, out info.IsShow);
                if (appParam.Length > 3)
                {
                    info.AppName = GetRecommendAppInfo(appParam[3], "Name=");
                    info.MarketSpaceId = GetRecommendAppInfo(appParam[4], "MPId=");
                }
                // A record with an MPId is appended as a new entry, even if its AppId already
                // exists. A record without one, such as "Id=6|;Num=4|;Show=False", only changes
                // the first stored entry with AppId 6, and does nothing if none matches.
                if (!string.IsNullOrEmpty(info.MarketSpaceId))
                {
                    appInfoList.Add(info);
                }
                else
                {
                    foreach (var app in appInfoList)
                    {
                        if (app.AppId.Equals(info.AppId))
                        {
                            app.DisplayNum = info.DisplayNum;
                            app.IsShow = info.IsShow;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {                
            }            
        }

        private static string GetRecommendAppInfo(string appInfoStr, string property)
        {
            // Returns everything after the first occurrence of the marker: "Num=12" with "Num="
            // gives index 0 + 4, so the result is "12".
            int index = appInfoStr.IndexOf(property) + property.Length;
            return appInfoStr.Substring(index);
        }
    }
}
