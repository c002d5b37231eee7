/*
 * Gives pages one place to get their view models. The locator itself comes from the application
 * resources under the key "Locator", and each view model is created on its first request and
 * reused for as long as that locator lives.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace MyPhone.ViewModel
{
    public class VMLocator
    {
        private static VMLocator _instance;
        public static VMLocator Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The locator is cached only once it is found; if the resource is missing,
                    // Instance returns null and the lookup is tried again on the next call.
                    _instance = Application.Current.Resources["Locator"] as VMLocator;
                }
                return _instance;
            }
        }

        private AccelerometerVM _accelerometerVM;
        public AccelerometerVM AccelerometerVM
        {
            get
            {
                // The same pattern is used below: the ?? assignment creates the view model once,
                // so every page that asks for it shares one instance.
                return _accelerometerVM ?? (_accelerometerVM = new AccelerometerVM());
            }
        }

        private DeviceInfoVM _deviceInfoVM;
        public DeviceInfoVM DeviceInfoVM
        {
            get
            {
                return _deviceInfoVM ?? (_deviceInfoVM = new DeviceInfoVM());
            }
        }

        private GPSVM _gpsVM;
        public GPSVM GPSVM
        {
            get
            {
                return _gpsVM ?? (_gpsVM = new GPSVM());
            }
        }

        private GyroscopeVM _gyroscopeVM;
        public GyroscopeVM GyroscopeVM
        {
            get
            {
                return _gyroscopeVM ?? (_gyroscopeVM = new GyroscopeVM());
            }
        }

        private MultiTouchVM _multiTouchVM;
        public MultiTouchVM MultiTouchVM
        {
            get
            {
                return _multiTouchVM ?? (_multiTouchVM = new MultiTouchVM());
            }
        }

        private NetworkInfoVM _networkInfoVM;
        public NetworkInfoVM NetworkInfoVM
        {
            get
            {
                return _networkInfoVM ?? (_networkInfoVM = new NetworkInfoVM());
            }
        }

        private SystemInfoVM _systemInfoVM;
        public SystemInfoVM SystemInfoVM
        {
            get
            {
                return _systemInfoVM ?? (_systemInfoVM = new SystemInfoVM());
            }
        }
    }
}
