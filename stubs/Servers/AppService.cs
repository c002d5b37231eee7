// Stand-in for appservice.example: CommonTool's app-update service, stat and error log.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace Servers
{
    public static class AppService
    {
        public class App
        {
            public string Id, Name, MPId;
            public int Num;
            public bool Show;
        }

        public class Report
        {
            public string AppId, DeviceName, UniqueId, OSVersion, AdditionalInfo;
        }

        // The recommended-app list (lock it to read) and when it last changed (first: when this process started).
        public static readonly List<App> Apps = new List<App>
        {
            new App { Id = "1", Num = 1, Show = false, Name = "手电筒", MPId = "41421ced-7738-40b5-9b48-3c857c16f692" },
            new App { Id = "2", Num = 2, Show = true, Name = "快捷方式+", MPId = "3dd033f6-b8c5-4fd2-b1f0-69ed78841bc7" },
            new App { Id = "6", Num = 1, Show = true, Name = "手电筒", MPId = "e049aac8-8498-4e10-aeb0-8521cd7872a9" },
            new App { Id = "7", Num = 3, Show = true, Name = "打地鼠", MPId = "6e790a74-d6f2-441b-a997-4be32b5d93d9" },
            new App { Id = "8", Num = 4, Show = true, Name = "钢琴", MPId = "5b0c2f1e-8d4a-4c6e-9f3b-2a7d1e6c9b84" },
        };
        public static DateTime Changed = Process.GetCurrentProcess().StartTime;

        // What StatInfo and ErrorLog were sent, in order.
        public static readonly ConcurrentQueue<Report> Stats = new ConcurrentQueue<Report>();
        public static readonly ConcurrentQueue<Report> Errors = new ConcurrentQueue<Report>();

        // Adds the app or changes the one with that Id; the list counts as changed now.
        public static void SetApp(string id, int num, bool show, string name, string mpid)
        {
            lock (Apps)
            {
                var app = Apps.FirstOrDefault(a => a.Id == id);
                if (app == null)
                {
                    app = new App { Id = id };
                    Apps.Add(app);
                }
                app.Num = num;
                app.Show = show;
                app.Name = name;
                app.MPId = mpid;
                Changed = DateTime.Now;
            }
        }

        public static void Handle(HttpListenerContext ctx)
        {
            NameValueCollection query = HttpUtility.ParseQueryString(ctx.Request.Url.Query);
            string path = ctx.Request.Url.AbsolutePath.ToLowerInvariant();
            if (path == "/statinfo/default.aspx" || path == "/errorlog/default.aspx")
            {
                Keep(ctx, query, path.StartsWith("/stat") ? Stats : Errors);
            }
            else if (path != "/appupdateinfo/default.aspx")
            {
                ServerHost.Reply(ctx, "", 404);
            }
            else if (query["OperationType"] == "CheckUpdate")
            {
                long ticks;
                long.TryParse(query["appModityTime"], out ticks);
                ServerHost.Reply(ctx, Changed.Ticks > ticks ? "1" : "0");
            }
            else if (query["OperationType"] == "Update")
            {
                var known = (query["appIds"] ?? "").Split('|');
                var text = new StringBuilder();
                lock (Apps)
                {
                    foreach (var app in Apps)
                    {
                        text.Append("AppInfo:Id=" + app.Id + "|;Num=" + app.Num + "|;Show=" + app.Show);
                        if (!known.Contains(app.Id))
                        {
                            text.Append("|;Name=" + app.Name + "|;MPId=" + app.MPId);
                        }
                    }
                }
                ServerHost.Reply(ctx, text.ToString());
            }
            else
            {
                ServerHost.Reply(ctx, "", 400);
            }
        }

        static void Keep(HttpListenerContext ctx, NameValueCollection q, ConcurrentQueue<Report> list)
        {
            list.Enqueue(new Report { AppId = q["AppId"], DeviceName = q["DeviceName"], UniqueId = q["UniqueId"], OSVersion = q["OSVersion"], AdditionalInfo = q["AdditionalInfo"] });
            Console.WriteLine(ctx.Request.Url.AbsolutePath + " " + string.Join(" ", q.AllKeys.Select(k => k + "=" + q[k])));
            ServerHost.Reply(ctx, "1");
        }
    }
}
