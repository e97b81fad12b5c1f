/*
 * Base for licensing services: it keeps the file store to locate the Meta folder, holds the latest
 * validation result, which only derived classes can set, and turns that result into a status text.
 * Key format and giveaway checks, reloading settings, activation and validation are all abstract.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DorsaTia.Win.Common.Licensing;
using MvvmCross.Plugins.File;

namespace DorsaTia.Core.Services
{
    public abstract class LicensingServiceBase
    {
        private readonly IMvxFileStore fileStore;

        protected LicensingServiceBase(IFileService fileService, IMvxFileStore fileStore, IMvxFileStoreAsync fileStoreAsync,
            IEncryptionService encryptionService, IFacebookService facebookService)
        {
            this.fileStore = fileStore;
        }

        public LicenseValidationResult LicenseValidationResult { get; protected set; }

        /// <summary>
        /// The Meta folder of the file store, created on first use.
        /// </summary>
        public string LocalMetaFolder
        {
            // Runs on each read; CreateDirectory is a no-op for an existing folder and returns its
            // info, whose FullName is the absolute path.
            get { return Directory.CreateDirectory(fileStore.NativePath("Meta")).FullName; }
        }

        public string LicenseStatusDescription
        {
            get
            {
                // Null means no validation result has been stored yet.
                if (LicenseValidationResult == null) return "Not validated";

                var status = LicenseValidationResult.LicenseValidationStatus.ToString();
                // A default ExpirationDate means none is set, so only the status name is returned;
                // otherwise ", expires " and the date in the current culture's short format are
                // appended.
                return LicenseValidationResult.ExpirationDate == default(DateTime)
                    ? status
                    : status + ", expires " + LicenseValidationResult.ExpirationDate.ToShortDateString();
            }
        }

        public abstract string LicenseKey { get; }
        public abstract string Email { get; }
        public abstract bool IsTrialLicenseKey { get; }
        public abstract bool IsPurchasedLicenseKey { get; }
        public abstract string KeyTemplate { get; }

        public abstract bool HasKeyValidFormat(string key);
        public abstract bool IsGiveawayLicenseKey(string key);
        public abstract bool IsGiveawayEmail(string email);
        public abstract void ReloadLicensingSettings();
        public abstract Task<LicenseActivationResult> ActivateLicenseAsync(bool isTrialLicenseKey = true, string key = null, string email = null);
        public abstract Task<LicenseValidationResult> ValidateLicenseAsync();
    }
}
