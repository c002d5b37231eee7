/*
 * Hosts an ad's detail page in an embedded WebBrowser. When loaded, it navigates to the address
 * given to the string constructor and shows a progress bar while each page loads. It offers back,
 * forward, reload and open-in-system-browser buttons. Back and forward work by injecting script
 * that reports through window.external.notify, and webBrowser1_ScriptNotify then moves through the
 * page history. A collapsible menu is animated by a Storyboard held both in the story field and in
 * LayoutRoot's resources under one key, and menuOpened tracks whether the menu is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Net.NetworkInformation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.AdLog;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.AdSdkwebView;
namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.AdPanl
{
    //广告详情页

    public partial class WebBrowserPanl : UserControl
    {
        Uri baseUri = null;
        /// <summary>
        /// The storyboard of the last menu opening, or null once a close path has stopped and
        /// dropped it.
        /// </summary>
        Storyboard story = null;
        /// <summary>
        /// Set after OpenMenuStory runs and cleared by each close path; both menu toggles read it
        /// to choose whether to open or close.
        /// </summary>
        bool menuOpened = false;

        public WebBrowserPanl()
        {
            InitializeComponent();
            forward.Click += new RoutedEventHandler(ForwardButtonClickHandler);
            // The control named next is wired to the back handler, and forward to the forward
            // handler.
            next.Click += new RoutedEventHandler(BackButtonClickHandler);
            go.Click += new RoutedEventHandler(GoButtonClickHandler);
            reload.Click += new RoutedEventHandler(ReloadButtonClickHandler);
            this.Loaded += new RoutedEventHandler(WebPageLoadHandler);
            this.Unloaded += new RoutedEventHandler(WebPageUNLoadHandler);
            webBrowser1.Navigating += new EventHandler<NavigatingEventArgs>(Browser_Navigating);
            webBrowser1.Navigated += new EventHandler<System.Windows.Navigation.NavigationEventArgs>(Browser_Navigated);
            webBrowser1.NavigationFailed += new System.Windows.Navigation.NavigationFailedEventHandler(NavigationFailedHandler);
            webBrowser1.ScriptNotify += new EventHandler<NotifyEventArgs>(webBrowser1_ScriptNotify);
        }

        public WebBrowserPanl(String uri)
            :this()
        {
            // Uri(string) throws on a malformed or relative address, so the control can't be built
            // from a bad one.
            baseUri = new Uri(uri);
            
        }

        private void NavigationFailedHandler(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
        
        }

        private void WebPageUNLoadHandler(object sender, RoutedEventArgs e)
        {
         
        }

        private void WebPageLoadHandler(object sender, RoutedEventArgs e)
        {

           // Runs on every Loaded event, so adding the control to the visual tree again reloads
           // baseUri from the start.
           webBrowser1.Navigate(baseUri);
         
        }


        private void Browser_Navigating(object sender, NavigatingEventArgs e)
        {
            string url = e.Uri.ToString();
            // Shown for each navigation and hidden again in Browser_Navigated.
            progressBar1.Visibility = Visibility.Visible;
        }

        private void Browser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
             progressBar1.Visibility = Visibility.Collapsed;
   
        }

        private void GoButtonClickHandler(object sender, RoutedEventArgs e)
        {
            // Opens baseUri, not the page currently shown in webBrowser1, in the phone's own
            // browser.
            WebBrowserTask webBrowser = new WebBrowserTask();
            webBrowser.URL = baseUri.ToString();
            webBrowser.Show();
        }

        private void BackButtonClickHandler(object sender, RoutedEventArgs e)
        {
          
            try
            {
                // Defines a page-global onload that reports 'back' when the page has history; '-1'
                // has no branch in webBrowser1_ScriptNotify, so nothing happens then.
                webBrowser1.InvokeScript("eval","onload=function() {if(history.length>0){window.external.notify('back')}else{window.external.notify('-1')}}");
              // Calls the function just defined. A script error or a missing page raises an
              // exception that is swallowed, so the button then does nothing.
              webBrowser1.InvokeScript("eval", "onload()");
            }
            catch (Exception exc)
            {
            }

        }

        private void ForwardButtonClickHandler(object sender, RoutedEventArgs e)
        {
           
            
            try
            {

                // Same two-step scheme as the back button, but it reports 'forward'; '1' is
                // ignored by webBrowser1_ScriptNotify.
                webBrowser1.InvokeScript("eval", "onload=function() {var i=1;if(history.length>0){window.external.notify('forward')}else{window.external.notify('1')}}");
               webBrowser1.InvokeScript("eval", "onload()");
            }
            catch (Exception exc)
            {
            }
        }

        private void ReloadButtonClickHandler(object sender, RoutedEventArgs e)
        {
          
            try
            {
                // history.go(0) reloads the current page inside the embedded browser rather than
                // going back to baseUri.
                webBrowser1.InvokeScript("eval", "history.go(0)"); 
            }
            catch (Exception exc)
            {
               
            }
        }

        private void webBrowser1_ScriptNotify(object sender, NotifyEventArgs e)
        {
            // Only 'forward' and 'back' lead to action, moving one step with history.go(1) or
            // history.go(-1); any other value a page sends is ignored.
            if (e.Value == "forward")
            {

                webBrowser1.InvokeScript("eval", "history.go(1)"); 
            }
            if (e.Value == "back")
            {

                webBrowser1.InvokeScript("eval", "history.go(-1)"); 
            }
        }

        //菜单收缩动画效果

        private void PackupMenuStory()
        {
            try
            {

                // Each call builds a fresh storyboard and PlaneProjection, so the motion always
                // starts from From rather than the current position. Here the menu slides from
                // offset -20 back to 0 over half a second.
                story = new Storyboard();
                DoubleAnimation menuAnimation = new DoubleAnimation();


                menuGrid.Projection = new PlaneProjection();
                story.Completed += new EventHandler(sb_Completed);

                menuAnimation.Duration = TimeSpan.FromSeconds(0.5);
                menuAnimation.To = 0;
                menuAnimation.From = -20;


                Storyboard.SetTarget(menuAnimation, menuGrid.Projection);
                Storyboard.SetTargetProperty(menuAnimation, new PropertyPath("(PlaneProjection.LocalOffsetY)"));
                story.Children.Add(menuAnimation);

                // Only one storyboard is kept under this resource key. An existing entry is
                // removed before the new one is added, because adding the same key twice throws.
                if (!LayoutRoot.Resources.Contains("2345"))
                {

                    LayoutRoot.Resources.Add("2345", story);
                    story.Begin();
                }
                else
                {
                    LayoutRoot.Resources.Remove("2345");
                    LayoutRoot.Resources.Add("2345", story);
                    story.Begin();
                }

            }
            catch (Exception e)
            {

            }
        }

        private void OpenMenuStory()
        {
            try
            {

                story = new Storyboard();
                DoubleAnimation menuAnimation = new DoubleAnimation();

                menuGrid.Projection = new PlaneProjection();
                story.Completed += new EventHandler(sb_Completed);
                menuAnimation.Duration = TimeSpan.FromSeconds(0.5);

                // Opening slides the menu up by 20 (LocalOffsetY 0 to -20) over half a second; the
                // resource handling mirrors PackupMenuStory.
                menuAnimation.To = -20;
                menuAnimation.From = 0;


                Storyboard.SetTarget(menuAnimation, menuGrid.Projection);
                Storyboard.SetTargetProperty(menuAnimation, new PropertyPath("(PlaneProjection.LocalOffsetY)"));
                story.Children.Add(menuAnimation);
                if (LayoutRoot.Resources.Contains("2345"))
                {
                    LayoutRoot.Resources.Remove("2345");
                    LayoutRoot.Resources.Add("2345", story);
                    story.Begin();
                }
                else
                {
                    LayoutRoot.Resources.Add("2345", story);
                    story.Begin();
                }
            }
            catch (Exception e)
            {
            }
        }
        
        private void menuGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
           
            if (!menuOpened)
            {

                OpenMenuStory();
                menuOpened = true;
            }
            else
            {
               
                
                // Closing does not animate: Stop snaps LocalOffsetY back to its base value at
                // once, and dropping the storyboard lets GetFocus see that no menu is open.
                story.Stop();
                story.Children.Clear();
                story = null;
               
                menuOpened = false;
            }

        }

        private void sb_Completed(object sender, EventArgs e)
        {
           
        }

        private void button1_Click_1(object sender, RoutedEventArgs e)
        {
            // Same open/close toggle as menuGrid_MouseLeftButtonDown.
            if (!menuOpened)
            {

                OpenMenuStory();
                menuOpened = true;
            }
            else
            {
               
                story.Stop();
                story.Children.Clear();
                story = null;
             
                menuOpened = false;
            }

        }
        private void adGridLoaded(object sender, RoutedEventArgs e)
        {
           
        }

        private void GetFocus(object sender, RoutedEventArgs e)
        {
           
            // Closes the menu the same way the toggles do, but only when a storyboard exists;
            // otherwise nothing changes.
            if (!(null == story))
            {
                story.Stop();
                story.Children.Clear();
                story = null;
               
                menuOpened = false;

            }
        }


        private void LostFocus(object sender, RoutedEventArgs e)
        {
           
        }

       
        ~WebBrowserPanl()
        {
            //终结器不在UI线程上运行，控件的事件交给UI线程注销
            this.Dispatcher.BeginInvoke(() =>
            {
                // A new delegate over the same method and instance compares equal, so -= removes
                // the handler added in the constructor.
                webBrowser1.Navigating -= new EventHandler<NavigatingEventArgs>(Browser_Navigating);
                webBrowser1.Navigated -= new EventHandler<System.Windows.Navigation.NavigationEventArgs>(Browser_Navigated);

                webBrowser1.NavigationFailed -= new System.Windows.Navigation.NavigationFailedEventHandler(NavigationFailedHandler);
            });
        }



    }
}
