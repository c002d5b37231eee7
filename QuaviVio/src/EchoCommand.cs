/*
 * Builds an MMSCommand for the given sequence number, setting only its fixed eight-byte prefix.
 */
using System;

namespace QuaviVio
{
    public class EchoCommand : MMSCommand
    {
        public EchoCommand(UInt32 seq)
            : base(0x1b, seq)
        {
            prefix = new byte[] { 0x01, 0x00, 0x00, 0x00, 0xFF, 0xFF, 0x01, 0x00 };
        }
    }
}
