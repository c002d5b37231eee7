/*
 * Runs the integer CPU benchmark when the page loads. When it completes, the page stores the
 * halved score and goes straight to the floating-point test page, so the two CPU tests run back to
 * back. Any back navigation is sent to the test overview at step 3, and leaving the page stops the
 * benchmark through the Cancel override that PageBase calls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using MyPhone.ViewModel;
using MyPhone.Capability;

namespace MyPhone.ViewTest
{
    public partial class CpuIntTest : PageBase
    {
        /// <summary>
        /// The Loaded handler replaces this with a new instance, so Cancel acts on the run that was
        /// started last.
        /// </summary>
        private Cpu _cpu = new Cpu();

        public CpuIntTest()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(CpuTest_Loaded);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            GC.Collect();
            base.OnNavigatedTo(e);
            //在进行此类跳转之前如果跳转了其它页面，就会出现异常，因为it's pushed onto the page stack as well。
            if (!e.IsNavigationInitiator)
            {
                //Back Navigation : Kill this page and go back where you were.
                MainPage.Current.NavigationService.Navigate(new Uri("/ViewTest/TestTop.xaml?step=3", UriKind.Relative));
            }
        }

        private void CpuTest_Loaded(object sender, RoutedEventArgs e)
        {
            _cpu = new Cpu();
            _cpu.Test("int");
            _cpu.TestStarting += new EventHandler(_cpu_TestStarting);
            _cpu.TestCompleted += new EventHandler(_cpuTestInt_TestCompleted);
        }

        void _cpu_TestStarting(object sender, EventArgs e)
        {
        }

        void _cpuTestInt_TestCompleted(object sender, EventArgs e)
        {
            // This must be set before CpuFloat, whose setter folds this stored field into Total.
            ScoreVM.Score.CpuInt = _cpu.Score;
            Cancel();
            MainPage.Current.NavigationService.Navigate(new Uri("/ViewTest/CpuFloatTest.xaml", UriKind.Relative));
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the event stops the default back step, leaving only the explicit
            // navigation above.
            MainPage.Current.NavigationService.Navigate(new Uri("/ViewTest/TestTop.xaml?step=3", UriKind.Relative));
            e.Cancel = true;
        }

        protected override void Cancel()
        {
            _cpu.Cancel();
            GC.Collect();
        }
    }
}
