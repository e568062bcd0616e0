using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Dashboard;
using IxnoMex;
using Xunit;

namespace ZenreNia.Tests
{
    public class ActivationTests
    {
        private const string Key = "ABCDE-12345-FGHIJ-67890-KLMNO";

        private static ActivationForm ShowActivation(out Label status)
        {
            ActivationForm form = new ActivationForm();
            form.Show();
            status = Ui.Field<Label>(form, "statusLabel");
            return form;
        }

        private static void Activate(ActivationForm form, string key)
        {
            Ui.Field<TextBox>(form, "keyTextBox").Text = key;
            Ui.Field<Button>(form, "activateButton").PerformClick();
        }

        [Fact]
        public void MalformedKey_ShowsTheFormatMessage_AndSendsNothing()
        {
            Ui.Start();
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            Environment.SetEnvironmentVariable("ZENRENIA_LICENSE_URL", "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port + "/");
            Label status;
            using (ActivationForm form = ShowActivation(out status))
            {
                Assert.True(Ui.Pump(() => status.Text == "Dieses Gerät ist noch nicht aktiviert. Geben Sie Ihren Lizenzschlüssel ein."));
                Activate(form, "ABCDE-12345");
                Ui.Pump(() => false, 300);
                Assert.Equal("Das Format des Lizenzschlüssels ist ungültig (Beispiel: ABCDE-12345-FGHIJ-67890-KLMNO).", status.Text);
                Assert.False(server.Pending());
            }
            server.Stop();
        }

        [Fact]
        public void WellFormedKey_RefusedByTheServer_ShowsTheRefusalInTheChosenLanguage()
        {
            Ui.Start();
            Label status;
            using (ActivationForm form = ShowActivation(out status))
            {
                Activate(form, Key.ToLowerInvariant());
                Assert.True(Ui.Pump(() => status.Text == "Dieser Lizenzschlüssel ist ungültig."));
                Ui.Field<ComboBox>(form, "languageComboBox").SelectedItem = Localization.FindLanguage("en");
                Assert.Equal("This license key is not valid.", status.Text);
                Assert.Equal(DialogResult.None, form.DialogResult);
            }
        }

        [Fact]
        public void StoredActivation_IsRenewedWhenShown_AndTheRefusalIsShown()
        {
            Ui.Start();
            ZenreNiaLicenseState state = LicenseStore.CreateNew();
            state.ActivationId = "activation-1";
            state.ActivationSecret = "secret-1";
            LicenseStore.Save(state);
            Label status;
            using (ShowActivation(out status))
                Assert.True(Ui.Pump(() => status.Text == "Diese Aktivierung ist nicht mehr gültig. Geben Sie Ihren Lizenzschlüssel erneut ein."));
        }

        [Fact]
        public void Client_ReportsNoAnswer_AndRejectsAnAnswerWhoseSignatureFails()
        {
            Ui.Start();
            ZenreNiaLicenseState state = LicenseStore.CreateNew();
            string url = "http://127.0.0.1:" + Ui.FreePort() + "/";
            Environment.SetEnvironmentVariable("ZENRENIA_LICENSE_URL", url);
            LicenseStatus unanswered = LicenseClient.Activate(state, Key);
            Assert.False(unanswered.IsActivated);
            Assert.Equal("Der Lizenzserver ist nicht erreichbar. Prüfen Sie Ihre Verbindung und versuchen Sie es erneut.", unanswered.Message);

            HttpListener forger = new HttpListener();
            forger.Prefixes.Add(url);
            forger.Start();
            Task.Run(() =>
            {
                HttpListenerContext context = forger.GetContext();
                string lease = "{\"activationId\":\"a\",\"activationSecret\":\"s\",\"licenseId\":\"l\",\"leaseToken\":\"t\",\"startUnix\":1,\"endUnix\":2}";
                byte[] body = Encoding.UTF8.GetBytes("{\"payload\":\"" + LicenseStore.EncodeBase64Url(Encoding.UTF8.GetBytes(lease)) + "\",\"signature\":\"AAAA\"}");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            LicenseStatus forged = LicenseClient.Activate(state, Key);
            forger.Stop();
            Assert.False(forged.IsActivated);
            Assert.Equal("Die Antwort des Lizenzservers konnte nicht überprüft werden.", forged.Message);
            Assert.Null(state.ActivationId);
        }

        [Fact]
        public void Verifier_AcceptsOnlyTheUntouchedSignedData()
        {
            using (RSA key = RSA.Create())
            {
                key.KeySize = 2048;
                RSAParameters parameters = key.ExportParameters(false);
                string modulus = Convert.ToBase64String(parameters.Modulus);
                string exponent = Convert.ToBase64String(parameters.Exponent);
                byte[] data = Encoding.UTF8.GetBytes("{\"files\":[]}");
                byte[] signature = key.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                Assert.True(LicenseVerifier.VerifySignature(data, signature, modulus, exponent));
                byte[] tampered = (byte[])data.Clone();
                tampered[2] ^= 1;
                Assert.False(LicenseVerifier.VerifySignature(tampered, signature, modulus, exponent));
                byte[] forged = (byte[])signature.Clone();
                forged[9] ^= 1;
                Assert.False(LicenseVerifier.VerifySignature(data, forged, modulus, exponent));
                Assert.False(LicenseVerifier.VerifySignature(data, signature));
            }
        }

        [Fact]
        public void IntegrityChecker_ReportsAMissingOrUnsignedManifest()
        {
            Ui.Start();
            string error;
            Assert.False(IntegrityChecker.Verify(out error));
            Assert.Equal("Die Installation ist unvollständig: Das Integritätsmanifest fehlt.", error);
            string manifest = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "integrity.json");
            string signature = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "integrity.sig");
            File.WriteAllText(manifest, "{\"files\":[]}");
            File.WriteAllText(signature, "AAAA");
            try
            {
                Assert.False(IntegrityChecker.Verify(out error));
                Assert.Equal("Das Integritätsmanifest hat eine ungültige Signatur.", error);
            }
            finally
            {
                File.Delete(manifest);
                File.Delete(signature);
            }
        }

        [Fact]
        public void UpdateChecker_OrdersVersionsAsTheUpdateCheckNeeds()
        {
            Assert.True(UpdateChecker.CompareVersions("1.10", "1.9") > 0);
            Assert.True(UpdateChecker.CompareVersions("1.4.3", "1.5") < 0);
            Assert.Equal(0, UpdateChecker.CompareVersions("1.2", "1.2.0"));
            Assert.Equal(0, UpdateChecker.CompareVersions("1.5.0-beta", "1.5.0"));
        }
    }
}
