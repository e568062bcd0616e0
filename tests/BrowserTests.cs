using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dashboard;
using IxnoMex;
using Microsoft.Web.WebView2.WinForms;
using Xunit;
using MenuItem = Dashboard.MenuItem;

namespace ZenreNia.Tests
{
    public class BrowserTests
    {
        private static Form Host(out BrowserSurface browser)
        {
            Form host = new Form { ClientSize = new Size(1280, 800) };
            browser = new BrowserSurface { Dock = DockStyle.Fill };
            host.Controls.Add(browser);
            host.Show();
            return host;
        }

        private static MenuItem App(string id)
        {
            return ServiceCatalog.BuildDisplayList().Single(item => item.Id == id);
        }

        private static WebView2 Navigate(BrowserSurface browser, MenuItem item)
        {
            Task navigation = browser.NavigateAsync(item);
            Assert.True(Ui.Pump(() => navigation.IsCompleted));
            return browser.Controls.OfType<WebView2>().SingleOrDefault(surface => surface.Visible);
        }

        [Fact]
        public void NavigateAsync_ShowsEachWebAppOnItsOwnSurfaceAndProfile()
        {
            Ui.Start();
            BrowserSurface browser;
            using (Host(out browser))
            {
                WebView2 web = Navigate(browser, App("Web"));
                Assert.Equal(new Uri("https://web.zenrenia.example/"), web.Source);
                Assert.Equal("Web", web.CoreWebView2.Profile.ProfileName);
                WebView2 dashboards = Navigate(browser, App("Dashboards"));
                Assert.NotSame(web, dashboards);
                Assert.Equal(new Uri("https://dashboards.zenrenia.example/"), dashboards.Source);
                Assert.Equal("Dashboards", dashboards.CoreWebView2.Profile.ProfileName);
            }
        }

        [Fact]
        public void NavigateAsync_IgnoresAnAppWithoutUrlOrWithAnUnknownId()
        {
            Ui.Start();
            BrowserSurface browser;
            using (Host(out browser))
            {
                Assert.Null(Navigate(browser, App("Settings")));
                Assert.Null(Navigate(browser, new MenuItem("Maps", "Maps", Color.Red, "maps.png", "https://maps.zenrenia.example/")));
            }
        }

        [Fact]
        public void ResetAsync_AfterANavigation_LeavesNoSurfaceActive_AndTheAppsOpenAgain()
        {
            Ui.Start();
            BrowserSurface browser;
            using (Host(out browser))
            {
                Assert.NotNull(Navigate(browser, App("Routes")));
                Task reset = browser.ResetAsync();
                Assert.True(Ui.Pump(() => reset.IsCompleted));
                Assert.Null(Ui.Field<WebView2>(browser, "_active"));
                Assert.DoesNotContain(browser.Controls.OfType<WebView2>(), surface => surface.Visible);
                WebView2 routes = Navigate(browser, App("Routes"));
                Assert.Equal(new Uri("https://routes.zenrenia.example/"), routes.Source);
            }
        }
    }
}
