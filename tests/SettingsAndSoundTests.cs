using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dashboard;
using Xunit;

namespace ZenreNia.Tests
{
    public class SettingsAndSoundTests
    {
        private static DashboardPanel2 Page(SplitView2 view)
        {
            return Ui.Field<DashboardPanel2>(view, "contentPanel");
        }

        [Fact]
        public void ApplyPastTheMaximum_RaisesTheClampedSize_AndSavesIt()
        {
            Ui.Start();
            using (SplitView2 view = new SplitView2 { Size = new Size(1280, 800) })
            {
                Size raised = Size.Empty;
                view.AddContentSizeChanged(size => raised = size);
                DashboardPanel2 page = Page(view);
                Ui.Field<NumericUpDown>(page, "widthInput").Value = 2555;
                Rectangle section = (Rectangle)Ui.Call(page, "SizeSectionBounds");
                object increase = Ui.Call(page, "IncreaseButtonBounds", Ui.Call(page, "WidthInputBounds", section));
                Ui.Click(page, increase);
                Ui.Click(page, increase);
                Ui.Click(page, Ui.Call(page, "ApplyButtonBounds", section));
                Assert.Equal(new Size(2560, 800), raised);
                Assert.Equal(new Size(2560, 800), SettingsStore.CurrentWindowSize());
            }
            Assert.Equal(new Size(1024, 600), SettingsStore.SetWindowSize(new Size(10, 10)));
        }

        [Fact]
        public void BrightnessDrag_SavesAClampedValue()
        {
            Ui.Start();
            using (SplitView2 view = new SplitView2 { Size = new Size(1280, 800) })
            {
                DashboardPanel2 page = Page(view);
                Rectangle slider = (Rectangle)Ui.Call(page, "SliderBounds", Ui.Call(page, "BrightnessSectionBounds"));
                int y = slider.Y + slider.Height / 2;
                Ui.Mouse(page, "MouseDown", slider.X + slider.Width / 2, y);
                Assert.Equal(55, SettingsStore.Brightness());
                Ui.Mouse(page, "MouseMove", slider.Right + 300, y);
                Ui.Mouse(page, "MouseUp", slider.Right + 300, y);
                Assert.Equal(100, SettingsStore.Brightness());
                Ui.Mouse(page, "MouseDown", slider.X - 8, y);
                Assert.Equal(10, SettingsStore.Brightness());
            }
        }

        [Fact]
        public void ResetPinnedApps_RestoresTheCatalogOrder_WithIcons()
        {
            Ui.Start();
            SettingsStore.Change(values => values.Pinned.AddRange(new[] { "Routes", "Web" }));
            Assert.Equal(new[] { "Routes", "Web", "Settings", "Sound" }, ServiceCatalog.BuildDisplayList().Take(4).Select(item => item.Id));
            using (SplitView2 view = new SplitView2 { Size = new Size(1280, 800) })
            {
                bool refreshed = false;
                view.AddContentRefreshed(() => refreshed = true);
                Ui.Click(Page(view), Ui.Call(Page(view), "ResetButtonBounds"));
                Assert.True(refreshed);
            }
            Assert.Equal(new[] { "Settings", "Sound", "Web", "Dashboards", "Status", "Community", "Routes" }, ServiceCatalog.BuildDisplayList().Select(item => item.Id));
            Assert.All(ServiceCatalog.BuildDisplayList(), item => Assert.NotNull(item.LoadImage()));
        }

        [Fact]
        public void SoundPage_KeysAndDragChangeAndSaveTheVolume()
        {
            Ui.Start();
            using (SliderPanel panel = new SliderPanel { Size = new Size(1161, 800) })
            {
                Ui.Key(panel, Keys.Right);
                Assert.Equal(75, VolumeSettings.GetVolume());
                Ui.Key(panel, Keys.End);
                Ui.Key(panel, Keys.Up);
                Assert.Equal(100, VolumeSettings.GetVolume());
                Ui.Key(panel, Keys.Home);
                Ui.Key(panel, Keys.Down);
                Assert.Equal(0, VolumeSettings.GetVolume());
                Rectangle slider = (Rectangle)Ui.Call(panel, "GetSliderRect");
                Ui.Mouse(panel, "MouseDown", slider.X + slider.Width / 4, slider.Y);
                Ui.Mouse(panel, "MouseUp", slider.X + slider.Width / 4, slider.Y);
                Assert.Equal(25, VolumeSettings.GetVolume());
            }
        }

        [Fact]
        public void SoundPage_TestButtonPlaysTheToneAtTheSavedVolume()
        {
            Ui.Start();
            File.Delete(Ui.SoundFile);
            using (SliderPanel panel = new SliderPanel { Size = new Size(1161, 800) })
            {
                Ui.Key(panel, Keys.End);
                for (int step = 0; step < 10; step++)
                    Ui.Key(panel, Keys.Left);
                Rectangle button = (Rectangle)Ui.Call(panel, "GetTestSoundRect");
                Ui.Mouse(panel, "MouseDown", button.X + 10, button.Y + 10);
            }
            byte[] tone = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sounds", "test-tone.wav"));
            Assert.True(Ui.Pump(() =>
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return File.Exists(Ui.SoundFile) && new FileInfo(Ui.SoundFile).Length > 0;
            }, 30000));
            byte[] played;
            using (FileStream stream = new FileStream(Ui.SoundFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                played = new byte[stream.Length];
                stream.Read(played, 0, played.Length);
            }
            Assert.InRange(played.Length, (tone.Length - 44) / 2, tone.Length - 44);
            for (int index = 0; index < played.Length / 2; index++)
                Assert.Equal((short)(BitConverter.ToInt16(tone, 44 + index * 2) / 2), BitConverter.ToInt16(played, index * 2));
        }
    }
}
