/*
 * Shows network details in seven rows. Values available at once are filled in directly, while the
 * interface type (row 6) and the public IP address (row 0) start as "..." and are filled in later
 * from background work. The interface type is read on a separate thread, and the IP address comes
 * from an HTTP GET whose callback posts the response back through the captured synchronization
 * context. GetResponse then reads the body and writes either the address or a failure text to row
 * 0.
 */
using System;
using System.Windows;
using MyPhone.Resources;
using Microsoft.Phone.Net.NetworkInformation;
using System.Net;
using System.IO;
using System.Threading;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using MyPhone.Common;

namespace MyPhone.ViewModel
{
    public class NetworkInfoVM : InfoVM
    {
        /// <summary>
        /// Captured in GetInfos so ResponseCallback can post response handling back to the thread
        /// that built the rows.
        /// </summary>
        private SynchronizationContext _syncContext;
        protected override ObservableCollection<Model.Info> GetInfos()
        {
            _syncContext = SynchronizationContext.Current;

            var itemList = new ObservableCollection<Model.Info>();
            // Placeholder, replaced later by the address or by the failure text.
            itemList.Add(new Model.Info() { Name = AppResources.IPAddress, Content = "..." });
            itemList.Add(new Model.Info() { Name = AppResources.CellularMobileOperator, Content = DeviceNetworkInformation.CellularMobileOperator });
            itemList.Add(new Model.Info() { Name = AppResources.CellularData, Content = Helper.ConvertOnOffStatus(DeviceNetworkInformation.IsCellularDataEnabled) });
            itemList.Add(new Model.Info() { Name = AppResources.CellularDataRoaming, Content = Helper.ConvertOnOffStatus(DeviceNetworkInformation.IsCellularDataRoamingEnabled) });
            itemList.Add(new Model.Info() { Name = AppResources.WIFI, Content = Helper.ConvertOnOffStatus(DeviceNetworkInformation.IsWiFiEnabled) });
            itemList.Add(new Model.Info() { Name = AppResources.NetworkAvailable, Content = Helper.ConvertAvailableStatus(DeviceNetworkInformation.IsNetworkAvailable) });
            itemList.Add(new Model.Info() { Name = AppResources.NetworkInterfaceType, Content = "..." });

            // Reads the interface type on its own thread and writes it into row 6 through the
            // dispatcher.
            ParameterizedThreadStart readInterfaceType = new ParameterizedThreadStart(x =>
            {
                string networkInterfaceType = NetworkInterface.NetworkInterfaceType.ToString();
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    Infos[6].Content = networkInterfaceType;
                });

                return;
            });
            new Thread(readInterfaceType).Start();

            // BeginGetResponse returns at once; ResponseCallback runs when the request completes
            // or fails.
            ParameterizedThreadStart requestIp = new ParameterizedThreadStart(x =>
            {
                HttpWebRequest request = WebRequest.Create(
                         new Uri("http://myip.example/myip.php", UriKind.Absolute)) as HttpWebRequest;
                request.Method = "GET";
                request.BeginGetResponse(new AsyncCallback(ResponseCallback), request);
                return;
            });
            new Thread(requestIp).Start();

            return itemList;
        }

        /// <summary>
        /// On failure the row is set to the failure text and a null response is still posted, so
        /// GetResponse sets the same text again.
        /// </summary>
        private void ResponseCallback(IAsyncResult result)
        {
            HttpWebRequest request = result.AsyncState as HttpWebRequest;
            WebResponse response = null;

            try
            {
                response = request.EndGetResponse(result) as HttpWebResponse;
            }
            catch
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    Infos[0].Content = AppResources.FailedToGetIp;
                });
            }

            // Hands the response, or null after a failure, to GetResponse on the captured context.
            _syncContext.Post(GetResponse, response);
        }

        /// <summary>
        /// Reads the whole response body and accepts it as the address only if it is short.
        /// </summary>
        private void GetResponse(object state)
        {
            HttpWebResponse response = state as HttpWebResponse;
            if (response != null)
            {
                Stream stream = response.GetResponseStream();
                using (StreamReader reader = new StreamReader(stream))
                {
                    string result = reader.ReadToEnd();
                    // Bodies of 20 characters or more are treated as failure; a dotted IPv4
                    // address is at most 15 characters, so a longer body such as a page of markup
                    // is rejected.
                    if (result.Length < 20)
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            Infos[0].Content = result;
                        });
                    }
                    else
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            Infos[0].Content = AppResources.FailedToGetIp;
                        });
                    }
                }
            }
            else
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    Infos[0].Content = AppResources.FailedToGetIp;
                });
            }
        }
    }
}
