using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;

namespace Dashboard
{
    // settings.json in Localization.DataDirectory: window size, brightness, volume and pinned app ids.
    internal static class SettingsStore
    {
        private static readonly object SyncRoot = new object();

        internal sealed class Values
        {
            public int Width = 1280;
            public int Height = 800;
            public int Brightness = 80;
            public int Volume = 70;
            public List<string> Pinned = new List<string>();
        }

        private static string GetFilePath()
        {
            return Path.Combine(Localization.DataDirectory, "settings.json");
        }

        internal static Values Load()
        {
            try
            {
                if (File.Exists(GetFilePath()))
                    return new JavaScriptSerializer().Deserialize<Values>(File.ReadAllText(GetFilePath(), Encoding.UTF8)) ?? new Values();
            }
            catch
            {
            }
            return new Values();
        }

        internal static void Change(Action<Values> change)
        {
            lock (SyncRoot)
            {
                Values values = Load();
                change(values);
                Directory.CreateDirectory(Localization.DataDirectory);
                File.WriteAllText(GetFilePath(), new JavaScriptSerializer().Serialize(values), new UTF8Encoding(false));
            }
        }

        public static Size MinimumWindowSize()
        {
            return new Size(1024, 600);
        }

        public static Size MaximumWindowSize()
        {
            return new Size(2560, 1600);
        }

        public static Size CurrentWindowSize()
        {
            Values values = Load();
            return ClampWindowSize(new Size(values.Width, values.Height));
        }

        public static Size SetWindowSize(Size size)
        {
            Size kept = ClampWindowSize(size);
            Change(values => { values.Width = kept.Width; values.Height = kept.Height; });
            return kept;
        }

        public static int Brightness()
        {
            return Clamp(Load().Brightness, MinimumBrightness(), MaximumBrightness());
        }

        public static int MinimumBrightness()
        {
            return 10;
        }

        public static int MaximumBrightness()
        {
            return 100;
        }

        public static void SetBrightness(int brightness)
        {
            int kept = Clamp(brightness, MinimumBrightness(), MaximumBrightness());
            Change(values => values.Brightness = kept);
        }

        public static void ClearPinned()
        {
            Change(values => values.Pinned.Clear());
        }

        public static string BrowserDataPath()
        {
            return Path.Combine(Localization.DataDirectory, LicenseConstants.GetStorageName());
        }

        internal static int Clamp(int value, int minimum, int maximum)
        {
            return Math.Max(minimum, Math.Min(maximum, value));
        }

        private static Size ClampWindowSize(Size size)
        {
            return new Size(Clamp(size.Width, MinimumWindowSize().Width, MaximumWindowSize().Width), Clamp(size.Height, MinimumWindowSize().Height, MaximumWindowSize().Height));
        }
    }

    internal static class VolumeSettings
    {
        public static int GetVolume()
        {
            return SettingsStore.Clamp(SettingsStore.Load().Volume, 0, 100);
        }

        public static void SetVolume(int volume)
        {
            int kept = SettingsStore.Clamp(volume, 0, 100);
            SettingsStore.Change(values => values.Volume = kept);
        }
    }
}
