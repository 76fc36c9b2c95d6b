namespace RenriNix.Desktop.Services.Interface
{
    /// <summary>
    /// Salt creation, password hashing (PBKDF2 unless a hash algorithm is named) and symmetric text
    /// encryption. An empty key argument means a default key is used.
    /// </summary>
    public interface IEncryptionService
    {
        string CreateSaltKey(int size);
        string CreatePasswordHash(string password, string saltkey, string passwordFormat = "PBKDF2");
        string EncryptText(string plainText, string encryptionPrivateKey = "");
        string DecryptText(string cipherText, string encryptionPrivateKey = "");
        string Md5Hash(string text);
    }
}
