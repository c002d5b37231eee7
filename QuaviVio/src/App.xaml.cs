/*
 * Keeps one piece of app-wide state, the selected station key in RadioID, and carries it across
 * deactivation through the PhoneApplicationService state dictionary, reading it back on
 * reactivation. It also wires the startup frame and the debugger-only failure hooks. The root
 * frame is created at construction but becomes RootVisual only after the first navigation
 * completes.
 */
using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;

namespace QuaviVio
{
    public partial class App : Application
    {
        /// <summary>
        /// Radio reads this once, in its constructor, and uses it as a key into its station table.
        /// It must therefore hold a valid station key before that page is built.
        /// </summary>
        public string RadioID { get; set; }
        /// <summary>
        /// 提供对电话应用程序的根框架的轻松访问。
        /// </summary>
        /// <returns>电话应用程序的根框架。</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public App()
        {
            // This is a literal string, not a null reference, so readers never get null before a
            // station is chosen.
            RadioID = "null";

            // 全局异常处理程序。
            UnhandledException += Application_UnhandledException;

            // 标准 Silverlight 初始化
            InitializeComponent();

            // 特定于电话的初始化
            InitializePhoneApplication();

            // 显示当前图形分析信息时显示
            // 呈现帧速率计数器。
            if (Debugger.IsAttached)
            {
                // 原先当前应用程序正在调试，启用帧速率计数器显示。
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
            }
        }

        // 应用程序启动时的代码(例如，从"开始"菜单)
        // 此代码在重新激活应用程序时不会执行
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        // 应用程序激活时的代码(已切换到前台)
        // 此代码在应用程序第一次启动时不会执行。
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // The value is restored only when the key is present, so a reactivation with no saved
            // state keeps the current value.
            PhoneApplicationService service = PhoneApplicationService.Current;
            if (service.State.ContainsKey("RadioID"))
            {
                // The cast matches what Application_Deactivated stores, which is always a string.
                RadioID = (String)service.State["RadioID"];
            }
        }

        // 应用程序停用时的代码(已切换到后台)
        // 此代码在应用程序关闭时不会执行
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // 文件已保存，请将任何应用程序状态保存到 PhoneApplicationService 状态字典:
            PhoneApplicationService service = PhoneApplicationService.Current;
            // Each deactivation overwrites the entry, so reactivation sees the most recent
            // selection.
            service.State["RadioID"] = RadioID;
        }

        // 应用程序关闭时的代码(例如，用户点击“后退”)
        // 此代码在停用应用程序时不会执行
        private void Application_Closing(object sender, ClosingEventArgs e)
        {

        }

        // 导航失败时的代码
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Without a debugger attached, the failure is only observed; nothing here recovers the
            // navigation.
            if (Debugger.IsAttached)
            {
                // 导航已失败；强行进入调试器
                Debugger.Break();
            }
        }

        // 出现未处理的异常时的代码
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // e.Handled is never set, so outside the debugger the exception keeps the runtime's
            // default unhandled behaviour.
            if (Debugger.IsAttached)
            {
                // 出现未处理的异常；强行进入调试器
                Debugger.Break();
            }
        }

        #region 特定于电话的初始化

        // 避免双重初始化
        private bool phoneApplicationInitialized = false;

        // 请勿向此方法中添加任何其他代码
        private void InitializePhoneApplication()
        {
            // A second call would create a new frame and attach the handlers twice.
            if (phoneApplicationInitialized)
                return;

            // 创建框架但先不将它设置为 RootVisual；这使启动屏幕保持活动状态，
            // 直到准备呈现应用程序。
            RootFrame = new PhoneApplicationFrame();
            // The handler removes itself after its first run, so RootVisual is assigned exactly
            // once, on the first completed navigation.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // 处理导航故障
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // 确保我们不会再次初始化
            phoneApplicationInitialized = true;
        }

        // 请勿向此方法中添加任何其他代码
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // 将根视觉效果设置为允许应用程序呈现
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // 删除此处理程序，因为不再需要它
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
