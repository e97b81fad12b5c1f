using System.Globalization;
using System.IO;
using DorsaTia.Core.Services;
using DorsaTia.Product;
using DorsaTia.Win.Common.Engine;

namespace DorsaTia.Windows.Common.Licensing
{
    /// <summary>
    /// The current licence file (ProductInfo.LicensingFileName in the desktop meta folder), in the
    /// version 3 format, plus the number of reactivations of the stored key.
    /// </summary>
    public class LicensingSettings : LicensingSettingsV3
    {
        public LicensingSettings(FileManager fileManager, IEncryptionService encryptionService, IFileService fileService)
            : base(Path.Combine(fileManager.DesktopMetaFolder, ProductInfo.LicensingFileName), encryptionService)
        {
        }

        public string Email => GetProperty("email");
        public string LicenseKey => GetProperty("key");
        public string Signature => GetProperty("signature");
        public string Expiration => GetProperty("expiration");

        /// <summary>
        /// Zero for any key other than the stored one.
        /// </summary>
        public int GetReactivationsCount(string key)
        {
            int count;
            return key == LicenseKey && int.TryParse(GetProperty("reactivations"), NumberStyles.Integer, CultureInfo.InvariantCulture, out count) ? count : 0;
        }

        /// <summary>
        /// Saving the stored key again counts as a reactivation; a new key starts at zero.
        /// </summary>
        public void Save(string email, string key, string signature, string expiration)
        {
            var reactivations = key == LicenseKey ? GetReactivationsCount(key) + 1 : 0;
            SetProperty("email", email);
            SetProperty("key", key);
            SetProperty("signature", signature);
            SetProperty("expiration", expiration);
            SetProperty("reactivations", reactivations.ToString(CultureInfo.InvariantCulture));
            Store();
        }
    }
}
