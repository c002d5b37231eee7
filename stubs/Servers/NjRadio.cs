// Stand-in for QuaviVio's hosts: live.njgb.com (MMS on TCP 1755, live ASF audio per station) and radio.weibo.com (programme schedule).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace Servers
{
    public static class NjRadio
    {
        // Station key (the MMS media name) -> programme service rid.
        public static readonly Dictionary<string, string> Stations = new Dictionary<string, string>
        {
            { "fm1069", "741" }, { "am1008", "742" }, { "am1170", "743" }, { "fm1024", "744" },
            { "fm981", "745" }, { "am900", "747" }, { "fm1058", "748" }, { "fm1043", "750" },
        };

        static readonly string[] Shows = { "夜间音乐", "清晨新闻", "早安南京", "城市早高峰", "生活热线", "午间新闻", "午后时光", "财经视点", "城市晚高峰", "晚间新闻", "听众点播", "午夜话题" };

        // What the MMS server did: one line per event ("connect", "play fm1069", "refuse xyz", "pong 3", "close").
        public static readonly ConcurrentQueue<string> Log = new ConcurrentQueue<string>();

        const int Port = 1755, PayloadSize = 400, PacketMs = 100, PingMs = 3000;
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        static TcpListener listener;

        // The day's schedule of a rid: programmes of 1, 2 or 3 hours by station, named by the hour they start, the last ending 23:59 (null for an unknown rid).
        public static List<string[]> Schedule(string rid)
        {
            int n = Stations.Values.ToList().IndexOf(rid), hours = 1 + n % 3;
            if (n < 0)
            {
                return null;
            }
            return Enumerable.Range(0, 24 / hours).Select(i => new[] { (hours * i).ToString("00") + ":00", hours * (i + 1) == 24 ? "23:59" : (hours * (i + 1)).ToString("00") + ":00", Shows[hours * i / 2] }).ToList();
        }

        // POST /ajax_getprogram.php?rnd=N with body rid=741.
        public static void HandleProgram(HttpListenerContext ctx)
        {
            string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            List<string[]> day = ctx.Request.Url.AbsolutePath == "/ajax_getprogram.php" ? Schedule(HttpUtility.ParseQueryString(body)["rid"]) : null;
            object reply = day == null ? new { code = "A00001", data = new object[0] }
                : (object)new { code = "A00006", data = day.Select(p => new { begintime = p[0], endtime = p[1], program_name = p[2] }) };
            ServerHost.Reply(ctx, Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply)), "application/json; charset=utf-8");
        }

        public static void Start()
        {
            var l = new TcpListener(IPAddress.Any, Port);
            l.Start();
            listener = l;
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient c;
                    try { c = l.AcceptTcpClient(); } catch (Exception) { return; }
                    new Thread(() => Serve(c)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        public static void Stop()
        {
            listener?.Stop();
            listener = null;
        }

        // One connection: one reply per command, as MS-MMSP; after 0x07 the stream runs until the client closes.
        static void Serve(TcpClient client)
        {
            Note("connect");
            NetworkStream s = client.GetStream();
            string station = null;
            var stop = new CancellationTokenSource();
            uint pings = 0;
            try
            {
                byte[] m;
                while ((m = ReadMessage(s)) != null)
                {
                    ushort id = BitConverter.ToUInt16(m, 36);
                    switch (id)
                    {
                        case 0x01: Send(s, Reply(0x01, 0)); break;
                        case 0x18: Send(s, Reply(0x15, 0)); break;
                        case 0x02: Send(s, Reply(0x02, 0)); break;
                        case 0x33: Send(s, Reply(0x21, 0)); break;
                        case 0x05:
                            string name = Encoding.Unicode.GetString(m, 56, m.Length - 56).TrimEnd('\0');
                            bool known = Stations.ContainsKey(name);
                            station = known ? name : null;
                            Note((known ? "open " : "refuse ") + name);
                            Send(s, Reply(0x06, known ? 0 : 0x80070002));
                            break;
                        case 0x15:
                            if (station == null)
                            {
                                Send(s, Reply(0x11, 0x80070002));
                                break;
                            }
                            var r = new MemoryStream();
                            byte[] ok = Reply(0x11, 0, new byte[8]);
                            ok[44] = 2; // playIncarnation, then playSequence
                            ok[48] = 1;
                            r.Write(ok);
                            byte[] header = AsfHeader();
                            for (int off = 0, loc = 0; off < header.Length; off += 128, loc++)
                            {
                                int len = Math.Min(128, header.Length - off);
                                bool last = off + len == header.Length;
                                r.Write(Packet((uint)loc, 2, (byte)(last ? (off == 0 ? 0x0C : 0x08) : 0x04), header, off, len));
                            }
                            Send(s, r.ToArray());
                            break;
                        case 0x07:
                            if (station != null)
                            {
                                string st = station;
                                byte incarnation = m[68];
                                new Thread(() => Stream(s, st, incarnation, () => pings++, stop.Token)) { IsBackground = true }.Start();
                            }
                            break;
                        case 0x1B:
                            Note("pong " + BitConverter.ToUInt32(m, 20));
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
            stop.Cancel();
            client.Close();
            Note("close");
        }

        // Live audio: one single-payload ASF data packet every 100 ms, a ping every 3 s.
        static void Stream(NetworkStream s, string station, byte incarnation, Func<uint> nextPing, CancellationToken stop)
        {
            Note("play " + station);
            try
            {
                Send(s, Reply(0x05, 0));
                long lastPing = Clock.ElapsedMilliseconds;
                for (uint n = 0; !stop.IsCancellationRequested; n++)
                {
                    uint now = (uint)Clock.ElapsedMilliseconds;
                    var p = new MemoryStream();
                    p.Write(new byte[] { 0x82, 0, 0, 0x10, 0x5D, 0, 0 });
                    p.Write(BitConverter.GetBytes(now));
                    p.Write(BitConverter.GetBytes((ushort)PacketMs));
                    p.Write(new byte[] { 0x81, (byte)n, 0, 0, 0, 0, 8 });
                    p.Write(BitConverter.GetBytes((uint)PayloadSize));
                    p.Write(BitConverter.GetBytes(now));
                    for (int i = 0; i < PayloadSize; i++)
                    {
                        // These payload bytes are not WMA frames, even though the header names WMA
                        // v2. A player gets well-formed packets but no decodable audio, unlike a
                        // live station's stream.
                        p.WriteByte((byte)(station[i % station.Length] ^ (n + i)));
                    }
                    byte[] body = p.ToArray();
                    Send(s, Packet(n, incarnation, 0x04, body, 0, body.Length));
                    if (now - lastPing >= PingMs)
                    {
                        lastPing = now;
                        byte[] ping = Reply(0x1B, 0);
                        BitConverter.GetBytes(nextPing()).CopyTo(ping, 20);
                        Send(s, ping);
                    }
                    stop.WaitHandle.WaitOne(PacketMs);
                }
            }
            catch (Exception)
            {
            }
        }

        // ASF Header Object with a File Properties Object (broadcast) and the audio Stream Properties Object (WMA v2, 22050 Hz mono, 32 kbps).
        static byte[] AsfHeader()
        {
            var wave = new MemoryStream();
            foreach (var v in new object[] { (ushort)0x0161, (ushort)1, 22050u, (uint)(PayloadSize * 1000 / PacketMs), (ushort)PayloadSize, (ushort)16, (ushort)10, 2048u, (ushort)0x0017, 0u })
            {
                wave.Write(v is ushort ? BitConverter.GetBytes((ushort)v) : BitConverter.GetBytes((uint)v));
            }
            var file = new MemoryStream();
            file.Write(Guid.NewGuid().ToByteArray());
            foreach (ulong v in new ulong[] { 0, (ulong)DateTime.UtcNow.ToFileTimeUtc(), 0, 0, 0, 3000 })
            {
                file.Write(BitConverter.GetBytes(v));
            }
            foreach (uint v in new uint[] { 1, 36u + PayloadSize, 36u + PayloadSize, PayloadSize * 8000u / PacketMs })
            {
                file.Write(BitConverter.GetBytes(v));
            }
            var stream = new MemoryStream();
            stream.Write(new Guid("F8699E40-5B4D-11CF-A8FD-00805F5C442B").ToByteArray());
            stream.Write(new Guid("20FB5700-5B55-11CF-A8FD-00805F5C442B").ToByteArray());
            stream.Write(BitConverter.GetBytes(0UL));
            stream.Write(BitConverter.GetBytes((uint)wave.Length));
            stream.Write(BitConverter.GetBytes(0u));
            stream.Write(BitConverter.GetBytes((ushort)1));
            stream.Write(BitConverter.GetBytes(0u));
            stream.Write(wave.ToArray());
            byte[] objects = Concat(AsfObject("8CABDCA1-A947-11CF-8EE4-00C00C205365", file.ToArray()), AsfObject("B7DC0791-A9B7-11CF-8EE6-00C00C205365", stream.ToArray()));
            return AsfObject("75B22630-668E-11CF-A6D9-00AA0062CE6C", Concat(BitConverter.GetBytes(2u), new byte[] { 1, 2 }, objects));
        }

        static void Note(string line)
        {
            Log.Enqueue(line);
            Console.WriteLine("live.njgb.com: " + line);
        }

        static byte[] AsfObject(string guid, byte[] body)
        {
            return Concat(new Guid(guid).ToByteArray(), BitConverter.GetBytes((ulong)(24 + body.Length)), body);
        }

        static byte[] Concat(params byte[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        // A server message: the MS-MMSP header (server to client), hr, then the rest; messageLength counts from byte 16.
        static byte[] Reply(ushort id, uint hr, byte[] rest = null)
        {
            rest = rest ?? new byte[0];
            byte[] m = new byte[48 + rest.Length];
            new byte[] { 1, 0, 0, 0, 0xCE, 0xFA, 0x0B, 0xB0 }.CopyTo(m, 0);
            BitConverter.GetBytes((uint)(m.Length - 16)).CopyTo(m, 8);
            Encoding.ASCII.GetBytes("MMS ").CopyTo(m, 12);
            BitConverter.GetBytes((uint)(m.Length - 16) / 8).CopyTo(m, 16);
            BitConverter.GetBytes((uint)(m.Length - 32) / 8).CopyTo(m, 32);
            BitConverter.GetBytes(id).CopyTo(m, 36);
            BitConverter.GetBytes((ushort)4).CopyTo(m, 38);
            BitConverter.GetBytes(hr).CopyTo(m, 40);
            rest.CopyTo(m, 48);
            return m;
        }

        // A data packet: [u32 LocationId][u8 incarnation][u8 AFFlags][u16 size incl. these 8 bytes] + payload.
        static byte[] Packet(uint location, byte incarnation, byte flags, byte[] data, int off, int len)
        {
            return Concat(BitConverter.GetBytes(location), new[] { incarnation, flags }, BitConverter.GetBytes((ushort)(8 + len)), data.Skip(off).Take(len).ToArray());
        }

        static byte[] ReadMessage(NetworkStream s)
        {
            byte[] head = new byte[16];
            if (!ReadAll(s, head, 0, 16) || BitConverter.ToUInt32(head, 4) != 0xB00BFACE)
            {
                return null;
            }
            byte[] m = new byte[16 + BitConverter.ToUInt32(head, 8)];
            head.CopyTo(m, 0);
            return m.Length >= 48 && ReadAll(s, m, 16, m.Length - 16) ? m : null;
        }

        static bool ReadAll(NetworkStream s, byte[] b, int off, int len)
        {
            for (int n; len > 0; off += n, len -= n)
            {
                if ((n = s.Read(b, off, len)) <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        static void Send(NetworkStream s, byte[] b)
        {
            lock (s)
            {
                s.Write(b, 0, b.Length);
            }
        }
    }
}
