/*
 * Stores the latest page built in the static Current and binds three views to the Infos of the
 * device, system and network view models from VMLocator; NavigatePivot selects a pivot item by
 * index.
 */
using Microsoft.Phone.Controls;
using MyPhone.ViewModel;

namespace MyPhone
{
    public partial class MainPage : PhoneApplicationPage
    {
        public static MainPage Current { get; private set; }

        public MainPage()
        {
            InitializeComponent();
            Current = this;

            deviceView.DataContext = VMLocator.Instance.DeviceInfoVM.Infos;
            systemView.DataContext = VMLocator.Instance.SystemInfoVM.Infos;
            networkView.DataContext = VMLocator.Instance.NetworkInfoVM.Infos;
        }

        public void NavigatePivot(int index)
        {
            pivot.SelectedIndex = index;
        }
    }
}
