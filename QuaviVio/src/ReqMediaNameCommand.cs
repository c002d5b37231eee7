/*
 * Builds an MMSCommand whose data is eight zero bytes followed by mediaName in UTF-16
 * little-endian, with no terminator. For example, fm1069 gives 8 + 12 = 20 bytes. A null mediaName
 * throws at ToCharArray.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace QuaviVio
{
    public class ReqMediaNameCommand : MMSCommand
    {
        public ReqMediaNameCommand(UInt32 seq, String mediaName)
            : base(0x05, seq)
        {
            prefix = new byte[] { 0x01, 0x00, 0x00, 0x00, 0xFF, 0xFF, 0xFF, 0xFF };

            MemoryStream ms = new MemoryStream();
            ms.Write(new Byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 }, 0, 8);

            byte[] buf = System.Text.Encoding.Unicode.GetBytes(mediaName.ToCharArray());
            ms.Write(buf, 0, buf.Length);
            data = ms.ToArray();
            ms.Close();
            ms.Dispose();
        }

    }
}
