using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace LanneDor.MELTANIA.Common
{
    /// <summary>
    /// AES encryption of text with one key and IV; cipher text is base64.
    /// </summary>
    public class Encryption
    {
        private readonly byte[] key;
        private readonly byte[] iv;

        /// <summary>
        /// No key: only RfcEncrypt can be used.
        /// </summary>
        public Encryption()
        {
        }

        public Encryption(EncryptionKey encryptionKey)
            : this(encryptionKey?.Key, encryptionKey?.IV)
        {
        }

        public Encryption(string key, string iv)
        {
            this.key = string.IsNullOrEmpty(key) ? null : Convert.FromBase64String(key);
            this.iv = string.IsNullOrEmpty(iv) ? null : Convert.FromBase64String(iv);
        }

        public string Encrypt(string plainText)
        {
            if (plainText == null)
            {
                return null;
            }

            using Aes aes = CreateAes();
            byte[] data = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
        }

        /// <summary>
        /// Encrypts a value's invariant text; null and DBNull give null.
        /// </summary>
        public string Encrypt(object value)
        {
            return value == null || value is DBNull ? null : Encrypt(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Decrypts and converts to T; an empty value gives default(T).
        /// </summary>
        public T Decrypt<T>(string cipherText)
        {
            string text = Decrypt(cipherText);
            if (string.IsNullOrEmpty(text))
            {
                return default;
            }

            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Salted RFC 2898 (PBKDF2, SHA-256) hash of a password; an empty salt makes a new one.
        /// </summary>
        public PasswordCrypt RfcEncrypt(string password, string salt)
        {
            byte[] saltBytes = string.IsNullOrEmpty(salt) ? RandomNumberGenerator.GetBytes(16) : Convert.FromBase64String(salt);
            byte[] hash = Rfc2898DeriveBytes.Pbkdf2(password ?? string.Empty, saltBytes, 10000, HashAlgorithmName.SHA256, 32);
            return new PasswordCrypt { PasswordSalt = Convert.ToBase64String(saltBytes), PasswordHash = Convert.ToBase64String(hash) };
        }

        public string Decrypt(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return cipherText;
            }

            using Aes aes = CreateAes();
            byte[] data = Convert.FromBase64String(cipherText);
            return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
        }

        private Aes CreateAes()
        {
            if (key == null || iv == null)
            {
                throw new InvalidOperationException("No encryption key is set.");
            }

            Aes aes = Aes.Create();
            aes.Key = key;
            aes.IV = iv;
            return aes;
        }
    }
}
