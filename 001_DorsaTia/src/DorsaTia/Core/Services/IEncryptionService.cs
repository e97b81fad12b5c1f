/*
 * AES encryption of byte arrays and Protect or Unprotect of strings; key, salt and entropy are
 * optional, and ImageServiceBase calls EncryptAes without them.
 */
namespace DorsaTia.Core.Services
{
    public interface IEncryptionService
    {
        byte[] EncryptAes(byte[] clearBytes, string key = null, string salt = null);
        byte[] DecryptAes(byte[] encryptedBytes, string key = null, string salt = null);

        string Protect(string clearText, string key = null, string entropy = null);
        string Unprotect(string encryptedText, string key = null, string entropy = null);
    }
}
