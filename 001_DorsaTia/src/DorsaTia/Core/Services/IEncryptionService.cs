using System;

namespace DorsaTia.Core.Services
{
    public interface IEncryptionService
    {
        Tuple<string, string> CreateRsaKeyPair();
        string EncryptStringRsa(string publicKey, string clearData);
        byte[] EncryptRsa(string publicKey, byte[] clearBytes);
        string DecryptStringRsa(string privateKey, string encryptedData);
        byte[] DecryptRsa(string privateKey, byte[] encryptedBytes);

        string EncryptStringAes(string clearData, string key = null, string salt = null);
        byte[] EncryptAes(byte[] clearBytes, string key = null, string salt = null);
        string DecryptStringAes(string encryptedData, string key = null, string salt = null);
        byte[] DecryptAes(byte[] encryptedBytes, string key = null, string salt = null);

        string EncryptStringRc2(string clearData, string key = null, string salt = null);
        byte[] EncryptRc2(byte[] clearBytes, string key = null, string salt = null);
        string DecryptStringRc2(string encryptedData, string key = null, string salt = null);
        byte[] DecryptRc2(byte[] encryptedBytes, string key = null, string salt = null);

        string Protect(string clearText, string key = null, string entropy = null);
        string Unprotect(string encryptedText, string key = null, string entropy = null);
    }
}
