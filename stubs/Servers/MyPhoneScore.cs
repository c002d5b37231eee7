// Stand-in for MyPhone's score service (myphone.example/score.php): keeps signed scores, answers the ranking and the devices' top list, or "0" while it holds none.
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Servers
{
    public static class MyPhoneScore
    {
        public class Entry
        {
            public string Device, Region;
            public int Score;
        }

        // Each user's latest score, by userId.
        public static readonly ConcurrentDictionary<string, Entry> Scores = new ConcurrentDictionary<string, Entry>();

        // ?score=N asks; ?userId&dm&dn&score&region&random submits first (random = md5 of them with the app's salt).
        public static void Handle(HttpListenerContext ctx)
        {
            NameValueCollection q = ctx.Request.QueryString;
            int score;
            if (!int.TryParse(q["score"], NumberStyles.Integer, CultureInfo.InvariantCulture, out score))
            {
                ServerHost.Reply(ctx, "", 400);
                return;
            }
            string user = q["userId"];
            if (user != null)
            {
                string signed = user + q["dm"] + q["dn"] + q["score"] + "YOUR_SIGNATURE_SALT" + q["region"];
                if (q["random"] != Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(signed))).ToLowerInvariant())
                {
                    ServerHost.Reply(ctx, "", 403);
                    return;
                }
                Scores[user] = new Entry { Device = (q["dm"] + " " + q["dn"]).Trim(), Score = score, Region = q["region"] };
            }
            Entry[] all = Scores.Values.ToArray();
            // Nothing to report: the app's own check reads "0" as no data.
            if (all.Length == 0)
            {
                ServerHost.Reply(ctx, "0");
                return;
            }
            // Ranking: the share of users (in %) whose score is lower; a device's s is its users' mean, p its share of users ×10000.
            double ranking = Math.Round(100.0 * all.Count(e => e.Score < score) / all.Length, 1);
            var list = all.GroupBy(e => e.Device).Select(g => new { n = g.Key, s = (int)g.Average(e => e.Score), p = g.Count() * 10000 / all.Length })
                .OrderByDescending(d => d.s).Take(20);
            ServerHost.Reply(ctx, Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { Ranking = ranking, Scores = list })), "application/json");
        }
    }
}
