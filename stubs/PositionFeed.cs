// Stand-in for the game that sends the vehicle's position: it sends fixes in UdpFeedListener's format ("X;Z")
// to 127.0.0.1 on the feed port (ZENRENIA_FEED_PORT, else 47800), five a second along a straight path, and
// stops by itself at the end of the path.
// Start: mcs stubs/PositionFeed.cs -out:PositionFeed.exe && mono PositionFeed.exe [fromX fromZ toX toZ seconds]
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class PositionFeed
{
    public static void Main(string[] args)
    {
        double[] path = { 0, 0, 1000, 0, 60 };
        for (int index = 0; index < args.Length && index < path.Length; index++)
            path[index] = double.Parse(args[index], CultureInfo.InvariantCulture);
        int port;
        if (!int.TryParse(Environment.GetEnvironmentVariable("ZENRENIA_FEED_PORT"), out port))
            port = 47800;
        int steps = Math.Max(1, (int)(path[4] * 5));
        using (UdpClient client = new UdpClient())
        {
            for (int step = 0; step <= steps; step++)
            {
                double share = (double)step / steps;
                string fix = (path[0] + (path[2] - path[0]) * share).ToString("0.0", CultureInfo.InvariantCulture) + ";" + (path[1] + (path[3] - path[1]) * share).ToString("0.0", CultureInfo.InvariantCulture);
                byte[] datagram = Encoding.ASCII.GetBytes(fix);
                client.Send(datagram, datagram.Length, "127.0.0.1", port);
                Console.WriteLine(fix);
                Thread.Sleep(200);
            }
        }
    }
}
