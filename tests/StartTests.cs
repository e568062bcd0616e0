using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dashboard;
using IxnoMex;
using Microsoft.Web.WebView2.WinForms;
using Xunit;

namespace ZenreNia.Tests
{
    public class StartTests
    {
        private static MainForm NewMainForm(long leaseSecondsLeft = 1800)
        {
            ZenreNiaLicenseState state = LicenseStore.CreateNew();
            state.ActivationId = "activation-1";
            state.ActivationSecret = "secret-1";
            MainForm form = new MainForm(new LicenseSession { State = state, Lease = new LeaseWindow { EndUnix = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + leaseSecondsLeft } });
            form.Show();
            return form;
        }

        private static void ClickApp(DashboardPanel launcher, int index)
        {
            Ui.Mouse(launcher, "MouseClick", launcher.Width / 2, (int)Ui.Call(launcher, "GetItemTop", index, 4) + 5);
        }

        [Fact]
        public void Start_WithoutTheMakersSignedManifest_StopsAtTheIntegrityMessage()
        {
            Ui.Start();
            Func<string> shown = Ui.CloseActivationFormWhenShown();
            typeof(MainForm).Assembly.EntryPoint.Invoke(null, null);
            Assert.Equal("Die Installation ist unvollständig: Das Integritätsmanifest fehlt.", shown());
        }

        [Fact]
        public void Launcher_ShowsTheChosenPage_AndHomeReturnsToTheHud()
        {
            Ui.Start();
            using (MainForm form = NewMainForm())
            {
                BrowserSurface browser = Ui.Field<BrowserSurface>(form, "browser");
                HudOverlay hud = Ui.Field<HudOverlay>(form, "hud");
                SplitView2 settings = Ui.Field<SplitView2>(form, "settings");
                SliderPanel sound = Ui.Field<SliderPanel>(form, "sound");
                DashboardPanel launcher = Ui.Field<DashboardPanel>(browser, "_launcher");
                Assert.True(hud.Visible);

                ClickApp(launcher, 0);
                Assert.True(settings.Visible && !browser.Visible);
                Assert.Equal("Einstellungen", form.Text);
                DashboardPanel settingsLauncher = Ui.Field<DashboardPanel>(settings, "sidePanel");
                Ui.Click(settingsLauncher, Ui.Call(settingsLauncher, "GetBottomButtonRect"));
                Assert.True(browser.Visible && hud.Visible && !settings.Visible);

                ClickApp(Ui.Field<DashboardPanel>(browser, "_launcher"), 1);
                Assert.True(sound.Visible && !browser.Visible);
                Ui.Key(sound, Keys.Escape);
                Assert.True(browser.Visible && hud.Visible);

                ClickApp(launcher, 2);
                Assert.True(Ui.Pump(() => browser.Controls.OfType<WebView2>().Any(web => web.Visible)));
                Assert.False(hud.Visible);
                Assert.Equal("Web", form.Text);
                Ui.Click(launcher, Ui.Call(launcher, "GetBottomButtonRect"));
                Assert.True(hud.Visible);
            }
        }

        [Fact]
        public void SettingsApply_ResizesTheWindow()
        {
            Ui.Start();
            using (MainForm form = NewMainForm())
            {
                DashboardPanel2 page = Ui.Field<DashboardPanel2>(Ui.Field<SplitView2>(form, "settings"), "contentPanel");
                Rectangle section = (Rectangle)Ui.Call(page, "SizeSectionBounds");
                Ui.Click(page, Ui.Call(page, "IncreaseButtonBounds", Ui.Call(page, "WidthInputBounds", section)));
                Ui.Click(page, Ui.Call(page, "DecreaseButtonBounds", Ui.Call(page, "HeightInputBounds", section)));
                Ui.Click(page, Ui.Call(page, "ApplyButtonBounds", section));
                Assert.Equal(new Size(1290, 790), form.ClientSize);
            }
        }

        [Fact]
        public void RefusedRenewal_ShowsTheRefusal_AndClosesTheMainWindow()
        {
            Ui.Start();
            MainForm form = NewMainForm();
            Func<string> shown = Ui.CloseActivationFormWhenShown();
            Task renewal = form.RenewLeaseAsync();
            Assert.True(Ui.Pump(() => renewal.IsCompleted));
            Assert.Equal("Diese Aktivierung ist nicht mehr gültig. Geben Sie Ihren Lizenzschlüssel erneut ein.", shown());
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void UnansweredRenewal_KeepsTheWindowUntilTheLeaseEnds()
        {
            Ui.Start();
            Environment.SetEnvironmentVariable("ZENRENIA_LICENSE_URL", "http://127.0.0.1:" + Ui.FreePort() + "/");
            using (MainForm form = NewMainForm())
            {
                Task renewal = form.RenewLeaseAsync();
                Assert.True(Ui.Pump(() => renewal.IsCompleted));
                Assert.False(form.IsDisposed);
            }
            MainForm expired = NewMainForm(-1);
            Func<string> shown = Ui.CloseActivationFormWhenShown();
            Task late = expired.RenewLeaseAsync();
            Assert.True(Ui.Pump(() => late.IsCompleted));
            Assert.StartsWith("Der Lizenzserver ist nicht erreichbar.", shown());
            Assert.True(expired.IsDisposed);
        }
    }
}
