/*
 * Plays one live station, picked by the key in App.RadioID, and shows its schedule for the day.
 * Navigating here fills the title, cover and volume, posts a schedule request, and starts a
 * GetPlayInfoThread worker. Tapping play spawns bufferAndPlay, which connects an MMSAudioStream,
 * waits briefly, and then hands the stream to the MediaElement on the UI thread. isTerimated and
 * isStartConnect let navigation away cut short a connect that is still in progress. MediaElement
 * state changes, not the button itself, set isPlaying and keep the screen awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;
using Newtonsoft.Json.Linq;

namespace QuaviVio
{
    public partial class Radio : PhoneApplicationPage
    {
        /// <summary>
        /// Keys match the values App.RadioID must hold and also name the cover images under Images.
        /// </summary>
        private Dictionary<string, RadioInfo> radioNames = new Dictionary<string, RadioInfo>();
        /// <summary>
        /// Filled by the schedule response and read by getCurrentProgram. Both run on the UI thread
        /// through the Dispatcher.
        /// </summary>
        private List<RadioProgram> programs = new List<RadioProgram>();
        /// <summary>
        /// -1 means nothing has been shown yet. An empty schedule also yields -1 in
        /// getCurrentProgram, so the labels stay untouched until entries arrive.
        /// </summary>
        private int oldProgramIndex = -1;

        // Microsoft progress indicator
        private ProgressIndicator pi;
        /// <summary>
        /// A new stream is made for each play attempt and disconnected on stop or on navigating
        /// away.
        /// </summary>
        private MMSAudioStream mas;
        /// <summary>
        /// Set true only when the MediaElement reports Playing, and cleared on stop, on Closed and
        /// on navigation.
        /// </summary>
        private bool isPlaying;
        /// <summary>
        /// Written under lock by OnNavigatedFrom while a connect runs. The buffering loop polls it,
        /// and the worker's UI callback clears it afterwards.
        /// </summary>
        private bool isTerimated;
        /// <summary>
        /// True from the confirmed play tap until the worker's UI callback finishes. It tells
        /// OnNavigatedFrom whether there is a connect to abort.
        /// </summary>
        private bool isStartConnect;
        /// <summary>
        /// A running total for this page instance, touched only inside Dispatcher callbacks.
        /// </summary>
        private long receivedBytes;
        private string radioID;
        private GetPlayInfoThread getPlayInfoThread;

        public Radio()
        {
            InitializeComponent();

            // All play/stop code uses this reference, so the play button must stay first in the
            // ApplicationBar.
            appbarPlayButton = ApplicationBar.Buttons[0] as ApplicationBarIconButton;

            // Builds the ad control with zero margins and adds it to row 1 of LayoutRoot, aligned
            // to the bottom.
            String adUnitID = "YOUR_AD_UNIT_ID";
            Thickness adMargin = new Thickness();
            adMargin.Left = 0;
            adMargin.Top = 0;
            adMargin.Right = 0;
            adMargin.Bottom = 0;
            var adControl = new Com.IXRONOR.Ads.WindowsPhone7.SDK.View.AdControl(this);
            adControl.VerticalAlignment = VerticalAlignment.Bottom;
            adControl.InitAd(adMargin, adUnitID, "0");
            Grid.SetRow(adControl, 1);
            LayoutRoot.Children.Add(adControl);
            adControl.LoadAd();


            // The four strings feed getFreq, getDescription and getRID, which give the page title,
            // the info text and the schedule request id.
            radioNames["fm1069"] = new RadioInfo("FM 106.9", "4", "南京新闻广播", "741");
            radioNames["am1008"] = new RadioInfo("AM 1008", "3", "南京新闻综合广播", "742");
            radioNames["am1170"] = new RadioInfo("AM 1170", "2", "南京城市管理广播", "743");
            radioNames["fm1024"] = new RadioInfo("FM 102.4", "5", "南京交通广播", "744");
            radioNames["fm981"] = new RadioInfo("FM 98.1", "6", "南京私家车广播", "745");
            radioNames["am900"] = new RadioInfo("AM 900", "7", "南京经济广播", "747");
            radioNames["fm1058"] = new RadioInfo("FM 105.8", "8", "南京音乐广播", "748");
            radioNames["fm1043"] = new RadioInfo("FM 104.3", "1", "南京体育广播", "750");

           
            // Indeterminate, and shown only while a connection or buffering is under way.
            pi = new ProgressIndicator();
            pi.IsIndeterminate = true;
            pi.IsVisible = false;
            SystemTray.SetProgressIndicator(this, pi);
            receivedBytes = 0;
            textBlockNetTraffic.Text = "网络流量: 0.000 MB";
            // Read once, so later changes to App.RadioID are not seen by this page instance.
            radioID = (Application.Current as App).RadioID;
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            if (getPlayInfoThread != null)
            {
                getPlayInfoThread.Canecel();
            }

            // This saved volume is what OnNavigatedTo restores next time.
            IsolatedStorageSettings.ApplicationSettings["Volume"] = slider_volume.Value;
            IsolatedStorageSettings.ApplicationSettings.Save();

            // Undoes the idle-detection disable that starting playback applies, so the screen may
            // lock again.
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
            pi.IsVisible = false;

            // The flag is raised only while a connect is running. The worker then abandons
            // buffering within about 100 ms and resets the flag itself.
            if (isStartConnect == true)
            {
                lock (this)
                {
                    isTerimated = true;
                }
            }

            isPlaying = false;
            changeAppbarPlayButton(isPlaying);
            mediaElement.Stop();
            mediaElement.Source = null;
            if (mas != null) mas.Disconnect();
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // radioID must be a key of radioNames, or the indexer throws KeyNotFoundException.
            PageTitle.Text = radioNames[radioID].getFreq();
            textBlockInfo.Text = radioNames[radioID].getDescription();
            double volume;
            // The first run has no saved value, so full volume (1) is used.
            if (!IsolatedStorageSettings.ApplicationSettings.TryGetValue("Volume", out volume))
            {
                mediaElement.Volume = 1;
            }
            else
            {
                mediaElement.Volume = volume;
            }
            // Setting the slider raises ValueChanged, which also picks the matching speaker icon.
            slider_volume.Value = mediaElement.Volume;

            // For example, key fm1069 loads Images/fm1069.jpg from the app's resources.
            Uri uriSource = new Uri(String.Format("Images/{0}.jpg", radioID), UriKind.Relative);

            System.Windows.Resources.StreamResourceInfo sr = Application.GetResourceStream(uriSource);
            BitmapImage bimg = new BitmapImage();
            bimg.SetSource(sr.Stream);
            sr.Stream.Close();
            imageCover.Source = bimg;

            isPlaying = false;
            changeAppbarPlayButton(isPlaying);

            pi.IsVisible = false;

            // Clearing the schedule and resetting the index makes a return to the page rebuild the
            // schedule and redraw once new entries arrive.
            programs.Clear();
            oldProgramIndex = -1;
            if (programs.Count == 0)
            {
                getPlayList(radioNames[radioID].getRID());
            }

            // A fresh helper is made on each visit; OnNavigatedFrom cancels the one stored here.
            getPlayInfoThread = new GetPlayInfoThread(this);
            Thread thd = new Thread(new ThreadStart(getPlayInfoThread.getPlayInfo));
            thd.Start();
        }

        /// <summary>
        /// Raised on the stream's thread, so the total and the text are updated only inside a
        /// Dispatcher callback.
        /// </summary>
        private void OnNetTrafficChanged(object sender, NetTrafficEventArgs e)
        {
            // Code from the event publisher, executing in a particular context
            this.Dispatcher.BeginInvoke(() =>
            {
                receivedBytes += e.bytes;
                double displayBytes = receivedBytes;
                // Dividing by 1.048576e6 converts bytes to mebibytes, for example 3,145,728 bytes
                // gives 3.000 MB.
                displayBytes /= 1.048576e6;
                textBlockNetTraffic.Text = String.Format("网络流量: {0:N3} MB", displayBytes);
            });
        }

        private void bufferAndPlay()
        {
            mas = new MMSAudioStream();
            mas.NetTraffic += new EventHandler<NetTrafficEventArgs>(OnNetTrafficChanged);
            // This blocks the worker thread until the connection attempt ends. The station key
            // doubles as the media name, and 1755 is the port.
            if (mas.Connect("live.njgb.com", radioID, 1755))
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    pi.Text = "正在缓冲数据...";
                });
                bool isOK = true;
                // Waits up to 25 × 100 ms = 2.5 s to let data buffer. It checks isTerimated under
                // the lock each round so navigation away can stop it.
                for (byte i = 0; i < 25; i++)
                {
                    lock (this)
                    {
                        if (isTerimated == true)
                        {
                            isOK = false;
                            break;
                        }
                    }
                    Thread.Sleep(100);
                }

                // Back on the UI thread. The stream is attached only if buffering was not aborted,
                // but the button and both flags are reset either way.
                this.Dispatcher.BeginInvoke(() =>
                {
                    if (isOK)
                    {
                        PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
                        mediaElement.SetSource(mas);
                    }
                    pi.IsVisible = false;
                    appbarPlayButton.IsEnabled = true;
                    lock (this)
                    {
                        isTerimated = false;
                    }
                    isStartConnect = false;
                });
            }
            else
            {
                // Connection failed. The network message appears only when the attempt was not
                // aborted by navigating away.
                this.Dispatcher.BeginInvoke(() =>
                {
                    isPlaying = false;
                    changeAppbarPlayButton(isPlaying);
                    pi.IsVisible = false;
                    pi.Text = "正在连接服务器...";
                    appbarPlayButton.IsEnabled = true;
                    if (isTerimated == false)
                    {
                        MessageBox.Show("请检查网络连接状况，并重新点击播放按钮。", "网络故障", System.Windows.MessageBoxButton.OK);
                    }
                    lock (this)
                    {
                        isTerimated = false;
                    }
                    isStartConnect = false;
                });
            }
        }

        private void getPlayList(string rid)
        {
            // The schedule service is called by POSTing rid=<id> as a form body.
            const string PROGRAM_URL = "http://radio.weibo.com/ajax_getprogram.php?rnd=";
            WebClient client = new WebClient();
            client.UploadStringCompleted += OnWebClientUploadStringCompleted;
            client.Headers["Referer"] = "http://radio.weibo.com";
            client.Headers["Content-Type"] = "application/x-www-form-urlencoded";
            client.Encoding = System.Text.Encoding.UTF8;

            Random rnd = new Random();
            // Appending a random number makes each request URL distinct.
            string url = PROGRAM_URL + rnd.Next().ToString();

            System.Text.StringBuilder parameters = new System.Text.StringBuilder();
            parameters.AppendFormat("{0}={1}", "rid", HttpUtility.UrlEncode(rid));
            // UrlEncode leaves the body ASCII, so its character count equals its byte count, for
            // example rid=741 gives 7.
            client.Headers[HttpRequestHeader.ContentLength] = parameters.Length.ToString();
            client.UploadStringAsync(new Uri(url), "POST", parameters.ToString());
        }

        /// <summary>
        /// Only successful, uncancelled responses are used. Parsing and list updates happen on the
        /// UI thread, where getCurrentProgram also reads the list.
        /// </summary>
        void OnWebClientUploadStringCompleted(object sender, UploadStringCompletedEventArgs args)
        {
            if (args.Cancelled == false && args.Error == null)
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    string result = args.Result;
                    try
                    {
                        JObject o = JObject.Parse(result);

                        string code = (string)o["code"];
                        // Any other code leaves the schedule empty.
                        if (code == "A00006") // 说明接受到了节目表
                        {
                            JEnumerable<JToken> children = o["data"].Children();
                            // Each entry's begin and end times are joined with today's date string
                            // and parsed with the current culture. A parse or JSON error is
                            // swallowed and leaves the entries added so far.
                            string today = DateTime.Now.ToShortDateString();
                            foreach (var item in children)
                            {
                                string beg = today + " " + item["begintime"];
                                string end = today + " " + item["endtime"];
                                programs.Add(new RadioProgram(Convert.ToDateTime(beg), Convert.ToDateTime(end), (string)item["program_name"]));
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Safe to call from any thread, because all work is queued to the Dispatcher.
        /// </summary>
        public void getCurrentProgram()
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                DateTime now = DateTime.Now;
                int index = -1;
                // Finds the first entry with start < now ≤ end. For example, with entries
                // 08:00–09:00 and 09:00–10:00 at 09:30, the loop breaks at index 1. If nothing
                // matches, the loop finishes on the last entry.
                foreach (RadioProgram program in programs)
                {
                    index++;
                    if (now > program.getStartTime() && now <= program.getEndTime())
                    {
                        break;
                    }
                }

                // The UI is redrawn only when the current entry changes, so repeated calls in the
                // same slot do nothing.
                if (index != oldProgramIndex)
                {
                    oldProgramIndex = index;
                    RadioProgram program = programs[index];

                    textBlockTime.Text = String.Format("{0:HH:mm-}", program.getStartTime()) + String.Format("{0:HH:mm }", program.getEndTime()) + "正在播出";
                    textBlockProgram.Text = program.getTitle();

                    listBoxPlayList.Items.Clear();
                    // The list shows only the entries after the current one, for example index 1
                    // of three shows just entry 2.
                    for (int i = index + 1; i < programs.Count; i++)
                    {
                        program = programs[i];
                        listBoxPlayList.Items.Add(String.Format("{0:HH:mm-}", program.getStartTime()) + String.Format("{0:HH:mm}", program.getEndTime()) + "\t" + program.getTitle());
                    }
                }
            });
        }


        /// <summary>
        /// Toggles playback. Stop acts at once. Start needs confirmation, then disables the button
        /// until bufferAndPlay's callback or a MediaElement state change enables it again.
        /// </summary>
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            if (isPlaying == true) // Stop
            {
                // isPlaying is cleared before the Closed state arrives, so
                // mediaElement_CurrentStateChanged shows no network warning for a user stop.
                if(mas!=null) mas.Disconnect();
                mediaElement.Stop();
                mediaElement.Source = null;
                isPlaying = false;
                changeAppbarPlayButton(isPlaying);

                return;
            }

            MessageBoxResult msgResult = MessageBox.Show("在线广播播放时将消耗较多网络流量，并阻止屏幕关闭，是否继续?", "提示", MessageBoxButton.OKCancel);
            if (msgResult == MessageBoxResult.OK)
            {
                isStartConnect = true;
                pi.Text = "正在连接服务器...";
                pi.IsVisible = true;
                appbarPlayButton.IsEnabled = false;

                Thread thread = new Thread(new ThreadStart(bufferAndPlay));
                thread.Start();
            }
        }

        private void changeAppbarPlayButton(bool isPlay)
        { 
            if (isPlay == true)
            {
                appbarPlayButton.IconUri = new Uri("/Images/appbar.pause.png", UriKind.Relative);
                appbarPlayButton.Text = "停止";
            }
            else
            {
                appbarPlayButton.IconUri = new Uri("/Images/appbar.play.png", UriKind.Relative);
                appbarPlayButton.Text = "播放";
            }
        }

        private void changeVolumeIcon(double v)
        { 
            // v runs from 0 to 1, so v·8/3 truncates to 0, 1 or 2, for example 0.5 gives 1.33,
            // which becomes 1, and 1.0 gives 2.66, which becomes 2.
            int icon_number = (int)(v * 8 / 3);
            Color color = (Color)Application.Current.Resources["PhoneForegroundColor"];
            Uri uriSource;
            // A white foreground theme uses the plain icons; any other foreground uses the _black
            // variants.
            if (color.ToString() == "#FFFFFFFF")
            {
                uriSource = new Uri(String.Format("Images/speaker.{0}.png", icon_number), UriKind.Relative);
            }
            else
            {
                uriSource = new Uri(String.Format("Images/speaker.{0}_black.png", icon_number), UriKind.Relative);
            }
            System.Windows.Resources.StreamResourceInfo sr = Application.GetResourceStream(uriSource);
            BitmapImage bimg = new BitmapImage();
            bimg.SetSource(sr.Stream);
            sr.Stream.Close();
            imageSpeaker.Source = bimg;
        }

        private void slider_volume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // ValueChanged can fire during InitializeComponent, before later named elements are
            // assigned.
            if (mediaElement != null)
            {
                mediaElement.Volume = slider_volume.Value;
                changeVolumeIcon(slider_volume.Value);
            }
        }

        /// <summary>
        /// Only Closed and Playing are handled; buffering and the other states leave the UI as it
        /// is.
        /// </summary>
        private void mediaElement_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            switch (mediaElement.CurrentState)
            { 
                case System.Windows.Media.MediaElementState.Closed:
                    {
                        appbarPlayButton.IsEnabled = true;
                        // The old value is captured so the warning appears only when playback
                        // ended without a user stop.
                        bool playing = isPlaying;
                        isPlaying = false;
                        changeAppbarPlayButton(isPlaying);
                        PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
                        if (playing)
                            MessageBox.Show("网络不稳定，请尽量使用WiFi网络，然后重新点击播放按钮。", "提示", MessageBoxButton.OK);
                        break;
                    }

                case System.Windows.Media.MediaElementState.Playing:
                    {
                        appbarPlayButton.IsEnabled = true;
                        isPlaying = true;
                        changeAppbarPlayButton(isPlaying);
                        // Keeps the screen from locking while audio plays; the Closed case and
                        // OnNavigatedFrom undo this.
                        PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
                        break;
                    }
            }
        }
    }
}
