/*
 * Performs one asynchronous HTTP GET and raises GetInfoFinishEvent with the response body as
 * sender. Unlike AppUpdateOperation, it raises the event even when the request fails, passing an
 * empty string.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace CommonTool
{
    /// <summary>
    /// perform HttpWebRequest class to get Info from web url
    /// </summary>
    public class GetInfoOperation
    {
        public event EventHandler GetInfoFinishEvent;

        public void GetInfoFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            var random = new Random();
            // The "&" assumes the URL already has a query string. The number falls in 10..199
            // because Next excludes its upper bound, so the URL varies between calls.
            url = url + "&randomNum=" + random.Next(10, 200);
            var builder = new UriBuilder(url);
            // Errors from building or starting the request are not caught here and reach the
            // caller.
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(builder.Uri);

            httpWebRequest.BeginGetResponse(new AsyncCallback(HandleGetInfoResponse), httpWebRequest);
        }

        private void HandleGetInfoResponse(IAsyncResult asyncResult)
        {
            string json = string.Empty;
            var httpWebRequest = (HttpWebRequest)asyncResult.AsyncState;

            try
            {
                var httpWebResponse = (HttpWebResponse)httpWebRequest.EndGetResponse(asyncResult);
                using (Stream streamResponse = httpWebResponse.GetResponseStream())
                {
                    using (StreamReader streamReader = new StreamReader(streamResponse))
                    {

                        json = streamReader.ReadToEnd();
                    }
                }
            }
            catch
            {
            }

            if (GetInfoFinishEvent != null)
            {
                GetInfoFinishEvent(json, null);
            }

        }
    }
}
