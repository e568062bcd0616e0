using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Dashboard;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenreNia.Tests
{
    // Shared set-up for driving the real controls: a fresh data folder per test, the licence server stand-in,
    // the ALSA sound-file stand-in, a WinForms synchronization context, and reflection-based input.
    internal static class Ui
    {
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        public static readonly string SoundFile = Path.Combine(Path.GetTempPath(), "zenrenia-tests-" + Guid.NewGuid().ToString("N") + ".raw");
        public static readonly string LicenseServerUrl = "http://127.0.0.1:" + FreePort() + "/";

        static Ui()
        {
            Environment.SetEnvironmentVariable("ALSA_CONFIG_PATH", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "asound.conf"));
            Environment.SetEnvironmentVariable("ZENRENIA_SOUND_OUT", SoundFile);
            Environment.SetEnvironmentVariable("ZENRENIA_FEED_PORT", FreePort().ToString());
            Stubs.LicenseServer.Start(LicenseServerUrl);
        }

        public static string Start()
        {
            string folder = Path.Combine(Path.GetTempPath(), "zenrenia-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("ZENRENIA_DATA_DIR", folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(folder, "user"));
            Environment.SetEnvironmentVariable("ZENRENIA_LICENSE_URL", LicenseServerUrl);
            Localization.SetLanguage("de");
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            return folder;
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, Members).GetValue(target);
        }

        public static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, Members).Invoke(target, args);
        }

        public static void Mouse(Control control, string action, int x, int y)
        {
            Call(control, "On" + action, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        public static void Click(Control control, object bounds)
        {
            Rectangle rectangle = (Rectangle)bounds;
            Mouse(control, "MouseClick", rectangle.X + rectangle.Width / 2, rectangle.Y + rectangle.Height / 2);
        }

        // The window hands an arrow key to OnKeyDown only when the control takes it as an input key;
        // otherwise the form's dialog navigation takes it.
        public static void Key(Control control, Keys key)
        {
            bool arrow = key == Keys.Left || key == Keys.Right || key == Keys.Up || key == Keys.Down;
            if (!arrow || (bool)Call(control, "IsInputKey", key))
                Call(control, "OnKeyDown", new KeyEventArgs(key));
        }

        public static bool Pump(Func<bool> done, int milliseconds = 15000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (!done())
            {
                if (DateTime.UtcNow > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        // Closes the first ActivationForm that shows (a dialog waits for its user) and hands on its status text.
        public static Func<string> CloseActivationFormWhenShown()
        {
            string text = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                ActivationForm form = Application.OpenForms.OfType<ActivationForm>().FirstOrDefault(candidate => candidate.Visible);
                if (form == null)
                    return;
                timer.Stop();
                text = Field<Label>(form, "statusLabel").Text;
                form.Close();
            };
            timer.Start();
            return () => text;
        }

        // Forgets the loaded language and catalogs, as at a new start.
        public static void ResetLocalization()
        {
            typeof(Localization).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            ((IDictionary)typeof(Localization).GetField("Catalogs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }
    }
}
