/*
 * Keeps the licence state on disk as JSON encrypted with DPAPI for the current user, plus fixed
 * entropy, in a file under local application data. Load returns the stored state only when it
 * decrypts and parses, has version 1 and has a device id that decodes to 32 bytes. Any failure
 * gives a fresh state with a new random id, which is not written until Save runs. Save writes a
 * temporary file and swaps it in, and ComputeFingerprint hashes the raw device id bytes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;
using Resources;

namespace Dashboard
{
    internal sealed class LeaseWindow
    {
        public string LicenseKey;
        public string Signature;
        public string Challenge;
        public long StartUnix;
        public long EndUnix;
        public long CheckedUnix;

        /// <summary>
        /// Returns EndUnix minus StartUnix, clamped to the range 0 to int.MaxValue.
        /// </summary>
        public int GetRemainingSeconds()
        {
            long seconds = EndUnix - StartUnix;
            if (seconds < 0)
                return 0;
            if (seconds > int.MaxValue)
                return int.MaxValue;
            return (int)seconds;
        }
    }

    internal sealed class LicenseSession
    {
        public IxnoMex.ZenreNiaLicenseState State;
        public LeaseWindow Lease;
    }

    internal sealed class LicenseStatus
    {
        public bool IsActivated;
        public bool IsTrial;
        public string Message;
        public string Code;
        public LicenseSession Session;
    }

    internal static class LicenseStore
    {
        /// <summary>
        /// Mixed into Protect and Unprotect; data saved with other entropy or by another Windows
        /// user fails to decrypt, and Load then falls back to CreateNew.
        /// </summary>
        private static readonly byte[] entropy = Encoding.UTF8.GetBytes(StringTable.GetCachedString387());

        public static string GetStatePath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringTable.GetCachedString1(), StringTable.GetCachedString382());
        }

        public static IxnoMex.ZenreNiaLicenseState Load()
        {
            try
            {
                if (File.Exists(GetStatePath()))
                {
                    byte[] protectedBytes = File.ReadAllBytes(GetStatePath());
                    byte[] plainBytes = ProtectedData.Unprotect(protectedBytes, entropy, DataProtectionScope.CurrentUser);
                    string json = Encoding.UTF8.GetString(plainBytes);
                    IxnoMex.ZenreNiaLicenseState state = new JavaScriptSerializer().Deserialize<IxnoMex.ZenreNiaLicenseState>(json);
                    if (state != null && state.Version == 1 && TryDecodeDeviceId(state.DeviceId) != null)
                        return state;
                }
            }
            catch
            {
            }
            return CreateNew();
        }

        public static IxnoMex.ZenreNiaLicenseState CreateNew()
        {
            // 32 bytes from the cryptographic generator, stored as unpadded base64url, which is 43
            // characters.
            byte[] deviceBytes = new byte[32];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                random.GetBytes(deviceBytes);
            return new IxnoMex.ZenreNiaLicenseState { Version = 1, DeviceId = EncodeBase64Url(deviceBytes) };
        }

        public static void Save(IxnoMex.ZenreNiaLicenseState state)
        {
            string directory = Path.GetDirectoryName(GetStatePath());
            Directory.CreateDirectory(directory);
            string json = new JavaScriptSerializer().Serialize(state);
            byte[] plainBytes = Encoding.UTF8.GetBytes(json);
            byte[] protectedBytes = ProtectedData.Protect(plainBytes, entropy, DataProtectionScope.CurrentUser);
            // Writing to a temporary path first leaves the existing state file untouched if the
            // write fails.
            string tempPath = GetStatePath() + StringTable.GetCachedString383();
            File.WriteAllBytes(tempPath, protectedBytes);
            if (File.Exists(GetStatePath()))
            {
                string backupPath = GetStatePath() + StringTable.GetCachedString384();
                try
                {
                    // File.Replace swaps the files and keeps the old one as a backup, which is
                    // then deleted; if Replace throws, the temp file is copied over the target
                    // instead.
                    File.Replace(tempPath, GetStatePath(), backupPath, true);
                    if (File.Exists(backupPath))
                        File.Delete(backupPath);
                }
                catch
                {
                    File.Copy(tempPath, GetStatePath(), true);
                    File.Delete(tempPath);
                }
            }
            else
            {
                File.Move(tempPath, GetStatePath());
            }
        }

        /// <summary>
        /// Hex of the SHA-256 of the 32 decoded device bytes; a malformed id throws instead of
        /// hashing.
        /// </summary>
        public static string ComputeFingerprint(IxnoMex.ZenreNiaLicenseState state)
        {
            byte[] deviceBytes = TryDecodeDeviceId(state.DeviceId);
            if (deviceBytes == null)
                throw new InvalidDataException(StringTable.GetCachedString385());
            using (SHA256 sha = SHA256.Create())
                return ToHex(sha.ComputeHash(deviceBytes));
        }

        private static byte[] TryDecodeDeviceId(string deviceId)
        {
            try
            {
                byte[] bytes = DecodeBase64Url(deviceId);
                // A decode error or any length other than 32 gives null.
                return bytes.Length == 32 ? bytes : null;
            }
            catch
            {
                return null;
            }
        }

        public static string EncodeBase64Url(byte[] data)
        {
            // Base64url: the padding is trimmed and '+' and '/' become '-' and '_'.
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public static byte[] DecodeBase64Url(string text)
        {
            string base64 = text.Replace('-', '+').Replace('_', '/');
            // Padding is restored before decoding: remainders 2 and 3 get a suffix from the string
            // table. A remainder of 1 is not valid base64, and Convert.FromBase64String throws.
            switch (base64.Length % 4)
            {
                case 2:
                    base64 += StringTable.GetCachedString93();
                    break;
                case 3:
                    base64 += StringTable.GetCachedString94();
                    break;
            }
            return Convert.FromBase64String(base64);
        }

        public static string ToHex(byte[] data)
        {
            // Capacity assumes two characters per byte.
            StringBuilder builder = new StringBuilder(data.Length * 2);
            foreach (byte value in data)
                builder.Append(value.ToString(StringTable.GetCachedString386(), CultureInfo.InvariantCulture));
            return builder.ToString();
        }
    }
}
