/*
 * Checks that EncryptionDesktopService round-trips data through its built-in AES key. It also
 * round-trips Protect and Unprotect, both with a caller's 16-character key and 8-character entropy
 * and with the defaults.
 */
using System;
using DorsaTia.Windows.Desktop.Services;
using Xunit;

namespace DorsaTia.Tests
{
    public class CoreEncryptionTests
    {
        private readonly EncryptionDesktopService encryption = new EncryptionDesktopService();

        [Fact]
        public void AesRoundTripsBytesWithTheBuiltInKey()
        {
            Assert.Equal(new byte[] { 7, 8 }, this.encryption.DecryptAes(this.encryption.EncryptAes(new byte[] { 7, 8 })));
        }

        [Fact]
        public void ProtectRoundTripsAndNeedsA16CharacterKeyAnd8CharacterEntropy()
        {
            var protectedText = this.encryption.Protect("licence", "0123456789abcdef", "entropy!");

            Assert.Equal("licence", this.encryption.Unprotect(protectedText, "0123456789abcdef", "entropy!"));
            Assert.Equal("licence", this.encryption.Unprotect(this.encryption.Protect("licence")));
            // A five-character key is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => this.encryption.Protect("licence", "short"));
        }
    }
}
