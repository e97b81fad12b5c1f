using System;
using System.Security.Cryptography;
using DorsaTia.Windows.Desktop.Services;
using Xunit;

namespace DorsaTia.Tests
{
    public class CoreEncryptionTests
    {
        private readonly EncryptionDesktopService encryption = new EncryptionDesktopService();

        [Fact]
        public void RsaDecryptsWithThePrivateKeyWhatThePublicKeyEncrypted()
        {
            var keys = this.encryption.CreateRsaKeyPair();

            var encrypted = this.encryption.EncryptStringRsa(keys.Item2, "licence");

            Assert.NotEqual("licence", encrypted);
            Assert.Equal("licence", this.encryption.DecryptStringRsa(keys.Item1, encrypted));
            Assert.Equal(new byte[] { 1, 2, 3 }, this.encryption.DecryptRsa(keys.Item1, this.encryption.EncryptRsa(keys.Item2, new byte[] { 1, 2, 3 })));
        }

        [Fact]
        public void AesAndRc2RoundTripOnlyWithTheSameKeyAndSalt()
        {
            var aes = this.encryption.EncryptStringAes("clip", "key", "saltsalt");
            var rc2 = this.encryption.EncryptStringRc2("clip", "key", "saltsalt");

            Assert.Equal("clip", this.encryption.DecryptStringAes(aes, "key", "saltsalt"));
            Assert.Equal("clip", this.encryption.DecryptStringRc2(rc2, "key", "saltsalt"));
            Assert.NotEqual(aes, this.encryption.EncryptStringAes("clip"));
            Assert.Equal(new byte[] { 7, 8 }, this.encryption.DecryptAes(this.encryption.EncryptAes(new byte[] { 7, 8 })));
            Assert.ThrowsAny<CryptographicException>(() => this.encryption.DecryptStringAes(aes, "other", "saltsalt"));
        }

        [Fact]
        public void ProtectRoundTripsAndNeedsA16CharacterKeyAnd8CharacterEntropy()
        {
            var protectedText = this.encryption.Protect("licence", "0123456789abcdef", "entropy!");

            Assert.Equal("licence", this.encryption.Unprotect(protectedText, "0123456789abcdef", "entropy!"));
            Assert.Equal("licence", this.encryption.Unprotect(this.encryption.Protect("licence")));
            Assert.Throws<ArgumentException>(() => this.encryption.Protect("licence", "short"));
        }
    }
}
