// Stand-in for the phone a person holds: starts an app (or its background agent) and reads what the hand does from standard input.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using Microsoft.Phone;

namespace Host
{
    public static class Program
    {
        private static readonly BlockingCollection<string> lines = new BlockingCollection<string>();

        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: PhoneHost <NetworkShortcut|MyPhone|QuaviVio|AdExample> [--uri \"/Page.xaml?query\"] [--agent]");
                return 2;
            }
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            Assembly app = Assembly.Load(args[0]);
            int u = Array.IndexOf(args, "--uri");
            PhoneHost.Said += text => Console.WriteLine("* " + text);
            if (args.Contains("--agent"))
            {
                PhoneHost.RunAgent(app);
                Console.Write(PhoneHost.Screen());
                return 0;
            }
            PhoneHost.Ask = (text, caption, button) =>
            {
                Console.WriteLine("? answer " + (button == MessageBoxButton.OKCancel ? "ok or cancel" : "ok"));
                string answer;
                // When no line arrives within ten minutes, or input has ended, the question is
                // answered OK, and any answer but cancel also counts as OK; a phone's message box
                // instead waits for the user's tap.
                if (!lines.TryTake(out answer, TimeSpan.FromMinutes(10))) answer = "ok";
                return answer.Trim().ToLowerInvariant() == "cancel" ? MessageBoxResult.Cancel : MessageBoxResult.OK;
            };
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();
            PhoneHost.Start(app.GetTypes().First(t => typeof(Application).IsAssignableFrom(t)), u >= 0 ? args[u + 1] : null);
            PhoneHost.Pump(0.5);
            string shown = PhoneHost.Screen();
            Console.Write(shown);
            while (!PhoneHost.Ended)
            {
                string line = Next(TimeSpan.FromMilliseconds(200));
                if (line == null)
                {
                    if (lines.IsCompleted) break;
                    shown = ShowIfChanged(shown);
                    continue;
                }
                string[] w = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0) continue;
                try
                {
                    switch (w[0])
                    {
                        case "tap": PhoneHost.Tap(w.Length > 2 ? w[1] + " " + w[2] : w[1]); break;
                        case "select": PhoneHost.Select(w[1], double.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture)); break;
                        case "back": PhoneHost.Back(); break;
                        case "set": PhoneHost.SetSetting(w[1], w.Length > 2 ? w[2] : ""); break;
                        case "wait": PhoneHost.Pump(double.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture)); break;
                        case "screen": shown = ""; break;
                        case "quit": return 0;
                        default: Console.WriteLine("? commands: tap NAME, select NAME INDEX, back, set KEY VALUE, wait SECONDS, screen, quit"); break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("? " + e.Message);
                }
                PhoneHost.Pump(0.3);
                shown = ShowIfChanged(shown);
            }
            PhoneHost.Pump(0.3);
            ShowIfChanged(shown);
            return 0;
        }

        private static string Next(TimeSpan wait)
        {
            string line;
            DateTime end = DateTime.UtcNow + wait;
            while (DateTime.UtcNow < end)
            {
                if (lines.TryTake(out line, 20)) return line;
                if (lines.IsCompleted) return null;
                PhoneHost.Pump(0.02);
            }
            return null;
        }

        private static string ShowIfChanged(string shown)
        {
            string now = PhoneHost.Screen();
            if (now != shown) Console.Write(now);
            return now;
        }
    }
}
