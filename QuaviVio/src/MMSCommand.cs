/*
 * Base for MMS commands: a subclass sets prefix, of which the first 8 bytes are written, and
 * optionally data; toArray puts them behind 40 bytes of fixed framing and zero-pads the whole to a
 * multiple of 8.
 */
using System;
using System.IO;

namespace QuaviVio
{
    public abstract class MMSCommand
    {
        private UInt16 id;
        private UInt32 seq;
        protected byte[] prefix;
        protected byte[] data = new byte[0];

        protected MMSCommand(UInt16 id, UInt32 seq)
        {
            this.id = id;
            this.seq = seq;
        }

        // MS-MMSP TcpMessageHeader + MID + prefix1/prefix2 + body, padded to 8 bytes
        public byte[] toArray()
        {
            // Rounds 48 plus the body up to a multiple of 8; for example, a 2-byte body gives
            // (48+2+7)/8*8 = 56, and the trailing write adds 6 zero bytes.
            int len = (48 + data.Length + 7) / 8 * 8;
            MemoryStream ms = new MemoryStream();
            ms.Write(new byte[] { 0x01, 0x00, 0x00, 0x00, 0xCE, 0xFA, 0x0B, 0xB0 }, 0, 8);
            // With len 56 the length fields read 40 here, then 5 in 8-byte units, and 3 units
            // counted from offset 32.
            ms.Write(BitConverter.GetBytes((UInt32)(len - 16)), 0, 4);
            ms.Write(new byte[] { 0x4D, 0x4D, 0x53, 0x20 }, 0, 4); // "MMS "
            ms.Write(BitConverter.GetBytes((UInt32)((len - 16) / 8)), 0, 4);
            ms.Write(BitConverter.GetBytes(seq), 0, 4);
            ms.Write(new byte[8], 0, 8); // timeSent
            ms.Write(BitConverter.GetBytes((UInt32)((len - 32) / 8)), 0, 4);
            ms.Write(BitConverter.GetBytes(id), 0, 2);
            ms.Write(new byte[] { 0x03, 0x00 }, 0, 2); // client to server
            ms.Write(prefix, 0, 8);
            ms.Write(data, 0, data.Length);
            ms.Write(new byte[len - 48 - data.Length], 0, len - 48 - data.Length);
            byte[] res = ms.ToArray();
            ms.Close();
            return res;
        }
    }
}
