/*
 * Every AES and RC2 method ends in Transform, which builds a new algorithm instance, derives its
 * key and IV from the key text and salt, and runs one TransformFinalBlock over the whole buffer.
 * The string variants only add UTF-8 and Base64 conversion around the byte variants. Key and IV
 * depend only on the key text and salt, so data encrypted with one pair decrypts with the same
 * pair in any process.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace DorsaTia.Shared
{
    /// <summary>
    /// AES and RC2 whose cipher key and IV are derived (PBKDF2) from a key text and a salt of at
    /// least 8 characters; null uses the built-in ones. Strings are UTF-8, encrypted strings Base64.
    /// Protect/Unprotect are EncryptionProvider's RC2 (16-character key, 8-character entropy).
    /// </summary>
    public class SymmetricCryptor
    {
        /// <summary>
        /// These are used only when the caller passes null for key or salt.
        /// </summary>
        private const string DefaultKey = "DorsaTia.Desktop";
        private const string DefaultSalt = "DorsaTia";

        /// <summary>
        /// Only Protect and Unprotect use it; the AES and RC2 methods never do.
        /// </summary>
        private readonly EncryptionProvider encryptionProvider = new EncryptionProvider();

        public string EncryptStringAes(string clearData, string key = null, string salt = null)
        {
            return Convert.ToBase64String(EncryptAes(Encoding.UTF8.GetBytes(clearData), key, salt));
        }

        public byte[] EncryptAes(byte[] clearBytes, string key = null, string salt = null)
        {
            return Transform(Aes.Create(), clearBytes, key, salt, true);
        }

        public string DecryptStringAes(string encryptedData, string key = null, string salt = null)
        {
            return Encoding.UTF8.GetString(DecryptAes(Convert.FromBase64String(encryptedData), key, salt));
        }

        public byte[] DecryptAes(byte[] encryptedBytes, string key = null, string salt = null)
        {
            return Transform(Aes.Create(), encryptedBytes, key, salt, false);
        }

        public string EncryptStringRc2(string clearData, string key = null, string salt = null)
        {
            return Convert.ToBase64String(EncryptRc2(Encoding.UTF8.GetBytes(clearData), key, salt));
        }

        public byte[] EncryptRc2(byte[] clearBytes, string key = null, string salt = null)
        {
            return Transform(RC2.Create(), clearBytes, key, salt, true);
        }

        public string DecryptStringRc2(string encryptedData, string key = null, string salt = null)
        {
            return Encoding.UTF8.GetString(DecryptRc2(Convert.FromBase64String(encryptedData), key, salt));
        }

        public byte[] DecryptRc2(byte[] encryptedBytes, string key = null, string salt = null)
        {
            return Transform(RC2.Create(), encryptedBytes, key, salt, false);
        }

        public string Protect(string clearText, string key = null, string entropy = null)
        {
            return encryptionProvider.Protect(clearText, key, entropy);
        }

        public string Unprotect(string encryptedText, string key = null, string entropy = null)
        {
            return encryptionProvider.Unprotect(encryptedText, key, entropy);
        }

        /// <summary>
        /// Key and IV are taken one after the other from a single PBKDF2 stream: AES's default
        /// 256-bit key and 128-bit block give GetBytes(32) and then GetBytes(16), while RC2's
        /// default 128-bit key and 64-bit block give 16 and then 8. Encryption and decryption
        /// derive them the same way, so both sides must use the same algorithm, key and salt.
        /// </summary>
        private static byte[] Transform(SymmetricAlgorithm algorithm, byte[] data, string key, string salt, bool encrypt)
        {
            using (algorithm)
            using (var derivedBytes = new Rfc2898DeriveBytes(key ?? DefaultKey, Encoding.UTF8.GetBytes(salt ?? DefaultSalt), 1000))
            {
                algorithm.Key = derivedBytes.GetBytes(algorithm.KeySize / 8);
                algorithm.IV = derivedBytes.GetBytes(algorithm.BlockSize / 8);
                // One call processes the whole buffer and adds or strips the default padding.
                using (var transform = encrypt ? algorithm.CreateEncryptor() : algorithm.CreateDecryptor())
                    return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }
}
