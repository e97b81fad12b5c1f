using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using DorsaTia.Logic.Engine;

public sealed class EncryptionProvider : IEncryptionProvider
{
    /// <summary>
    /// Encrypt a string using a public private key and return the encrypted bytes
    /// </summary>
    /// <param name="key">Public private key.</param>
    /// <param name="textToEncrypt">Input string to be encrypted</param>
    /// <returns>
    /// Encrypted data using the public key.
    /// </returns>
    public byte[] Encrypt(string key, string textToEncrypt)
    {
        // ImportCspBlob replaces the generated key, so the blob alone decides which key encrypts.
        var rsaProvider = new RSACryptoServiceProvider();
        rsaProvider.ImportCspBlob(Convert.FromBase64String(key));
        byte[] plainbytes = Encoding.UTF8.GetBytes(textToEncrypt);
        // false selects PKCS#1 v1.5 padding. With a 1024-bit key the UTF-8 input may be at most
        // 128 - 11 = 117 bytes; longer input throws.
        byte[] bytesCypherText = rsaProvider.Encrypt(plainbytes, false);

        return bytesCypherText;
    }

    /// <summary>
    /// Decrypt encrypted bytes using a public private key and return a string
    /// </summary>
    /// <param name="key">Public private key</param>
    /// <param name="bytesToDecrypt">Encrypted data to be decrypted</param>
    /// <returns>Decrypted string from encrypted byte array</returns>
    public string Decrypt(string key, byte[] bytesToDecrypt)
    {
        var rsaProvider = new RSACryptoServiceProvider();
        rsaProvider.ImportCspBlob(Convert.FromBase64String(key));
        // The blob must include the private key, and the padding flag must match Encrypt (false),
        // or Decrypt throws.
        byte[] plaindata = rsaProvider.Decrypt(bytesToDecrypt, false);
        string plaintext = Encoding.UTF8.GetString(plaindata, 0, plaindata.Length);
        return plaintext;
    }

    /// <summary>
    /// Create public private key pair
    /// </summary>
    /// <returns>The key pair in a tuple (private key, public key)</returns>
    public Tuple<string, string> CreateKeyPair()
    {
        // 1024-bit modulus, so every ciphertext from Encrypt is 128 bytes.
        var rsaProvider = new RSACryptoServiceProvider(1024);

        string publicKey = Convert.ToBase64String(rsaProvider.ExportCspBlob(false));
        string privateKey = Convert.ToBase64String(rsaProvider.ExportCspBlob(true));

        // The order is (private, public), the reverse of the export order above. The private
        // string must stay with its owner.
        return new Tuple<string, string>(privateKey, publicKey);
    }

    public string Protect(string data, string entropy = null, string salt = null)
    {
        // Null or empty input yields null rather than an encrypted empty string.
        if (string.IsNullOrEmpty(data)) return null;
        // Lengths are checked in characters. ASCII encoding gives one byte per character, so the
        // key is 16 bytes and the IV is 8 bytes, the RC2 block size.
        if (entropy != null && entropy.Length != 16) throw new ArgumentException(CommonStrings.kJintAssertPropertyKey);
        if (salt != null && salt.Length != 8) throw new ArgumentException(CommonStrings.kJintAssertFunctionKey);

        // UTF-16 bytes, so Unprotect must decode with Encoding.Unicode as well.
        byte[] dataBytes = Encoding.Unicode.GetBytes(data);

        byte[] entropyBytes = entropy != null ? Encoding.ASCII.GetBytes(entropy) : new byte[16]; // 16 byte key
        byte[] saltBytes = salt != null ? Encoding.ASCII.GetBytes(salt) : new byte[8]; // 8 byte salt

        var rc2CryptoServiceProvider =
            new RC2CryptoServiceProvider
            {
                Key = entropyBytes,
                IV = saltBytes
            };

        using (var ms = new MemoryStream())
            using (CryptoStream cryptoStream = new
                CryptoStream(ms, rc2CryptoServiceProvider.CreateEncryptor(), CryptoStreamMode.Write))
        {
            cryptoStream.Write(dataBytes, 0, dataBytes.Length);
            // Writes the padded last block; reading the buffer before this truncates the output.
            cryptoStream.FlushFinalBlock();

            // For example, 10 characters are 20 bytes, padded to 24 bytes, which become 32 Base64
            // characters.
            byte[] protectedData = ms.ToArray();

            string protectedString = Convert.ToBase64String(protectedData);

            return protectedString;
        }
    }

    public string Unprotect(string data, string entropy = null, string salt = null)
    {
        if (string.IsNullOrEmpty(data)) return null;
        if (entropy != null && entropy.Length != 16) throw new ArgumentException(CommonStrings.kJintAssertPropertyKey);
        if (salt != null && salt.Length != 8) throw new ArgumentException(CommonStrings.kJintAssertFunctionKey);

        // Throws FormatException when the data is not Base64.
        byte[] dataBytes = Convert.FromBase64String(data);

        byte[] entropyBytes = entropy != null ? Encoding.ASCII.GetBytes(entropy) : new byte[16]; // 16 byte key
        byte[] saltBytes = salt != null ? Encoding.ASCII.GetBytes(salt) : new byte[8]; // 8 byte salt

        var rc2CryptoServiceProvider =
            new RC2CryptoServiceProvider
            {
                Key = entropyBytes,
                IV = saltBytes
            };

        using (var ms = new MemoryStream())
            using (CryptoStream cryptoStream = new
                CryptoStream(ms, rc2CryptoServiceProvider.CreateDecryptor(), CryptoStreamMode.Write))
        {
            cryptoStream.Write(dataBytes, 0, dataBytes.Length);
            // A wrong key or IV, or altered data, usually throws CryptographicException here on
            // invalid padding.
            cryptoStream.FlushFinalBlock();

            byte[] unprotectedData = ms.ToArray();

            string unprotectedString = Encoding.Unicode.GetString(unprotectedData);

            return unprotectedString;
        }
    }
}
