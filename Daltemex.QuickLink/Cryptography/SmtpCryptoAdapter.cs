using System;
using System.Security.Cryptography;
using System.Text;

namespace Daltemex.QuickLink.Cryptography
{
    /// <summary>
    /// Protects the stored SMTP password with the machine's data protection (DPAPI, machine scope), so
    /// every account on the server that runs QuickLink can read it back.
    /// </summary>
    public class SmtpCryptoAdapter
    {
        public string Encrypt(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return string.Empty;
            }

            var cipher = ProtectedData.Protect(Encoding.UTF8.GetBytes(plainText), null, DataProtectionScope.LocalMachine);
            return Convert.ToBase64String(cipher);
        }

        public string Decrypt(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }

            var plain = ProtectedData.Unprotect(Convert.FromBase64String(cipherText), null, DataProtectionScope.LocalMachine);
            return Encoding.UTF8.GetString(plain);
        }
    }
}
