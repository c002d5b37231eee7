/*
 * Builds the phone app's root frame in the constructor but assigns it as the visible root only
 * after its first navigation, then unhooks the handler so later navigations leave RootVisual
 * alone.
 */
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace AdExample
{
    public partial class App : Application
    {
        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            InitializeComponent();
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            RootVisual = RootFrame;
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
    }
}
