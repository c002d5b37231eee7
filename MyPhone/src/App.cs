/*
 * Sets up the application object: it hooks crash and navigation-failure handlers that break into
 * an attached debugger, and creates a transition-capable root frame that becomes the visual root
 * after its first navigation. It also hosts XNA content loading alongside Silverlight pages. The
 * constructor loads components before the phone and XNA setup. The XNA setup publishes a graphics
 * device service, a content manager and a per-frame timer that other code reaches through the
 * current App instance.
 */
namespace MyPhone
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Windows.Navigation;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using Microsoft.Phone.Info;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    public partial class App : Application
    {
        private bool phoneApplicationInitialized = false;
        
        public PhoneApplicationFrame RootFrame { get; private set; }
        public ContentManager Content { get; private set; }
        public GameTimer FrameworkDispatcherTimer { get; private set; }
        public AppServiceProvider Services { get; private set; }

        public App()
        {
            UnhandledException += this.Application_UnhandledException;

            // Loads the XAML part of the class; InitializeXnaApplication below relies on the
            // lifetime objects declared there.
            InitializeComponent();

            InitializePhoneApplication();
            InitializeXnaApplication();

            if (Debugger.IsAttached)
            {
                // Keeps the phone from locking the screen and suspending the app while a debugger
                // is attached.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {}

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {}

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {}

        private void Application_Closing(object sender, ClosingEventArgs e)
        {}

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        private void InitializePhoneApplication()
        {
            // The guard makes a second call a no-op, so the frame and its handlers are created
            // only once.
            if (phoneApplicationInitialized)
                return;


            // The frame is not shown yet; RootVisual is set only once its first navigation
            // completes, so the first page is ready before anything is displayed.
            RootFrame = new TransitionFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Unsubscribes so the root visual is assigned on the first navigation only.
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        private void InitializeXnaApplication()
        {
            Services = new AppServiceProvider();

            // Registers any lifetime object that provides a graphics device, so the ContentManager
            // created next can reach the device when loading textures.
            foreach (var obj in ApplicationLifetimeObjects)
            {
                if (obj is IGraphicsDeviceService)
                    Services.AddService(typeof(IGraphicsDeviceService), obj);
            }

            Content = new ContentManager(Services, "Content");
            // XNA's FrameworkDispatcher must be pumped regularly when no Game loop runs; this
            // timer calls Update once per frame.
            FrameworkDispatcherTimer = new GameTimer();
            FrameworkDispatcherTimer.FrameAction += FrameworkDispatcherFrameAction;
            FrameworkDispatcherTimer.Start();
        }

        void FrameworkDispatcherFrameAction(object sender, EventArgs e)
        {
            FrameworkDispatcher.Update();
        }
    }
}
