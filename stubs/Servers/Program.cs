// Stand-in for the outside hosts the phone apps call: runs them all until killed (Ctrl+C).
using System;
using System.Threading;

namespace Servers
{
    public static class Program
    {
        public static void Main()
        {
            ServerHost.Start();
            Console.WriteLine("Servers running; Ctrl+C to stop.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
