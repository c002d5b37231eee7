/*
 * MMS command 0x33 requesting a single stream; with its 2-byte zero body, toArray emits a 56-byte
 * frame.
 */
using System;

namespace QuaviVio
{
    public class ReqStreamMBRCommand : MMSCommand
    {
        public ReqStreamMBRCommand(UInt32 seq)
            : base(0x33, seq)
        {
            // one stream entry: 0xFFFF -> stream 1, thinning 0
            prefix = new byte[] { 0x01, 0x00, 0x00, 0x00, 0xFF, 0xFF, 0x01, 0x00 };
            data = new byte[] { 0x00, 0x00 };
        }
    }
}
