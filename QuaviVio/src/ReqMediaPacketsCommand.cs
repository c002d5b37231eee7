/*
 * Builds a request with command code 7 and the given sequence number, made of an 8-byte prefix and
 * a 40-byte body of constant fields. The body's fields are positional, so the order of the writes
 * fixes the packet layout.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.IO;
using System.Net.Sockets;

namespace QuaviVio
{
    public class ReqMediaPacketsCommand : MMSCommand
    {
        public ReqMediaPacketsCommand(uint seq)
            : base(7, seq)
        {
            prefix = new byte[] { 1, 0, 0, 0, 0x76, 0x04, 0, 0 };

            // Coding cmd
            MemoryStream cmd = new MemoryStream();
            byte[] coding = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255 };
            byte[] transport = new byte[] { 4, 0, 0, 0 };
            byte[] maxparam = new byte[] { 255, 255, 255, 127 };

            // The body is 8 + 8 + 4 + 4 + 4 + 4 + 4 + 4 = 40 bytes.
            cmd.Write(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }, 0, 8);
            cmd.Write(coding, 0, coding.Length);
            cmd.Write(new byte[] { 0, 0, 0, 0 }, 0, 4);
            cmd.Write(transport, 0, transport.Length);
            cmd.Write(maxparam, 0, maxparam.Length);
            cmd.Write(new byte[] { 0, 0, 0, 0 }, 0, 4);
            // The same maxparam bytes fill a second slot, each time after four zero bytes.
            cmd.Write(maxparam, 0, maxparam.Length);
            cmd.Write(new byte[] { 0, 0, 0, 0 }, 0, 4);

            // ToArray copies the bytes written so far, so data stays valid after the stream is
            // closed.
            data = cmd.ToArray();
            cmd.Close();
            cmd.Dispose();
        }
    }


}
