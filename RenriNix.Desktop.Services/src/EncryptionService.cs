/*
 * Provides salt generation, password hashing, reversible text encryption and MD5 digests.
 * Passwords are hashed with PBKDF2 by default or with any hash algorithm the framework resolves by
 * name. Text is encrypted with TripleDES under a key and IV cut from one string, and the
 * ciphertext is carried as Base64. EncryptText and DecryptText build key and IV the same way and
 * hand them to the private stream helpers, so text only round-trips when both calls get the same
 * key string.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RenriNix.Desktop.ModelRepository.Repository.Interface;
using RenriNix.Desktop.Services.Interface;

namespace RenriNix.Desktop.Services
{
    public class EncryptionService : IEncryptionService
    {
        /// <summary>
        /// Encryption Key
        /// </summary>
        private const string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// Create salt key
        /// </summary>
        /// <param name="size">Key size</param>
        /// <returns>Salt key</returns>
        public virtual string CreateSaltKey(int size)
        {
            // Generate a cryptographic random number
            var buff = new byte[size];
            // Fills size bytes from the cryptographic generator. For example, 16 bytes give a
            // 24-character Base64 string, and a size of 0 gives an empty string.
            using (var rng = new RNGCryptoServiceProvider())
                rng.GetBytes(buff);

            // Return a Base64 string representation of the random number
            return Convert.ToBase64String(buff);
        }

        /// <summary>
        /// Create password hash
        /// </summary>
        /// <param name="password">Password</param>
        /// <param name="saltkey">Salk key</param>
        /// <param name="passwordFormat">Password format (hash algorithm); by default PBKDF2 (HMAC-SHA256,
        /// 10000 iterations), which needs a salt of at least eight bytes</param>
        /// <returns>Password hash</returns>
        public virtual string CreatePasswordHash(string password, string saltkey, string passwordFormat = "PBKDF2")
        {
            // Only a null or empty format falls back to the default. The comparison with "PBKDF2"
            // is case-sensitive, so other spellings go to the named-algorithm path.
            if (String.IsNullOrEmpty(passwordFormat))
                passwordFormat = "PBKDF2";
            var saltAndPassword = String.Concat(password, saltkey);

            if (passwordFormat == "PBKDF2")
            {
                // Uses the salt string's own UTF-8 bytes, not its Base64-decoded bytes. The
                // 32-byte result is returned as 64 uppercase hex digits without dashes.
                using (var pbkdf2 = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(saltkey), 10000, HashAlgorithmName.SHA256))
                    return BitConverter.ToString(pbkdf2.GetBytes(32)).Replace("-", "");
            }

            // For any other name, the hash covers the password followed by the salt, as UTF-8. An
            // unknown name gives null here and then an ArgumentException.
            var algorithm = HashAlgorithm.Create(passwordFormat);
            if (algorithm == null)
                throw new ArgumentException("Unrecognized hash name", "hashName");

            var hashByteArray = algorithm.ComputeHash(Encoding.UTF8.GetBytes(saltAndPassword));
            return BitConverter.ToString(hashByteArray).Replace("-", "");
        }

        /// <summary>
        /// Encrypt text
        /// </summary>
        /// <param name="plainText">Text to encrypt</param>
        /// <param name="encryptionPrivateKey">Encryption private key</param>
        /// <returns>Encrypted text</returns>
        public virtual string EncryptText(string plainText, string encryptionPrivateKey = "")
        {
            // Null or empty input is returned as is, so it is never encrypted, and DecryptText
            // passes it back unchanged the same way.
            if (string.IsNullOrEmpty(plainText))
                return plainText;

            if (string.IsNullOrEmpty(encryptionPrivateKey))
                encryptionPrivateKey = EncryptionKey;

            using (var tDesAlg = new TripleDESCryptoServiceProvider())
            {
                // The key is the first 16 ASCII characters of the key string, and the IV is
                // characters 8 to 15 of those same characters, matching the 8-byte TripleDES
                // block. A key string shorter than 16 characters makes Substring throw.
                tDesAlg.Key = new ASCIIEncoding().GetBytes(encryptionPrivateKey.Substring(0, 16));
                tDesAlg.IV = new ASCIIEncoding().GetBytes(encryptionPrivateKey.Substring(8, 8));

                // This provider only holds the key and IV. The helper creates its own provider
                // with the default mode and padding.
                var encryptedBinary = EncryptTextToMemory(plainText, tDesAlg.Key, tDesAlg.IV);
                return Convert.ToBase64String(encryptedBinary);
            }
        }

        /// <summary>
        /// Decrypt text
        /// </summary>
        /// <param name="cipherText">Text to decrypt</param>
        /// <param name="encryptionPrivateKey">Encryption private key</param>
        /// <returns>Decrypted text</returns>
        public virtual string DecryptText(string cipherText, string encryptionPrivateKey = "")
        {
            if (string.IsNullOrEmpty(cipherText))
                return cipherText;

            if (string.IsNullOrEmpty(encryptionPrivateKey))
                encryptionPrivateKey = EncryptionKey;

            using (var tDesAlg = new TripleDESCryptoServiceProvider())
            {
                tDesAlg.Key = new ASCIIEncoding().GetBytes(encryptionPrivateKey.Substring(0, 16));
                tDesAlg.IV = new ASCIIEncoding().GetBytes(encryptionPrivateKey.Substring(8, 8));

                // Text that is not Base64 throws FormatException here. A wrong key or altered
                // ciphertext usually fails with a CryptographicException when the padding is
                // removed.
                var buffer = Convert.FromBase64String(cipherText);
                return DecryptTextFromMemory(buffer, tDesAlg.Key, tDesAlg.IV);
            }
        }


        #region Utilities

        /// <summary>
        /// Plaintext is encoded as UTF-16, which DecryptTextFromMemory mirrors with its
        /// StreamReader. The final block is flushed before the stream is read, so the padded last
        /// block is included.
        /// </summary>
        private byte[] EncryptTextToMemory(string data, byte[] key, byte[] iv)
        {
            using (var tDes = new TripleDESCryptoServiceProvider())
            using (var ms = new MemoryStream())
            {
                using (var cs = new CryptoStream(ms, tDes.CreateEncryptor(key, iv), CryptoStreamMode.Write))
                {
                    var toEncrypt = new UnicodeEncoding().GetBytes(data);

                    cs.Write(toEncrypt, 0, toEncrypt.Length);
                    cs.FlushFinalBlock();
                }
                return ms.ToArray();
            }
        }

        private string DecryptTextFromMemory(byte[] data, byte[] key, byte[] iv)
        {
            using (var tDes = new TripleDESCryptoServiceProvider())
            using (var ms = new MemoryStream(data))
            {
                using (var cs = new CryptoStream(ms, tDes.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                {
                    var sr = new StreamReader(cs, new UnicodeEncoding());
                    return sr.ReadToEnd();
                }
            }
        }

        #endregion


        /// <summary>
        /// Hashes the ASCII bytes of the text, so non-ASCII characters become '?' before hashing.
        /// Returns 32 lowercase hex digits, unlike the uppercase output of CreatePasswordHash.
        /// </summary>
        public string Md5Hash(string text)
        {
            byte[] result;
            using (var md5 = new MD5CryptoServiceProvider())
                result = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(text));

            StringBuilder strBuilder = new StringBuilder();
            foreach (byte t in result)
            {
                strBuilder.Append(t.ToString("x2"));
            }

            return strBuilder.ToString();
        }
    }
}
