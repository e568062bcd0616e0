using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Dashboard;
using Xunit;

namespace ZenreNia.Tests
{
    public class HudTests
    {
        private static void Waypoints(params string[] lines)
        {
            Directory.CreateDirectory(Localization.DataDirectory);
            File.WriteAllLines(WaypointRepository.GetWaypointFilePath(), lines);
        }

        private static void Send(params string[] datagrams)
        {
            using (UdpClient client = new UdpClient())
                foreach (string datagram in datagrams)
                    client.Send(Encoding.ASCII.GetBytes(datagram), datagram.Length, "127.0.0.1", UdpFeedListener.Port);
        }

        private static void SendUntilFresh(string datagram, double x)
        {
            PositionFix fix;
            Assert.True(Ui.Pump(() =>
            {
                Send(datagram);
                Thread.Sleep(20);
                return UdpFeedListener.TryGetFreshFix(out fix) && fix.PosX == x;
            }));
        }

        [Fact]
        public void Hud_ShowsNumberedMarkersOfTheWaypointsInRange_NearestHighlighted_AndZooms()
        {
            Ui.Start();
            Waypoints("Depot;100;0;500;50", "Gate;-300;0;500;30", "Harbour;5000;0;400;80", "Rest Area;0;200;300;100");
            SendUntilFresh("0;0", 0);
            using (Form host = new Form { ClientSize = new Size(1161, 800) })
            {
                HudOverlay hud = new HudOverlay { Bounds = host.ClientRectangle };
                host.Controls.Add(hud);
                host.Show();
                hud.RefreshView();
                List<VehicleMarker> markers = Ui.Field<List<VehicleMarker>>(hud, "markers");
                Assert.Equal(new[] { 50, 100, 30 }, markers.Where(marker => marker.Visible).Select(marker => marker.GetNumber()));
                Assert.Equal(new[] { true, false, false }, markers.Take(3).Select(marker => marker.GetHighlighted()));
                Assert.False(markers[3].Visible);
                Assert.Equal(15, markers[1].Top - markers[0].Top);

                int gateLeft = markers[2].Left;
                Ui.Click(hud, Ui.Call(hud, "ZoomInButtonRect"));
                Assert.True(markers[2].Left < gateLeft);
                Ui.Click(hud, Ui.Call(hud, "ZoomOutButtonRect"));
                Assert.Equal(gateLeft, markers[2].Left);
            }
        }

        [Fact]
        public void FindNearest_KeepsTheWaypointsWithinTheirRadius_NearestFirst()
        {
            Ui.Start();
            Waypoints("Far;0;90;50;10", "Edge;0;-40;40;20", "Near;30;0;100;30", "Middle;0;60;100;40");
            List<NearbyResult> found = WaypointRepository.FindNearest(new PositionFix { PosX = 0, PosZ = 0 }, 2);
            Assert.Equal(new[] { "Near", "Edge" }, found.Select(result => result.Target.Name));
            Assert.Equal(30, found[0].Distance, 6);
            Assert.Equal(3, WaypointRepository.FindNearest(new PositionFix { PosX = 0, PosZ = 0 }, 5).Count);
        }

        [Fact]
        public void MalformedLinesAndDatagrams_AreIgnored_AndAChangedFileIsReadAgain()
        {
            Ui.Start();
            Waypoints("# name;x;z;radius;speed limit", "Depot;1;2;3;50", "Broken;x;2;3;50", "Short;1;2", "Gate;4;5;6;30");
            Assert.Equal(new[] { "Depot", "Gate" }, WaypointRepository.GetWaypoints().Select(waypoint => waypoint.Name));
            File.AppendAllText(WaypointRepository.GetWaypointFilePath(), "Harbour;7;8;9;80\n");
            Assert.Equal(3, WaypointRepository.GetWaypoints().Count);

            SendUntilFresh("12.5;-3", 12.5);
            Send("not a fix", "1;2;3", "4;south");
            Thread.Sleep(300);
            PositionFix fix;
            Assert.True(UdpFeedListener.TryGetFreshFix(out fix));
            Assert.Equal(new[] { 12.5, -3 }, new[] { fix.PosX, fix.PosZ });
        }

        [Fact]
        public void AFixOlderThanAFewSeconds_IsNotFresh()
        {
            Ui.Start();
            SendUntilFresh("7;7", 7);
            Thread.Sleep(3200);
            PositionFix fix;
            Assert.False(UdpFeedListener.TryGetFreshFix(out fix));
        }
    }
}
