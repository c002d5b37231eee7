// Stand-in for ads.example, the IXRONOR ad network: ad requests (Base64 query, answers in Base64 of GB2312 "<ad>JSON</ad>"), ad images and video, click tracker.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Web;

namespace Servers
{
    public static class AdNetwork
    {
        public class Ad
        {
            public string Id, Type, Title = "", Text = "", Picture = "", Icon = "", Video = "", Action, Target;
        }

        // The network's ads, and the ads each known publisher (key part p) shows, in turn.
        public static readonly List<Ad> Ads = new List<Ad>
        {
            new Ad { Id = "101", Type = "img", Picture = "banner101.png", Action = "browser", Target = "http://ads.example/p/101" },
            new Ad { Id = "102", Type = "txt", Title = "快捷方式+", Text = "一键打开WiFi、蜂窝数据、蓝牙和飞行模式的设置页面，常用开关固定到开始屏幕", Icon = "icon102.png", Action = "download", Target = "http://ads.example/app/3dd033f6-b8c5-4fd2-b1f0-69ed78841bc7" },
            new Ad { Id = "103", Type = "video", Title = "南京广播", Picture = "poster103.png", Video = "video103.mp4", Action = "call", Target = "http://ads.example/tel/4008001234" },
        };
        public static readonly ConcurrentDictionary<string, string[]> Publishers = new ConcurrentDictionary<string, string[]>
        {
            ["1001"] = new[] { "101", "102", "103" },
        };

        // What was asked: ad requests (decoded query), clicks (decoded query, "nf"=1 for a background report), resources fetched.
        public static readonly ConcurrentQueue<NameValueCollection> Requests = new ConcurrentQueue<NameValueCollection>();
        public static readonly ConcurrentQueue<NameValueCollection> Clicks = new ConcurrentQueue<NameValueCollection>();
        public static readonly ConcurrentQueue<string> Fetched = new ConcurrentQueue<string>();
        static readonly ConcurrentDictionary<string, int> turns = new ConcurrentDictionary<string, int>();
        static readonly Encoding Gb2312 = LoadGb2312();

        static Encoding LoadGb2312()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding("gb2312");
        }

        public static void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            string raw = ctx.Request.Url.Query.TrimStart('?');
            if (path == "/m")
            {
                AnswerAd(ctx, Decode(raw));
            }
            else if (path == "/c")
            {
                NameValueCollection q = Decode(raw);
                Clicks.Enqueue(q);
                if (q["nf"] == "1")
                {
                    ServerHost.Reply(ctx, "1");
                }
                else
                {
                    ctx.Response.Redirect(q["u"]);
                    ctx.Response.Close();
                }
            }
            else if (path.StartsWith("/r/"))
            {
                string name = path.Substring(3);
                Fetched.Enqueue(name);
                ServerHost.Reply(ctx, Resource(name), name.EndsWith(".png") ? "image/png" : "video/mp4");
            }
            else if (path.StartsWith("/p/"))
            {
                Ad ad = Ads.FirstOrDefault(a => a.Id == path.Substring(3));
                ServerHost.Reply(ctx, Encoding.UTF8.GetBytes("<html><body>" + (ad == null ? "" : "ad " + ad.Id) + "</body></html>"), "text/html; charset=utf-8", ad == null ? 404 : 200);
            }
            else
            {
                ServerHost.Reply(ctx, "", 404);
            }
        }

        static NameValueCollection Decode(string base64)
        {
            try
            {
                return HttpUtility.ParseQueryString(Encoding.UTF8.GetString(Convert.FromBase64String(base64)));
            }
            catch (FormatException)
            {
                return new NameValueCollection();
            }
        }

        // The next ad of the publisher for this phone (its cookie), no video unless on WiFi (n=2); the empty ad to an unknown publisher.
        static void AnswerAd(HttpListenerContext ctx, NameValueCollection q)
        {
            Requests.Enqueue(q);
            string cookie = q["sn"];
            if (string.IsNullOrEmpty(cookie))
            {
                cookie = Guid.NewGuid().ToString("N");
                ctx.Response.Headers.Add("Set-Cookie", "sn=" + cookie + "; path=/");
            }
            string[] ids;
            Ad[] ads = Publishers.TryGetValue(q["pi"] ?? "", out ids) ? ids.Select(id => Ads.First(a => a.Id == id)).Where(a => a.Type != "video" || q["n"] == "2").ToArray() : new Ad[0];
            var json = new Dictionary<string, string> { ["ad"] = "0", ["x"] = "0000000000" };
            if (ads.Length > 0)
            {
                Ad ad = ads[turns.AddOrUpdate(q["pi"] + "|" + cookie, 0, (k, n) => n + 1) % ads.Length];
                string r = "http://ads.example/r/";
                json = new Dictionary<string, string>
                {
                    ["ad"] = ad.Id, ["t"] = ad.Type, ["ti"] = ad.Title, ["x"] = ad.Text, ["mt"] = ad.Action, ["bg"] = "",
                    ["pi"] = ad.Picture == "" ? "" : r + ad.Picture, ["co"] = ad.Icon == "" ? "" : r + ad.Icon, ["vi"] = ad.Video == "" ? "" : r + ad.Video,
                    ["ac"] = "http://ads.example/c?ad=" + ad.Id + "&rf=" + Requests.Count + "&a=" + q["ai"], ["u"] = WebUtility.UrlEncode(ad.Target),
                };
            }
            string text = "<ad>" + JsonSerializer.Serialize(json, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }) + "</ad>";
            ServerHost.Reply(ctx, Encoding.ASCII.GetBytes(Convert.ToBase64String(Gb2312.GetBytes(text))), "text/plain");
        }

        // A blank PNG of the ad's size (banner and poster 480x80, icon 60x60), or the video's bytes.
        static byte[] Resource(string name)
        {
            if (!name.EndsWith(".png"))
            {
                return Encoding.ASCII.GetBytes("\0\0\0\x18" + "ftypmp42" + new string('\0', 1000) + name);
            }
            int w = name.StartsWith("icon") ? 60 : 480, h = name.StartsWith("icon") ? 60 : 80;
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                z.Write(new byte[(w + 1) * h], 0, (w + 1) * h);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            Chunk(png, "IHDR", new byte[] { 0, 0, (byte)(w >> 8), (byte)w, 0, 0, (byte)(h >> 8), (byte)h, 8, 0, 0, 0, 0 });
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] t = Encoding.ASCII.GetBytes(type), crcData = t.Concat(data).ToArray();
            s.Write(BitConverter.GetBytes(data.Length).Reverse().ToArray());
            s.Write(crcData);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in crcData)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            s.Write(BitConverter.GetBytes(~crc).Reverse().ToArray());
        }
    }
}
