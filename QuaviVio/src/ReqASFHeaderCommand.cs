/*
 * Builds an MMSCommand with a fixed prefix. Its 36-byte data payload is a 12-byte readParams
 * block, 16 zero bytes and the 8-byte guid array, written in that order.
 */
using System;
using System.Linq;
using System.IO;

namespace QuaviVio
{
    public class ReqASFHeaderCommand : MMSCommand
    {
        public ReqASFHeaderCommand(UInt32 seq)
            : base(0x15, seq)
        {
            prefix = new byte[] { 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            MemoryStream ms = new MemoryStream();
            byte[] readParams = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x80, 0x00, 0x00, 0xFF, 0xFF, 0xFF, 0xFF };
            byte[] guid = { 0x00, 0x20, 0xac, 0x40, 0x02, 0x00, 0x00, 0x00 };
            ms.Write(readParams, 0, readParams.Length);
            // These sixteen zero bytes separate the two fixed blocks; the order sets every offset
            // in the payload.
            ms.Write(new byte[16], 0, 16);
            ms.Write(guid, 0, guid.Length);
            data = ms.ToArray();
            ms.Close();
            ms.Dispose();
        }

    }
}
