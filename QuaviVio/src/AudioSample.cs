/*
 * Parses one received audio packet. The packet has a 28-byte header, with a payload length at
 * offset 20 and a millisecond time at offset 24, followed by the payload. The payload is exposed
 * as a stream, and the time in 100-nanosecond units, for example 1500 ms becomes 15,000,000.
 * Buffers shorter than 28 bytes make BitConverter throw.
 */
using System;
using System.IO;

namespace QuaviVio
{
    public class AudioSample
    {
        private MemoryStream mediaData;
        private Int64 timestamp;
        private UInt32 sampeSize;

        public AudioSample(Byte[] sampleData)
        {
            timestamp = BitConverter.ToUInt32(sampleData, 24);
            timestamp *= 10000; // ms to 100 ns

            sampeSize = BitConverter.ToUInt32(sampleData, 20);

            // For a 1028-byte buffer declaring 1000, the stream covers bytes 28 through 1027. Any
            // other length leaves the media data null.
            if (sampeSize == sampleData.Length - 28)
            {
                mediaData = new MemoryStream(sampleData, 28, (int)sampeSize);
            }
            else
            {
                mediaData = null;
            }
        }

        public Int64 getTime()
        {
            return timestamp;
        }

        public MemoryStream getMediaData()
        {
            return mediaData;
        }

    }
}
