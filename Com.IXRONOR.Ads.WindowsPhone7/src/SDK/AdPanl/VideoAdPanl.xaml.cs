/*
 * Holds an ad video in a user control: the constructor copies the given stream into memory and
 * hands it to the media element, and Close stops playback before calling CloseMeAsPopup.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.Util;

namespace Com.IXRONOR.Ads.WindowsPhone7.SDK.AdPanl
{
    //视频广告播放面板

    public partial class VideoAdPanl : UserControl
    {
        MemoryStream videoStream = null;

        public VideoAdPanl(Stream stream)
        {
            InitializeComponent();
            //调用者随后关闭文件流，所以先复制
            videoStream = new MemoryStream();
            stream.CopyTo(videoStream);
            // CopyTo leaves the position at the end, so rewind before the player reads.
            videoStream.Position = 0;
            mediaElement.SetSource(videoStream);
        }

        /// <summary>停止播放并关闭弹出窗口</summary>
        public void Close()
        {
            mediaElement.Stop();
            this.CloseMeAsPopup();
        }
    }
}
