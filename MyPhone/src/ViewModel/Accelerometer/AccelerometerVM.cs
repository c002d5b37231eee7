/*
 * Builds a four-row list for the accelerometer: a support status row and X, Y and Z rows that live
 * sensor readings overwrite in place.
 */
using System.Collections.ObjectModel;
using Microsoft.Devices.Sensors;
using MyPhone.Model;
using System.Windows;
using MyPhone.Resources;
using MyPhone.Common; 

namespace MyPhone.ViewModel
{
    public class AccelerometerVM : InfoVM
    {
        protected override ObservableCollection<Info> GetInfos()
        {
            var ret = new ObservableCollection<Info>();
            ret.Add(new Info()
            {
                Name = AppResources.State,
                Content = Helper.ConvertStatus(Accelerometer.IsSupported)
            });
            // Placeholder rows at indexes 1–3 are the slots the reading handler writes into, so
            // their order must stay X, Y, Z.
            ret.Add(new Info() { Name = AppResources.XAxis, Content = " " });
            ret.Add(new Info() { Name = AppResources.YAxis, Content = " " });
            ret.Add(new Info() { Name = AppResources.ZAxis, Content = " " });
            _accelerometer = new Accelerometer();
            // If Start throws (for instance with no sensor), the error is swallowed and the axis
            // rows keep their blank placeholders.
            try
            {
                _accelerometer.Start();
                _accelerometer.CurrentValueChanged += new System.EventHandler<SensorReadingEventArgs<AccelerometerReading>>(_accelerometer_CurrentValueChanged);
            }
            catch { }
            return ret;
        }

        /// <summary>
        /// This instance is replaced when GetInfos runs.
        /// </summary>
        private Accelerometer _accelerometer = new Accelerometer();

        void _accelerometer_CurrentValueChanged(object sender, SensorReadingEventArgs<AccelerometerReading> e)
        {
            // The handler marshals the update onto the UI dispatcher before changing the bound
            // rows.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                // Formatted to two decimals, e.g. 0.1234 → "0.12".
                this.Infos[1].Content = e.SensorReading.Acceleration.X.ToString("0.00");
                this.Infos[2].Content = e.SensorReading.Acceleration.Y.ToString("0.00");
                this.Infos[3].Content = e.SensorReading.Acceleration.Z.ToString("0.00");
            });
        }
    }
}
