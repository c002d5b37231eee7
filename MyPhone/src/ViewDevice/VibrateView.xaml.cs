/*
 * Page with a toggle button that, while checked, repeats a vibration pattern driven by one
 * DispatcherTimer. Each tick starts one pulse and resets the interval so the next tick comes after
 * that pulse plus a pause; leaving the page stops the timer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Devices;
using Microsoft.Phone.Controls;
using System;
using System.Windows.Threading;
using MyPhone.Resources;

namespace MyPhone.ViewDevice
{
    public partial class VibrateView : PhoneApplicationPage
    {
        /// <summary>
        /// Pulse lengths in milliseconds, played in order: two long pulses then three short ones.
        /// </summary>
        private int[] _durations = new int[] { 800, 800, 300, 300, 300 };

        public VibrateView()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (_timer != null)
            {
                _timer.Stop();
            }

            base.OnNavigatedFrom(e);
        }

        private DispatcherTimer _timer = null;
        private int _index = 0;

        private void btnVibration_Checked(object sender, RoutedEventArgs e)
        {
            if (btnVibration.IsChecked.Value)
            {
                btnVibration.Content = AppResources.StopVibrate;

                // The timer and its handler are created once and reused; _index is not reset on
                // stop, so a restart resumes mid-pattern.
                if (_timer == null)
                {
                    _timer = new DispatcherTimer();
                    // A 1 ms first interval starts the first pulse almost at once.
                    _timer.Interval = new TimeSpan(0, 0, 0, 0, 1);
                    _timer.Tick += (x, y) =>
                        {
                            VibrateController.Default.Start(TimeSpan.FromMilliseconds(_durations[_index]));
                            // Next pulse follows after this one plus a 200 ms gap, e.g. 800 ms
                            // pulse → next tick in 1000 ms.
                            _timer.Interval = new TimeSpan(0, 0, 0, 0, _durations[_index] + 200);

                            _index++;
                            // After the fifth pulse (index 4, 300 ms) the 500 ms interval just set
                            // is replaced by a 1200 ms pause before the pattern restarts at index
                            // 0.
                            if (_index > 4)
                            {
                                _timer.Interval = new TimeSpan(0, 0, 0, 0, 1200);
                                _index = 0;
                            }
                        };
                }

                _timer.Start();
            }
            else
            {
                btnVibration.Content = AppResources.StartVibrate;
                if (_timer != null)
                {
                    _timer.Stop();
                }
            }
        }
    }
}
