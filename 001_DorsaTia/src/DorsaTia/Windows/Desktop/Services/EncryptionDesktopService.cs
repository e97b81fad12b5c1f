/*
 * Exposes RSA, AES, RC2 and protect/unprotect operations as IEncryptionService by passing every
 * call unchanged to one of two helper objects. The RSA methods go to an AsymmetricCryptor, and the
 * AES, RC2 and Protect/Unprotect methods go to a SymmetricCryptor. No state or checks live here,
 * so key formats, the meaning of null keys, salts or entropy, and error behaviour are all decided
 * by those helpers.
 */
#region

using System;
using System.Security.Cryptography;
using DorsaTia.Core.Services;
using DorsaTia.Shared;

#endregion

namespace DorsaTia.Windows.Desktop.Services
{
    public class EncryptionDesktopService : IEncryptionService
    {
        /// <summary>
        /// Both helpers are created with the service and kept for its lifetime, so each service
        /// instance has its own pair.
        /// </summary>
        private readonly AsymmetricCryptor asymmetricCryptor = new AsymmetricCryptor();
        private readonly SymmetricCryptor symmetricCryptor = new SymmetricCryptor();

        /// <summary>
        /// Returns the helper's tuple of two key strings as is; the RSA methods below also take
        /// their keys as strings.
        /// </summary>
        public Tuple<string, string> CreateRsaKeyPair()
        {
            return asymmetricCryptor.CreateRsaKeyPair();
        }

        public string EncryptStringRsa(string publicKey, string clearData)
        {
            return asymmetricCryptor.EncryptStringRsa(publicKey, clearData);
        }

        public byte[] EncryptRsa(string publicKey, byte[] clearBytes)
        {
            return asymmetricCryptor.EncryptRsa(publicKey, clearBytes);
        }

        public string DecryptStringRsa(string privateKey, string encryptedData)
        {
            return asymmetricCryptor.DecryptStringRsa(privateKey, encryptedData);
        }

        public byte[] DecryptRsa(string privateKey, byte[] encryptedBytes)
        {
            return asymmetricCryptor.DecryptRsa(privateKey, encryptedBytes);
        }

        /// <summary>
        /// Optional key and salt default to null and are forwarded as null, which leaves the helper
        /// to decide what a missing value means.
        /// </summary>
        public string EncryptStringAes(string clearData, string key = null, string salt = null)
        {
            return symmetricCryptor.EncryptStringAes(clearData, key, salt);
        }

        public byte[] EncryptAes(byte[] clearBytes, string key = null, string salt = null)
        {
            return symmetricCryptor.EncryptAes(clearBytes, key, salt);
        }

        public string DecryptStringAes(string encryptedData, string key = null, string salt = null)
        {
            return symmetricCryptor.DecryptStringAes(encryptedData, key, salt);
        }

        public byte[] DecryptAes(byte[] encryptedBytes, string key = null, string salt = null)
        {
            return symmetricCryptor.DecryptAes(encryptedBytes, key, salt);
        }

        public string EncryptStringRc2(string clearData, string key = null, string salt = null)
        {
            return symmetricCryptor.EncryptStringRc2(clearData, key, salt);
        }

        public byte[] EncryptRc2(byte[] clearBytes, string key = null, string salt = null)
        {
            return symmetricCryptor.EncryptRc2(clearBytes, key, salt);
        }

        public string DecryptStringRc2(string encryptedData, string key = null, string salt = null)
        {
            return symmetricCryptor.DecryptStringRc2(encryptedData, key, salt);
        }

        public byte[] DecryptRc2(byte[] encryptedBytes, string key = null, string salt = null)
        {
            return symmetricCryptor.DecryptRc2(encryptedBytes, key, salt);
        }

        /// <summary>
        /// Here the third argument is entropy rather than salt, and it is forwarded unchanged with
        /// the key to the SymmetricCryptor.
        /// </summary>
        public string Protect(string clearText, string key = null, string entropy = null)
        {
            return symmetricCryptor.Protect(clearText, key, entropy);
        }

        public string Unprotect(string encryptedText, string key = null, string entropy = null)
        {
            return symmetricCryptor.Unprotect(encryptedText, key, entropy);
        }
    }
}
