using System;
using System.Globalization;
using System.Threading.Tasks;
using Chance.MvvmCross.Plugins.UserInteraction;
using DorsaTia.Core.Services;
using DorsaTia.Win.Common.Licensing;
using MvvmCross.Platform;

namespace DorsaTia.Windows.Common.Licensing
{
    /// <summary>
    /// Activates and validates the licence kept in LicensingSettings with the licence server.
    /// </summary>
    public class LicensingManager
    {
        /// <summary>
        /// The key LicensingDesktopService activates for a trial.
        /// </summary>
        public const string TrialLicenseKey = "TRIAL-LICENSE-KEY-PLACEHOLDER";

        private const int TimeServerTimeout = 3000;
        private static readonly TimeSpan ClockTolerance = TimeSpan.FromDays(1);

        private readonly LicensingSettings licensingSettings;

        public LicensingManager(IUserInteraction userInteraction, IEncryptionService encryptionService, IFacebookService facebookService, LicensingSettings licensingSettings)
        {
            this.licensingSettings = licensingSettings;
        }

        public string LicenseKey => licensingSettings.LicenseKey;
        public string Email => licensingSettings.Email;

        public bool IsTrialLicenseKey(string key)
        {
            return key == TrialLicenseKey;
        }

        /// <summary>
        /// The licence is saved only when the server grants it.
        /// </summary>
        public async Task<LicenseActivationResult> ActivateLicenseAsync(string key, string email)
        {
            var hardwareId = Environment.MachineName;
            var licence = await RequestLicenseAsync(key, email, hardwareId);
            if (licence != null)
                licensingSettings.Save(email, key, licence.Item1, licence.Item2);

            return new LicenseActivationResult(key, licence?.Item1, hardwareId);
        }

        /// <summary>
        /// Valid only for a saved licence that has not expired by the time of the time server
        /// (ISettingsService.TimeServer) and whose signature the server confirms. A system clock
        /// more than a day behind that time throws ClockManipulationException.
        /// </summary>
        public async Task<LicenseValidationResult> ValidateLicenseAsync()
        {
            licensingSettings.Load();
            DateTime expiration;
            if (string.IsNullOrEmpty(LicenseKey) || string.IsNullOrEmpty(licensingSettings.Signature)
                || !DateTime.TryParse(licensingSettings.Expiration, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out expiration))
                return new LicenseValidationResult(LicenseValidationStatus.Invalid);

            var timeServer = Mvx.Resolve<ISettingsService>().TimeServer;
            var now = await Task.Run(() => NetworkTimeService.GetNetworkTime(timeServer, DateTime.UtcNow, TimeServerTimeout));
            if (now - DateTime.UtcNow > ClockTolerance)
                throw new ClockManipulationException();

            if (expiration < now)
                return new LicenseValidationResult(LicenseValidationStatus.Expired, expiration);

            var licence = await RequestLicenseAsync(LicenseKey, Email, Environment.MachineName);
            var confirmed = licence != null && licence.Item1 == licensingSettings.Signature;
            return new LicenseValidationResult(confirmed ? LicenseValidationStatus.Valid : LicenseValidationStatus.Invalid, expiration);
        }

        /// <summary>
        /// Stand-in for the licence server (not reachable from this build): it refuses every
        /// request (null). A grant would be the signature and the expiration.
        /// </summary>
        private static Task<Tuple<string, string>> RequestLicenseAsync(string key, string email, string hardwareId)
        {
            return Task.FromResult<Tuple<string, string>>(null);
        }
    }
}
