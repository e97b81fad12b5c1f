using System.Threading.Tasks;
using DorsaTia.Win.Common.Licensing;

namespace DorsaTia.Core.Services
{
    public interface ILicensingService
    {
        string LicenseKey { get; }
        string Email { get; }
        bool IsTrialLicenseKey { get; }
        bool IsPurchasedLicenseKey { get; }
        string KeyTemplate { get; }
        string LocalMetaFolder { get; }
        LicenseValidationResult LicenseValidationResult { get; }
        string LicenseStatusDescription { get; }

        bool HasKeyValidFormat(string key);
        bool IsGiveawayLicenseKey(string key);
        bool IsGiveawayEmail(string email);
        void ReloadLicensingSettings();
        Task<LicenseActivationResult> ActivateLicenseAsync(bool isTrialLicenseKey = true, string key = null, string email = null);
        Task<LicenseValidationResult> ValidateLicenseAsync();
    }
}
