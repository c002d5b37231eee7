/*
 * Collects device and app details once into a cached static DeviceInfo, which StatInfo uses to tag
 * its reports. GetDeviceInfo fills the snapshot from DeviceStatus, DeviceExtendedProperties, the
 * OS version and the running app's assembly version. GetDeviceUniqueId returns the cached unique
 * id, or reads it directly when no snapshot holds one.
 */
using System;
using System.Reflection;
using System.Windows;
using Microsoft.Phone.Info;

namespace CommonTool
{
    /// <summary>
    /// device info
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// Created on the first GetDeviceInfo call and returned unchanged afterwards.
        /// </summary>
        private static DeviceInfo mDeviceInfo ;

        public string AnonymousUserId { get; set; }

        public string Manufacturer { get; set;}

        public string DeviceName { get; set; }

        public string DeviceUniqueId { get; set; }

        public string DeviceFirmwareVersion { get; set;}

        public string DeviceHardwareVersion { get; set; }

        public long DeviceTotalMemory { get; set; }

        /// <summary>
        /// Like the peak usage, this is read once when the snapshot is built and is never
        /// refreshed.
        /// </summary>
        public long ApplicationCurrentMemoryUsage { get; set; }

        public long ApplicationPeakMemoryUsage { get; set; }

        public string OSVersion { get; set; }

        public string AppVersion { get; set; }

        public static DeviceInfo GetDeviceInfo()
        {
            if (null == mDeviceInfo)
            {
                mDeviceInfo = new DeviceInfo();
                // If any read throws, the remaining properties stay null or zero. The partly
                // filled instance is still cached and returned from then on.
                try
                {
                    mDeviceInfo.Manufacturer = DeviceStatus.DeviceManufacturer;
                    mDeviceInfo.DeviceName = DeviceStatus.DeviceName;
                    byte[] deviceIdByteArray =
                               (byte[])DeviceExtendedProperties.GetValue("DeviceUniqueId");
                    // Convert the device ID value to a base64- encoded string.
                    mDeviceInfo.DeviceUniqueId = Convert.ToBase64String(deviceIdByteArray);                
                    mDeviceInfo.DeviceFirmwareVersion = DeviceStatus.DeviceFirmwareVersion;
                    mDeviceInfo.DeviceHardwareVersion = DeviceStatus.DeviceHardwareVersion;
                    mDeviceInfo.DeviceTotalMemory = DeviceStatus.DeviceTotalMemory;
                    mDeviceInfo.ApplicationCurrentMemoryUsage = DeviceStatus.ApplicationCurrentMemoryUsage;
                    mDeviceInfo.ApplicationPeakMemoryUsage = DeviceStatus.ApplicationPeakMemoryUsage;
                    mDeviceInfo.OSVersion = Environment.OSVersion.ToString();
                    // The version comes from the assembly that defines the running Application
                    // subclass, which is the host app and not this library.
                    mDeviceInfo.AppVersion = new AssemblyName(Application.Current.GetType().Assembly.FullName).Version.ToString();
                }
                catch (Exception e)
                {
                }
            }
            return mDeviceInfo;
        }

        public static string GetDeviceUniqueId()
        {
            string deviceIdString = string.Empty;
            if (null != mDeviceInfo && !string.IsNullOrEmpty(mDeviceInfo.DeviceUniqueId))
            {
                deviceIdString = mDeviceInfo.DeviceUniqueId;
            }
            else
            {
                // This branch reads the id on every call and does not cache it.
                byte[] deviceIdByteArray =
                               (byte[])DeviceExtendedProperties.GetValue("DeviceUniqueId");

                // Convert the device ID value to a base64- encoded string.
                deviceIdString = Convert.ToBase64String(deviceIdByteArray);
            }

            return deviceIdString;
        }

    }
}
