/*
 * The string methods hand their work to EncryptionProvider and convert its bytes to and from
 * Base64. The byte-array methods import the Base64 key into a new RSACryptoServiceProvider on each
 * call and dispose of it afterwards.
 */
using System;
using System.Security.Cryptography;

namespace DorsaTia.Shared
{
    /// <summary>
    /// RSA with CspBlob keys in Base64, as made by EncryptionProvider.CreateKeyPair (private, public).
    /// Encrypted strings are Base64.
    /// </summary>
    public class AsymmetricCryptor
    {
        private readonly EncryptionProvider encryptionProvider = new EncryptionProvider();

        public Tuple<string, string> CreateRsaKeyPair()
        {
            return encryptionProvider.CreateKeyPair();
        }

        public string EncryptStringRsa(string publicKey, string clearData)
        {
            return Convert.ToBase64String(encryptionProvider.Encrypt(publicKey, clearData));
        }

        public byte[] EncryptRsa(string publicKey, byte[] clearBytes)
        {
            // fOAEP false selects PKCS#1 v1.5 padding; DecryptRsa passes the same flag, which it
            // must for the two to match.
            using (var rsa = CreateRsa(publicKey))
                return rsa.Encrypt(clearBytes, false);
        }

        public string DecryptStringRsa(string privateKey, string encryptedData)
        {
            return encryptionProvider.Decrypt(privateKey, Convert.FromBase64String(encryptedData));
        }

        public byte[] DecryptRsa(string privateKey, byte[] encryptedBytes)
        {
            using (var rsa = CreateRsa(privateKey))
                return rsa.Decrypt(encryptedBytes, false);
        }

        private static RSACryptoServiceProvider CreateRsa(string key)
        {
            var rsa = new RSACryptoServiceProvider();
            // ImportCspBlob accepts a public or a private key blob; encrypting needs only the
            // public part, but decrypting needs the private key.
            rsa.ImportCspBlob(Convert.FromBase64String(key));
            return rsa;
        }
    }
}
