namespace RenriNix.Desktop.Services.Interface
{
    /// <summary>
    /// Salt creation, password hashing and symmetric text encryption. An empty key argument means a
    /// default key is used.
    /// </summary>
    public interface IEncryptionService
    {
        string CreateSaltKey(int size);
        string CreatePasswordHash(string password, string saltkey, string passwordFormat = "SHA1");
        string EncryptText(string plainText, string encryptionPrivateKey = "");
        string DecryptText(string cipherText, string encryptionPrivateKey = "");
        string Md5Hash(string text);
    }
}
