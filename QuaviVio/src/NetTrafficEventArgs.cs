/*
 * Event data pairing a byte count with a status text, both as public mutable fields.
 */
using System;

namespace QuaviVio
{
    public class NetTrafficEventArgs : EventArgs
    {
        public int bytes;
        public string status;

        public NetTrafficEventArgs(int bytes, string status)
        {
            this.bytes = bytes;
            this.status = status;
        }
    }
}
