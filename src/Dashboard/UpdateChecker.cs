/*
 * Checks for a newer signed release, downloads and verifies its package, then starts the
 * installer. UpdateAndLaunch drives the whole path: it fetches a manifest and its detached
 * signature, verifies the signature before parsing, and accepts the manifest only if its version
 * is strictly newer. It then streams the package to a temporary file, checks its exact size and
 * SHA-256, renames it into place and launches it. Every request goes through CreateRequest and
 * EnsureValidResponse, which refuse redirects and accept only HTTPS responses with status 200 from
 * the two allowed hosts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;
using Resources;

namespace Dashboard
{
    internal static class UpdateChecker
    {
        private const int TransferBlockSize = 131072;
        /// <summary>
        /// Upper bound on the package size, both in the manifest and during download; it is 512 ×
        /// 1024 × 1024 bytes.
        /// </summary>
        private const long MaxPackageSize = 536870912L;

        /// <summary>
        /// Returns true only once the installer process has been started. Every failure, such as a
        /// network error, a bad signature, a malformed manifest or a hash mismatch, is thrown as an
        /// exception and turned into false by the catch-all.
        /// </summary>
        public static bool UpdateAndLaunch()
        {
            try
            {
                if (IsBlockingProcessRunning()) return false;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var query = StringTable.GetCachedString582() + Uri.EscapeDataString(StringTable.GetCachedString402()) + StringTable.GetCachedString583() + ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds).ToString(CultureInfo.InvariantCulture);
                var manifestBytes = DownloadBytes(GetBaseUrl() + StringTable.GetCachedString584() + query, TransferBlockSize);
                // The signature response is capped at 16384 bytes and decoded from trimmed ASCII
                // text.
                var signatureBytes = DownloadBytes(GetBaseUrl() + StringTable.GetCachedString585() + query, 16384);
                var signature = LicenseStore.DecodeBase64Url(Encoding.ASCII.GetString(signatureBytes).Trim());
                // The signature is checked against the raw manifest bytes before any parsing, so
                // unsigned content never reaches the JSON deserializer.
                if (!LicenseVerifier.VerifySignature(manifestBytes, signature)) return false;
                var manifest = ParseManifest(manifestBytes);
                // Equal or older versions are rejected. A version that fails to parse throws
                // FormatException, which ends up as false.
                if (manifest == null || CompareVersions(manifest.Version, StringTable.GetCachedString402()) <= 0) return false;
                var directory = Path.Combine(Localization.DataDirectory, StringTable.GetCachedString586());
                Directory.CreateDirectory(directory);
                var safeVersion = SanitizeVersion(manifest.Version);
                var installerPath = Path.Combine(directory, StringTable.GetCachedString587() + safeVersion + StringTable.GetCachedString588());
                var partialPath = installerPath + StringTable.GetCachedString589();
                // Any leftover partial file has to go, because DownloadPackage opens the file with
                // FileMode.CreateNew, which throws if it already exists.
                TryDeleteFile(partialPath);
                DownloadPackage(manifest, partialPath);
                var partialInfo = new FileInfo(partialPath);
                // The file length is checked against the manifest before hashing, and the whole
                // file is then hashed again from disk, so the download loop's counts are not the
                // only check.
                if (partialInfo.Length != manifest.Size || !HashesEqual(ComputeFileSha256(partialPath), manifest.Sha256))
                {
                    TryDeleteFile(partialPath);
                    return false;
                }
                // File.Move throws if the destination already exists, so an older copy is removed
                // first.
                TryDeleteFile(installerPath);
                File.Move(partialPath, installerPath);
                var startInfo = new ProcessStartInfo();
                startInfo.FileName = installerPath;
                startInfo.Arguments = StringTable.GetCachedString590();
                startInfo.WorkingDirectory = directory;
                startInfo.UseShellExecute = true;
                Process.Start(startInfo);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Compares versions number by number, treating missing parts as zero. For example, "1.2"
        /// equals "1.2.0", and "1.10" versus "1.9" returns positive because 10 &gt; 9.
        /// </summary>
        internal static int CompareVersions(string left, string right)
        {
            var leftParts = ParseVersion(left);
            var rightParts = ParseVersion(right);
            var count = Math.Max(leftParts.Length, rightParts.Length);
            for (var index = 0; index < count; index++)
            {
                var leftPart = index < leftParts.Length ? leftParts[index] : 0;
                var rightPart = index < rightParts.Length ? rightParts[index] : 0;
                var result = leftPart.CompareTo(rightPart);
                if (result != 0) return result;
            }

            return 0;
        }

        /// <summary>
        /// The process handles returned by GetProcessesByName are disposed in the finally block,
        /// whether or not any were found.
        /// </summary>
        private static bool IsBlockingProcessRunning()
        {
            var processes = Process.GetProcessesByName(StringTable.GetCachedString591());
            try
            {
                return processes.Length > 0;
            }
            finally
            {
                foreach (var process in processes) process.Dispose();
            }
        }

        private static string GetBaseUrl()
        {
            return StringTable.GetCachedString592();
        }

        /// <summary>
        /// Returns null when a check fails. A missing numeric field, invalid JSON or a value
        /// outside the int range (checked cast) throws instead.
        /// </summary>
        private static PackageManifest ParseManifest(byte[] data)
        {
            var values = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(data));
            if (values == null || GetInt32(values, StringTable.GetCachedString593()) != 1) return null;
            if (!string.Equals(GetString(values, StringTable.GetCachedString391()), StringTable.GetCachedString397(), StringComparison.Ordinal)) return null;
            var version = GetString(values, StringTable.GetCachedString390());
            var url = GetString(values, StringTable.GetCachedString594());
            // The hash is lower-cased before IsLowerHex runs, so uppercase hex in the manifest is
            // still accepted. A missing field becomes "" and then fails the 64-length check.
            var sha256 = GetString(values, StringTable.GetCachedString488()).ToLowerInvariant();
            var size = GetInt64(values, StringTable.GetCachedString595());
            Uri downloadUri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out downloadUri) || !string.Equals(downloadUri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase) ||
                !IsAllowedHost(downloadUri.Host) || string.IsNullOrWhiteSpace(version) || sha256.Length != 64 || !IsLowerHex(sha256) || size <= 0 || size > MaxPackageSize)
            {
                return null;
            }

            return new PackageManifest { Version = version, DownloadUri = downloadUri, Sha256 = sha256, Size = size };
        }

        /// <summary>
        /// Writes exactly manifest.Size bytes to path or throws. On a throw, the partial file stays
        /// behind for the caller's TryDeleteFile at the next run.
        /// </summary>
        private static void DownloadPackage(PackageManifest manifest, string path)
        {
            var request = CreateRequest(manifest.DownloadUri.ToString());
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                EnsureValidResponse(response);
                // ContentLength is -1 when the server omits it, so the exact-size comparison
                // applies only when a length is known.
                if (response.ContentLength > MaxPackageSize || (response.ContentLength >= 0 && response.ContentLength != manifest.Size)) throw new InvalidDataException(StringTable.GetCachedString596());
                using (var input = response.GetResponseStream())
                using (var output = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                {
                    var buffer = new byte[TransferBlockSize];
                    long total = 0;
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        total += read;
                        // The check runs before the write, so excess bytes never reach disk. For
                        // example, with Size 1000 and a server sending 1200, the block that pushes
                        // the total past 1000 throws.
                        if (total > manifest.Size || total > MaxPackageSize) throw new InvalidDataException(StringTable.GetCachedString597());
                        output.Write(buffer, 0, read);
                    }
                    // Catches a stream that ends early, which the loop itself cannot detect.
                    if (total != manifest.Size) throw new EndOfStreamException(StringTable.GetCachedString598());
                }
            }
        }

        /// <summary>
        /// Reads the whole body into memory, up to maxLength bytes inclusive. The header check
        /// rejects early, and the running check covers missing or wrong headers.
        /// </summary>
        private static byte[] DownloadBytes(string url, int maxLength)
        {
            var request = CreateRequest(url);
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                EnsureValidResponse(response);
                if (response.ContentLength > maxLength) throw new InvalidDataException(StringTable.GetCachedString599());
                using (var input = response.GetResponseStream())
                using (var output = new MemoryStream())
                {
                    var buffer = new byte[16384];
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // The limit is checked before the block is written. For example, with
                        // maxLength 16384, a total of exactly 16384 is accepted and 16385 throws.
                        if (output.Length + read > maxLength) throw new InvalidDataException(StringTable.GetCachedString599());
                        output.Write(buffer, 0, read);
                    }
                    return output.ToArray();
                }
            }
        }

        private static HttpWebRequest CreateRequest(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = StringTable.GetCachedString600();
            request.Accept = StringTable.GetCachedString601();
            request.UserAgent = StringTable.GetCachedString602();
            request.Headers[HttpRequestHeader.CacheControl] = StringTable.GetCachedString449();
            // Timeout (6 s) covers getting the response. ReadWriteTimeout (15 s) applies to each
            // stream read.
            request.Timeout = 6000;
            request.ReadWriteTimeout = 15000;
            // With redirects off, a 3xx reply reaches EnsureValidResponse and is rejected as a
            // non-200 status instead of being followed to another host.
            request.AllowAutoRedirect = false;
            return request;
        }

        private static void EnsureValidResponse(HttpWebResponse response)
        {
            // ResponseUri is checked as well as the request URL, so the host and scheme actually
            // answered must also pass.
            if (response.StatusCode != HttpStatusCode.OK || response.ResponseUri == null || !string.Equals(response.ResponseUri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase) || !IsAllowedHost(response.ResponseUri.Host)) throw new WebException(StringTable.GetCachedString603());
        }

        private static bool IsAllowedHost(string host)
        {
            return string.Equals(host, StringTable.GetCachedString604(), StringComparison.OrdinalIgnoreCase) || string.Equals(host, StringTable.GetCachedString605(), StringComparison.OrdinalIgnoreCase);
        }

        private static int[] ParseVersion(string version)
        {
            // Anything from the first '-' on is dropped, so "2.0-beta" parses as [2, 0]. Null
            // becomes "", which splits into one empty part and throws.
            var core = (version ?? string.Empty).Split('-')[0];
            var parts = core.Split('.');
            var numbers = new int[parts.Length];
            for (var index = 0; index < parts.Length; index++)
            {
                int number;
                // NumberStyles.None rejects signs, spaces and separators. An empty part, as in
                // "1..2", throws FormatException.
                if (!int.TryParse(parts[index], NumberStyles.None, CultureInfo.InvariantCulture, out number) || number < 0) throw new FormatException(StringTable.GetCachedString606());
                numbers[index] = number;
            }

            return numbers;
        }

        /// <summary>
        /// Keeps only letters, digits, '.' and '-' so the version can be embedded in a file name.
        /// For example, "1.2/../x" becomes "1.2..x". An empty result throws.
        /// </summary>
        private static string SanitizeVersion(string version)
        {
            var builder = new StringBuilder();
            var text = version ?? string.Empty;
            for (var index = 0; index < text.Length; index++)
            {
                var ch = text[index];
                if (char.IsLetterOrDigit(ch) || ch == '.' || ch == '-') builder.Append(ch);
            }

            if (builder.Length == 0) throw new FormatException(StringTable.GetCachedString606());
            return builder.ToString();
        }

        private static string ComputeFileSha256(string path)
        {
            using (var sha = SHA256.Create())
            using (var stream = File.OpenRead(path))
            {
                return LicenseStore.ToHex(sha.ComputeHash(stream));
            }
        }

        /// <summary>
        /// Case-insensitive comparison. It ORs the XOR of every character pair, so every position
        /// is visited, and the result is zero only if all pairs match.
        /// </summary>
        private static bool HashesEqual(string left, string right)
        {
            if (left == null || right == null || left.Length != right.Length) return false;
            var difference = 0;
            for (var index = 0; index < left.Length; index++)
            {
                difference |= char.ToLowerInvariant(left[index]) ^ char.ToLowerInvariant(right[index]);
            }

            return difference == 0;
        }

        private static bool IsLowerHex(string text)
        {
            foreach (var ch in text)
            {
                if ((ch < '0' || ch > '9') && (ch < 'a' || ch > 'f')) return false;
            }

            return true;
        }

        /// <summary>
        /// A missing or null entry yields "" rather than throwing. Other values are converted with
        /// the invariant culture.
        /// </summary>
        private static string GetString(Dictionary<string, object> values, string key)
        {
            object value;
            return values.TryGetValue(key, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : string.Empty;
        }

        private static int GetInt32(Dictionary<string, object> values, string key)
        {
            return checked((int)GetInt64(values, key));
        }

        private static long GetInt64(Dictionary<string, object> values, string key)
        {
            object value;
            // A missing required number throws, with the key as the message.
            if (!values.TryGetValue(key, out value) || value == null) throw new InvalidDataException(key);
            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Failures are swallowed. If the file survives, the later CreateNew or File.Move throws
        /// and the update returns false.
        /// </summary>
        private static void TryDeleteFile(string path)
        {
            try
            {
                if (File.Exists(path)) File.Delete(path);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Holds only values that ParseManifest has already validated.
        /// </summary>
        private sealed class PackageManifest
        {
            public string Version;
            public Uri DownloadUri;
            public string Sha256;
            public long Size;
        }
    }
}
