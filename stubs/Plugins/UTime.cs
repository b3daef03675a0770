// Stand-in for the network-time plug-in (Assets.UTime): asks an SNTP server, whose address the
// setting TIME_SERVER gives (host or host:port, port 123 by default), on a thread of its own, and
// answers on the main thread in a later frame.
using System;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Assets.UTime
{
    public static class UTime
    {
        static string Server => Environment.GetEnvironmentVariable("TIME_SERVER") ?? "localhost";

        public static void GetUtcTimeAsync(Action<bool, string, DateTime> callback)
        {
            Run(() =>
            {
                try
                {
                    var time = Query();
                    Engine.posted.Enqueue(() => callback(true, null, time));
                }
                catch (Exception e)
                {
                    Engine.posted.Enqueue(() => callback(false, e.Message, DateTime.MinValue));
                }
            });
        }

        public static void HasConnection(Action<bool> callback)
        {
            Run(() =>
            {
                bool ok;
                try { Query(); ok = true; }
                catch (Exception) { ok = false; }
                Engine.posted.Enqueue(() => callback(ok));
            });
        }

        /// <summary>
        /// A query waits for its answer on a thread of its own, not one the thread pool may be short
        /// of.
        /// </summary>
        static void Run(Action query) => new Thread(() => query()) { IsBackground = true }.Start();

        /// <summary>
        /// One SNTP request; the answer's transmit time is seconds since 1900 at byte 40.
        /// </summary>
        static DateTime Query()
        {
            var parts = Server.Split(':');
            int port = parts.Length > 1 ? int.Parse(parts[1]) : 123;
            var request = new byte[48];
            request[0] = 0x1B;
            using (var udp = new UdpClient())
            {
                udp.Client.ReceiveTimeout = 3000;
                udp.Connect(parts[0], port);
                udp.Send(request, request.Length);
                var remote = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
                var answer = udp.Receive(ref remote);
                if (answer.Length < 48) throw new Exception("Short answer from the time server");
                ulong seconds = (ulong)answer[40] << 24 | (ulong)answer[41] << 16 | (ulong)answer[42] << 8 | answer[43];
                ulong fraction = (ulong)answer[44] << 24 | (ulong)answer[45] << 16 | (ulong)answer[46] << 8 | answer[47];
                return new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds + fraction / 4294967296.0);
            }
        }
    }
}
