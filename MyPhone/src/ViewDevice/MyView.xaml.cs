/*
 * Reused detail page that picks its data and title from the "type" query parameter: accelerometer,
 * multitouch, gyroscope or GPS. Multitouch tracking is started on arrival and stopped on leaving,
 * and only GPS adds an application bar from its view model.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using MyPhone.ViewModel;
using MyPhone.Resources;

namespace MyPhone.ViewDevice
{
    public partial class MyView : PhoneApplicationPage
    {
        public MyView()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Reading the indexer on a missing "type" key throws, so every navigation here must
            // supply it; any value outside the four below leaves the data context and title unset.
            var type = NavigationContext.QueryString["type"];

            if (type == "accelerometer")
            {
                this.DataContext = VMLocator.Instance.AccelerometerVM.Infos;
                this.title.Text = AppResources.Accelerometer;
            }
            else if (type == "multitouch")
            {
                this.DataContext = VMLocator.Instance.MultiTouchVM.Infos;
                this.title.Text = AppResources.MultiTouch;
                // Paired with Stop in OnNavigatedFrom, which reads the same query parameter to
                // decide whether to stop.
                VMLocator.Instance.MultiTouchVM.Start();
            }
            else if (type == "gyroscope")
            {
                this.DataContext = VMLocator.Instance.GyroscopeVM.Infos;
                this.title.Text = AppResources.Gyroscope;
            }
            else if (type == "gps")
            {
                this.DataContext = VMLocator.Instance.GPSVM.Infos;
                this.title.Text = AppResources.GPS;
                this.ApplicationBar = VMLocator.Instance.GPSVM.GetAppBar();
            }
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (NavigationContext.QueryString["type"] == "multitouch")
            {
                VMLocator.Instance.MultiTouchVM.Stop();
            }
            base.OnNavigatedFrom(e);
        }
    }
}
