using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using IxnoMex;
using Resources;

namespace Dashboard
{
    // The main window: the home page (BrowserSurface with the HUD over its content area), the settings page
    // and the sound page, one shown at a time; it renews the licence lease while it runs.
    internal sealed class MainForm : Form
    {
        private readonly BrowserSurface browser = new BrowserSurface();
        private readonly HudOverlay hud = new HudOverlay();
        private readonly SplitView2 settings = new SplitView2();
        private readonly SliderPanel sound = new SliderPanel();
        private readonly Timer renewTimer = new Timer();
        private LicenseSession session;

        public MainForm(LicenseSession session)
        {
            this.session = session;
            Text = StringTable.GetCachedString452();
            BackColor = Color.FromArgb(4, 9, 24);
            ClientSize = SettingsStore.CurrentWindowSize();
            MinimumSize = SettingsStore.MinimumWindowSize();
            foreach (Control page in new Control[] { browser, settings, sound })
            {
                page.Dock = DockStyle.Fill;
                Controls.Add(page);
            }
            browser.Controls.Add(hud);
            browser.Resize += delegate { LayoutHud(); };
            browser.OpenRequested += Open;
            settings.AddMenuItemSelected(Open);
            browser.AddBackHandler(ShowHome);
            settings.AddHomeClicked(ShowHome);
            sound.Confirmed += ShowHome;
            settings.AddContentRefreshed(delegate { settings.Redraw(); browser.Refresh(); Invalidate(true); });
            settings.AddContentSizeChanged(delegate (Size size) { ClientSize = size; });
            renewTimer.Interval = LicenseConstants.RenewIntervalSeconds * 1000;
            renewTimer.Tick += async delegate { await RenewLeaseAsync(); };
            renewTimer.Start();
            FormClosed += async delegate { renewTimer.Stop(); await browser.ResetAsync(); };
            LayoutHud();
            ShowHome();
        }

        internal async Task RenewLeaseAsync()
        {
            LicenseStatus result = await Task.Run(() => LicenseClient.Renew(session.State));
            if (result.IsActivated)
            {
                session = result.Session;
                return;
            }
            bool refused = result.Code != LicenseClient.NoConnectionCode && result.Code != LicenseClient.InvalidSignatureCode;
            if (!refused && DateTimeOffset.UtcNow.ToUnixTimeSeconds() < session.Lease.EndUnix)
                return;
            renewTimer.Stop();
            Hide();
            using (ActivationForm expired = ActivationForm.Create(result.Message))
                expired.ShowDialog();
            Close();
        }

        private async void Open(MenuItem item)
        {
            Text = item.ResolveTitle();
            if (string.Equals(item.Id, StringTable.GetCachedString34(), StringComparison.OrdinalIgnoreCase))
            {
                ShowPage(settings);
            }
            else if (string.Equals(item.Id, StringTable.GetCachedString32(), StringComparison.OrdinalIgnoreCase))
            {
                sound.ReloadValue();
                ShowPage(sound);
                sound.Focus();
            }
            else
            {
                ShowPage(browser);
                hud.Visible = false;
                await browser.NavigateAsync(item);
            }
        }

        private void ShowHome()
        {
            Text = StringTable.GetCachedString452();
            ShowPage(browser);
            hud.Visible = true;
            hud.BringToFront();
            hud.RefreshView();
        }

        private void ShowPage(Control page)
        {
            foreach (Control control in Controls)
                control.Visible = control == page;
        }

        // The content area right of the launcher, whose width rule is BrowserSurface's and SplitView2's.
        private void LayoutHud()
        {
            int launcherWidth = Math.Max(70, (int)Math.Round(69.0 * browser.Width / 744.0));
            hud.Bounds = new Rectangle(launcherWidth, 0, Math.Max(1, browser.Width - launcherWidth), Math.Max(1, browser.Height));
        }
    }
}
