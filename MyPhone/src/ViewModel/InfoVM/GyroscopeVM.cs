/*
 * Shows the gyroscope support state and live rotation rates on the X, Y and Z axes. GetInfos
 * creates the rows, starts a new sensor and hooks its reading event; each reading is written to
 * rows 1 to 3 on the UI thread.
 */
using System;
using System.Windows;
using Microsoft.Devices.Sensors;
using MyPhone.Resources;
using MyPhone.Common;
using System.Collections.ObjectModel;


namespace MyPhone.ViewModel
{
    public class GyroscopeVM : InfoVM
    {
        /// <summary>
        /// Replaced by a new instance every time GetInfos runs.
        /// </summary>
        private Gyroscope _gyroscope = new Gyroscope();
        protected override ObservableCollection<Model.Info> GetInfos()
        {
            var itemList = new ObservableCollection<Model.Info>();
            itemList.Add(new Model.Info() { Name = AppResources.State, Content = Helper.ConvertStatus(Gyroscope.IsSupported) });
            itemList.Add(new Model.Info() { Name = AppResources.XAxis, Content = " " });
            itemList.Add(new Model.Info() { Name = AppResources.YAxis, Content = " " });
            itemList.Add(new Model.Info() { Name = AppResources.ZAxis, Content = " " });
            _gyroscope = new Gyroscope();
            // If Start throws, the exception is swallowed, the handler is never attached and the
            // axis rows stay blank.
            try
            {
                _gyroscope.Start();
                _gyroscope.CurrentValueChanged += new EventHandler<SensorReadingEventArgs<GyroscopeReading>>(_gyroscope_CurrentValueChanged);
            }
            catch { }
            return itemList;
        }

        private void _gyroscope_CurrentValueChanged(object sender, SensorReadingEventArgs<GyroscopeReading> e)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // Rotation rates are formatted to two decimals into rows 1, 2 and 3 in that
                    // order.
                    Infos[1].Content = e.SensorReading.RotationRate.X.ToString("0.00");
                    Infos[2].Content = e.SensorReading.RotationRate.Y.ToString("0.00");
                    Infos[3].Content = e.SensorReading.RotationRate.Z.ToString("0.00");
                }
            );
        }
    }
}
