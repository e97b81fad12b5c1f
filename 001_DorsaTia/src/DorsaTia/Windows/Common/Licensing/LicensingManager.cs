using System;
using System.Globalization;
using System.Threading.Tasks;
using Chance.MvvmCross.Plugins.UserInteraction;
using DorsaTia.Core.Services;
using DorsaTia.Win.Common.Licensing;

namespace DorsaTia.Windows.Common.Licensing
{
    /// <summary>
    /// Activates and validates the licence stored in LicensingSettings against the licence server.
    /// </summary>
    public class LicensingManager
    {
        private const string TrialKeyPrefix = "TRIAL";

        private readonly IUserInteraction userInteraction;
        private readonly IEncryptionService encryptionService;
        private readonly IFacebookService facebookService;
        private readonly LicensingSettings licensingSettings;

        public LicensingManager(IUserInteraction userInteraction, IEncryptionService encryptionService, IFacebookService facebookService, LicensingSettings licensingSettings)
        {
            this.userInteraction = userInteraction;
            this.encryptionService = encryptionService;
            this.facebookService = facebookService;
            this.licensingSettings = licensingSettings;
        }

        public string LicenseKey => licensingSettings.LicenseKey;
        public string Email => licensingSettings.Email;

        public bool IsTrialLicenseKey(string key)
        {
            return key != null && key.StartsWith(TrialKeyPrefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The licence is stored only when the server returns an activation key.
        /// </summary>
        public async Task<LicenseActivationResult> ActivateLicenseAsync(string key, string email)
        {
            var hardwareId = Environment.MachineName;
            var activationKey = await RequestActivationKeyAsync(key, email, hardwareId);
            if (!string.IsNullOrEmpty(activationKey))
                licensingSettings.Save(email, key, activationKey, DateTime.UtcNow.AddYears(1).ToString("o", CultureInfo.InvariantCulture));

            return new LicenseActivationResult(key, activationKey, hardwareId);
        }

        /// <summary>
        /// Valid only for a stored, unexpired licence whose signature the server confirms.
        /// </summary>
        public async Task<LicenseValidationResult> ValidateLicenseAsync()
        {
            licensingSettings.Load();
            DateTime expiration;
            if (string.IsNullOrEmpty(LicenseKey) || string.IsNullOrEmpty(licensingSettings.Signature)
                || !DateTime.TryParse(licensingSettings.Expiration, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out expiration))
                return new LicenseValidationResult(LicenseValidationStatus.Invalid);

            if (expiration < DateTime.UtcNow)
                return new LicenseValidationResult(LicenseValidationStatus.Expired, expiration);

            var activationKey = await RequestActivationKeyAsync(LicenseKey, Email, Environment.MachineName);
            return new LicenseValidationResult(activationKey == licensingSettings.Signature ? LicenseValidationStatus.Valid : LicenseValidationStatus.Invalid, expiration);
        }

        /// <summary>
        /// Stand-in for the licence server, which is not reachable from this build: it refuses
        /// every request (null).
        /// </summary>
        private static Task<string> RequestActivationKeyAsync(string key, string email, string hardwareId)
        {
            return Task.FromResult<string>(null);
        }
    }
}
