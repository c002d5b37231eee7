/*
 * Code-behind for a list whose tapped items navigate the main page to the relative URI stored in
 * their Tag, with a bottom margin that can be set to keep the list clear of a band of a given
 * height.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace MyPhone.Sprite
{
    public partial class DeviceView : UserControl
    {
        public DeviceView()
        {
            InitializeComponent();
        }

        private void StackPanel_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Items with no Tag do nothing when tapped.
            if ((sender as FrameworkElement).Tag != null)
            {
                var targetUri = (sender as FrameworkElement).Tag.ToString();
                MainPage.Current.NavigationService.Navigate(new Uri(targetUri, UriKind.Relative));
            }
        }

        public void SetAdHeight(double height)
        {
            listBox.Margin = new Thickness(0, 0, 0, height);
        }
    }
}
