// Stand-in for System.Windows.Controls.MediaElement playing a stream (no sound or picture): it keeps the source and its state.
using System;
using System.IO;
using System.Windows.Media;

namespace System.Windows.Media
{
    public enum MediaElementState { Closed, Opening, Buffering, Playing, Paused, Stopped }
}

namespace System.Windows.Controls
{
    public class MediaElement : FrameworkElement
    {
        public bool AutoPlay { get; set; } = true;
        public MediaElementState CurrentState { get; private set; }
        /// <summary>The bytes of the stream it was given.</summary>
        public long SourceLength { get; private set; }

        public void SetSource(Stream stream)
        {
            SourceLength = stream.Length;
            CurrentState = AutoPlay ? MediaElementState.Playing : MediaElementState.Stopped;
        }

        public void Stop()
        {
            CurrentState = MediaElementState.Stopped;
        }
    }
}
