/*
 * Runs a rotating ad banner inside a phone page, with the Advertising model supplying each ad. The
 * constructor hooks the banner's tap and Loaded events and the application's Deactivated event,
 * and Init must succeed before any ad is shown. After that, each tick of the display timer queues
 * AdShow on the UI thread. AdShow takes the grid the model has buffered and shows it in one of
 * three ways: a video ad goes into a popup, the first image or text ad appears directly, and later
 * ones animate in over the previous grid. Each path restarts the timer and asks the model for the
 * next ad. Model and popup events are re-raised to the host through the public events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.Model;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.Util;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.View;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Input;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.AdPanl;
using System.Diagnostics;
using System.Windows.Resources;
using System.IO.IsolatedStorage;
using System.Net.NetworkInformation;

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.Controller
{
     /// <summary>
     /// Its state is shared between timer ticks, animation callbacks and page events, so showing an
     /// ad depends on the order in which they happen.
     /// </summary>
     class AdController
    {

       /// <summary>
       /// Raised only by forwarding the model's ad-received notification in
       /// advertisement_AdReveiceEvent.
       /// </summary>
       public event AdReveiceHandlerController AdReveiceEvent;

       public event AdFailedHandlerController AdFailedEvent;

       /// <summary>
       /// Raised both when the model reports it and directly by AdShow when the first ad shown is a
       /// video.
       /// </summary>
       public event PresentScreenHandlerController PresentScreenEvent;

       /// <summary>
       /// Raised when a video popup is dismissed and when the model reports a dismissal.
       /// </summary>
       public event DismissScreenHandlerController DismissScreenEvent;

       public event LeaveApplicationHandlerController LeaveApplicationEvent;

       public event ErrorCodeHandlerAdController ErrorCodeEvent;

        //广告在我应用窗体中的spark属性，呈现的容器
        Microsoft.Phone.Controls.PhoneApplicationPage hostPage = null;
        /// <summary>
        /// Created by InitAdvertisement; AdShow, JumpEventHandler and StartLoadAd dereference it,
        /// so Init must have succeeded before any of them runs.
        /// </summary>
        Com.IXRONOR.Ads.WindowsPhone7.SDK.Model.Advertising  advertisement = null;
        /// <summary>
        /// Parent of the ad grids; its Visibility decides whether AdShow goes ahead or just waits
        /// for the next tick.
        /// </summary>
        Com.IXRONOR.Ads.WindowsPhone7.SDK.View.AdControl adAllYesModBannerGrid = null;
        /// <summary>
        /// Stays null until Init; StartShowAdTimer and StopShowAdTimer both check for this.
        /// </summary>
        DispatcherTimer showAdTimer = null;
        /// <summary>
        /// The grid swapped in from the model at the latest show.
        /// </summary>
        Grid currentGrid = null;
        /// <summary>
        /// The grid currently on screen, which the next show replaces and clears.
        /// </summary>
        Grid oldGrid = null;
        /// <summary>
        /// Separates the first Loaded event, which only hooks navigation, from later loads that
        /// must restart rotation.
        /// </summary>
        bool firstLoad = true;
        /// <summary>
        /// /测试展示次数的变量
        /// </summary>
        int count = 0;
        
        /// <summary>
        /// /测试获取不到广告的变量
        /// </summary>
        int countFalse = 0;
        /// <summary>
        /// The controller's own first-show flag, separate from advertisement.firstShow; it decides
        /// whether an image or text ad is shown without animation.
        /// </summary>
        bool firstShow = true;


        /// <summary>
        /// /////////////定义一个外部调用程序
        /// </summary>
        /// <param name="adAllYesModBannerGrid"></param>
        /// <param name="hostPage"></param>
        public AdController(Com.IXRONOR.Ads.WindowsPhone7.SDK.View.AdControl  adAllYesModBannerGrid, Microsoft.Phone.Controls.PhoneApplicationPage hostPage)
        {
            this.adAllYesModBannerGrid = adAllYesModBannerGrid;
            this.hostPage = hostPage;
            // A tap on the banner is handed to the model's Jump.
            this.adAllYesModBannerGrid.MouseLeftButtonDown += new MouseButtonEventHandler(JumpEventHandler);
            this.adAllYesModBannerGrid.Loaded += new RoutedEventHandler(adGridLoaded);
            // NavigationService_Navigated removes this subscription again, and adGridLoaded adds
            // it back on later loads.
            PhoneApplicationService.Current.Deactivated += new EventHandler<DeactivatedEventArgs>(Application_Deactivated);
        }

        /// <summary>
        /// The video panel now open in a popup, kept so that deactivation or navigation can close
        /// it.
        /// </summary>
        FrameworkElement popContent = null;

        /// <summary>
        /// 为何说引起程序的异常和 视频暂停 有关呢？
        /// 因为 它引起程序异常的情况 太巧合了 
        /// 次数很少
        /// 主要是当 视频广告加载时 
        /// 有一个物理的返回键 然后进程 中止
        /// 然后 关闭视频 将我们的 引用 设为Null
        /// 再返回 呈现时 异常被引起。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Closes any open video panel when the app is deactivated and drops the reference, so
            // it is not shown again when the app comes back.
            if (null != popContent)
            {
                (popContent as VideoAdPanl).Close();
                popContent = null;
            }
        }

        /// <summary>
        /// 2012 加入 游戏使用的 视频广告的背景处理问题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void NavigationService_Navigated(object sender, NavigationEventArgs e)
        {
            // Leaving the page closes any open video panel in the same way as deactivation.
            if (null != popContent)
            {
                (popContent as VideoAdPanl).Close();
                popContent = null;
            }
            // Rotation stops on navigation unless the target matches the external address compared
            // here.
            if (!e.Uri.Equals("app://external/"))//添加一个判断 接收 第三方的点击30条弹出的情况
            {
                StopShowAdTimer();
            }
            // Unsubscribes so the handler runs once per page visit; adGridLoaded subscribes again
            // when the control loads.
            this.hostPage.NavigationService.Navigated -= this.NavigationService_Navigated;
            //离开页面时注销应用的静态事件，否则离开的页面和本对象一直不能回收；再次加载时重新注册
            PhoneApplicationService.Current.Deactivated -= Application_Deactivated;
        }

        /// <summary>
        /// /跳转事件的处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void JumpEventHandler(Object sender, MouseButtonEventArgs e)
        {
            // A return value of 0 from Jump stops rotation; any other value leaves the timer
            // running.
            if (0 == advertisement.Jump())
            {
                StopShowAdTimer();
            }
        }

        /// <summary>
        /// 广告控件被加载成功后的处理
        /// </summary>
        private void adGridLoaded(Object sender, RoutedEventArgs e)
        {
            //将我们的事件加入到  导航栏中  
            if (null != this.hostPage.NavigationService)
            {
                // Subscribed on every load, and paired with the unsubscribe in
                // NavigationService_Navigated.
                this.hostPage.NavigationService.Navigated += this.NavigationService_Navigated;
            }

            // The first load does not start the timer. On a later load (after navigation stopped
            // it), the timer restarts and the Deactivated subscription removed on navigation is
            // restored.
            if (!firstLoad)
            {
                StartShowAdTimer();
                PhoneApplicationService.Current.Deactivated += new EventHandler<DeactivatedEventArgs>(Application_Deactivated);
            }
            firstLoad = false;
        }
        /// <summary>
        /// 用户初始化 广告类
        /// </summary>
        /// <param name="userKey"></param>
        /// <param name="cacheFlag"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool Init(string[] userKey,string  cacheFlag,string mode)
        {
            // The timer is created before the model; if either step fails, Init returns false and
            // the later step is skipped.
            if (!InitShowAdTimer())
            {
                return false;
            }
            
            else if (!InitAdvertisement(userKey,cacheFlag,mode, this, hostPage))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// /初始化广告展示间隔时间
        /// </summary>
        /// <returns></returns>
        private bool InitShowAdTimer()
        {
            this.showAdTimer = new DispatcherTimer();
            if (null == this.showAdTimer)
            {
                return false;
            }
            // Every tick calls ShowAdHandler at the interval set in AdConstants.showTimeSpan.
            this.showAdTimer.Interval = AdConstants.showTimeSpan;
            this.showAdTimer.Tick += ShowAdHandler;
            return true;
        }


        /// <summary>
        /// /切换广告，该方法为showAdTimer之Tick事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowAdHandler(Object sender, EventArgs e)
        {
            //UI界面主线成计数点
            hostPage.Dispatcher.BeginInvoke(() =>
                {
                    // Runs through the page's Dispatcher.BeginInvoke, so the show is queued on the
                    // UI thread instead of running inside the tick.
                    AdShow();
                }
            );
        }

        /// <summary>
        /// 开启广告展示间隔时间的定时器
        /// </summary>
        public void StartShowAdTimer()
        {
            // The null check lets navigation and tap handlers call this before Init has created
            // the timer.
            if (null == this.showAdTimer)
            {
                return;
            }
            this.showAdTimer.Start();
        }

        /// <summary>
        /// 当widget即将隐藏时调用,主要用于停止时间计数
        /// </summary>
        public void StopShowAdTimer()
        {
            // The null check makes stopping harmless before Init.
            if (null == this.showAdTimer)
            {
                return;
            }
            this.showAdTimer.Stop();
        }

        /// <summary>
        /// 将Grid对象的静态属性值复位
        /// </summary>
        /// <param name="grid"></param>
        private void GridStatusReset(Grid grid)
        {
            // Returns a recycled grid to full opacity, a 480 by 80 size and zero margin.
            grid.Opacity = 1.0;
            grid.Height = 80.0;
            grid.Width = 480.0;
            grid.Margin = new Thickness(0, 0, 0, 0);
        }

        /// <summary>
        /// 视频广告动画完成后的处理，当前为空
        /// </summary>
        private void AyAnimationCompleteForVideo()
        {
        }

        /// <summary>
        /// 播放一个动画完成后， 清理上一次的对象 进行一些效果上的处理
        /// </summary>
        private void AyAnimationComplete()
        {
                // Runs after an image or text transition. It empties the outgoing grid (text,
                // image sources, children), removes it from the banner, resets it, and then makes
                // the incoming grid the new old grid.
                if (null != oldGrid)
                {
                    if (null != (oldGrid as AdContentGrid).AdText)
                    {
                        (oldGrid as AdContentGrid).AdText = null;
                    }

                    foreach (UIElement ui in oldGrid.Children)
                    {

                        // The exact type comparison means only plain Image children have their
                        // Source cleared.
                        if (ui.GetType() == typeof(Image))
                        {
                            Image img = (Image)ui;
                            img.Source = null;
                            img = null;
                        }
                    }

                    oldGrid.Children.Clear();
                    adAllYesModBannerGrid.Children.Remove(oldGrid);
                    GridStatusReset(oldGrid);
                    oldGrid = currentGrid;
                }
            // The timer restarts only here, after the animation, because AdShow stopped it at the
            // start of the show.
            StartShowAdTimer();
            advertisement.ProducerNextAdvertisement();

        }


        /// <summary>
        ///  定时器结束触发广告的切换 此方法是用来 展示 广告的
        /// </summary>
        public void AdShow()
        {
            //测试展示次数的
            count++;

            // Stopping the timer keeps ticks from overlapping while a show is in progress; every
            // path below starts it again.
            if (showAdTimer.IsEnabled)
            {
                StopShowAdTimer();
            }
            // If the banner is collapsed but not by AdvertisementHideViewHandler, and this is not
            // the model's first show, the show is skipped and retried one interval later.
            if (!advertisement.isSetHide && adAllYesModBannerGrid.Visibility == Visibility.Collapsed && !advertisement.firstShow)
            {
                StartShowAdTimer();
                return;
            }
            // Clearing this means the skip check above can apply from now on.
            advertisement.firstShow = false;
            // No buffered ad means the banner is hidden until a later tick finds one.
            if (advertisement.HasAd)
            {
                advertisement.HasAd = false;
                // The swapped-in grid is added collapsed so it stays hidden until a branch below
                // shows it.
                currentGrid = advertisement.SwapBuffer();
                currentGrid.Visibility = Visibility.Collapsed;
                adAllYesModBannerGrid.Children.Add(currentGrid);

                //视频广告的展示
                if ((currentGrid as AdContentGrid).AdEtity.t.Equals("video"))
                {
                    // A video replaces the old grid at once, without a transition, so the old grid
                    // is emptied and removed here.
                    if (null != oldGrid)
                    {
                        oldGrid.Visibility = Visibility.Collapsed;
                        foreach (UIElement ui in oldGrid.Children)
                        {
                            if (ui.GetType() == typeof(Image))
                            {
                                Image img = (Image)ui;
                                img.Source = null;
                                img = null;
                            }
                        }
                        oldGrid.Children.Clear();
                        adAllYesModBannerGrid.Children.Remove(oldGrid);
                    }
                    oldGrid = currentGrid;

                    // Both branches open the popup in the same way; only the first show raises
                    // PresentScreenEvent, and later shows collapse the banner before the popup
                    // opens. Either way firstShow ends up false, so later image or text ads
                    // animate.
                    if (firstShow)
                    {
                        firstShow = false;
                        if (null != PresentScreenEvent)
                        {
                            PresentScreenEvent();
                        }
                        PopupCotainer pop = new PopupCotainer(hostPage, currentGrid);
                        pop.DismissScreenEvent += pop_DismissScreenEvent;
                        pop.Show(advertisement.VideoAdPanl);
                        // The controller takes the video panel from the model and clears the
                        // model's reference, so it can close the panel on deactivation or
                        // navigation.
                        popContent = advertisement.VideoAdPanl;
                        advertisement.VideoAdPanl = null;
                        adAllYesModBannerGrid.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        adAllYesModBannerGrid.Visibility = Visibility.Collapsed;
                        PopupCotainer pop = new PopupCotainer(hostPage, currentGrid);
                        pop.DismissScreenEvent += pop_DismissScreenEvent;
                        pop.Show(advertisement.VideoAdPanl);
                        popContent = advertisement.VideoAdPanl;
                        advertisement.VideoAdPanl = null;
                        adAllYesModBannerGrid.Visibility = Visibility.Visible;
                    }
                    //相当之重要 必须加入此方法  否则则为 两次广告 同时播出
                    StartShowAdTimer();
                    // Asks the model to prepare the next ad while the video plays.
                    advertisement.ProducerNextAdvertisement();
                }

                //图片和文本广告的展示
                if ((currentGrid as AdContentGrid).AdEtity.t.Equals("img") || (currentGrid as AdContentGrid).AdEtity.t.Equals("txt"))
                {
                    // After the first show, the new grid fades in over the old one. Its text
                    // starts sliding while the old grid's text pauses, and the timer stays stopped
                    // until AyAnimationComplete.
                    if (!firstShow)
                    {
                        System.Diagnostics.Debug.WriteLine("---------IXRONORLog--------展示广告");
                        currentGrid.Visibility = Visibility.Visible;
                        adAllYesModBannerGrid.Visibility = Visibility.Visible;
                        if (null != (currentGrid as AdContentGrid).AdText)
                        {
                            (currentGrid as AdContentGrid).AdText.AdTextSlideStart();
                        }
                        if (null != oldGrid)
                        {
                            if (null != (oldGrid as AdContentGrid).AdText)
                            {
                                (oldGrid as AdContentGrid).AdText.AdTextSlidePase();
                            }
                        }             
                        // The player is given oldGrid even when it is null.
                        AdAnimationPlayer ay = new AdAnimationPlayer(adAllYesModBannerGrid, currentGrid, oldGrid);
                        ay.AyAnimationComplete += AyAnimationComplete;
                        ay.Play(); 
                        
                    }
                    else
                    {
                        // The first image or text ad appears without animation and becomes
                        // oldGrid, so the next show animates from it.
                        oldGrid = currentGrid;
                        firstShow = false;
                        currentGrid.Visibility = Visibility.Visible;
                        adAllYesModBannerGrid.Visibility = Visibility.Visible;
                        if (null != (currentGrid as AdContentGrid).AdText)
                        {
                            (currentGrid as AdContentGrid).AdText.AdTextSlideStart();
                        }
                        StartShowAdTimer();
                        advertisement.ProducerNextAdvertisement();
                    }
                }
            }
            else
            {
                // Hiding sets isSetHide, so the collapsed-banner skip check does not block the
                // next tick's retry.
                AdvertisementHideViewHandler();
                StartShowAdTimer();
            }
        }

        /// <summary>
        /// 初始化Advertisement对象
        /// 
        /// </summary>
        /// <returns></returns>
        private bool InitAdvertisement(string[] userKey, string cacheFlag, string mode, AdController adController,Microsoft.Phone.Controls.PhoneApplicationPage hostPage)
        {
            // The model receives this controller and the page.
            advertisement = new Com.IXRONOR.Ads.WindowsPhone7.SDK.Model.Advertising(adController,hostPage);
            if (null == advertisement)
            {
                return false;
            }
            // These subscriptions pass the model's events on to the host through the handlers
            // below.
            advertisement.LeaveApplicationEvent += LeaveApplicationHandlerAdvertisementHandler;
            advertisement.PresentScreenEvent += advertisement_PresentScreenEvent;
            advertisement.AdReveiceEvent += advertisement_AdReveiceEvent;
            advertisement.AdFailedEvent += advertisement_AdFailedEvent;
            advertisement.DismissScreenEvent += advertisement_DismissScreenEvent;
            if (!advertisement.Init(userKey,cacheFlag,mode))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Re-raises the model's ad-received notification to host subscribers, if there are any.
        /// </summary>
        void advertisement_AdReveiceEvent()
        {
            if (null != this.AdReveiceEvent)
            {
                this.AdReveiceEvent();
            }
        }

        private void LeaveApplicationHandlerAdvertisementHandler() 
        {
            if (null != this.LeaveApplicationEvent)
            {
                this.LeaveApplicationEvent();
            }
        }

        void advertisement_PresentScreenEvent()
        {
            if (null != this.PresentScreenEvent)
            {
                this.PresentScreenEvent();
            }

        }

        /// <summary>
        /// Re-raises the dismissal to the host, then detaches from this popup so the handler runs
        /// only once per popup.
        /// </summary>
        void pop_DismissScreenEvent(PopupCotainer sender) 
        {

            if (null != this.DismissScreenEvent)
            {
                this.DismissScreenEvent();
            }
            sender.DismissScreenEvent -= pop_DismissScreenEvent;
            sender = null;
        }

        void advertisement_DismissScreenEvent()
        {
            if (null != this.DismissScreenEvent)
            {
                this.DismissScreenEvent();
            }
            
        }

        /// <summary>
        /// Passes the model's error code on unchanged.
        /// </summary>
        void advertisement_AdFailedEvent(ErrorCode errorCode)
        {
            if (null != this.AdFailedEvent)
            {
                this.AdFailedEvent(errorCode);
            }
        }
  
        /// <summary>
        /// Setting isSetHide marks the collapse as deliberate for the check in AdShow.
        /// </summary>
        private void AdvertisementHideViewHandler()
        {
            adAllYesModBannerGrid.Visibility = Visibility.Collapsed;
            advertisement.isSetHide = true;
        }

        /// <summary>
        /// 点击3次开启进行广告加载
        /// </summary>
        public void StartLoadAd()
        {
            // Delegates to the model, so it requires a successful Init.
            advertisement.StartLoadAd();
        }

        /// <summary>
        /// 结束广告加载，当前为空
        /// </summary>
        public void EndLoadAd()
        {
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~AdController()
        {
            // A finalizer does not run on the UI thread, so detaching from the banner's events is
            // queued on the page dispatcher, while the Deactivated handler is removed directly.
            if (null != adAllYesModBannerGrid)
            {
                this.hostPage.Dispatcher.BeginInvoke(()
                 =>
                {
                    adAllYesModBannerGrid.MouseLeftButtonDown -= JumpEventHandler;
                    adAllYesModBannerGrid.Loaded -= adGridLoaded;
                });
            }
            PhoneApplicationService.Current.Deactivated -= Application_Deactivated;
        }


    }
}
