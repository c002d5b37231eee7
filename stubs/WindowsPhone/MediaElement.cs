// Stand-in for Silverlight's MediaElement and MediaStreamSource (no sound or picture): runs a source as the phone does and counts what it plays.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Media;

namespace System.Windows.Media
{
    public enum MediaElementState { Closed, Opening, Buffering, Playing, Paused, Stopped, Individualizing, AcquiringLicense }
    public enum MediaStreamType { Audio, Video, Script }
    public enum MediaStreamAttributeKeys { CodecPrivateData, VideoFourCC, Height, Width }
    public enum MediaSourceAttributesKeys { CanSeek, Duration, DRMHeader }
    public enum MediaSampleAttributeKeys { KeyFrameFlag, DRMInitializationVector, BufferWidth, BufferHeight, FrameWidth, FrameHeight }
    public enum MediaStreamSourceDiagnosticKind { DownloadProgressAsPercent, BufferLevelInMilliseconds, BufferLevelInBytes }

    public class MediaStreamDescription
    {
        public MediaStreamType Type { get; private set; }
        public IDictionary<MediaStreamAttributeKeys, string> MediaAttributes { get; private set; }

        public MediaStreamDescription(MediaStreamType type, IDictionary<MediaStreamAttributeKeys, string> mediaStreamAttributes)
        {
            Type = type;
            MediaAttributes = mediaStreamAttributes;
        }
    }

    public class MediaStreamSample
    {
        public MediaStreamDescription MediaStreamDescription { get; private set; }
        public Stream Stream { get; private set; }
        public long Offset { get; private set; }
        public long Count { get; private set; }
        public long Timestamp { get; private set; }
        public IDictionary<MediaSampleAttributeKeys, string> Attributes { get; private set; }

        public MediaStreamSample(MediaStreamDescription mediaStreamDescription, Stream stream, long offset, long count, long timestamp, IDictionary<MediaSampleAttributeKeys, string> attributes)
        {
            MediaStreamDescription = mediaStreamDescription;
            Stream = stream;
            Offset = offset;
            Count = count;
            Timestamp = timestamp;
            Attributes = attributes;
        }
    }

    /// <summary>A source the element asks for its media: open once, then one sample after each reported one.</summary>
    public abstract class MediaStreamSource
    {
        internal System.Windows.Controls.MediaElement Element;

        protected abstract void OpenMediaAsync();
        protected abstract void GetSampleAsync(MediaStreamType mediaStreamType);
        protected abstract void SeekAsync(long seekToTime);
        protected abstract void GetDiagnosticAsync(MediaStreamSourceDiagnosticKind diagnosticKind);
        protected abstract void SwitchMediaStreamAsync(MediaStreamDescription mediaStreamDescription);
        protected abstract void CloseMedia();

        internal void Open() { OpenMediaAsync(); }
        internal void Close() { CloseMedia(); }

        internal void Next(MediaStreamType type, TimeSpan after)
        {
            System.Threading.Tasks.Task.Delay(after > TimeSpan.Zero ? after : TimeSpan.Zero).ContinueWith(_ => GetSampleAsync(type));
        }

        /// <summary>
        /// mediaStreamAttributes, such as Duration and CanSeek, are ignored in this stub.
        /// </summary>
        protected void ReportOpenMediaCompleted(IDictionary<MediaSourceAttributesKeys, string> mediaStreamAttributes, IEnumerable<MediaStreamDescription> availableMediaStreams)
        {
            var e = Element;
            if (e == null) return;
            e.Opened(this, availableMediaStreams);
        }

        protected void ReportGetSampleCompleted(MediaStreamSample mediaStreamSample)
        {
            var e = Element;
            if (e != null) e.Played(this, mediaStreamSample);
        }

        /// <summary>
        /// These three reports do nothing here, and SeekAsync is never called. Real Silverlight
        /// asks for a seek to the start after opening, before it requests the first sample.
        /// </summary>
        protected void ReportSeekCompleted(long timeSeekedTo)
        {
        }

        protected void ReportGetDiagnosticCompleted(MediaStreamSourceDiagnosticKind diagnosticKind, long diagnosticValue)
        {
        }

        protected void ReportSwitchMediaStreamCompleted(MediaStreamDescription mediaStreamDescription)
        {
        }

