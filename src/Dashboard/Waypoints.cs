using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Dashboard {
    internal sealed class Waypoint {
        public string Name;
        public double PositionX;
        public double PositionZ;
        public double Radius;
        public int SpeedLimit;
    }

    internal sealed class PositionFix {
        public double PosX;
        public double PosZ;
    }

    internal sealed class NearbyResult {
        public Waypoint Target;
        public double Distance;
    }

    // The waypoint file holds one waypoint a line: Name;X;Z;Radius;SpeedLimit (invariant numbers).
    // Lines that do not parse, comments among them, are skipped.
    internal static class WaypointRepository {
        private static readonly object cacheLock = new object();
        private static string cachedKey;
        private static List<Waypoint> cached = new List<Waypoint>();

        public static string GetWaypointFilePath() {
            return Path.Combine(Localization.DataDirectory, "waypoints.txt");
        }

        public static List<Waypoint> GetWaypoints() {
            FileInfo file = new FileInfo(GetWaypointFilePath());
            string key = file.Exists ? file.FullName + "|" + file.LastWriteTimeUtc.Ticks + "|" + file.Length : file.FullName;
            lock (cacheLock) {
                if (key == cachedKey) return cached;
                try {
                    cached = file.Exists ? Parse(File.ReadAllLines(file.FullName)) : new List<Waypoint>();
                    cachedKey = key;
                } catch (IOException) {
                    cached = new List<Waypoint>();
                }
                return cached;
            }
        }

        public static List<NearbyResult> FindNearest(PositionFix fix, int count) {
            List<NearbyResult> nearby = new List<NearbyResult>();
            foreach (Waypoint waypoint in GetWaypoints()) {
                double offsetX = waypoint.PositionX - fix.PosX;
                double offsetZ = waypoint.PositionZ - fix.PosZ;
                double distance = Math.Sqrt(offsetX * offsetX + offsetZ * offsetZ);
                if (distance <= waypoint.Radius) nearby.Add(new NearbyResult { Target = waypoint, Distance = distance });
            }
            nearby.Sort((left, right) => left.Distance.CompareTo(right.Distance));
            if (nearby.Count > count) nearby.RemoveRange(count, nearby.Count - count);
            return nearby;
        }

        internal static bool TryParseNumber(string text, out double value) {
            return double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private static List<Waypoint> Parse(string[] lines) {
            List<Waypoint> waypoints = new List<Waypoint>();
            foreach (string line in lines) {
                string[] parts = line.Split(';');
                double x, z, radius;
                int speedLimit;
                if (parts.Length == 5 && parts[0].Trim().Length > 0 && TryParseNumber(parts[1], out x) && TryParseNumber(parts[2], out z) && TryParseNumber(parts[3], out radius)
                    && int.TryParse(parts[4].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out speedLimit)) {
                    waypoints.Add(new Waypoint { Name = parts[0].Trim(), PositionX = x, PositionZ = z, Radius = radius, SpeedLimit = speedLimit });
                }
            }
            return waypoints;
        }
    }
}
