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
            byte[] noth = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xA0, 0x00, 0x02, 0x00, 0x00, 0x00 };
            ms.Write(noth, 0, noth.Length);
            String flocation = "\\\\123.456.789.012\\TCP\\1234 ";
            byte[] buf3 = System.Text.Encoding.Unicode.GetBytes(flocation.ToCharArray());
            ms.Write(buf3, 0, buf3.Length);
            data = ms.ToArray();
            ms.Close();
            ms.Dispose();
        }
    }
}
