// Stand-in for the Microsoft Edge WebView2 runtime (Microsoft.Web.WebView2), which renders pages only on
// Windows. Non-Windows builds compile this file instead of the package: it holds exactly the members that
// IxnoMex.BrowserSurface calls. It renders no page: the control keeps its Source history and paints the URL it
// shows; the environment keeps its user data folder and language, the profile its name and private-mode flag.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.Core
{
    public sealed class CoreWebView2EnvironmentOptions
    {
        public bool ExclusiveUserDataFolderAccess { get; set; }
        public string Language { get; set; }
    }

    public sealed class CoreWebView2ControllerOptions
    {
        public string ProfileName { get; set; }
        public bool IsInPrivateModeEnabled { get; set; }
        public string ScriptLocale { get; set; }
    }

    public sealed class CoreWebView2Environment
    {
        public string UserDataFolder { get; private set; }
        public string Language { get; private set; }

        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder, string userDataFolder, CoreWebView2EnvironmentOptions options)
        {
            return Task.FromResult(new CoreWebView2Environment { UserDataFolder = userDataFolder, Language = options == null ? null : options.Language });
        }

        public CoreWebView2ControllerOptions CreateCoreWebView2ControllerOptions()
        {
            return new CoreWebView2ControllerOptions();
        }
    }

    public sealed class CoreWebView2Settings
    {
        public bool AreDefaultContextMenusEnabled { get; set; }
        public bool AreDevToolsEnabled { get; set; }
        public bool IsStatusBarEnabled { get; set; }
    }

    public sealed class CoreWebView2Profile
    {
        public string ProfileName { get; internal set; }
        public bool IsInPrivateModeEnabled { get; internal set; }
    }

    public sealed class CoreWebView2
    {
        private readonly WinForms.WebView2 owner;

        internal CoreWebView2(WinForms.WebView2 owner, CoreWebView2ControllerOptions options)
        {
            this.owner = owner;
            Settings = new CoreWebView2Settings();
            Profile = new CoreWebView2Profile { ProfileName = options.ProfileName, IsInPrivateModeEnabled = options.IsInPrivateModeEnabled };
        }

        public CoreWebView2Settings Settings { get; private set; }
        public CoreWebView2Profile Profile { get; private set; }
        public bool CanGoBack { get { return owner.History.Count > 0; } }

        public void GoBack()
        {
            if (CanGoBack) owner.ShowPage(owner.History.Pop());
        }

        public void Stop()
        {
        }

        public Task<string> ExecuteScriptAsync(string javaScript)
        {
            return Task.FromResult("null");
        }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    using Microsoft.Web.WebView2.Core;

    public class WebView2 : Control
    {
        private Uri source;
        internal readonly Stack<Uri> History = new Stack<Uri>();

        public WebView2()
        {
            DoubleBuffered = true;
        }

        public Color DefaultBackgroundColor { get; set; }
        public CoreWebView2 CoreWebView2 { get; private set; }

        public Uri Source
        {
            get { return source; }
            set
            {
                if (source != null) History.Push(source);
                ShowPage(value);
            }
        }

        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment, CoreWebView2ControllerOptions controllerOptions)
        {
            if (CoreWebView2 == null) CoreWebView2 = new CoreWebView2(this, controllerOptions);
            return Task.FromResult(0);
        }

        internal void ShowPage(Uri page)
        {
            source = page;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(DefaultBackgroundColor);
            using (Font font = new Font(FontFamily.GenericSansSerif, 14f))
                TextRenderer.DrawText(e.Graphics, source == null ? string.Empty : source.ToString(), font, ClientRectangle, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
