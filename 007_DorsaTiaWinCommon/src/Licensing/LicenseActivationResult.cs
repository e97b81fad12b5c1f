/*
 * Immutable record of a license key, its activation key and the hardware id used for activation,
 * all set once through the constructor.
 */
namespace DorsaTia.Win.Common.Licensing
{
    public class LicenseActivationResult
    {
        public LicenseActivationResult(string licenseKey, string activationKey, string activationHardwareId)
        {
            LicenseKey = licenseKey;
            ActivationKey = activationKey;
            ActivationHardwareId = activationHardwareId;
        }

        public string LicenseKey { get; private set; }
        public string ActivationKey { get; private set; }
        public string ActivationHardwareId { get; private set; }
    }
}
