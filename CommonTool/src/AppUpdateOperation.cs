/*
 * Sends one asynchronous HTTP GET and passes the response body to FinishEvent subscribers as the
 * sender, with null event args. Subscribers must be attached before StartGetInfo is called.
 * Nothing is raised for an empty URL, a failed request or an empty body, so callers get no signal
 * in those cases.
 */
using System;
using System.Net;
using System.Windows;
using System.IO;

namespace CommonTool
{
    /// <summary>
    /// 更新逻辑辅助操作项
    /// </summary>
    public class AppUpdateOperation
    {
        internal event EventHandler<EventArgs> FinishEvent;

        /// <summary>
        /// 发起网络请求
        /// </summary>
        /// <param name="url"></param>
        internal void StartGetInfo(string url)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    return;
                }
                //获取更新地址
                var builder = new UriBuilder(url);
                var httpWebRequest = (HttpWebRequest)System.Net.WebRequest.Create(builder.Uri);
                // The request object travels as async state so the callback can call
                // EndGetResponse on it. That callback runs on a background thread.
                httpWebRequest.BeginGetResponse(new AsyncCallback(HandleUpdateInfoResponse), httpWebRequest);
            }
            catch
            {
            }           
        }
        /// <summary>
        /// 网路操作获取更新地址并通知订阅的操作
        /// </summary>
        /// <param name="asyncResult"></param>
        private void HandleUpdateInfoResponse(IAsyncResult asyncResult)
        {
            try
            {
                var httpWebRequest = (HttpWebRequest)asyncResult.AsyncState;
                var httpWebResponse = (HttpWebResponse)httpWebRequest.EndGetResponse(asyncResult);
                using (Stream streamResponse = httpWebResponse.GetResponseStream())
                {
                    using (StreamReader streamReader = new StreamReader(streamResponse))
                    {
                        string responseString = streamReader.ReadToEnd();

                        // Subscribers read the body through sender.ToString().
                        if (!string.IsNullOrEmpty(responseString) && FinishEvent != null)
                        {
                            FinishEvent(responseString, null);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                
            }
        }
    }
}
