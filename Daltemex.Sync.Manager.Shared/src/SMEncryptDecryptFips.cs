using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Daltemex.Sync.Manager.Shared
{
    /// <summary>
    /// Encryption of the network credentials the Sync Manager hands the Sync Service through the data server, with
    /// FIPS-approved algorithms only: AES-256 in CBC mode, its key derived (PBKDF2, SHA-1) from the key phrase the two
    /// share; each text gets its own salt and IV, which lead the Base64 result.
    /// </summary>
    public static class SMEncryptDecryptFips
    {
        private const string KeyPhrase = "Daltemex Sync Service network access";
        private const int SaltSize = 16;
        private const int Iterations = 10000;

        public static string Encrypt(string text)
        {
            var salt = new byte[SaltSize];
            using (var random = new RNGCryptoServiceProvider())
            {
                random.GetBytes(salt);
            }
            using (var aes = CreateAes(salt))
            {
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(salt, 0, salt.Length);
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
                        crypto.Write(bytes, 0, bytes.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        /// <summary>The text Encrypt gave; a text it did not give raises CryptographicException (or FormatException).</summary>
        public static string Decrypt(string encrypted)
        {
            var data = Convert.FromBase64String(encrypted);
            if (data.Length < SaltSize + 16)
            {
                throw new CryptographicException("The text is not encrypted by the Sync Manager.");
            }
            var salt = new byte[SaltSize];
            Array.Copy(data, salt, SaltSize);
            using (var aes = CreateAes(salt))
            {
                var iv = new byte[16];
                Array.Copy(data, SaltSize, iv, 0, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    var plain = decryptor.TransformFinalBlock(data, SaltSize + iv.Length, data.Length - SaltSize - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private static Aes CreateAes(byte[] salt)
        {
            var aes = new AesCryptoServiceProvider { Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7, KeySize = 256 };
            using (var derive = new Rfc2898DeriveBytes(KeyPhrase, salt, Iterations))
            {
                aes.Key = derive.GetBytes(32);
            }
            return aes;
        }
    }
}
