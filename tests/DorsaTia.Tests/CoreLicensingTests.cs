/*
 * Drives LicensingDesktopService with only an encryption service supplied. It checks the key
 * format test, then expects purchase activation, trial activation and validation all to fail and
 * to leave no licence state or licensing file behind. The test looks in FileManager's real desktop
 * meta folder, so it shares an xUnit collection with the migration tests.
 */
using System.IO;
using System.Threading.Tasks;
using DorsaTia.Product;
using DorsaTia.Win.Common.Engine;
using DorsaTia.Win.Common.Licensing;
using DorsaTia.Windows.Desktop.Services;
using Xunit;

namespace DorsaTia.Tests
{
    /// <summary>
    /// The licence files live in FileManager's desktop meta folder, shared with CoreMigrationTests.
    /// </summary>
    [Collection("DesktopMetaFolder")]
    public class CoreLicensingTests
    {
        [Fact]
        public async Task MalformedKeyIsRejected_WellFormedKeyIsRefusedByTheServer_ProgramStaysUnlicensed()
        {
            const string key = "ABCDE-12345-FGHIJ-67890-KLMNO-PQRST-UVWXY-Z1234";
            var licensing = new LicensingDesktopService(null, null, null, null, new EncryptionDesktopService(), null);

            // A key of eight five-character groups passes; the same key with its last group cut to
            // three characters fails.
            Assert.False(licensing.HasKeyValidFormat("ABCDE-12345-FGHIJ-67890-KLMNO-PQRST-UVWXY-Z12"));
            Assert.True(licensing.HasKeyValidFormat(key));
            var purchase = await licensing.ActivateLicenseAsync(false, key, "user@mail.example");
            var trial = await licensing.ActivateLicenseAsync();
            var validation = await licensing.ValidateLicenseAsync();

            // Neither activation returns an activation key, and the later asserts check that
            // nothing was stored.
            Assert.Null(purchase.ActivationKey);
            Assert.Null(trial.ActivationKey);
            Assert.Equal(LicenseValidationStatus.Invalid, validation.LicenseValidationStatus);
            Assert.Null(licensing.LicenseKey);
            Assert.False(licensing.IsPurchasedLicenseKey);
            Assert.False(licensing.IsTrialLicenseKey);
            Assert.False(File.Exists(Path.Combine(new FileManager().DesktopMetaFolder, ProductInfo.LicensingFileName)));
        }
    }
}
