using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;

namespace Dashboard
{
    internal static class LicenseVerifier
    {
        public static bool VerifySignature(byte[] data, byte[] signature)
        {
            return VerifySignature(data, signature, LicenseConstants.PublicKeyModulus, LicenseConstants.PublicKeyExponent);
        }

        // RSA PKCS#1 v1.5 over SHA-256; modulus and exponent in base64.
        internal static bool VerifySignature(byte[] data, byte[] signature, string modulus, string exponent)
        {
            try
            {
                using (RSA rsa = RSA.Create())
                {
                    rsa.ImportParameters(new RSAParameters { Modulus = Convert.FromBase64String(modulus), Exponent = Convert.FromBase64String(exponent) });
                    return rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
            catch
            {
                return false;
            }
        }
    }

    // JSON over HTTP(S): POST {url}activate and {url}renew. A refusal is {"code": "..."}; an activation is
    // {"payload": base64url(JSON lease), "signature": base64url(RSA signature of the payload bytes)}.
    internal static class LicenseClient
    {
        public const string NoConnectionCode = "no_connection";
        public const string InvalidSignatureCode = "invalid_signature";

        public static LicenseStatus Activate(IxnoMex.ZenreNiaLicenseState state, string key)
        {
            Dictionary<string, object> request = CreateRequest(state);
            request["key"] = key;
            return Send("activate", state, request);
        }

        public static LicenseStatus Renew(IxnoMex.ZenreNiaLicenseState state)
        {
            Dictionary<string, object> request = CreateRequest(state);
            request["activationId"] = state.ActivationId;
            request["activationSecret"] = state.ActivationSecret;
            request["licenseId"] = state.LicenseId;
            request["leaseToken"] = state.LeaseToken;
            return Send("renew", state, request);
        }

        public static string GetErrorMessage(string code)
        {
            switch (code)
            {
                case "invalid_key":
                    return Localization.Translate("This license key is not valid.", "Dieser Lizenzschlüssel ist ungültig.");
                case "activation_revoked":
                    return Localization.Translate("This activation is no longer valid. Enter your license key again.", "Diese Aktivierung ist nicht mehr gültig. Geben Sie Ihren Lizenzschlüssel erneut ein.");
                case NoConnectionCode:
                    return Localization.Translate("The license server could not be reached. Check your connection and try again.", "Der Lizenzserver ist nicht erreichbar. Prüfen Sie Ihre Verbindung und versuchen Sie es erneut.");
                case InvalidSignatureCode:
                    return Localization.Translate("The answer of the license server could not be verified.", "Die Antwort des Lizenzservers konnte nicht überprüft werden.");
                default:
                    return Localization.Translate("The license server refused the activation.", "Der Lizenzserver hat die Aktivierung abgelehnt.");
            }
        }

        private static Dictionary<string, object> CreateRequest(IxnoMex.ZenreNiaLicenseState state)
        {
            byte[] challenge = new byte[32];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                random.GetBytes(challenge);
            return new Dictionary<string, object>
            {
                { "deviceId", LicenseStore.ComputeFingerprint(state) },
                { "accessMode", LicenseConstants.AccessMode },
                { "protocolVersion", LicenseConstants.ProtocolVersion },
                { "challenge", LicenseStore.EncodeBase64Url(challenge) }
            };
        }

        private static LicenseStatus Send(string action, IxnoMex.ZenreNiaLicenseState state, Dictionary<string, object> request)
        {
            Dictionary<string, object> answer;
            try
            {
                answer = Post(action, request);
            }
            catch
            {
                return Refuse(NoConnectionCode);
            }
            if (!answer.ContainsKey("payload"))
                return Refuse(answer.ContainsKey("code") ? Convert.ToString(answer["code"], CultureInfo.InvariantCulture) : null);
            try
            {
                string signature = (string)answer["signature"];
                byte[] payload = LicenseStore.DecodeBase64Url((string)answer["payload"]);
                if (!LicenseVerifier.VerifySignature(payload, LicenseStore.DecodeBase64Url(signature)))
                    return Refuse(InvalidSignatureCode);
                Dictionary<string, object> lease = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(payload));
                long start = Convert.ToInt64(lease["startUnix"], CultureInfo.InvariantCulture);
                long end = Convert.ToInt64(lease["endUnix"], CultureInfo.InvariantCulture);
                if (!Equals(lease["challenge"], request["challenge"]) || !Equals(lease["deviceId"], request["deviceId"]) || end <= start || end - start > LicenseConstants.LeaseDurationSeconds)
                    return Refuse(InvalidSignatureCode);
                state.ActivationId = (string)lease["activationId"];
                state.ActivationSecret = (string)lease["activationSecret"];
                state.LicenseId = (string)lease["licenseId"];
                state.LeaseToken = (string)lease["leaseToken"];
                LicenseStore.Save(state);
                LeaseWindow window = new LeaseWindow
                {
                    LicenseKey = (string)lease["licenseKey"],
                    Signature = signature,
                    Challenge = (string)request["challenge"],
                    StartUnix = start,
                    EndUnix = end,
                    CheckedUnix = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                };
                return new LicenseStatus { IsActivated = true, IsTrial = Equals(lease["trial"], true), Session = new LicenseSession { State = state, Lease = window } };
            }
            catch
            {
                return Refuse(InvalidSignatureCode);
            }
        }

        private static LicenseStatus Refuse(string code)
        {
            return new LicenseStatus { IsActivated = false, Code = code, Message = GetErrorMessage(code) };
        }

        private static Dictionary<string, object> Post(string action, Dictionary<string, object> body)
        {
            string configured = Environment.GetEnvironmentVariable("ZENRENIA_LICENSE_URL");
            string url = string.IsNullOrWhiteSpace(configured) ? LicenseConstants.LicenseApiUrl : configured.TrimEnd('/') + "/";
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + action);
            request.Method = "POST";
            request.ContentType = "application/json";
            request.Timeout = 15000;
            byte[] bytes = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(body));
            using (Stream stream = request.GetRequestStream())
                stream.Write(bytes, 0, bytes.Length);
            WebResponse response;
            try
            {
                response = request.GetResponse();
            }
            catch (WebException error)
            {
                response = error.Response;
                if (response == null)
                    throw;
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(reader.ReadToEnd()) ?? new Dictionary<string, object>();
        }
    }
}
