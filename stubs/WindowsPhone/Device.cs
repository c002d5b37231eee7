// Stand-in for the phone's device and network state (Microsoft.Phone.Info, Microsoft.Phone.Net.NetworkInformation): values a plain phone reports, changed by the host's `set` or a test.
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Microsoft.Phone.Info
{
    public enum PowerSource { Battery, External }

    public static class DeviceStatus
    {
        public static string DeviceManufacturer { get { return PhoneHost.GetSetting("manufacturer", "NOKIA"); } }
        public static string DeviceName { get { return PhoneHost.GetSetting("devicename", "Lumia 800"); } }
        /// <summary>
        /// Firmware and hardware versions, total memory and the memory limit are fixed values in
        /// this stub, while the real DeviceStatus reports the device's own.
        /// </summary>
        public static string DeviceFirmwareVersion { get { return "1600.2487.8107.12070"; } }
        public static string DeviceHardwareVersion { get { return "112.1402.2.0"; } }
        public static long DeviceTotalMemory { get { return 536870912; } }
        public static long ApplicationCurrentMemoryUsage { get { return GC.GetTotalMemory(false); } }
        /// <summary>
        /// This stub returns the current working set, not a peak. The real property gives the
        /// highest usage so far.
        /// </summary>
        public static long ApplicationPeakMemoryUsage { get { return Environment.WorkingSet; } }
        public static long ApplicationMemoryUsageLimit { get { return 94371840; } }
        public static bool IsKeyboardPresent { get { return false; } }
        public static bool IsKeyboardDeployed { get { return false; } }
        public static PowerSource PowerSource { get { return PhoneHost.GetFlag("power", false) ? PowerSource.External : PowerSource.Battery; } }
        /// <summary>
        /// Neither event is ever raised in this stub. The real ones fire when the power source or
        /// the keyboard state changes.
        /// </summary>
        public static event EventHandler PowerSourceChanged;
        public static event EventHandler KeyboardDeployedChanged;
    }

    public static class DeviceExtendedProperties
    {
        public static object GetValue(string propertyName)
        {
            object v;
            if (!TryGetValue(propertyName, out v)) throw new ArgumentOutOfRangeException(propertyName);
            return v;
        }

        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            switch (propertyName)
            {
                // This value is derived from the device name here, so it changes with `set
                // devicename`. The real value is fixed for the device.
                case "DeviceUniqueId": propertyValue = SHA1.HashData(Encoding.UTF8.GetBytes("phone " + DeviceStatus.DeviceName)); break;
                case "DeviceManufacturer": propertyValue = DeviceStatus.DeviceManufacturer; break;
                case "DeviceName": propertyValue = DeviceStatus.DeviceName; break;
                case "DeviceFirmwareVersion": propertyValue = DeviceStatus.DeviceFirmwareVersion; break;
                case "DeviceHardwareVersion": propertyValue = DeviceStatus.DeviceHardwareVersion; break;
                case "DeviceTotalMemory": propertyValue = DeviceStatus.DeviceTotalMemory; break;
                case "ApplicationCurrentMemoryUsage": propertyValue = DeviceStatus.ApplicationCurrentMemoryUsage; break;
                case "ApplicationPeakMemoryUsage": propertyValue = DeviceStatus.ApplicationPeakMemoryUsage; break;
                default: propertyValue = null; return false;
            }
            return true;
        }
    }

    public static class UserExtendedProperties
    {
        public static object GetValue(string propertyName)
        {
            object v;
            if (!TryGetValue(propertyName, out v)) throw new ArgumentOutOfRangeException(propertyName);
            return v;
        }

        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            propertyValue = propertyName == "ANID" ? "A=" + Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("user"))) + "&E=1a2&W=1" : null;
            return propertyValue != null;
        }
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType { None = 0, Ethernet = 6, Wireless80211 = 71, MobileBroadbandGsm = 145, MobileBroadbandCdma = 146 }
    public enum NetworkInterfaceSubType { Unknown, Cellular_GPRS, Cellular_1XRTT, Cellular_EVDO, Cellular_EDGE, Cellular_3G, Cellular_HSPA, Cellular_EVDV, Desktop_PassThru, WiFi }

    public static class DeviceNetworkInformation
    {
        /// <summary>
        /// These setters write the host setting and exist only in this stub. The real properties
        /// are read-only.
        /// </summary>
        public static bool IsWiFiEnabled { get { return PhoneHost.GetFlag("wifi", true); } set { PhoneHost.SetSetting("wifi", value ? "on" : "off"); } }
        public static bool IsCellularDataEnabled { get { return PhoneHost.GetFlag("cellular", true); } set { PhoneHost.SetSetting("cellular", value ? "on" : "off"); } }
        public static bool IsCellularDataRoamingEnabled { get { return PhoneHost.GetFlag("roaming", false); } set { PhoneHost.SetSetting("roaming", value ? "on" : "off"); } }
        public static bool IsNetworkAvailable { get { return PhoneHost.GetFlag("network", true) && (IsWiFiEnabled || IsCellularDataEnabled); } set { PhoneHost.SetSetting("network", value ? "on" : "off"); } }
        public static string CellularMobileOperator { get { return PhoneHost.GetSetting("operator", "China Mobile"); } }

        /// <summary>Resolves the name and reports the interface it would go through (WiFi when on, else cellular).</summary>
        public static void ResolveHostNameAsync(DnsEndPoint endPoint, NameResolutionCallback callback, object context)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                IPEndPoint[] found = new IPEndPoint[0];
                try
                {
                    if (IsNetworkAvailable) found = Dns.GetHostAddresses(endPoint.Host).Select(a => new IPEndPoint(a, endPoint.Port)).ToArray();
                }
                catch (Exception)
                {
                }
                callback(new NameResolutionResult(endPoint, found, context));
            });
        }
    }

    public delegate void NameResolutionCallback(NameResolutionResult result);

    public sealed class NameResolutionResult
    {
        public DnsEndPoint RequestEndPoint { get; private set; }
        public IPEndPoint[] IPEndPoints { get; private set; }
        public object AsyncState { get; private set; }
        public NetworkInterfaceInfo NetworkInterface { get; private set; }
        public System.Net.Sockets.SocketError NetworkErrorCode { get; private set; }

        internal NameResolutionResult(DnsEndPoint endPoint, IPEndPoint[] found, object state)
        {
            RequestEndPoint = endPoint;
            IPEndPoints = found;
            AsyncState = state;
            NetworkErrorCode = found.Length > 0 ? System.Net.Sockets.SocketError.Success : System.Net.Sockets.SocketError.HostNotFound;
            NetworkInterface = found.Length > 0 ? new NetworkInterfaceInfo() : null;
        }
    }

    public sealed class NetworkInterfaceInfo
    {
        /// <summary>
        /// This is read from the current network state on each access. A real result keeps the
        /// interface that was found at resolution time.
        /// </summary>
        public NetworkInterfaceType InterfaceType { get { return NetworkInterface.NetworkInterfaceType; } }
        public NetworkInterfaceSubType InterfaceSubtype { get { return InterfaceType == NetworkInterfaceType.Wireless80211 ? NetworkInterfaceSubType.WiFi : NetworkInterfaceSubType.Cellular_3G; } }
        public string InterfaceName { get { return InterfaceType.ToString(); } }
    }

    public class NetworkInterface
    {
        public static NetworkInterfaceType NetworkInterfaceType
        {
            get
            {
                if (!DeviceNetworkInformation.IsNetworkAvailable) return NetworkInterfaceType.None;
                return DeviceNetworkInformation.IsWiFiEnabled ? NetworkInterfaceType.Wireless80211 : NetworkInterfaceType.MobileBroadbandGsm;
            }
        }

        public static bool GetIsNetworkAvailable()
        {
            return DeviceNetworkInformation.IsNetworkAvailable;
        }
    }
}
