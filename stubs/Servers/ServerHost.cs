// Stand-in for the outside hosts' network: one HTTP listener on port 80 dispatching by Host, plus other servers' hooks.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;

namespace Servers
{
    public static class ServerHost
    {
        // One line per HTTP host (name without port); the handler must reply (see Reply).
        static readonly Dictionary<string, Action<HttpListenerContext>> Hosts = new Dictionary<string, Action<HttpListenerContext>>(StringComparer.OrdinalIgnoreCase)
        {
            { "appservice.example", AppService.Handle },
            { "myip.example", MyIp.Handle },
            { "ads.example", AdNetwork.Handle },
            { "radio.weibo.com", NjRadio.HandleProgram },
            { "myphone.example", MyPhoneScore.Handle },
        };

        // One line per server of its own (e.g. TCP): new Action[] { Start, Stop }.
        static readonly List<Action[]> Others = new List<Action[]>
        {
            new Action[] { NjRadio.Start, NjRadio.Stop },
        };

        static readonly object Gate = new object();
        static HttpListener listener;
        static bool started;

        // Starts everything once, in background threads; a port already taken is only reported.
        public static void Start()
        {
            lock (Gate)
            {
                if (started)
                {
                    return;
                }
                started = true;
                Try(() =>
                {
                    var l = new HttpListener();
                    l.Prefixes.Add("http://*:80/");
                    l.Start();
                    listener = l;
                    new Thread(() => Loop(l)) { IsBackground = true }.Start();
                });
                Others.ForEach(o => Try(o[0]));
            }
        }

        public static void Stop()
        {
            lock (Gate)
            {
                if (started)
                {
                    Try(() => listener?.Close());
                    Others.ForEach(o => Try(o[1]));
                }
                listener = null;
                started = false;
            }
        }

        public static void Reply(HttpListenerContext ctx, byte[] body, string contentType, int status = 200)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        public static void Reply(HttpListenerContext ctx, string text, int status = 200)
        {
            Reply(ctx, Encoding.UTF8.GetBytes(text), "text/plain; charset=utf-8", status);
        }

        static void Loop(HttpListener l)
        {
            while (l.IsListening)
            {
                HttpListenerContext ctx = null;
                Try(() => ctx = l.GetContext());
                if (ctx != null)
                {
                    ThreadPool.QueueUserWorkItem(_ => Dispatch(ctx));
                }
            }
        }

        static void Dispatch(HttpListenerContext ctx)
        {
            Action<HttpListenerContext> handler;
            if (!Hosts.TryGetValue(ctx.Request.Url.Host, out handler))
            {
                handler = c => Reply(c, "", 404);
            }
            Try(() => handler(ctx), () => Reply(ctx, "", 500));
        }

        static void Try(Action action, Action onError = null)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                if (onError != null)
                {
                    Try(onError);
                }
            }
        }
    }
}
