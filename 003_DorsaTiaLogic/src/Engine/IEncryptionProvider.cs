namespace DorsaTia.Logic.Engine
{
    public interface IEncryptionProvider
    {
        byte[] Encrypt(string key, string textToEncrypt);

        string Decrypt(string key, byte[] bytesToDecrypt);
    }
}
