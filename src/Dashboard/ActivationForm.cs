/*
 * Shows a fixed-size dialog where the user enters a key, runs license renewal or activation
 * through LicenseClient on a worker thread, and closes with DialogResult.OK once a session is
 * obtained. It can instead open in an error mode that only shows a message. IntegrityChecker
 * checks a signed manifest beside the executable and then compares the SHA-256 hash of each file
 * it lists. Localization keeps a fixed language list, picks the current language from a saved file
 * or the UI culture, and translates through per-language catalog files it loads lazily and caches.
 * The form takes every visible text from Localization and keeps a status code so the status line
 * can be translated again when the language changes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Dashboard
{
    internal sealed class ActivationForm : Form
    {
        private readonly Label titleLabel = new Label();
        private readonly Label subtitleLabel = new Label();
        private readonly Label statusLabel = new Label();
        private readonly TextBox keyTextBox = new TextBox();
        private readonly Button activateButton = new Button();
        private readonly Button closeButton = new Button();
        private readonly ComboBox languageComboBox = new ComboBox();
        private readonly ProgressBar progressBar = new ProgressBar();
        /// <summary>
        /// Set once in the constructor from a non-empty error message; it switches the form into
        /// message-only mode and makes OnShown skip loading and renewal.
        /// </summary>
        private readonly bool hasError;
        /// <summary>
        /// Loaded in OnShown, or on the first activate click if still null, and then handed to
        /// LicenseClient on a thread-pool thread.
        /// </summary>
        private IxnoMex.ZenreNiaLicenseState licenseState;
        /// <summary>
        /// True from SetBusy(true, ...) until ApplyResult calls SetBusy(false, ...);
        /// OnActivateClick returns at once while it is set.
        /// </summary>
        private bool isBusy;
        /// <summary>
        /// Raised while UpdateTexts selects the combo item in code, so OnLanguageChanged does not
        /// react to that selection and call SetLanguage again.
        /// </summary>
        private bool isUpdatingTexts;
        /// <summary>
        /// Key that UpdateStatusText maps to translated text; it is kept separately from the label
        /// so a language change can render the same status in the new language.
        /// </summary>
        private string statusCode;
        /// <summary>
        /// Assigned only in ApplyResult on a successful result; it stays null when the dialog is
        /// closed any other way, so callers should read it only after an OK result.
        /// </summary>
        public LicenseSession Session { get; private set; }

        /// <summary>
        /// Passing null gives an empty error message, so hasError is false and the form opens in
        /// normal activation mode.
        /// </summary>
        public ActivationForm() : this((string)null) { }

        /// <summary>
        /// Places every control at absolute pixel bounds, fills the language list, sets texts
        /// through UpdateTexts, and finally switches to error mode when errorMessage is non-empty.
        /// </summary>
        private ActivationForm(string errorMessage)
        {
            this.hasError = !string.IsNullOrEmpty(errorMessage);

            this.Text = Resources.StringTable.GetCachedString452();
            this.StartPosition = FormStartPosition.CenterScreen;
            // Client size, minimum and maximum are the same, so the window cannot be resized and
            // the absolute bounds below stay valid.
            this.ClientSize = new Size(720, 455);
            this.MinimumSize = new Size(720, 455);
            this.MaximumSize = new Size(720, 455);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            this.BackColor = Color.FromArgb(16, 20, 26);
            this.ForeColor = Color.White;
            this.Font = new Font(Resources.StringTable.GetCachedString29(), 11f);
            this.Padding = new Padding(44);

            this.titleLabel.Text = Resources.StringTable.GetCachedString452();
            this.titleLabel.Font = new Font(Resources.StringTable.GetCachedString104(), 30f);
            this.titleLabel.ForeColor = Color.White;
            this.titleLabel.AutoSize = false;
            this.titleLabel.SetBounds(44, 38, 480, 52);

            this.languageComboBox.SetBounds(500, 44, 164, 34);
            this.languageComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.languageComboBox.FlatStyle = FlatStyle.Flat;
            this.languageComboBox.BackColor = Color.FromArgb(35, 41, 49);
            this.languageComboBox.ForeColor = Color.White;
            this.languageComboBox.Font = new Font(Resources.StringTable.GetCachedString104(), 9.5f);
            this.languageComboBox.IntegralHeight = false;
            this.languageComboBox.DropDownHeight = 280;
            // The items are Language objects, and the combo box shows their DisplayName through
            // Language.ToString.
            foreach (Language item in Localization.Languages)
            {
                this.languageComboBox.Items.Add(item);
            }
            // The handler is attached before UpdateTexts sets SelectedIndex; isUpdatingTexts keeps
            // that programmatic selection from counting as a user choice.
            this.languageComboBox.SelectedIndexChanged += new EventHandler(this.OnLanguageChanged);

            this.subtitleLabel.Text = Localization.Translate(Resources.StringTable.GetCachedString453(), Resources.StringTable.GetCachedString454());
            this.subtitleLabel.Font = new Font(Resources.StringTable.GetCachedString29(), 12f);
            this.subtitleLabel.ForeColor = Color.FromArgb(168, 179, 194);
            this.subtitleLabel.AutoSize = false;
            this.subtitleLabel.SetBounds(47, 94, 610, 32);

            this.keyTextBox.SetBounds(47, 164, 430, 38);
            this.keyTextBox.Font = new Font(Resources.StringTable.GetCachedString455(), 13f);
            this.keyTextBox.CharacterCasing = CharacterCasing.Upper;
            // Casing and length only shape typing; OnActivateClick still trims, upper-cases
            // invariantly and matches a pattern before sending anything.
            this.keyTextBox.MaxLength = 56;
            this.keyTextBox.BorderStyle = BorderStyle.FixedSingle;

            this.activateButton.Text = Localization.Translate(Resources.StringTable.GetCachedString456(), Resources.StringTable.GetCachedString457());
            this.activateButton.SetBounds(490, 162, 174, 42);
            this.activateButton.FlatStyle = FlatStyle.Flat;
            this.activateButton.FlatAppearance.BorderSize = 0;
            this.activateButton.BackColor = Color.FromArgb(35, 136, 255);
            this.activateButton.ForeColor = Color.White;
            this.activateButton.Font = new Font(Resources.StringTable.GetCachedString104(), 11f);
            this.activateButton.Click += new EventHandler(this.OnActivateClick);

            this.progressBar.SetBounds(47, 226, 617, 4);
            this.progressBar.Style = ProgressBarStyle.Marquee;
            this.progressBar.MarqueeAnimationSpeed = 25;
            this.progressBar.Visible = false;

            this.statusLabel.AutoSize = false;
            this.statusLabel.SetBounds(47, 248, 617, 88);
            this.statusLabel.ForeColor = Color.FromArgb(205, 212, 220);
            this.statusLabel.Font = new Font(Resources.StringTable.GetCachedString29(), 11f);

            this.closeButton.Text = Localization.Translate(Resources.StringTable.GetCachedString458(), Resources.StringTable.GetCachedString459());
            this.closeButton.SetBounds(490, 363, 174, 40);
            this.closeButton.FlatStyle = FlatStyle.Flat;
            this.closeButton.FlatAppearance.BorderColor = Color.FromArgb(65, 75, 88);
            this.closeButton.ForeColor = Color.White;
            this.closeButton.BackColor = Color.FromArgb(35, 41, 49);
            this.closeButton.Click += new EventHandler(this.OnCloseClick);

            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.subtitleLabel);
            this.Controls.Add(this.languageComboBox);
            this.Controls.Add(this.keyTextBox);
            this.Controls.Add(this.activateButton);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.closeButton);
            // Pressing Enter in the form clicks the activate button, which goes through the same
            // isBusy guard and validation as a mouse click.
            this.AcceptButton = this.activateButton;

            // Runs while statusCode is still unset, so the status label is left as it is; in error
            // mode the branch below then overwrites the subtitle and status.
            this.UpdateTexts();

            if (this.hasError)
            {
                this.keyTextBox.Visible = false;
                this.activateButton.Visible = false;
                // This is the same code UpdateTexts and UpdateStatusText test for, so after a
                // language change the error subtitle stays, but the status label changes from
                // errorMessage to that code's generic translated text.
                this.statusCode = Resources.StringTable.GetCachedString460();
                this.subtitleLabel.Text = Localization.Translate(Resources.StringTable.GetCachedString461(), Resources.StringTable.GetCachedString462());
                this.statusLabel.Text = errorMessage;
                this.statusLabel.ForeColor = Color.FromArgb(255, 120, 126);
            }
        }

        /// <summary>
        /// Public entry to the private constructor: a non-empty message gives error mode, and null
        /// or empty behaves like the parameterless constructor.
        /// </summary>
        public static ActivationForm Create(string errorMessage)
        {
            return new ActivationForm(errorMessage);
        }

        /// <summary>
        /// Runs once the form is first displayed. Error mode stops here; with no saved activation
        /// the form asks for a key and focuses the box; otherwise it renews the stored state off
        /// the UI thread while showing the busy state. The await resumes on the UI thread, so
        /// ApplyResult can touch controls.
        /// </summary>
        protected override async void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (this.hasError) return;

            this.licenseState = LicenseStore.Load();
            if (!this.licenseState.HasActivation)
            {
                // The prompt uses a status code instead of fixed text so UpdateStatusText can
                // translate it again later.
                this.statusCode = Resources.StringTable.GetCachedString465();
                this.UpdateStatusText();
                this.keyTextBox.Focus();
                return;
            }

            // Status code 466 maps in UpdateStatusText to the same pair of strings used for this
            // message, so a language change during the call shows the same text translated.
            this.SetBusy(true, Localization.Translate(Resources.StringTable.GetCachedString471(), Resources.StringTable.GetCachedString472()), Resources.StringTable.GetCachedString466());
            LicenseStatus result = await Task.Run(delegate { return LicenseClient.Renew(this.licenseState); });
            this.ApplyResult(result);
        }

        private async void OnActivateClick(object sender, EventArgs e)
        {
            // Blocks a second activation from starting while a renewal or activation is still
            // running.
            if (this.isBusy) return;

            // Normalized before the pattern check and sent in this form; a failed match shows an
            // orange hint and never calls LicenseClient.
            string text = this.keyTextBox.Text.Trim().ToUpperInvariant();
            if (!System.Text.RegularExpressions.Regex.IsMatch(text, Resources.StringTable.GetCachedString618()))
            {
                this.statusCode = Resources.StringTable.GetCachedString467();
                this.UpdateStatusText();
                this.statusLabel.ForeColor = Color.FromArgb(255, 157, 92);
                return;
            }

            // Covers a click that comes before OnShown has loaded the stored state.
            if (this.licenseState == null)
            {
                this.licenseState = LicenseStore.Load();
            }

            // Status code 468 pairs with the strings used for this message in UpdateStatusText, as
            // with renewal in OnShown.
            this.SetBusy(true, Localization.Translate(Resources.StringTable.GetCachedString475(), Resources.StringTable.GetCachedString476()), Resources.StringTable.GetCachedString468());
            LicenseStatus result = await Task.Run(() => LicenseClient.Activate(this.licenseState, text));
            this.ApplyResult(result);
        }

        /// <summary>
        /// Shared end step for renewal and activation. It returns if the form was disposed during
        /// the await, clears the busy state with the result's message and code, shows failures in
        /// orange, and on success stores the session, shows the lease length in green and closes
        /// with OK.
        /// </summary>
        private void ApplyResult(LicenseStatus result)
        {
            if (this.IsDisposed) return;
            this.SetBusy(false, result.Message, result.Code);
            if (!result.IsActivated)
            {
                this.statusLabel.ForeColor = Color.FromArgb(255, 157, 92);
                return;
            }

            this.Session = result.Session;
            // Length of the lease, not time left from now, clamped at zero. For example, End minus
            // Start of 93784 seconds gives 26 whole hours, 3 minutes and 4 seconds in the format
            // below.
            TimeSpan left = TimeSpan.FromSeconds(Math.Max(0L, result.Session.Lease.EndUnix - result.Session.Lease.StartUnix));
            this.statusLabel.ForeColor = Color.FromArgb(88, 220, 144);
            // The three values go to the translated format string in the order hours, minutes,
            // seconds, with hours truncated by the int cast.
            this.statusLabel.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, Localization.Translate(Resources.StringTable.GetCachedString463(), Resources.StringTable.GetCachedString464()), (int)left.TotalHours, left.Minutes, left.Seconds);
            // Set before Close so the caller of ShowDialog gets OK rather than Cancel.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Stores status as the current statusCode and resets the label to the neutral colour;
        /// callers that want warning or success colours set them after this call. A null message
        /// shows as empty text.
        /// </summary>
        private void SetBusy(bool busy, string message, string status)
        {
            this.isBusy = busy;
            this.statusCode = status;
            this.progressBar.Visible = busy;
            this.keyTextBox.Enabled = !busy;
            this.activateButton.Enabled = !busy;
            this.statusLabel.ForeColor = Color.FromArgb(205, 212, 220);
            this.statusLabel.Text = message ?? string.Empty;
        }

        private void OnLanguageChanged(object sender, EventArgs e)
        {
            // Skips selections made by UpdateTexts; SelectedItem is null when nothing is selected,
            // and the cast returns null for anything that is not a Language.
            if (this.isUpdatingTexts) return;
            Language language = this.languageComboBox.SelectedItem as Language;
            if (language == null) return;
            // Persists and applies the choice before the texts are rebuilt, so UpdateTexts reads
            // the new CurrentLanguage.
            Localization.SetLanguage(language.Code);
            this.UpdateTexts();
        }

        /// <summary>
        /// Rebuilds subtitle and button texts for the current language, selects the matching combo
        /// item under the isUpdatingTexts guard, then re-renders the status line. The subtitle
        /// follows statusCode, so error mode keeps its own subtitle.
        /// </summary>
        private void UpdateTexts()
        {
            this.subtitleLabel.Text = this.statusCode == Resources.StringTable.GetCachedString460() ? Localization.Translate(Resources.StringTable.GetCachedString461(), Resources.StringTable.GetCachedString462()) : Localization.Translate(Resources.StringTable.GetCachedString453(), Resources.StringTable.GetCachedString454());
            this.activateButton.Text = Localization.Translate(Resources.StringTable.GetCachedString456(), Resources.StringTable.GetCachedString457());
            this.closeButton.Text = Localization.Translate(Resources.StringTable.GetCachedString458(), Resources.StringTable.GetCachedString459());
            this.isUpdatingTexts = true;
            // try/finally resets the guard even if selecting the item throws, so later user
            // selections are not ignored.
            try
            {
                for (int i = 0; i < this.languageComboBox.Items.Count; i++)
                {
                    Language item = this.languageComboBox.Items[i] as Language;
                    // The first read of CurrentLanguage triggers EnsureLoaded. Every path that
                    // sets currentCode goes through a listed Language code, so a matching item is
                    // expected here.
                    if (item != null && string.Equals(item.Code, Localization.CurrentLanguage, StringComparison.OrdinalIgnoreCase))
                    {
                        this.languageComboBox.SelectedIndex = i;
                        break;
                    }
                }
            }
            finally
            {
                this.isUpdatingTexts = false;
            }
            this.UpdateStatusText();
        }

        /// <summary>
        /// Maps the known status codes to translated pairs; any other non-empty code is passed to
        /// LicenseClient.GetErrorMessage, and an unset code leaves the label unchanged. The label
        /// colour is not touched here.
        /// </summary>
        private void UpdateStatusText()
        {
            string status = this.statusCode;
            if (status == Resources.StringTable.GetCachedString465()) this.statusLabel.Text = Localization.Translate(Resources.StringTable.GetCachedString469(), Resources.StringTable.GetCachedString470());
            else if (status == Resources.StringTable.GetCachedString466()) this.statusLabel.Text = Localization.Translate(Resources.StringTable.GetCachedString471(), Resources.StringTable.GetCachedString472());
            else if (status == Resources.StringTable.GetCachedString467()) this.statusLabel.Text = Localization.Translate(Resources.StringTable.GetCachedString473(), Resources.StringTable.GetCachedString474());
            else if (status == Resources.StringTable.GetCachedString468()) this.statusLabel.Text = Localization.Translate(Resources.StringTable.GetCachedString475(), Resources.StringTable.GetCachedString476());
            else if (status == Resources.StringTable.GetCachedString460()) this.statusLabel.Text = Localization.Translate(Resources.StringTable.GetCachedString477(), Resources.StringTable.GetCachedString478());
            else if (!string.IsNullOrEmpty(this.statusCode)) this.statusLabel.Text = LicenseClient.GetErrorMessage(this.statusCode);
        }

        /// <summary>
        /// Closes without setting DialogResult, so a modal caller sees Cancel and Session stays
        /// null.
        /// </summary>
        private void OnCloseClick(object sender, EventArgs e) { this.Close(); }
    }

    /// <summary>
    /// Verify returns true only when the manifest and its signature file both exist, the signature
    /// matches the raw manifest bytes, the manifest has a non-empty file list, and each listed file
    /// lies inside the base directory, appears once, exists and hashes to the listed value. Any
    /// exception becomes one generic error message.
    /// </summary>
    internal static class IntegrityChecker
    {
        public static bool Verify(out string error)
        {
            error = null;
            try
            {
                string root = AppDomain.CurrentDomain.BaseDirectory;
                string manifest = System.IO.Path.Combine(root, Resources.StringTable.GetCachedString479());
                string expectedFile = System.IO.Path.Combine(root, Resources.StringTable.GetCachedString480());
                // Missing files give their own translated error instead of an exception.
                if (!System.IO.File.Exists(manifest) || !System.IO.File.Exists(expectedFile))
                {
                    error = Localization.Translate(Resources.StringTable.GetCachedString481(), Resources.StringTable.GetCachedString482());
                    return false;
                }

                byte[] manifestBytes = System.IO.File.ReadAllBytes(manifest);
                // The signature file is read as ASCII, trimmed and base64url-decoded; it is
                // checked against the exact manifest bytes before any JSON parsing, so only signed
                // content reaches the parser.
                byte[] expected = LicenseStore.DecodeBase64Url(System.IO.File.ReadAllText(expectedFile, System.Text.Encoding.ASCII).Trim());
                if (!LicenseVerifier.VerifySignature(manifestBytes, expected))
                {
                    error = Localization.Translate(Resources.StringTable.GetCachedString483(), Resources.StringTable.GetCachedString484());
                    return false;
                }

                var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                // JavaScriptSerializer turns JSON objects into Dictionary<string, object> and
                // arrays into object[] or ArrayList depending on the target, so both array forms
                // are handled below.
                var document = serializer.Deserialize<System.Collections.Generic.Dictionary<string, object>>(System.Text.Encoding.UTF8.GetString(manifestBytes));
                object raw;
                if (document == null || !document.TryGetValue(Resources.StringTable.GetCachedString485(), out raw))
                {
                    // Exceptions thrown inside the try are caught below, where their own message
                    // is discarded in favour of the generic error.
                    throw new System.IO.InvalidDataException(Resources.StringTable.GetCachedString485());
                }

                object[] files = raw as object[];
                if (files == null)
                {
                    var list = raw as System.Collections.ArrayList;
                    if (list != null) files = list.ToArray();
                }
                if (files == null || files.Length == 0)
                {
                    throw new System.IO.InvalidDataException(Resources.StringTable.GetCachedString485());
                }

                // The root ends in exactly one separator so the prefix test cannot accept a
                // sibling folder: with root C:\app\, the path C:\app2\x fails the test.
                string rootFull = System.IO.Path.GetFullPath(root).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                var seen = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
                foreach (object o in files)
                {
                    var entry = o as System.Collections.Generic.Dictionary<string, object>;
                    if (entry == null)
                    {
                        throw new System.IO.InvalidDataException(Resources.StringTable.GetCachedString486());
                    }

                    // Indexing a missing key throws KeyNotFoundException, which ends in the
                    // generic error.
                    string name = System.Convert.ToString(entry[Resources.StringTable.GetCachedString487()], System.Globalization.CultureInfo.InvariantCulture);
                    string expectedHash = System.Convert.ToString(entry[Resources.StringTable.GetCachedString488()], System.Globalization.CultureInfo.InvariantCulture).ToLowerInvariant();
                    // GetFullPath resolves ".." segments, and Path.Combine returns an absolute
                    // name unchanged, so both kinds of name are judged by where they really point.
                    string full = System.IO.Path.GetFullPath(System.IO.Path.Combine(root, name));
                    // Rejects paths outside the root, a second entry for the same file (compared
                    // case-insensitively), and files that do not exist.
                    if (!full.StartsWith(rootFull, StringComparison.OrdinalIgnoreCase) || !seen.Add(full) || !System.IO.File.Exists(full))
                    {
                        throw new System.IO.InvalidDataException(name);
                    }

                    string actualHash;
                    using (var sha = System.Security.Cryptography.SHA256.Create())
                    using (var stream = System.IO.File.OpenRead(full))
                    {
                        actualHash = LicenseStore.ToHex(sha.ComputeHash(stream));
                    }
                    // Compared case-insensitively, so the casing of LicenseStore.ToHex output does
                    // not matter; the first mismatch stops the loop and names the file.
                    if (!string.Equals(actualHash, expectedHash, StringComparison.OrdinalIgnoreCase))
                    {
                        error = Localization.Translate(Resources.StringTable.GetCachedString489(), Resources.StringTable.GetCachedString490()) + Resources.StringTable.GetCachedString491() + name;
                        return false;
                    }
                }

                return true;
            }
            catch
            {
                // Covers malformed JSON, bad entries, missing keys and I/O errors alike.
                error = Localization.Translate(Resources.StringTable.GetCachedString492(), Resources.StringTable.GetCachedString493());
                return false;
            }
        }
    }

    /// <summary>
    /// Immutable description of one language. Code is the lookup key, CultureName is matched
    /// against the UI culture, and FileName and KeyPrefix locate a catalog file and its translation
    /// lines. The first two list entries have no FileName or KeyPrefix, and TranslateIn returns
    /// before loading catalogs for their codes.
    /// </summary>
    internal sealed class Language
    {
        public readonly string Code;
        public readonly string DisplayName;
        public readonly string CultureName;
        public readonly string FileName;
        public readonly string KeyPrefix;

        public Language(string code, string displayName, string cultureName, string fileName, string keyPrefix)
        {
            this.Code = code;
            this.DisplayName = displayName;
            this.CultureName = cultureName;
            this.FileName = fileName;
            this.KeyPrefix = keyPrefix;
        }

        /// <summary>
        /// Gives the text the language combo box displays.
        /// </summary>
        public override string ToString() { return this.DisplayName; }
    }

    /// <summary>
    /// Static state shared across threads; SyncRoot guards the current code, its lazy loading and
    /// the catalog cache.
    /// </summary>
    internal static class Localization
    {
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Order matters: FindLanguage falls back to index 1, and DetectSystemLanguage returns the
        /// first match, so earlier entries win.
        /// </summary>
        private static readonly System.Collections.Generic.List<Language> AllLanguages = new System.Collections.Generic.List<Language>
        {
            new Language(Resources.StringTable.GetCachedString495(), Resources.StringTable.GetCachedString500(), Resources.StringTable.GetCachedString501(), null, null),
            new Language(Resources.StringTable.GetCachedString494(), Resources.StringTable.GetCachedString502(), Resources.StringTable.GetCachedString503(), null, null),
            new Language(Resources.StringTable.GetCachedString504(), Resources.StringTable.GetCachedString505(), Resources.StringTable.GetCachedString504(), Resources.StringTable.GetCachedString506(), Resources.StringTable.GetCachedString507()),
            new Language(Resources.StringTable.GetCachedString508(), Resources.StringTable.GetCachedString509(), Resources.StringTable.GetCachedString508(), Resources.StringTable.GetCachedString510(), Resources.StringTable.GetCachedString511()),
            new Language(Resources.StringTable.GetCachedString512(), Resources.StringTable.GetCachedString513(), Resources.StringTable.GetCachedString514(), Resources.StringTable.GetCachedString515(), Resources.StringTable.GetCachedString516()),
            new Language(Resources.StringTable.GetCachedString517(), Resources.StringTable.GetCachedString518(), Resources.StringTable.GetCachedString519(), Resources.StringTable.GetCachedString520(), Resources.StringTable.GetCachedString521()),
            new Language(Resources.StringTable.GetCachedString522(), Resources.StringTable.GetCachedString523(), Resources.StringTable.GetCachedString524(), Resources.StringTable.GetCachedString525(), Resources.StringTable.GetCachedString526()),
            new Language(Resources.StringTable.GetCachedString527(), Resources.StringTable.GetCachedString528(), Resources.StringTable.GetCachedString529(), Resources.StringTable.GetCachedString530(), Resources.StringTable.GetCachedString531()),
            new Language(Resources.StringTable.GetCachedString532(), Resources.StringTable.GetCachedString533(), Resources.StringTable.GetCachedString534(), Resources.StringTable.GetCachedString535(), Resources.StringTable.GetCachedString536()),
            new Language(Resources.StringTable.GetCachedString537(), Resources.StringTable.GetCachedString538(), Resources.StringTable.GetCachedString539(), Resources.StringTable.GetCachedString540(), Resources.StringTable.GetCachedString541()),
            new Language(Resources.StringTable.GetCachedString542(), Resources.StringTable.GetCachedString543(), Resources.StringTable.GetCachedString544(), Resources.StringTable.GetCachedString545(), Resources.StringTable.GetCachedString546()),
            new Language(Resources.StringTable.GetCachedString547(), Resources.StringTable.GetCachedString548(), Resources.StringTable.GetCachedString549(), Resources.StringTable.GetCachedString550(), Resources.StringTable.GetCachedString551()),
            new Language(Resources.StringTable.GetCachedString552(), Resources.StringTable.GetCachedString553(), Resources.StringTable.GetCachedString554(), Resources.StringTable.GetCachedString555(), Resources.StringTable.GetCachedString556()),
            new Language(Resources.StringTable.GetCachedString557(), Resources.StringTable.GetCachedString558(), Resources.StringTable.GetCachedString559(), Resources.StringTable.GetCachedString560(), Resources.StringTable.GetCachedString561()),
            new Language(Resources.StringTable.GetCachedString562(), Resources.StringTable.GetCachedString563(), Resources.StringTable.GetCachedString564(), Resources.StringTable.GetCachedString565(), Resources.StringTable.GetCachedString566()),
            new Language(Resources.StringTable.GetCachedString567(), Resources.StringTable.GetCachedString568(), Resources.StringTable.GetCachedString569(), Resources.StringTable.GetCachedString570(), Resources.StringTable.GetCachedString571()),
            new Language(Resources.StringTable.GetCachedString572(), Resources.StringTable.GetCachedString573(), Resources.StringTable.GetCachedString574(), Resources.StringTable.GetCachedString575(), Resources.StringTable.GetCachedString576()),
            new Language(Resources.StringTable.GetCachedString577(), Resources.StringTable.GetCachedString578(), Resources.StringTable.GetCachedString579(), Resources.StringTable.GetCachedString580(), Resources.StringTable.GetCachedString581())
        };
        /// <summary>
        /// One catalog per language code, matched case-insensitively; a catalog is built once and
        /// cached even when its file failed to load, leaving it empty until restart.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> Catalogs = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Set by EnsureLoaded on first use, or directly by SetLanguage, which also marks loading
        /// as done.
        /// </summary>
        private static bool loaded;
        private static string currentCode;

        /// <summary>
        /// Returns a new read-only wrapper on each call, so callers cannot change the list.
        /// </summary>
        public static System.Collections.Generic.IList<Language> Languages { get { return AllLanguages.AsReadOnly(); } }
        public static bool IsDefaultLanguage { get { return string.Equals(Localization.CurrentLanguage, Resources.StringTable.GetCachedString494(), StringComparison.OrdinalIgnoreCase); } }
        public static bool IsEnglish { get { return string.Equals(Localization.CurrentLanguage, Resources.StringTable.GetCachedString495(), StringComparison.OrdinalIgnoreCase); } }
        public static string CurrentLanguage { get { Localization.EnsureLoaded(); return Localization.currentCode; } }
        /// <summary>
        /// FindLanguage never returns null because of its fallback, so these properties do not need
        /// a null check.
        /// </summary>
        public static string CurrentLanguageName { get { return FindLanguage(Localization.CurrentLanguage).DisplayName; } }
        public static string CurrentCultureName { get { return FindLanguage(Localization.CurrentLanguage).CultureName; } }

        public static string Translate(string english, string text)
        {
            return TranslateIn(Localization.CurrentLanguage, english, text);
        }

        /// <summary>
        /// The two codes tested first bypass catalogs: one returns english, the other returns text.
        /// For other languages, text is both the catalog key and the fallback when the entry is
        /// missing or blank. An unknown code resolves to entry 1, whose code is the one that
        /// returns text.
        /// </summary>
        public static string TranslateIn(string code, string english, string text)
        {
            Language language = Localization.FindLanguage(code);
            if (string.Equals(language.Code, Resources.StringTable.GetCachedString495(), StringComparison.OrdinalIgnoreCase)) return english;
            if (string.Equals(language.Code, Resources.StringTable.GetCachedString494(), StringComparison.OrdinalIgnoreCase)) return text;
            var catalog = Localization.LoadCatalog(language);
            string translated;
            return catalog.TryGetValue(text, out translated) && !string.IsNullOrWhiteSpace(translated) ? translated : text;
        }

        /// <summary>
        /// Normalizes the code through FindLanguage so unknown codes become the fallback, marks
        /// loading as done so EnsureLoaded will not replace it with the saved file, and writes the
        /// code without a BOM. Write failures are ignored, so the choice still applies for the
        /// running process.
        /// </summary>
        public static void SetLanguage(string code)
        {
            string id = Localization.FindLanguage(code).Code;
            lock (Localization.SyncRoot)
            {
                Localization.loaded = true;
                Localization.currentCode = id;
                try
                {
                    System.IO.Directory.CreateDirectory(Localization.DataDirectory);
                    System.IO.File.WriteAllText(Localization.LanguageFilePath, id, new System.Text.UTF8Encoding(false));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Case-insensitive linear search; null or unknown codes return AllLanguages[1] rather than
        /// null.
        /// </summary>
        public static Language FindLanguage(string code)
        {
            foreach (Language language in AllLanguages)
            {
                if (string.Equals(language.Code, code, StringComparison.OrdinalIgnoreCase)) return language;
            }
            return AllLanguages[1];
        }

        /// <summary>
        /// A non-blank environment value wins and is made absolute; otherwise the path is under
        /// LocalApplicationData. It is worked out again on each read, so changes to the variable
        /// take effect.
        /// </summary>
        public static string DataDirectory
        {
            get
            {
                string configured = Environment.GetEnvironmentVariable(Resources.StringTable.GetCachedString80());
                return !string.IsNullOrWhiteSpace(configured)
                    ? Path.GetFullPath(configured)
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Resources.StringTable.GetCachedString1());
            }
        }

        private static string LanguageFilePath
        {
            get { return Path.Combine(Localization.DataDirectory, Resources.StringTable.GetCachedString496()); }
        }

        /// <summary>
        /// Same override rule as DataDirectory, with the default next to the executable.
        /// </summary>
        private static string TranslationsDirectory
        {
            get
            {
                string configured = Environment.GetEnvironmentVariable(Resources.StringTable.GetCachedString497());
                return !string.IsNullOrWhiteSpace(configured)
                    ? Path.GetFullPath(configured)
                    : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Resources.StringTable.GetCachedString498());
            }
        }

        /// <summary>
        /// Parses a line format where a marker line sets a pending source key and the next line
        /// starting with KeyPrefix plus a separator supplies its translation. Lines in between are
        /// ignored, a new marker replaces the pending key, blank translations are skipped, and
        /// later duplicates overwrite earlier ones. If the file is missing or unreadable, an empty
        /// catalog is cached.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> LoadCatalog(Language language)
        {
            lock (Localization.SyncRoot)
            {
                System.Collections.Generic.Dictionary<string, string> cached;
                if (Localization.Catalogs.TryGetValue(language.Code, out cached)) return cached;
                var catalog = new System.Collections.Generic.Dictionary<string, string>(StringComparer.Ordinal);
                try
                {
                    string path = Path.Combine(Localization.TranslationsDirectory, language.FileName);
                    string current = null;
                    foreach (string line in File.ReadAllLines(path, System.Text.Encoding.UTF8))
                    {
                        if (line.StartsWith(Resources.StringTable.GetCachedString499(), StringComparison.Ordinal))
                        {
                            current = line.Substring(Resources.StringTable.GetCachedString499().Length);
                        }
                        else
                        {
                            string prefix = language.KeyPrefix + Resources.StringTable.GetCachedString94();
                            if (current != null && line.StartsWith(prefix, StringComparison.Ordinal))
                            {
                                string translated = line.Substring(prefix.Length);
                                if (!string.IsNullOrWhiteSpace(translated)) catalog[current] = translated;
                                // Clearing the pending key means only the first prefixed line
                                // after each marker is used.
                                current = null;
                            }
                        }
                    }
                }
                catch
                {
                }
                Localization.Catalogs[language.Code] = catalog;
                return catalog;
            }
        }

        /// <summary>
        /// Double-checked lock so the saved language is read once. It starts from the detected
        /// system language, then prefers the file in DataDirectory, or else the same file name
        /// under a second LocalApplicationData folder. A saved code is normalized through
        /// FindLanguage, and read errors keep the detected value.
        /// </summary>
        private static void EnsureLoaded()
        {
            if (Localization.loaded) return;
            lock (Localization.SyncRoot)
            {
                if (Localization.loaded) return;
                Localization.currentCode = Localization.DetectSystemLanguage();
                try
                {
                    string path = Localization.LanguageFilePath;
                    if (!System.IO.File.Exists(path))
                    {
                        string legacy = System.IO.Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                            Resources.StringTable.GetCachedString81(), Resources.StringTable.GetCachedString496());
                        if (System.IO.File.Exists(legacy)) path = legacy;
                    }
                    if (System.IO.File.Exists(path)) Localization.currentCode = FindLanguage(System.IO.File.ReadAllText(path).Trim()).Code;
                }
                catch
                {
                }
                // Set even after a failed read, so detection and file reading are not tried again.
                Localization.loaded = true;
            }
        }

        /// <summary>
        /// Matches the full UI culture name against CultureName first; otherwise it compares the
        /// two-letter ISO name with the part of each Code before the first '-'. With no match, or
        /// on error, it returns the default code, which is also entry 1's code.
        /// </summary>
        private static string DetectSystemLanguage()
        {
            try
            {
                var culture = System.Globalization.CultureInfo.CurrentUICulture;
                foreach (Language language in AllLanguages)
                {
                    if (string.Equals(language.CultureName, culture.Name, StringComparison.OrdinalIgnoreCase)) return language.Code;
                }
                string twoLetter = culture.TwoLetterISOLanguageName;
                foreach (Language language in AllLanguages)
                {
                    if (string.Equals(language.Code.Split('-')[0], twoLetter, StringComparison.OrdinalIgnoreCase)) return language.Code;
                }
            }
            catch
            {
            }
            return Resources.StringTable.GetCachedString494();
        }
    }
}
