using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using Dashboard;
using Xunit;

namespace ZenreNia.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void ChoosingALanguageOnTheSettingsPage_SavesIt_AndTextsComeFromItsCatalog()
        {
            string folder = Ui.Start();
            using (SplitView2 view = new SplitView2 { Size = new Size(1280, 800) })
            {
                bool refreshed = false;
                view.AddContentRefreshed(() => refreshed = true);
                DashboardPanel2 page = Ui.Field<DashboardPanel2>(view, "contentPanel");
                Ui.Click(page, Ui.Call(page, "RowBounds", 0));
                int french = Localization.Languages.IndexOf(Localization.FindLanguage("fr"));
                Ui.Click(page, Ui.Call(page, "LanguageItemBounds", Ui.Call(page, "LanguageListBounds"), french));
                Assert.True(refreshed);
            }
            Assert.Equal("fr", File.ReadAllText(Path.Combine(folder, "language.txt")));
            Assert.Equal("Paramètres", Localization.Translate("Settings", "Einstellungen"));
            Assert.Equal("Le serveur de licences a refusé l’activation.", LicenseClient.GetErrorMessage("refused"));
        }

        [Fact]
        public void ATextMissingFromACatalog_FallsBackToGerman()
        {
            string folder = Ui.Start();
            File.WriteAllText(Path.Combine(folder, "da.lang"), "de=Einstellungen\nda=Indstillinger\n");
            System.Environment.SetEnvironmentVariable("ZENRENIA_TRANSLATIONS_DIR", folder);
            Ui.ResetLocalization();
            try
            {
                Localization.SetLanguage("da");
                Assert.Equal("Indstillinger", Localization.Translate("Settings", "Einstellungen"));
                Assert.Equal("Lautstärke", Localization.Translate("Volume", "Lautstärke"));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("ZENRENIA_TRANSLATIONS_DIR", null);
                Ui.ResetLocalization();
            }
        }

        [Fact]
        public void FirstStart_PicksTheLanguageOfTheSystemCulture()
        {
            string folder = Ui.Start();
            File.Delete(Path.Combine(folder, "language.txt"));
            CultureInfo previous = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("pt-PT");
                Ui.ResetLocalization();
                Assert.Equal("pt-PT", Localization.CurrentLanguage);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-CA");
                Ui.ResetLocalization();
                Assert.Equal("fr", Localization.CurrentLanguage);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = previous;
            }
        }
    }
}
