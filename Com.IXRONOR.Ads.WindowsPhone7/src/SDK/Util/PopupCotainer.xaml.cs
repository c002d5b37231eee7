/*
 * Shows content full screen in a Popup and ties closing to the host page's back key. Show adds the
 * content, hooks BackKeyPress and opens the popup. Close, called directly or through the back key,
 * undoes these steps and then raises DismissScreenEvent with itself as sender. The popup field
 * doubles as the open flag, so a second Close returns at once and raises no event.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Phone.Controls;

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.Util
{
    internal delegate void DismissScreenHandlerAdvertisement(PopupCotainer sender);

    /// <summary>
    /// 弹出容器：全屏显示广告详情页或视频，返回键关闭
    /// </summary>
    internal partial class PopupCotainer : UserControl
    {
        public event DismissScreenHandlerAdvertisement DismissScreenEvent;

        PhoneApplicationPage hostPage = null;
        Popup popup = null;

        //owner 为广告的Grid或AdController
        public PopupCotainer(PhoneApplicationPage hostPage, object owner)
        {
            InitializeComponent();
            this.hostPage = hostPage;
        }

        /// <summary>弹出显示内容</summary>
        public void Show(FrameworkElement content)
        {
            ContentPanel.Children.Add(content);
            hostPage.BackKeyPress += hostPage_BackKeyPress;
            popup = new Popup();
            popup.Child = this;
            popup.IsOpen = true;
        }

        /// <summary>关闭弹出窗口</summary>
        public void Close()
        {
            if (null == popup)
            {
                return;
            }
            hostPage.BackKeyPress -= hostPage_BackKeyPress;
            popup.IsOpen = false;
            popup.Child = null;
            popup = null;
            ContentPanel.Children.Clear();
            if (null != DismissScreenEvent)
            {
                DismissScreenEvent(this);
            }
        }

        void hostPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            // Cancelling stops the back press from navigating the page away, so the press only
            // closes the popup.
            e.Cancel = true;
            Close();
        }
    }
}
