/*
 * Base class for the benchmark pages: it keeps the screen from going idle while a test page is
 * shown and calls the page's Cancel when the page is left.
 */
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Controls;

namespace MyPhone.ViewTest
{
    public partial class PageBase : PhoneApplicationPage
    {
        public PageBase()
        {
            InitializeComponent();          
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;       
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
            Cancel();
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Does nothing by default; test pages override it to stop their running work.
        /// </summary>
        protected virtual void Cancel() 
        { 

        }

    }
}