        /// <summary>
        /// The description is dropped and the element just closes. Silverlight raises MediaFailed
        /// with it.
        /// </summary>
        protected void ErrorOccurred(string errorDescription)
        {
            var e = Element;
            if (e != null) e.Failed(this, errorDescription);
        }
    }
}

namespace System.Windows.Controls
{
    /// <summary>Plays a MediaStreamSource: Opening, then Playing while samples come, Closed at the end or on an error.</summary>
    public class MediaElement : FrameworkElement
    {
        private MediaStreamSource source;
        private Uri uri;
        private Stopwatch clock;
        public MediaElementState CurrentState { get; private set; }
        public double Volume { get; set; } = 0.5;
        public bool AutoPlay { get; set; } = true;
        /// <summary>The bytes of the stream it was given.</summary>
        public long SourceLength { get; private set; }
        /// <summary>What has been played: samples, bytes, and the last sample's time (100 ns).</summary>
        public long SamplesPlayed { get; private set; }
        public long BytesPlayed { get; private set; }
        public TimeSpan Position { get; private set; }
        public event RoutedEventHandler CurrentStateChanged;

        public Uri Source
        {
            get { return uri; }
            // Setting a URI only closes any stream source in this stub. Nothing is opened or
            // played from the URI.
            set
            {
                uri = value;
                Detach(MediaElementState.Closed);
            }
        }

        public void SetSource(MediaStreamSource mediaStreamSource)
        {
            Detach(MediaElementState.Closed);
            source = mediaStreamSource;
            source.Element = this;
            SamplesPlayed = BytesPlayed = 0;
            SetState(MediaElementState.Opening);
            source.Open();
        }

        /// <summary>
        /// Only the length is read. The state goes straight to Playing, or to Stopped without
        /// AutoPlay, with no Opening state and no decoding.
        /// </summary>
        public void SetSource(Stream stream)
        {
            SourceLength = stream.Length;
            SetState(AutoPlay ? MediaElementState.Playing : MediaElementState.Stopped);
        }

        /// <summary>
        /// Only the state changes, and Position is kept, whereas Silverlight returns it to the
        /// start. A sample that was already requested still arrives and is counted.
        /// </summary>
        public void Stop()
        {
            SetState(MediaElementState.Stopped);
        }

        private void Detach(MediaElementState state)
        {
            MediaStreamSource s = source;
            if (s == null) return;
            source = null;
            s.Element = null;
            s.Close();
            SetState(state);
        }

        internal void Opened(MediaStreamSource s, IEnumerable<MediaStreamDescription> streams)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (s != source) return;
                SetState(MediaElementState.Playing);
                foreach (MediaStreamDescription d in streams) s.Next(d.Type, TimeSpan.Zero);
            });
        }

        internal void Played(MediaStreamSource s, MediaStreamSample sample)
        {
            if (sample.Stream == null || sample.Count == 0)
            {
                Dispatcher.BeginInvoke(() => { if (s == source) Detach(MediaElementState.Closed); });
                return;
            }
            TimeSpan ahead;
            lock (this)
            {
                if (s != source) return;
                if (SamplesPlayed++ == 0) clock = Stopwatch.StartNew();
                BytesPlayed += sample.Count;
                Position = TimeSpan.FromTicks(sample.Timestamp);
                ahead = Position - clock.Elapsed - TimeSpan.FromSeconds(1);
            }
            // as the phone: samples are asked for as the play clock nears them, a second ahead
            if (CurrentState != MediaElementState.Stopped) s.Next(sample.MediaStreamDescription.Type, ahead);
        }

        internal void Failed(MediaStreamSource s, string error)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (s != source) return;
                Detach(MediaElementState.Closed);
            });
        }

        private void SetState(MediaElementState state)
        {
            CurrentState = state;
            Dispatcher.BeginInvoke(() => { if (CurrentStateChanged != null) CurrentStateChanged(this, new RoutedEventArgs { OriginalSource = this }); });
        }

        public override string ToString()
        {
            return CurrentState + ", volume " + Volume.ToString("0.##") + ", " + SamplesPlayed + " samples, " + BytesPlayed + " bytes, at " + Position.ToString(@"m\:ss\.f");
        }
    }
}
