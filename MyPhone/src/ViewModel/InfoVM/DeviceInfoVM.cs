/*
 * Builds the list of hardware and status rows for the current device, each a Model.Info with a
 * localized name, a text value and, for some rows, a Url to a detail page. FM radio, location and
 * vibration support are probed by touching each API inside try/catch: reaching the line after the
 * call sets the flag, and an exception leaves it false. Memory and storage sizes are converted
 * from bytes to MB or GB with two decimals. The unique id is read from extended properties,
 * hex-encoded and split into dash-separated groups. The finished collection is returned to the
 * InfoVM base through the GetInfos override.
 */
using System;
using System.Device.Location;
using System.Windows;
using Microsoft.Devices;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.Info;
using Microsoft.Devices.Radio;
using Microsoft.Xna.Framework.Audio;
using MyPhone.Common;
using MyPhone.Model;
using MyPhone.Resources;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Linq;

namespace MyPhone.ViewModel
{
    public class DeviceInfoVM : InfoVM
    {
        protected override ObservableCollection<Model.Info> GetInfos()
        {
            // Stays an empty string when the power source is neither Battery nor External, so that
            // row then shows no text.
            string PowerSource = "";
            if (DeviceStatus.PowerSource == Microsoft.Phone.Info.PowerSource.Battery) PowerSource = AppResources.Battery;
            else if (DeviceStatus.PowerSource == Microsoft.Phone.Info.PowerSource.External) PowerSource = AppResources.External;

            // If reading FMRadio.Instance throws, the flag stays false and the row shows the
            // unsupported status.
            bool fmradio = false;
            try
            {
                FMRadio fmRadio = FMRadio.Instance;
                fmradio = true;
            }
            catch (Exception ex)
            { }

            bool gps = false;
            try
            {
                // Only construction is tested here; the watcher is never started, so this does not
                // request a location fix.
                GeoCoordinateWatcher _watcher = new GeoCoordinateWatcher();
                gps = true;
            }
            catch (Exception ex)
            { }

            bool vibrate = false;
            try
            {
                // Same probe pattern: a successful read of VibrateController.Default counts as
                // supported.
                VibrateController controller = VibrateController.Default;
                vibrate = true;
            }
            catch (Exception ex)
            { }


            var itemList = new ObservableCollection<Model.Info>();
            itemList.Add(new Model.Info() { Name = AppResources.DeviceManufacturer, Content = DeviceStatus.DeviceManufacturer });
            itemList.Add(new Model.Info() { Name = AppResources.DeviceName, Content = DeviceStatus.DeviceName });
            // The float cast keeps the fraction that integer division would drop, e.g. 536870912
            // bytes / 1024 / 1024 gives "512.00 MB".
            itemList.Add(new Model.Info() { Name = AppResources.DeviceTotalMemory, Content = ((float)DeviceStatus.DeviceTotalMemory / 1024 / 1024).ToString("f2") + " MB" });
            // Dividing three times converts bytes to GB, e.g. 2147483648 bytes gives "2.00 GB".
            itemList.Add(new Model.Info() { Name = AppResources.AvailableFreeSpace, Content = ((float)IsolatedStorageFile.GetUserStoreForApplication().AvailableFreeSpace / 1024 / 1024 / 1024).ToString("f2") + " GB" });
            // Rows with a Url link to a detail page, and the type query value selects which sensor
            // view is shown there.
            itemList.Add(new Model.Info() { Name = AppResources.Accelerometer, Content = Helper.ConvertStatus(Accelerometer.IsSupported), Url = "/ViewDevice/MyView.xaml?type=accelerometer" });
            itemList.Add(new Model.Info() { Name = AppResources.Gyroscope, Content = Helper.ConvertStatus(Gyroscope.IsSupported), Url = "/ViewDevice/MyView.xaml?type=gyroscope" });
            itemList.Add(new Model.Info() { Name = AppResources.Compass, Content = Helper.ConvertStatus(Compass.IsSupported) });
            itemList.Add(new Model.Info() { Name = AppResources.GPS, Content = Helper.ConvertStatus(gps), Url = "/ViewDevice/MyView.xaml?type=gps" });
            // Multi-touch is reported as supported on every device; no check is made.
            itemList.Add(new Model.Info() { Name = AppResources.MultiTouch, Content = Helper.ConvertStatus(true), Url = "/ViewDevice/MyView.xaml?type=multitouch" });
            itemList.Add(new Model.Info() { Name = AppResources.FMRadio, Content = Helper.ConvertStatus(fmradio) });
            itemList.Add(new Model.Info() { Name = AppResources.VibrateController, Content = Helper.ConvertStatus(vibrate), Url = "/ViewDevice/VibrateView.xaml" });
            itemList.Add(new Model.Info() { Name = AppResources.PrimaryCamera, Content = Helper.ConvertStatus(Camera.IsCameraTypeSupported(CameraType.Primary)) });
            itemList.Add(new Model.Info() { Name = AppResources.FrontFacingCamera, Content = Helper.ConvertStatus(Camera.IsCameraTypeSupported(CameraType.FrontFacing)) });
            // Count() here is the LINQ extension over Microphone.All, so this is the number of
            // microphones reported.
            itemList.Add(new Model.Info() { Name = AppResources.MicrophoneCount, Content = Microphone.All.Count().ToString() });
            itemList.Add(new Model.Info() { Name = AppResources.DeviceHardwareVersion, Content = DeviceStatus.DeviceHardwareVersion });
            itemList.Add(new Model.Info() { Name = AppResources.DeviceFirmwareVersion, Content = DeviceStatus.DeviceFirmwareVersion });
            itemList.Add(new Model.Info() { Name = AppResources.PhysicalHardwareKeyboard, Content = Helper.ConvertStatus(DeviceStatus.IsKeyboardPresent) });
            itemList.Add(new Model.Info() { Name = AppResources.PowerSource, Content = PowerSource });
            itemList.Add(new Model.Info() { Name = AppResources.DeviceUniqueId, Content = GetDeviceUniqueId() });
            return itemList;
        }

        /// <summary>
        /// Returns an empty string when the property is absent; otherwise the id bytes as hex,
        /// dashed when the hex is 40 characters long.
        /// </summary>
        private string GetDeviceUniqueId()
        {
            string deviceId = "";
            object bid;
            if (DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out bid))
            {
                // The property value is cast to byte[] and converted to a hex string by Helper.
                deviceId = Helper.ByteToHexStr((byte[])bid);
                // 40 hex characters correspond to a 20-byte id; ids of any other length are
                // returned without dashes.
                if (deviceId != null && deviceId.Length == 40)
                {
                    // Each Insert shifts later characters right by one, so offsets 8, 17, 26 and
                    // 35 yield five groups of eight: 40 characters become 8-8-8-8-8 with a total
                    // length of 44.
                    deviceId = deviceId.Insert(8, "-").Insert(17, "-").Insert(26, "-").Insert(35, "-");
                }
            }
            return deviceId;
        }
    }
}
