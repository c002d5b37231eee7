/*
 * Builds the MMS client greeting: command id 1 with a fixed 8-byte prefix, and a body of four
 * revision bytes followed by the player string in UTF-16LE, where the trailing \0 becomes two zero
 * bytes.
 */
using System;
using System.IO;

namespace QuaviVio
{
    public class InitCommand : MMSCommand
    {
        public InitCommand(UInt32 seq)
            : base(0x01, seq)
        {
            prefix = new byte[] { 0xEF, 0xF0, 0xF0, 0xF0, 0x0B, 0x00, 0x04, 0x00 };

            // viewer protocol revision 0x0003001C, then the subscriber name
            MemoryStream ms = new MemoryStream();
            ms.Write(new byte[] { 0x1C, 0x00, 0x03, 0x00 }, 0, 4);
            String player = "NSPlayer/7.0.0.1956; {3300AD50-2C39-46c0-AE0A-70CE3B8A5A4A}; Host: live.njgb.com\0";
            byte[] buf = System.Text.Encoding.Unicode.GetBytes(player.ToCharArray());
            ms.Write(buf, 0, buf.Length);
            data = ms.ToArray();
            ms.Close();
            ms.Dispose();
        }
    }
}
