/*
 * Code-behind for a home screen that shows a few summary rows from each info view model, names the
 * device on a test button, and switches the main page's pivot or navigates when a button is
 * clicked. Each Infos collection is built on its first read, so building this view triggers
 * construction of those view models' data.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Linq;
using MyPhone.ViewModel;
using MyPhone.Common;
using Microsoft.Phone.Info;
using Microsoft.Phone.Controls;

namespace MyPhone.Sprite
{
    public partial class HomeView : UserControl
    {
        public HomeView()
        {
            InitializeComponent();
            // Shows items 0–3 plus items 14–15; LINQ's Take and Skip simply yield fewer items if
            // the list is shorter, and the combined query is evaluated lazily each time it is
            // enumerated.
            this.btnDevice.DataContext = VMLocator.Instance.DeviceInfoVM
                .Infos.Take(4).Concat(VMLocator.Instance.DeviceInfoVM.Infos.Skip(14).Take(2));
            this.btnNetwork.DataContext = VMLocator.Instance.NetworkInfoVM.Infos.Take(2).Concat(VMLocator.Instance.NetworkInfoVM.Infos.Skip(5).Take(1));
            this.btnSystem.DataContext = VMLocator.Instance.SystemInfoVM.Infos.Take(1).Concat(VMLocator.Instance.SystemInfoVM.Infos.Skip(5).Take(1));
            this.root.DataContext = ScoreVM.Score;

            // The named text block is looked up inside the button's visual tree, so it is set only
            // once the button has loaded.
            btnTest.Loaded += (x, y) =>
                {
                    var t = btnTest.GetVisualChild<TextBlock>("lblDeviceName");
                    t.Text = DeviceStatus.DeviceManufacturer + " " + DeviceStatus.DeviceName;
                };
        }

        private void btnDevice_Click_1(object sender, RoutedEventArgs e)
        {
            MainPage.Current.NavigatePivot(1);
        }

        private void btnNetwork_Click_1(object sender, RoutedEventArgs e)
        {
            MainPage.Current.NavigatePivot(3);
        }

        private void btnSystem_Click_1(object sender, RoutedEventArgs e)
        {
            MainPage.Current.NavigatePivot(2);
        }

        private void btnTest_Click_1(object sender, RoutedEventArgs e)
        {
            MainPage.Current.NavigationService.Navigate(new Uri("/ViewTest/TestTop.xaml", UriKind.Relative));
        }

        public void SetAdHeight(double height)
        {
            // With no ad the last row gets 262 units; otherwise it gets 188 (214 − 26), whatever
            // nonzero height is passed.
            if (height == 0)
            {
                lastRow.Height = new GridLength(262);
            }
            else
            {
                lastRow.Height = new GridLength(214 - 26);
            }
        }
    }
}
