/*
 * Hosts five WebView2 browser views beside a launcher side panel and shows at most one view at a
 * time, each backed by its own named profile in one shared WebView2 environment. Launcher events
 * are forwarded to handler chains that callers attach and detach through lock-free
 * compare-exchange loops. NavigateAsync picks a view from the menu item's Id, hides the old view
 * and pauses its media, initializes the new view on first use, and then shows it. A generation
 * counter, bumped by every navigation and by ResetAsync, makes an older navigation stop after any
 * await once a newer call has started. ResetAsync disposes and recreates every view and drops the
 * cached environment so the next navigation builds a fresh one.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace IxnoMex
{
    internal sealed class BrowserSurface : UserControl
    {
        /// <summary>
        /// Invoked by the launcher's HomeClicked event, and by its Refreshed event when the active
        /// view has no back history.
        /// </summary>
        private Action _back;
        /// <summary>
        /// Invoked by the launcher's PageChanged event; filled through AddRefreshHandler and
        /// RemoveRefreshHandler.
        /// </summary>
        private Action _minimize;
        /// <summary>
        /// Invoked by the launcher's Closing event; filled through AddHomeHandler and
        /// RemoveHomeHandler.
        /// </summary>
        private Action _close;
        private Action<global::Dashboard.MenuItem> _open;
        private readonly global::Dashboard.DashboardPanel _launcher;
        private WebView2 _web;
        private WebView2 _dashboards;
        private WebView2 _status;
        private WebView2 _community;
        private WebView2 _routes;
        private CoreWebView2Environment _environment;
        /// <summary>
        /// Shared by every view, so the environment is created once; ResetAsync clears it so a new
        /// one is created afterwards.
        /// </summary>
        private Task<CoreWebView2Environment> _environmentTask;
        /// <summary>
        /// One cached task per view, so concurrent or repeated navigations to the same view await a
        /// single initialization.
        /// </summary>
        private Task _webEnsureTask;
        private Task _dashboardEnsureTask;
        private Task _statusEnsureTask;
        private Task _communityEnsureTask;
        private Task _routesEnsureTask;
        /// <summary>
        /// The view currently shown; it is null while a switch is in progress or after a reset.
        /// </summary>
        private WebView2 _active;
        /// <summary>
        /// Incremented by each NavigateAsync and ResetAsync call; a navigation compares its own
        /// copy after each await and returns if the value has moved on.
        /// </summary>
        private int _generation;

        public void AddBackHandler(Action handler)
        {
            // Reads the current chain, builds a combined chain and swaps it in only if the field
            // still holds what was read; otherwise it retries, so a concurrent add or remove is
            // never lost.
            Action current;
            do { current = _back; }
            while (!object.ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref _back, (Action)Delegate.Combine(current, handler), current), current));
        }

        public void RemoveBackHandler(Action handler)
        {
            Action current;
            do { current = _back; }
            while (!object.ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref _back, (Action)Delegate.Remove(current, handler), current), current));
        }

        public void AddRefreshHandler(Action handler)
        {
            Action current;
            do { current = _minimize; }
            while (!object.ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref _minimize, (Action)Delegate.Combine(current, handler), current), current));
        }

        public void RemoveRefreshHandler(Action handler)
        {
            Action current;
            do { current = _minimize; }
            while (!object.ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref _minimize, (Action)Delegate.Remove(current, handler), current), current));
        }

        public void AddHomeHandler(Action handler)
        {
            Action current;
            do { current = _close; }
            while (!object.ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref _close, (Action)Delegate.Combine(current, handler), current), current));
        }

        public void RemoveHomeHandler(Action handler)
        {
            Action current;
            do { current = _close; }
            while (!object.ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref _close, (Action)Delegate.Remove(current, handler), current), current));
        }

        public event Action<global::Dashboard.MenuItem> OpenRequested
        {
            add
            {
                Action<global::Dashboard.MenuItem> current;
                do { current = _open; }
                while (!object.ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref _open, (Action<global::Dashboard.MenuItem>)Delegate.Combine(current, value), current), current));
            }
            remove
            {
                Action<global::Dashboard.MenuItem> current;
                do { current = _open; }
                while (!object.ReferenceEquals(System.Threading.Interlocked.CompareExchange(ref _open, (Action<global::Dashboard.MenuItem>)Delegate.Remove(current, value), current), current));
            }
        }

        public BrowserSurface()
        {
            // Same color as each view's DefaultBackgroundColor, so empty or loading areas blend
            // with the control.
            this.BackColor = Color.FromArgb(4, 9, 24);
            _launcher = new global::Dashboard.DashboardPanel();
            _web = new WebView2();
            _dashboards = new WebView2();
            _status = new WebView2();
            _community = new WebView2();
            _routes = new WebView2();
            Style(_web);
            Style(_dashboards);
            Style(_status);
            Style(_community);
            Style(_routes);
            // Views are added before the launcher, and the launcher is then brought to front so it
            // stays above them.
            Controls.Add(_web);
            Controls.Add(_dashboards);
            Controls.Add(_status);
            Controls.Add(_community);
            Controls.Add(_routes);
            // This width is overwritten by the LayoutSurface call at the end of the constructor.
            _launcher.Width = 74;
            // The field is copied to a local first, so a handler removed on another thread between
            // the null check and the call cannot cause a null invocation.
            _launcher.HomeClicked += delegate { var h = _back; if (h != null) h(); };
            _launcher.PageChanged += delegate { var h = _minimize; if (h != null) h(); };
            _launcher.Closing += delegate { var h = _close; if (h != null) h(); };
            _launcher.Refreshed += delegate
            {
                // Goes back inside the active page when it has history; otherwise it falls back to
                // the back handler chain.
                if (_active != null && _active.CoreWebView2 != null && _active.CoreWebView2.CanGoBack)
                {
                    _active.CoreWebView2.GoBack();
                }
                else if (_back != null)
                {
                    _back();
                }
            };
            _launcher.MenuItemClicked += delegate (global::Dashboard.MenuItem item) { if (_open != null) _open(item); };
            Controls.Add(_launcher);
            _launcher.BringToFront();
            this.Resize += delegate { LayoutSurface(); };
            LayoutSurface();
        }

        public async Task NavigateAsync(global::Dashboard.MenuItem item)
        {
            // An unrecognized Id, a null item or an empty Url leaves the current view untouched
            // and does not bump the generation.
            WebView2 target = ResolveSurface(item);
            if (target == null || string.IsNullOrEmpty(item.Url)) return;
      int generation = ++_generation;
            WebView2 previous = _active;
            bool switching = !object.ReferenceEquals(previous, target);
            if (switching)
            {
                // All views are hidden and the launcher is raised before awaiting the pause, so
                // nothing stale stays on screen during the await.
                HideAll();
                _active = null;
        _launcher.BringToFront();
        await PauseMediaAsync(previous);
                // A newer NavigateAsync or ResetAsync during the pause has incremented the
                // counter, so this call gives up.
                if (generation != _generation) return;
            }
            await EnsureSurfaceAsync(target);
            if (generation != _generation || target.CoreWebView2 == null) return;
            Uri url = new Uri(item.Url);
            // The Source is only replaced when the host differs, so returning to a view on the
            // same host keeps its current page; for example, a view already at a deeper page on
            // that host stays there.
            if (target.Source == null || target.Source.Host != url.Host) target.Source = url;
            _active = target;
            LayoutSurface();
            _active.Visible = true;
            _active.BringToFront();
        // Raised again after the view, so the launcher stays on top of the newly shown browser.
        _launcher.BringToFront();
        }

        public async Task PauseAllMediaAsync()
        {
            // The views are paused one after another; views that were never initialized are
            // skipped inside PauseMediaAsync.
            await PauseMediaAsync(_web);
            await PauseMediaAsync(_dashboards);
            await PauseMediaAsync(_status);
            await PauseMediaAsync(_community);
            await PauseMediaAsync(_routes);
        }

        private static async Task PauseMediaAsync(WebView2 webView)
        {
            if (webView == null || webView.CoreWebView2 == null) return;
            try
            {
                // Runs a script from the string table in the page; any failure, such as a page
                // closing mid-call, is swallowed.
                await webView.CoreWebView2.ExecuteScriptAsync(global::Resources.StringTable.GetCachedString616());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Declared with new, so only calls made through a BrowserSurface reference reach it; it
        /// repaints the launcher, not the views.
        /// </summary>
        public new void Refresh()
        {
            _launcher.Invalidate();
        }

        public async Task ResetAsync()
        {
            // Nothing was initialized yet if no environment was ever requested, so there is
            // nothing to reset.
            if (_environmentTask == null) return;
            // Bumped first so any navigation still awaiting returns instead of showing a view that
            // is about to be disposed.
            _generation++;
            await PauseAllMediaAsync();
            Dispose(_web);
            Dispose(_dashboards);
            Dispose(_status);
            Dispose(_community);
            Dispose(_routes);
            _web = new WebView2();
            _dashboards = new WebView2();
            _status = new WebView2();
            _community = new WebView2();
            _routes = new WebView2();
            foreach (WebView2 view in new[] { _web, _dashboards, _status, _community, _routes })
            {
                Style(view);
                Controls.Add(view);
            }
            LayoutSurface();
            await Task.Delay(500);
            // The cached tasks and the environment are cleared only after the delay; until then
            // EnsureSurfaceAsync still returns the old view's completed task.
            _webEnsureTask = null;
            _dashboardEnsureTask = null;
            _statusEnsureTask = null;
            _communityEnsureTask = null;
            _routesEnsureTask = null;
            _environmentTask = null;
            _environment = null;
            _active = null;
        }

        /// <summary>
        /// Matches by reference against the current views; any surface that is not one of the first
        /// four falls through to the routes view.
        /// </summary>
        private Task EnsureSurfaceAsync(WebView2 surface)
        {
            if (object.ReferenceEquals(surface, _web))
            {
                if (_webEnsureTask == null) { _webEnsureTask = EnsureAsync(_web, global::Resources.StringTable.GetCachedString45()); }
                return _webEnsureTask;
            }
            if (object.ReferenceEquals(surface, _dashboards))
            {
                if (_dashboardEnsureTask == null) { _dashboardEnsureTask = EnsureAsync(_dashboards, global::Resources.StringTable.GetCachedString49()); }
                return _dashboardEnsureTask;
            }
            if (object.ReferenceEquals(surface, _status))
            {
                if (_statusEnsureTask == null) { _statusEnsureTask = EnsureAsync(_status, global::Resources.StringTable.GetCachedString377()); }
                return _statusEnsureTask;
            }
            if (object.ReferenceEquals(surface, _community))
            {
                if (_communityEnsureTask == null) { _communityEnsureTask = EnsureAsync(_community, global::Resources.StringTable.GetCachedString378()); }
                return _communityEnsureTask;
            }
            if (_routesEnsureTask == null) { _routesEnsureTask = EnsureAsync(_routes, global::Resources.StringTable.GetCachedString60()); }
            return _routesEnsureTask;
        }

        private async Task EnsureAsync(WebView2 surface, string profile)
        {
            // Already initialized, so repeated calls return at once.
            if (surface.CoreWebView2 != null) return;
            string root = global::Dashboard.SettingsStore.BrowserDataPath();
            Directory.CreateDirectory(root);
            if (_environmentTask == null)
            {
                CoreWebView2EnvironmentOptions options = new CoreWebView2EnvironmentOptions();
                options.ExclusiveUserDataFolderAccess = true;
                options.Language = global::Dashboard.Localization.CurrentCultureName;
                // Created only for the first view to initialize; later views await the same task
                // and share its user data folder.
                _environmentTask = CoreWebView2Environment.CreateAsync(null, root, options);
            }
            _environment = await _environmentTask;
            CoreWebView2ControllerOptions profileOptions = _environment.CreateCoreWebView2ControllerOptions();
            // Each view gets its own profile name from the string table, so cookies and storage
            // are kept apart per view within the shared folder.
            profileOptions.ProfileName = profile;
            profileOptions.IsInPrivateModeEnabled = false;
            profileOptions.ScriptLocale = global::Dashboard.Localization.CurrentCultureName;
            await surface.EnsureCoreWebView2Async(_environment, profileOptions);
            surface.CoreWebView2.Settings.AreDefaultContextMenusEnabled = true;
            surface.CoreWebView2.Settings.AreDevToolsEnabled = false;
            surface.CoreWebView2.Settings.IsStatusBarEnabled = false;
            // After initialization the profile's private mode is checked again, and an exception
            // is thrown if it is on.
            if (surface.CoreWebView2.Profile.IsInPrivateModeEnabled)
            {
                throw new InvalidOperationException(global::Resources.StringTable.GetCachedString617());
            }
        }

        private WebView2 ResolveSurface(global::Dashboard.MenuItem item)
        {
            // Ids are compared ignoring case; an Id matching none of the five entries yields null.
            if (item == null) return null;
            if (string.Equals(item.Id, global::Resources.StringTable.GetCachedString45(), StringComparison.OrdinalIgnoreCase)) return _web;
            if (string.Equals(item.Id, global::Resources.StringTable.GetCachedString49(), StringComparison.OrdinalIgnoreCase)) return _dashboards;
            if (string.Equals(item.Id, global::Resources.StringTable.GetCachedString54(), StringComparison.OrdinalIgnoreCase)) return _status;
            if (string.Equals(item.Id, global::Resources.StringTable.GetCachedString57(), StringComparison.OrdinalIgnoreCase)) return _community;
            if (string.Equals(item.Id, global::Resources.StringTable.GetCachedString60(), StringComparison.OrdinalIgnoreCase)) return _routes;
            return null;
        }

        private static void Style(WebView2 webView)
        {
            webView.DefaultBackgroundColor = Color.FromArgb(4, 9, 24);
            // Views stay hidden until NavigateAsync shows one.
            webView.Visible = false;
        }

        private void HideAll()
        {
            _web.Visible = false;
            _dashboards.Visible = false;
            _status.Visible = false;
            _community.Visible = false;
            _routes.Visible = false;
        }

        private static void Dispose(WebView2 webView)
        {
            // Stop and Dispose each have their own try block, so a failing Stop still lets Dispose
            // run, and errors in either are ignored.
            try
            {
                if (webView.CoreWebView2 != null)
                {
                    webView.CoreWebView2.Stop();
                }
            }
            catch
            {
            }
            try
            {
                webView.Dispose();
            }
            catch
            {
            }
        }

        private void LayoutSurface()
        {
            // The launcher scales with width at a ratio of 69 to 744, with at least 70 pixels; for
            // example, Width 744 gives 69, which is raised to 70, and Width 1488 gives 138.
            int launcherWidth = (int)Math.Round(69.0 * Width / 744.0);
            if (launcherWidth < 70) launcherWidth = 70;
            _launcher.Location = new Point(0, 0);
            _launcher.Size = new Size(launcherWidth, Height);
            // Every view gets the same area to the right of the launcher, at least 1 by 1; for
            // example, Width 50 gives a launcher of 70 and a view width of 1.
            Rectangle area = new Rectangle(launcherWidth, 0, Math.Max(1, Width - launcherWidth), Math.Max(1, Height));
            _web.Bounds = area;
            _dashboards.Bounds = area;
            _status.Bounds = area;
            _community.Bounds = area;
            _routes.Bounds = area;
        }

    }
}
