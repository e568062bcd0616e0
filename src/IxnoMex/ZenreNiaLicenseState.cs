/*
 * Serializable licence state with the device id, activation credentials, licence id and lease
 * token; activation counts only when both id and secret are non-blank.
 */
using System;

namespace IxnoMex
{
    internal sealed class ZenreNiaLicenseState
    {
        public int Version { get; set; }
        public string DeviceId { get; set; }
        public string ActivationId { get; set; }
        public string ActivationSecret { get; set; }
        public string LicenseId { get; set; }
        public string LeaseToken { get; set; }
        public bool HasActivation { get { return !string.IsNullOrWhiteSpace(ActivationId) && !string.IsNullOrWhiteSpace(ActivationSecret); } }
    }
}
