// Stand-in for myip.example: answers the caller's IP address as plain text.
using System.Net;

namespace Servers
{
    public static class MyIp
    {
        public static void Handle(HttpListenerContext ctx)
        {
            ServerHost.Reply(ctx, ctx.Request.RemoteEndPoint.Address.ToString());
        }
    }
}
