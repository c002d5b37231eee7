/*
 * Builds an MMSCommand with a fixed prefix. Its data is a 12-byte funnelParams block followed by a
 * fixed location string, which is encoded as UTF-16 little-endian.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace QuaviVio
{
    public class ReqFunnelCommand : MMSCommand
    {
        public ReqFunnelCommand(UInt32 seq)
            : base(0x02, seq) 
        {
            prefix = new byte[] { 0xF1, 0xF0, 0xF0, 0xF0, 0xFF, 0xFF, 0xFF, 0xFF };

            MemoryStream ms = new MemoryStream();
            byte[] funnelParams = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xA0, 0x00, 0x02, 0x00, 0x00, 0x00 };
            ms.Write(funnelParams, 0, funnelParams.Length);
            String flocation = "\\\\123.456.789.012\\TCP\\1234 ";
            // Encoding.Unicode.GetBytes writes two bytes per character, including the trailing
            // space, and adds no byte-order mark or terminator.
            byte[] buf = System.Text.Encoding.Unicode.GetBytes(flocation.ToCharArray());
            ms.Write(buf, 0, buf.Length);
            data = ms.ToArray();
            ms.Close();
            ms.Dispose();
        }
    }
}
