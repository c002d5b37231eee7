// Stand-in for the phone's data connection: with the network off (host `set network off`, or WiFi and cellular off), HTTP requests find no route.
using System;
using Microsoft.Phone.Net.NetworkInformation;

namespace System.Net
{
    internal sealed class PhoneNetwork : IWebProxy
    {
        // Off: requests go to a port on this machine that nothing listens on, so they fail as without a connection.
        private static readonly Uri NoRoute = new Uri("http://localhost:9/");
        public ICredentials Credentials { get; set; }

        internal static void Install()
        {
            if (!(WebRequest.DefaultWebProxy is PhoneNetwork)) WebRequest.DefaultWebProxy = new PhoneNetwork();
        }

        public Uri GetProxy(Uri destination)
        {
            return DeviceNetworkInformation.IsNetworkAvailable ? destination : NoRoute;
        }

        public bool IsBypassed(Uri host)
        {
            return DeviceNetworkInformation.IsNetworkAvailable;
        }
    }
}
