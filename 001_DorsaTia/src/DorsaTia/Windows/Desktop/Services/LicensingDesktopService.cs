/*
 * Desktop licensing service that hands key storage, activation and validation to a
 * LicensingManager built over LicensingSettings. Key status comes from the manager: the current
 * key and email are read from it, and the trial and purchased checks are derived from that key.
 * Format and giveaway checks are handed to SyncManager's synchronous helpers. Validation stores
 * its result in the base class so the interface property shows the latest outcome.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Chance.MvvmCross.Plugins.UserInteraction;
using DorsaTia.Core.Licensing;
using DorsaTia.Core.Services;
using DorsaTia.Win.Common.Engine;
using DorsaTia.Win.Common.Licensing;
using DorsaTia.Windows.Common.Licensing;
using MvvmCross.Plugins.File;

namespace DorsaTia.Windows.Desktop.Services
{
    public class LicensingDesktopService : LicensingServiceBase, ILicensingService
    {
        #region Constants

        /// <summary>
        /// Shown to users as KeyTemplate: eight five-character groups joined by hyphens.
        /// </summary>
        private const string LicenseKeyTemplate = "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX-XXXXX-XXXXX-XXXXX";

        private const string LicenseKeyRegex =
            @"[a-zA-z0-9]{5}-[a-zA-z0-9]{5}-[a-zA-z0-9]{5}-[a-zA-z0-9]{5}-[a-zA-z0-9]{5}-[a-zA-z0-9]{5}-[a-zA-z0-9]{5}-[a-zA-z0-9]{5}";

        #endregion

        #region Fields

        private readonly Regex regexValidator;
        private readonly LicensingSettings licensingSettings;
        private readonly LicensingManager licensingManager;

        #endregion

        #region Constructors

        public LicensingDesktopService
            (
                IUserInteraction userInteraction,
                IFileService fileService, 
                IMvxFileStore fileStore,
                IMvxFileStoreAsync fileStoreAsync,
                IEncryptionService encryptionService,
                IFacebookService facebookIntegrationService
            ) 
                : base(fileService, fileStore, fileStoreAsync, encryptionService, facebookIntegrationService)
        {
			// Order matters: licensingSettings must be assigned before the manager is built,
			// because the LicensingSettings property passed to it reads that field and would
			// otherwise hand over null.
			var fileManager = new FileManager();
            regexValidator = new Regex(LicenseKeyRegex);
            licensingSettings = new LicensingSettings(fileManager, encryptionService, fileService);
            licensingManager = new LicensingManager(userInteraction, encryptionService, facebookIntegrationService, LicensingSettings);
        }

        #endregion

        internal LicensingSettings LicensingSettings => licensingSettings;
        internal LicensingManager LicensingManager => licensingManager;

        /// <summary>
        /// Key and email are not cached here; each read asks the manager, so they follow any
        /// activation or settings reload.
        /// </summary>
        public override string LicenseKey => licensingManager.LicenseKey;
        public override string Email => licensingManager.Email;

        public override bool IsTrialLicenseKey => LicensingManager.IsTrialLicenseKey(LicenseKey);
        /// <summary>
        /// A key counts as purchased only when it is non-empty and not the trial key; a null or
        /// empty key is never purchased.
        /// </summary>
        public override bool IsPurchasedLicenseKey => !string.IsNullOrEmpty(LicenseKey) && !IsTrialLicenseKey;

        public override string KeyTemplate => LicenseKeyTemplate;

        public override bool HasKeyValidFormat(string key)
        {
            return SyncManager.IsTestLicenseKey_Sync(key);
        }

        /// <summary>
        /// Giveaway key and email checks run synchronously and return the SyncManager result
        /// unchanged.
        /// </summary>
        public override bool IsGiveawayLicenseKey(string key)
        {
            return SyncManager.IsGiveAwayLicenseKey_Sync(key);
        }        

        public override bool IsGiveawayEmail(string email)
        {
            return SyncManager.IsGiveAwayEmail_Sync(email);            
        }

        /// <summary>
        /// Reloads the settings object that was handed to licensingManager at construction, so the
        /// manager sees the reloaded values.
        /// </summary>
        public override void ReloadLicensingSettings()
        {
            LicensingSettings.Load();            
        }

        /// <summary>
        /// isTrialLicenseKey defaults to true, so a call with no arguments activates the manager's
        /// trial key with a fixed email and ignores key and email. Only when it is false are key
        /// and email passed to the manager as given, including null.
        /// </summary>
        public override async Task<LicenseActivationResult> ActivateLicenseAsync(bool isTrialLicenseKey = true, string key = null, string email = null)
        {
            if (!isTrialLicenseKey)
            {
                return await LicensingManager.ActivateLicenseAsync(key, email);
            }

            string licenseKey = LicensingManager.TrialLicenseKey;
            string emailAddress = "trial.user@mail.example";

            return await LicensingManager.ActivateLicenseAsync(licenseKey, emailAddress);
        }

        public override async Task<LicenseValidationResult> ValidateLicenseAsync()
        {
            // Stored in the base-class property so that the
            // ILicensingService.LicenseValidationResult member below returns this latest result.
            LicenseValidationResult = await LicensingManager.ValidateLicenseAsync();

            return LicenseValidationResult;
        }        

        # region ILicensingService Explicit implementations

        /// <summary>
        /// These explicit members expose base-class values directly, so callers using the interface
        /// see the same values as callers using the base class.
        /// </summary>
        string ILicensingService.LocalMetaFolder => base.LocalMetaFolder;

        LicenseValidationResult ILicensingService.LicenseValidationResult => base.LicenseValidationResult;

        string ILicensingService.LicenseStatusDescription => base.LicenseStatusDescription;

        #endregion ILicensingService Explicit implementations
    }
}
