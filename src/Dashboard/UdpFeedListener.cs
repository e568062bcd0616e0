using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Dashboard {
    // Position feed: each UDP datagram to 127.0.0.1:Port is one fix, ASCII "X;Z" (invariant numbers).
    internal static class UdpFeedListener {
        public const int DefaultPort = 47800;
        private const double FreshSeconds = 3;
        private static readonly object fixLock = new object();
        private static Thread worker;
        private static PositionFix latest;
        private static DateTime receivedUtc;

        public static int Port {
            get {
                int port;
                return int.TryParse(Environment.GetEnvironmentVariable("ZENRENIA_FEED_PORT"), out port) ? port : DefaultPort;
            }
        }

        public static bool TryGetFreshFix(out PositionFix fix) {
            lock (fixLock) {
                if (worker == null) {
                    worker = new Thread(Listen) { IsBackground = true, Name = "UdpFeedListener" };
                    worker.Start();
                }
                fix = latest;
                return fix != null && (DateTime.UtcNow - receivedUtc).TotalSeconds < FreshSeconds;
            }
        }

        private static PositionFix Parse(string text) {
            string[] parts = text.Split(';');
            double x, z;
            if (parts.Length != 2 || !WaypointRepository.TryParseNumber(parts[0], out x) || !WaypointRepository.TryParseNumber(parts[1], out z)) return null;
            return new PositionFix { PosX = x, PosZ = z };
        }

        private static void Listen() {
            try {
                using (UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Loopback, Port))) {
                    IPEndPoint sender = null;
                    while (true) {
                        PositionFix fix = Parse(Encoding.ASCII.GetString(client.Receive(ref sender)));
                        if (fix == null) continue;
                        lock (fixLock) {
                            latest = fix;
                            receivedUtc = DateTime.UtcNow;
                        }
                    }
                }
            } catch (SocketException) {
                lock (fixLock) {
                    worker = null;
                }
            }
        }
    }
}
