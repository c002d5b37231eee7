/*
 * Static helpers for the ad SDK: network-type probing, cutting substrings around marker strings,
 * Base64 conversion, width counting for mixed Chinese and Latin text, user-key checking, and
 * trimming of cached ad images in isolated storage. Both network methods return string codes. "2"
 * means Wi-Fi or Ethernet and "-1" means anything unrecognised, while "1" and "0" cover cellular
 * cases that each method splits differently. VerificationUserKey builds on DecodeBase64, and
 * AdCacheManneger builds on Sort, which orders files by last access time. No state is kept between
 * calls, and each storage method opens and disposes its own store.
 */
using System;
using System.IO.IsolatedStorage;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.Util
{
    internal static class AdUtil
    {
        /// <summary>检测网络类型</summary>
        public static string GetNetGsmName(string  baseUri)
        {

            // The lookup is asynchronous, so the calling thread blocks on this event until the
            // callback has written reNetName and set it. The call does not return before name
            // resolution reports back, and port 80 only completes the endpoint being resolved.
            ManualResetEvent resolveCompleteEvent = new ManualResetEvent(false);
            string reNetName = "-1";
            DeviceNetworkInformation.ResolveHostNameAsync(new DnsEndPoint(baseUri ,80), (handle) =>
            {
                //返回access point 的信息
                NetworkInterfaceInfo info = handle.NetworkInterface;
                // handle.NetworkInterface is the interface the name was resolved over. A null
                // interface is reported as "0", not "-1".
                if (info != null)
                {
                    switch (info.InterfaceType)
                    {
                        //wifi信息
                        case NetworkInterfaceType.Wireless80211:
                            reNetName = "2";
                            break;

                        //3g/2g信息
                        case NetworkInterfaceType.MobileBroadbandCdma:
                        case NetworkInterfaceType.MobileBroadbandGsm:
                            // For cellular links, the 3G, EVDO, EVDV and HSPA subtypes give "1",
                            // while GPRS, 1xRTT, EDGE and every other subtype give "0".
                            switch (info.InterfaceSubtype)
                            {
                                //3g network
                                case NetworkInterfaceSubType.Cellular_3G:
                                case NetworkInterfaceSubType.Cellular_EVDO:
                                case NetworkInterfaceSubType.Cellular_EVDV:
                                case NetworkInterfaceSubType.Cellular_HSPA:

                                    reNetName = "1";
                                    break;

                                //2g network
                                case NetworkInterfaceSubType.Cellular_GPRS:
                                case NetworkInterfaceSubType.Cellular_1XRTT:
                                case NetworkInterfaceSubType.Cellular_EDGE:
                                    reNetName = "0";
                                    break;

                                default:
                                    reNetName = "0";
                                    break;
                            }
                            break;

                        case NetworkInterfaceType.Ethernet :
                            reNetName = "2";
                            break;

                        default:
                            reNetName = "-1";
                            break;
                    }
                }
                else
                    reNetName = "0";

                // Set is reached on every path through the callback, which is what lets the
                // WaitOne below return.
                resolveCompleteEvent.Set();

            }, null);

            resolveCompleteEvent.WaitOne();
            resolveCompleteEvent.Reset();
            resolveCompleteEvent.Dispose();
            return reNetName;
        }
        /// <summary>检测网络类型</summary>
        public static string GetNetTypeInfo()
        {
            string reNetType = "-1";
            // Reads the current interface type synchronously. Unlike GetNetGsmName, it splits
            // cellular by interface type alone, with CDMA giving "1" and GSM giving "0" and no
            // subtype check.
            switch (NetworkInterface.NetworkInterfaceType)
            {
                //wifi信息
                case NetworkInterfaceType.Ethernet:
                case NetworkInterfaceType.Wireless80211:
                    reNetType = "2";
                    break;

                //3g/2g信息
                case NetworkInterfaceType.MobileBroadbandCdma:
                    reNetType = "1";
                    break;

                case NetworkInterfaceType.MobileBroadbandGsm:
                    reNetType = "0";
                    break;

                default:
                    reNetType = "-1";
                    break;
            }
            return reNetType;
        }

        /// <summary>打印内存信息</summary>
        public static void PrintMemoryInfo(string infoDetail= "--------------")
        {
            long deviceTotalMemory;
            long appCurrentMemory;
            long appPeakMemory;
            deviceTotalMemory = (long)DeviceExtendedProperties.GetValue("DeviceTotalMemory");
            appCurrentMemory = (long)DeviceExtendedProperties.GetValue("ApplicationCurrentMemoryUsage");
            appPeakMemory = (long)DeviceExtendedProperties.GetValue("ApplicationPeakMemoryUsage");
        }

        public static bool CheckNetState()
        {
            // Any exception from the availability query counts as no network, so callers only ever
            // see true or false.
            try
            {
                if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() == false)
                    return false;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

       
        /// <summary>
        /// Keeps everything up to and including startTab, drops the text between it and the next
        /// lastTab, and keeps lastTab onward. Example: "a&lt;x&gt;junk&lt;/x&gt;b" with "&lt;x&gt;"
        /// and "&lt;/x&gt;" gives head "a&lt;x&gt;", remainder "junk&lt;/x&gt;b", p = 4, and the
        /// result "a&lt;x&gt;&lt;/x&gt;b".
        /// </summary>
        public static string SplitRedundancyString(string sourceString, string startTab, string lastTab)
        {
            if (null == sourceString || null == startTab || null == lastTab)
                return null;

            string re = null;
            int w = sourceString.IndexOf(startTab);
            // Without startTab the source comes back unchanged; null is returned only for null
            // arguments.
            if (w < 0)
                return sourceString;
            string head = sourceString.Substring(0, w + startTab.Length);
            re = sourceString.Substring(w + startTab.Length, sourceString.Length - w - startTab.Length);

            int p = re.IndexOf(lastTab);
            // If no lastTab follows startTab, everything after startTab is cut and only head is
            // returned.
            if (p < 0)
                return head;
            re = re.Substring(p, re.Length - p);
            re = head + re;
            return re;
        }

        /// <summary>
        /// Returns the text between the first startTab and the last lastTab. The +1 skips one
        /// character after the start of startTab, so the cut lines up only for one-character
        /// markers: "(abc)" with "(" and ")" gives w = 0, p = 4 and "abc". Null comes back when
        /// lastTab occurs only at or before startTab.
        /// </summary>
        public static string SplitString(string sourceString, string startTab, string lastTab)
        {
            if (null == sourceString || null == startTab || null == lastTab)
                return null;

            int w = sourceString.IndexOf(startTab,  0);
            int p = sourceString.LastIndexOf(lastTab);
            
            if (w < 0 || p <= w)
                return null;

            string re = null;
            re = sourceString.Substring(w + 1, p - w - 1);
            if (null == re)
                return null;
            return re;
        }

        /// <summary>
        /// Returns the prefix that ends with the first character of the last startTab: "a/b/c" with
        /// "/" gives p = 3 and "a/b/". A missing startTab yields null.
        /// </summary>
        public static string SplitStringIndex(string sourceString, string startTab)
        {
            if (null == sourceString || null == startTab)
                return null;

            int p = sourceString.LastIndexOf(startTab);
            
            if ( p < 0)
                return null;

            string re = null;
            re = sourceString.Substring(0, p + 1);
            if (null == re)
                return null;
            return re;
        }

        /// <summary>分割字符串</summary> 
        public static string SplitStringLast(string sourceString, string startTab)
        {
            if (null == sourceString || null == startTab)
                return null;           
            int p = sourceString.LastIndexOf(startTab);           
            if (p < 0)
                return null;
            string re = null;
            re = sourceString.Substring(0, p + 1);
            if (null == re)
                return null;
            return re;
        }
        /// <summary>分割字符串</summary> 
        public static string SplitString(string sourceString, string startTab)
        {
            if (null == sourceString || null == startTab)
                return null;
            int p = sourceString.LastIndexOf(startTab);
            if (p < 0)
                return null;
            string re = null;
            re = sourceString.Substring(p + 1, sourceString.Length - p - 1);
            if (null == re)
                return null;
            return re;
        }

        /// <summary>
        /// A two-argument call binds to the SplitString(string, string) overload above, because C#
        /// prefers the candidate that needs no default argument. This one is reached only with an
        /// explicit third argument: a nonzero last cuts at the last endTab and zero cuts at the
        /// first, keeping text through the match's first character.
        /// </summary>
        public static string SplitString(string sourceString, string endTab, int last = 0)
        {
            if (null == sourceString || null == endTab)
                return null;
            int p = 0;
            if(last!=0){
                p = sourceString.LastIndexOf(endTab);
            }else{
                p = sourceString.IndexOf(endTab);
            }
            if (p < 0)
                return null;
            string re = null;
            re = sourceString.Substring(0, p + 1);
            if (null == re)
                return null;
            return re;
        }
        /// <summary>Base64编码</summary>
        public static string EncodeBase64(string code_type,string code)
        {
            if (null == code_type || null == code)
                return null;
            string encode = "";
            // GetEncoding sits outside the try, so an unknown encoding name throws to the caller.
            // Only a failure in the Base64 step falls back to returning the input text unencoded.
            byte[] bytes = Encoding.GetEncoding(code_type).GetBytes(code);
            try
            {
                encode = Convert.ToBase64String(bytes);
            }
            catch (Exception)
            {
                encode = code;
            }
            return encode;
        }

        /// <summary>Base64解密编码</summary>
        public static string DecodeBase64(string base64Json)
        {
            if (null == base64Json)
                return null;
            string json = null;
            // The decoded bytes are read with the GB2312Encoding type. Malformed Base64 or a
            // failure while decoding the bytes yields null instead of an exception.
            Encoding DefaultEncoding = new GB2312.GB2312Encoding();
            try
            {
                byte[] outputb = Convert.FromBase64String(base64Json);
                json = DefaultEncoding.GetString(outputb, 0, outputb.Length);
            }
            catch (Exception)
            {
                return null;
            }
            if (null == json)
                return null;
            return json;
        }

        ///<summary>返回一个字符串的字符大小,一个汉字为2个单位 48个单位</summary>
        public static double ChinaLength(string CString)
        {
            // Each character below code 128 counts 0.5 and every other character counts 1, so
            // "ab中" measures 2.0. A null string throws when Length is read.
            double len = 0;
            for (int i = 0; i < CString.Length; i++)
            {
                //根据字节码判断是尝试中文还是英文
                if (Convert.ToInt32(Convert.ToChar(CString.Substring(i, 1))) < Convert.ToInt32(Convert.ToChar(128)))
                {
                    //是英文
                    len = len + 0.5;
                } else {
                    //是中文
                    len = len + 1;
                }
            }
            return len;
        }
        //截取20个字符
        public static double ChinaOffset(string CString)
        {
            // Returns the index of the character at which the running width first reaches 20, or
            // the string length if it never does. For 40 ASCII characters the width hits 20 at i =
            // 39, so 39 is returned, as a double.
            double len = 0;
            int i = 0;
            for (i = 0; i < CString.Length; i++)
            {
                //根据字节码判断是尝试中文还是英文
                if (Convert.ToInt32(Convert.ToChar(CString.Substring(i, 1))) < Convert.ToInt32(Convert.ToChar(128)))
                {
                    //是英文
                    len = len + 0.5;
                } else {
                    //是中文
                    len = len + 1;
                }
                if (len >= 20)  //大于20存入数组中
                    break;
            }
            return i;
        }

        /// <summary>验证userKey</summary>
        public static string[] VerificationUserKey(string userKey)
        {
            if (null == userKey)
                return null;
            string keys = null;
            // The key is accepted only if it decodes from Base64 and splits on '|' into exactly
            // four fields; any other outcome returns null.
            keys = DecodeBase64(userKey);

            if (null == keys)
                return null;

            string[] keyArray = null;
            keyArray = keys.Split('|');

            if (4 != keyArray.Length)
            {
                keyArray = null;
                return null;
            }
            return keyArray;
        }

       

        /// <summary>对数组按照用户存储时间做升序排序，存储时间小的排在前面</summary>
        public static void Sort(string dir, string[] fileNameList)
        {
            int i = 0;
            int j = 0;
            string t;
            DateTimeOffset lastAccessTime, next;
            bool hashExec = false;
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            // 使用冒泡排序
            for (i = 0; i < fileNameList.Length; i++)
            {
                // Bubble sort done in place on the caller's array, ascending by isolated-storage
                // last access time. Each comparison reads two access times from the store, and the
                // store is disposed once sorting ends.
                for (j = 0; j < fileNameList.Length - i - 1; j++)
                {
                    lastAccessTime = store.GetLastAccessTime(dir + "/" + fileNameList[j]);
                    next = store.GetLastAccessTime(dir + "/" + fileNameList[j + 1]);
                    if (lastAccessTime > next)
                    {
                        t = fileNameList[j];
                        fileNameList[j] = fileNameList[j + 1];
                        fileNameList[j + 1] = t;
                        hashExec = true;
                    }
                }
                
                // hashExec is set on the first swap and never cleared, so the loop stops early
                // only when the first pass made no swap. Once anything has moved, all passes run.
                if (!hashExec)
                    break;
            }
            store.Dispose();
        }

        /// <summary>广告缓存图片管理</summary>
        /// <param name="dir">广告图片缓存目录</param>
        /// <param name="filename">需要覆盖的广告缓存图片的名称</param>
        public static void AdCacheManneger(string dir, string filename)
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            // Counts files one directory level deep across every top-level directory, so images in
            // other cache folders also push up the count that triggers cleanup of dir.
            int count = 0;
            string[] topDirList = store.GetDirectoryNames();
            foreach (string imageCacheDir in topDirList)
            {
                string[] fileNameList = store.GetFileNames(imageCacheDir + "/*");
                foreach (string fileName in fileNameList)
                {
                    count++;
                }
            }
            store.Dispose();
            IsolatedStorageFile store2 = IsolatedStorageFile.GetUserStoreForApplication();

            // 清理剩余的文件
            if (count > 20)
            {
                // Cleanup runs only above 20 counted files. Files in dir are taken oldest access
                // first and deleted, skipping filename, until the count drops below 4. Example:
                // with 25 counted and all in dir, 22 deletions bring the count to 3 and end the
                // loop. If dir holds too few files, the loop ends with the count still at 4 or
                // more.
                string[] fileNameList = null;
                try
                {
                    // If dir cannot be listed, the method returns without deleting anything.
                    fileNameList = store2.GetFileNames(dir + "/*");
                }
                catch (Exception)
                {
                    store2.Dispose();
                    return;
                }
                Sort(dir, fileNameList);
                foreach (string f in fileNameList)
                {
                    if (!f.Equals(filename))
                    {
                        try
                        {
                            store2.DeleteFile(dir + "/" + f);
                        }
                        catch (Exception)
                        {
                        }
                        // The count drops even when DeleteFile fails, so a file that cannot be
                        // deleted still counts toward the stop condition.
                        count--;
                    }
                    if (count < 4)
                        break;
                }
            }

            store2.Dispose();
        }
    }
}
