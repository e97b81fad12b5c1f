/*
 * Licensing: a key template and format check, the Meta folder path, the latest validation result
 * and its status text, and async activation and validation, where activation defaults to a trial
 * key with no key or email given.
 */
using System.Threading.Tasks;
using DorsaTia.Win.Common.Licensing;

namespace DorsaTia.Core.Services
{
    public interface ILicensingService
    {
        string KeyTemplate { get; }
        string LocalMetaFolder { get; }
        LicenseValidationResult LicenseValidationResult { get; }
        string LicenseStatusDescription { get; }

        bool HasKeyValidFormat(string key);
        Task<LicenseActivationResult> ActivateLicenseAsync(bool isTrialLicenseKey = true, string key = null, string email = null);
        Task<LicenseValidationResult> ValidateLicenseAsync();
    }
}
