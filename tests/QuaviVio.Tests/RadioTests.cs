/*
 * Drives the QuaviVio radio app against the NjRadio server, whose Log records entries such as
 * play, close and refuse. xUnit makes a new instance for each test, so the constructor starts the
 * servers, clears the log and starts the app, and Dispose undoes the page and the stored volume.
 * The tests cover the station buttons, the station page, playing and stopping with the data
 * question answered through PhoneHost.Answers, server loss, SyncSocket and MMSAudioStream used
 * directly, the volume kept across visits, the schedule, rating and the ad control.
 */
using System;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Com.IXRONOR.Ads.WindowsPhone7.SDK.View;
using Microsoft.Phone;
using Microsoft.Phone.Tasks;
using Servers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuaviVio.Tests
{
    public class RadioTests : IDisposable
    {
        public RadioTests()
        {
            ServerHost.Start();
            NjRadio.Log.Clear();
            PhoneHost.Start(typeof(App));
        }

        // Leaves the page (it stops playing and stores the volume), then forgets the stored volume.
        public void Dispose()
        {
            if (PhoneHost.Page is Radio) PhoneHost.Back();
            IsolatedStorageSettings.ApplicationSettings.Remove("Volume");
            IsolatedStorageSettings.ApplicationSettings.Save();
        }

        static string Text(string name) { return ((TextBlock)PhoneHost.Find(name)).Text; }
        static MediaElement Media { get { return (MediaElement)PhoneHost.Find("mediaElement"); } }
        /// <summary>
        /// Parses the second space-separated word of the traffic text in the current culture; a
        /// word that is not a number throws FormatException.
        /// </summary>
        static double Traffic { get { return double.Parse(Text("textBlockNetTraffic").Split(' ')[1], CultureInfo.CurrentCulture); } }

        [Fact]
        public void MainPageShowsTheEightStationsAndATapOpensThatStation()
        {
            var buttons = ((Panel)PhoneHost.Find("RadioImageButtons")).Children.Cast<ImageButton>().ToList();
            // Each button's Content is its station code, the same name the taps use.
            Assert.Equal(new[] { "fm1069", "am1008", "am1170", "fm1024", "fm981", "am900", "fm1058", "fm1043" }, buttons.Select(b => (string)b.Content));
            Assert.All(buttons, b => Assert.NotNull(b.ImageSource));
            PhoneHost.Tap("am900");
            Assert.IsType<Radio>(PhoneHost.Page);
            Assert.Equal("AM 900", Text("PageTitle"));
        }

        [Fact]
        public void RadioPageShowsFrequencyDescriptionAndCover()
        {
            PhoneHost.Tap("fm1024");
            Assert.Equal("FM 102.4", Text("PageTitle"));
            Assert.Equal("南京交通广播", Text("textBlockInfo"));
            // The cover path is "Images/" plus the station code plus ".jpg".
            Assert.Equal("Images/fm1024.jpg", ((Image)PhoneHost.Find("imageCover")).Source.ToString());
        }

        [Fact]
        public void PlayAsksThenConnectsBuffersAndPlaysUntilStop()
        {
            PhoneHost.Tap("fm1069");
            // OK is queued before tapping, so the question that Play asks is answered with it.
            PhoneHost.Answers.Enqueue(MessageBoxResult.OK);
            PhoneHost.Tap("播放");
            Assert.True(PhoneHost.PumpUntil(() => Media.CurrentState == MediaElementState.Playing, 10));
            Assert.Contains("play fm1069", NjRadio.Log);
            // Up to 10 s are allowed for Playing, then more than five samples have to play and the
            // traffic figure has to grow.
            Assert.True(PhoneHost.PumpUntil(() => Media.SamplesPlayed > 5, 3));
            double before = Traffic;
            Assert.True(PhoneHost.PumpUntil(() => Traffic > before, 3));
            // Single throws unless exactly one button now carries the stop text, so Play has been
            // relabelled.
            Assert.NotNull(PhoneHost.Page.ApplicationBar.Buttons.Cast<Microsoft.Phone.Shell.ApplicationBarIconButton>().Single(b => b.Text == "停止"));
            PhoneHost.Tap("停止");
            // Stop has to log close on the server and close the media, and the first button
            // returns to play.
            Assert.True(PhoneHost.PumpUntil(() => NjRadio.Log.Contains("close") && Media.CurrentState == MediaElementState.Closed, 3));
            Assert.Equal("播放", ((Microsoft.Phone.Shell.ApplicationBarIconButton)PhoneHost.Page.ApplicationBar.Buttons[0]).Text);
        }

        [Fact]
        public void CancelOnTheDataQuestionConnectsNothing()
        {
            PhoneHost.Tap("fm1069");
            PhoneHost.Answers.Enqueue(MessageBoxResult.Cancel);
            PhoneHost.Tap("播放");
            PhoneHost.Pump(1);
            // After Cancel the server logged nothing, the media stays closed and Play stays
            // enabled.
            Assert.Empty(NjRadio.Log);
            Assert.Equal(MediaElementState.Closed, Media.CurrentState);
            Assert.True(((Microsoft.Phone.Shell.ApplicationBarIconButton)PhoneHost.Page.ApplicationBar.Buttons[0]).IsEnabled);
        }

        [Fact]
        public void WithNoServerThePageSaysNetworkFault()
        {
            string said = null;
            Action<string> listen = s => said = s;
            PhoneHost.Said += listen;
            // Stopping the server makes the play attempt fail; the finally block starts it again
            // for later tests.
            NjRadio.Stop();
            try
            {
                PhoneHost.Tap("fm981");
                PhoneHost.Answers.Enqueue(MessageBoxResult.OK);
                PhoneHost.Tap("播放");
                Assert.True(PhoneHost.PumpUntil(() => said != null && said.Contains("网络故障"), 8));
                Assert.True(((Microsoft.Phone.Shell.ApplicationBarIconButton)PhoneHost.Page.ApplicationBar.Buttons[0]).IsEnabled);
            }
            finally
            {
                PhoneHost.Said -= listen;
                NjRadio.Start();
            }
        }

        [Fact]
        public void AStationTheServerDoesNotKnowIsRefused()
        {
            // Connecting to a station the server does not know returns false and is logged as
            // refuse.
            Assert.False(new MMSAudioStream().Connect("live.njgb.com", "fm0000", 1755));
            Assert.Contains("refuse fm0000", NjRadio.Log);
        }

        [Fact]
        public void AnotherSocketsConnectDoesNotEndAWaitingReceive()
        {
            var waiting = new SyncSocket();
            Assert.True(waiting.EstablishTCPConnection("live.njgb.com", 1755));
            var receive = Task.Run(() => waiting.Receive(new byte[1024]));
            Thread.Sleep(300);
            var other = new SyncSocket();
            Assert.True(other.EstablishTCPConnection("live.njgb.com", 1755));
            // One socket blocks in Receive while another connects; Wait(500) must time out, so the
            // other connect did not end it.
            Assert.False(receive.Wait(500));
            waiting.Close();
            other.Close();
            // Closing the waiting socket ends its Receive with -1.
            Assert.Equal(-1, receive.Result);
        }

        [Fact]
        public void AReceiveThatTimesOutFailsAndLeavesTheBufferAlone()
        {
            var socket = new SyncSocket();
            Assert.True(socket.EstablishTCPConnection("live.njgb.com", 1755));
            socket.setTimeout(300);
            byte[] reply = new byte[1024];
            // With a 300 ms timeout the Receive returns -1 after no reply.
            Assert.Equal(-1, socket.Receive(reply));
            socket.Send(new InitCommand(0).toArray());
            Thread.Sleep(500);
            // A command is sent after the timeout, and the buffer from the timed-out Receive must
            // still hold only zeros 500 ms later.
            Assert.All(reply, b => Assert.Equal(0, b));
            socket.Close();
        }

        [Fact]
        public void WithNoServerTheSocketNeitherConnectsNorSends()
        {
            NjRadio.Stop();
            try
            {
                var socket = new SyncSocket();
                Assert.False(socket.EstablishTCPConnection("live.njgb.com", 1755));
                // With no server both the connect and the send return false.
                Assert.False(socket.Send(new InitCommand(0).toArray()));
            }
            finally
            {
                NjRadio.Start();
            }
        }

        [Fact]
        public void VolumeSetsIconAndIsBackOnTheNextVisitAndStart()
        {
            PhoneHost.Tap("fm1058");
            Assert.Equal("Images/speaker.2.png", ((Image)PhoneHost.Find("imageSpeaker")).Source.ToString());
            PhoneHost.Select("slider_volume", 0.3);
            Assert.Equal(0.3, Media.Volume);
            // The icon starts at speaker.2; a volume of 0.3 sets the media volume and switches the
            // icon to speaker.0.
            Assert.Equal("Images/speaker.0.png", ((Image)PhoneHost.Find("imageSpeaker")).Source.ToString());
            PhoneHost.Back();
            // Leaving the page stores the volume as a double under "Volume".
            Assert.Equal(0.3, (double)IsolatedStorageSettings.ApplicationSettings["Volume"]);
            PhoneHost.Tap("fm1043");
            Assert.Equal(0.3, ((Slider)PhoneHost.Find("slider_volume")).Value);
            PhoneHost.Back();
            PhoneHost.Start(typeof(App));
            PhoneHost.Tap("am1008");
            // After a restart the stored 0.3 is applied to another station's media.
            Assert.Equal(0.3, Media.Volume);
        }

        [Fact]
        public void ScheduleShowsTheProgrammeOnAirAndTheLaterOnes()
        {
            PhoneHost.Tap("am1170");
            Assert.True(PhoneHost.PumpUntil(() => Text("textBlockTime") != "", 5));
            var day = NjRadio.Schedule("743");
            string now = DateTime.Now.ToString("HH:mm");
            // Times compare as "HH:mm" text because zero-padded 24-hour strings sort ordinally in
            // time order. At "14:05", a slot from "14:00" to "15:00" matches, since "14:00" <=
            // "14:05" < "15:00".
            int on = day.FindIndex(p => string.CompareOrdinal(p[0], now) <= 0 && string.CompareOrdinal(now, p[1]) < 0);
            // When no slot contains the current time, the last one is expected to be on air.
            if (on < 0) on = day.Count - 1;
            Assert.Equal(day[on][0] + "-" + day[on][1] + " 正在播出", Text("textBlockTime"));
            Assert.Equal(day[on][2], Text("textBlockProgram"));
            // The playlist lists only the later slots, each as "start-end", a tab, then the name.
            Assert.Equal(day.Skip(on + 1).Select(p => p[0] + "-" + p[1] + "\t" + p[2]), ((ListBox)PhoneHost.Find("listBoxPlayList")).Items.Cast<string>());
        }

        [Fact]
        public void RateLaunchesTheMarketplaceReview()
        {
            // The count taken beforehand lets the assert look only at the task launched by this
            // tap.
            int launched = PhoneHost.Launched.Count;
            PhoneHost.Tap("rate");
            Assert.IsType<MarketplaceReviewTask>(PhoneHost.Launched.Skip(launched).Single());
            PhoneHost.Back();
        }

        [Fact]
        public void ThePlaceholderAdStaysEmptyAndThePageWorks()
        {
            PhoneHost.Tap("fm1069");
            PhoneHost.Pump(1);
            var ad = ((Grid)PhoneHost.Find("LayoutRoot")).Children.OfType<AdControl>().Single();
            // The ad control stays empty while the volume slider still works and the app has not
            // ended.
            Assert.Empty(ad.Children);
            PhoneHost.Select("slider_volume", 0.6);
            Assert.Equal(0.6, Media.Volume);
            Assert.False(PhoneHost.Ended);
        }
    }
}
