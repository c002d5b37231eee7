/*
 * Sends fire-and-forget HTTP GET reports to the statistics and error-log services. Each URL
 * carries the given app id, plus the device name, unique id and OS version from a lazily fetched
 * DeviceInfo, and optionally one extra text. Responses are only closed, never read. Every failure
 * is swallowed, so callers cannot tell whether a report was sent.
 */
using System;
using System.Net;
using System.IO;

namespace CommonTool
{
    /// <summary>
    /// send stat infos to service
    /// </summary>
    public static class StatInfo
    {
        private static DeviceInfo _DeviceInfo;
        /// <summary>
        /// Fetches the shared DeviceInfo on first use; FormatUrl is its only reader.
        /// </summary>
        private static DeviceInfo mDeviceInfo
        {
            get
            {
                if (_DeviceInfo == null)
                {
                    _DeviceInfo = DeviceInfo.GetDeviceInfo();
                }
                return _DeviceInfo;
            }
        }

        /// <summary>
        /// the interface to submit stat info
        /// </summary>
        /// <param name="appId"></param>
        public static void SendStatInfo(string appId)
        {
            // Passes an empty string rather than null, so the length check in the main overload
            // cannot throw.
            SendStatInfo(appId, string.Empty);
        }
        /// <summary>
        /// the interface to submit stat info,and additonnal info
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="additionalInfo"></param>
        public static void SendStatInfo(string appId,string additionalInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(appId))
                {
                    // A null additionalInfo throws here, and the catch drops the report. Longer
                    // texts keep only their first 100 characters, counted before encoding.
                    if (additionalInfo.Length > 100)
                    {
                        additionalInfo = additionalInfo.Substring(0, 100);
                    }
                    string urlStr = FormatUrl(ConstantStr.StatServer, appId, additionalInfo);
                    // FormatUrl returns an empty string if building the base URL throws, and then
                    // nothing is sent.
                    if (!string.IsNullOrEmpty(urlStr))
                    {
                        var builder = new UriBuilder(urlStr);
                        var httpWebRequest = (HttpWebRequest)WebRequest.Create(builder.Uri);
                        httpWebRequest.BeginGetResponse(new AsyncCallback(HandleStatInfoResponse), httpWebRequest);
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        private static void HandleStatInfoResponse(IAsyncResult asyncResult)
        {
            try
            {
                //结束请求并关闭响应，释放连接
                var httpWebRequest = (HttpWebRequest)asyncResult.AsyncState;
                httpWebRequest.EndGetResponse(asyncResult).Close();
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// submit error info
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="errorInfo"></param>
        public static void SendErrorInfo(string appId, string errorInfo)
        {
            try
            {
                if (!string.IsNullOrEmpty(appId))
                {
                    // Error texts are cut to 2000 characters before URL encoding, so the encoded
                    // query can be longer.
                    if (errorInfo.Length > 2000)
                    {
                        errorInfo = errorInfo.Substring(0, 2000);
                    }
                    string urlStr = FormatUrl(ConstantStr.ErrorLogServer, appId, errorInfo);
                    if (!string.IsNullOrEmpty(urlStr))
                    {
                        var builder = new UriBuilder(urlStr);
                        var httpWebRequest = (HttpWebRequest)WebRequest.Create(builder.Uri);
                        httpWebRequest.BeginGetResponse(new AsyncCallback(HandleSendErrorInfoResponse), httpWebRequest);
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        private static void HandleSendErrorInfoResponse(IAsyncResult asyncResult)
        {
            try
            {
                //结束请求并关闭响应，释放连接
                var httpWebRequest = (HttpWebRequest)asyncResult.AsyncState;
                httpWebRequest.EndGetResponse(asyncResult).Close();
            }
            catch (Exception e)
            {
            }
        }

        private static string FormatUrl(string server,string appId,string additionalInfo)
        {
            string urlStr = string.Empty;
            try
            {
                // Every value is URL-encoded. urlStr is assigned only after the whole expression
                // succeeds, so an exception here leaves it empty.
                urlStr = server + "?AppId=" + HttpUtility.UrlEncode(appId) + "&DeviceName=" + HttpUtility.UrlEncode(mDeviceInfo.DeviceName) + "&UniqueId=" +
                         HttpUtility.UrlEncode(mDeviceInfo.DeviceUniqueId) + "&OSVersion=" + HttpUtility.UrlEncode(mDeviceInfo.OSVersion);
                if (!string.IsNullOrEmpty(additionalInfo))
                {
                    // If encoding the extra text throws, the base URL built so far is still
                    // returned and sent without it.
                    urlStr = urlStr + "&AdditionalInfo=" + HttpUtility.UrlEncode(additionalInfo);
                }           
            }
            catch
            {
            }
            return urlStr;
        }
    }
}
