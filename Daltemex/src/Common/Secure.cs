namespace Daltemex.Common
{
    using System;
    using System.IO;
    using System.Security;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Several static methods to provide secure cryption and decryption for data.
    /// </summary>
    public class Secure
    {
        /// <summary>
        /// Decrypt the given string.  Assumes the string was encrypted using 
        /// EncryptData(string, string).
        /// </summary>
        /// <param name="data1">The text to be decrypted.</param>
        /// <param name="data2">Phrase to encrypt with.</param>
        /// <returns>The decrypted string.</returns>
        public static string DecryptSecure(SecureString data1, SecureString data2)
        {
            return DecryptSecureInternal(data1, data2);
        }

        /// <summary>
        /// Decrypt the given string.  Assumes the string was encrypted using 
        /// EncryptData(string, string).
        /// </summary>
        /// <param name="data1">The text to be decrypted.</param>
        /// <param name="data2">Phrase to encrypt with.</param>
        /// <returns>The decrypted string.</returns>
        public static string DecryptSecure(string data1, SecureString data2)
        {
            return DecryptSecureInternal(data1, data2);
        }

        /// <summary>
        /// Decrypt the given string.  Assumes the string was encrypted using 
        /// EncryptData(string, string).
        /// </summary>
        /// <param name="data1">The text to be decrypted.</param>
        /// <param name="data2">Phrase to encrypt with.</param>
        /// <returns>The decrypted string.</returns>
        public static byte[] DecryptSecure(byte[] data1, SecureString data2)
        {
            return DecryptSecureInternal(data1, data2);
        }

        /// <summary>
        /// Decyptes the secure.
        /// </summary>
        /// <param name="fileIn">The file in.</param>
        /// <param name="fileOut">The file out.</param>
        /// <param name="data2">The data2.</param>
        public static void DecyptSecure(string fileIn, string fileOut, SecureString data2)
        {
            DecryptFileInternal(fileIn, fileOut, data2);
        }

        /// <summary>
        /// Encyptes the secure.
        /// </summary>
        /// <param name="fileIn">The file in.</param>
        /// <param name="fileOut">The file out.</param>
        /// <param name="data2">The data2.</param>
        public static void EncryptSecure(string fileIn, string fileOut, SecureString data2)
        {
            string password = SecureStringToStringInternal(data2);
            EncryptFile(fileIn, fileOut, password);
        }

        /// <summary>
        /// Encrypt the given string.  
        /// </summary>
        /// <param name="data1">The text to be encrypted.</param>
        /// <param name="data2">Phrase to encrypt with.</param>
        /// <returns>The encrypted string.</returns>
        public static string EncryptSecure(SecureString data1, SecureString data2)
        {
            return EncryptSecureInternal(data1, data2);
        }

        /// <summary>
        /// Encrypt the given string.  
        /// </summary>
        /// <param name="data">The text to be encrypted.</param>
        /// <param name="data2">Phrase to encrypt with.</param>
        /// <returns>The encrypted string.</returns>
        public static string EncryptSecure(string data, SecureString data2)
        {
            return EncryptSecureInternal(data, data2);
        }

        /// <summary>
        /// Encrypt the given string.  
        /// </summary>
        /// <param name="data">The text to be encrypted.</param>
        /// <param name="data2">Phrase to encrypt with.</param>
        /// <returns>The encrypted string.</returns>
        public static byte[] EncryptSecure(byte[] data, SecureString data2)
        {
            return EncryptSecureInternal(data, data2);
        }

        #region Private Methods
        /// <summary>
        /// Decrypts the specified cipher data.
        /// </summary>
        /// <param name="cipherData">The cipher data.</param>
        /// <param name="Password">The password.</param>
        /// <returns></returns>
        private static byte[] Decrypt(byte[] cipherData, string Password)
        {
            // We are now using Password and Salt byte array to call a new instance of the 
            // password derive bytes class.  
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new byte[] { 
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
            0x00, 0x00, 0x00, 0x00});

            return Decrypt(cipherData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

        /// <summary>
        /// Decrypts the specified cipher data.
        /// </summary>
        /// <param name="cipherData">The cipher data.</param>
        /// <param name="Key">The key.</param>
        /// <param name="IV">The iv.</param>
        /// <returns></returns>
        private static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            // Create a MemoryStream that is going to accept the
            // decrypted bytes
            MemoryStream ms = new MemoryStream();

            CryptoProvider cp = new CryptoProvider();
            cp.Key = Key;
            cp.IV = IV;

            // Create a CryptoStream through which we are going to be
            // pumping our data. Always write as we are decrypting data.
            CryptoStream cs = new CryptoStream(
                ms,
                cp.CreateDecryptor(),
                CryptoStreamMode.Write
                );

            // Write the encrypted data to the MemoryStream.
            cs.Write(
                cipherData,
                0,
                cipherData.Length
                );

            // End the decryption process
            cs.Close();

            // Read the decrypted bytes from the decrypting stream
            byte[] decryptedData = ms.ToArray();

            // Return the decrypted buffer
            return decryptedData;
        }

        /// <summary>
        /// Decrypts the array internal.
        /// </summary>
        /// <param name="cipherData">The cipher data.</param>
        /// <param name="Key">The key.</param>
        /// <param name="IV">The iv.</param>
        /// <returns></returns>
        private static byte[] DecryptArrayInternal(byte[] cipherData, byte[] Key, byte[] IV)
        {
            // Create a MemoryStream that is going to accept the
            // decrypted bytes
            MemoryStream ms = new MemoryStream();

            CryptoProvider cp = new CryptoProvider();
            cp.Key = Key;
            cp.IV = IV;

            // Create a CryptoStream through which we are going to be
            // pumping our data. Always write as we are decrypting data.
            CryptoStream cs = new CryptoStream(
                ms,
                cp.CreateDecryptor(),
                CryptoStreamMode.Write
                );

            // Write the encrypted data to the MemoryStream.
            cs.Write(
                cipherData,
                0,
                cipherData.Length
                );

            // End the decryption process
            cs.Close();

            // Read the decrypted bytes from the decrypting stream
            byte[] decryptedData = ms.ToArray();

            // Return the decrypted buffer
            return decryptedData;
        }

        /// <summary>
        /// Decrypts the file.
        /// </summary>
        /// <param name="fileIn">The file in.</param>
        /// <param name="fileOut">The file out.</param>
        /// <param name="Password">The password.</param>
        private static void DecryptFile(string fileIn, string fileOut, string Password)
        {
            using (FileStream fin = new FileStream(fileIn, FileMode.Open, FileAccess.Read))
            {
                using (FileStream fout = new FileStream(fileOut, FileMode.Create, FileAccess.Write))
                {
                    using (CryptoProvider cp = new CryptoProvider())
                    {
                        // We are now using Password and Salt byte array to call a new instance of the 
                        // password derive bytes class.  
                        using (PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new byte[] { 
                            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
                            0x00, 0x00, 0x00, 0x00}))
                        {
                            cp.Key = pdb.GetBytes(32);
                            cp.IV = pdb.GetBytes(16);
                        }

                        using (ICryptoTransform decryptor = cp.CreateDecryptor())
                        {
                            // Create the streams used for decryption. 
                            using (CryptoStream cs = new CryptoStream(fout, decryptor, CryptoStreamMode.Write))
                            {
                                // Read the data from the input file and write it through the crypto stream.
                                int bufferLength = 4096;
                                byte[] buffer = new byte[bufferLength];
                                int bytesRead;
                                while ((bytesRead = fin.Read(buffer, 0, bufferLength)) != 0)
                                    cs.Write(buffer, 0, bytesRead);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decrypts the file internal.
        /// </summary>
        /// <param name="fileIn">The file in.</param>
        /// <param name="fileOut">The file out.</param>
        /// <param name="data2">The data2.</param>
        private static void DecryptFileInternal(string fileIn, string fileOut, SecureString data2)
        {
            string password = SecureStringToStringInternal(data2);
            DecryptFile(fileIn, fileOut, password);
        }

        /// <summary>
        /// Decrypts the internal.
        /// </summary>
        /// <param name="cipherText">The cipher text.</param>
        /// <param name="Password">The password.</param>
        /// <returns></returns>
        private static string DecryptInternal(string cipherText, string Password)
        {
            try
            {
                // First we need to turn the input string into a byte array.
                byte[] cipherBytes = Convert.FromBase64String(cipherText);

                // We are now using Password and Salt byte array to call a new instance of the 
                // password derive bytes class.  
                PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new byte[] { 
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
                0x00, 0x00, 0x00, 0x00});

                byte[] plainText = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));

                // Now get our decrypted string and return it to the user.
                return Encoding.Unicode.GetString(plainText);
            }
            // If we get an exception, it's because the data wasn't properly encrypted when we
            // stored it in the registry, so just return the string we were passed in.
            catch
            {
                return cipherText;
            }
        }

        /// <summary>
        /// Decrypts the secure internal.
        /// </summary>
        /// <param name="data1">The data1.</param>
        /// <param name="data2">The data2.</param>
        /// <returns></returns>
        private static byte[] DecryptSecureInternal(byte[] data1, SecureString data2)
        {
            string password = SecureStringToStringInternal(data2);

            // We are now using Password and Salt byte array to call a new instance of the 
            // password derive bytes class.  
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, new byte[] { 
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
            0x00, 0x00, 0x00, 0x00});

            return DecryptArrayInternal(data1, pdb.GetBytes(32), pdb.GetBytes(16));
        }

        /// <summary>
        /// Decrypts the secure internal.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="p">The password.</param>
        /// <returns></returns>
        private static string DecryptSecureInternal(SecureString text, SecureString p)
        {
            string valueText = SecureStringToStringInternal(text);
            string valuePassword = SecureStringToStringInternal(p);

            return DecryptInternal(valueText, valuePassword);
        }

        /// <summary>
        /// Decrypts the secure internal.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="p">The password.</param>
        /// <returns></returns>
        private static string DecryptSecureInternal(string text, SecureString p)
        {
            string valuePassword = SecureStringToStringInternal(p);

            return DecryptInternal(text, valuePassword);
        }

        /// <summary>
        /// Encrypts the specified clear data.
        /// </summary>
        /// <param name="clearData">The clear data.</param>
        /// <param name="Key">The key.</param>
        /// <param name="IV">The iv.</param>
        /// <returns></returns>
        private static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            // Create a MemoryStream that is going to accept the
            // encrypted bytes
            MemoryStream ms = new MemoryStream();

            CryptoProvider cp = new CryptoProvider();
            cp.Key = Key;
            cp.IV = IV;

            // Create a CryptoStream through which we are going to be
            // pumping our data. Always write as we are encrypting data.
            CryptoStream cs = new CryptoStream(
                ms,
                cp.CreateEncryptor(),
                CryptoStreamMode.Write
                );

            // Write the data to be encrypted to the MemoryStream.
            cs.Write(
                clearData,
                0,
                clearData.Length
                );

            // End the encryption process
            cs.Close();

            // Read the encrypted bytes from the encrypting stream
            byte[] encryptedData = ms.ToArray();

            // Return the encrypted buffer
            return encryptedData;
        }

        /// <summary>
        /// Encrypts the array internal.
        /// </summary>
        /// <param name="clearData">The clear data.</param>
        /// <param name="Password">The password.</param>
        /// <returns></returns>
        private static byte[] EncryptArrayInternal(byte[] clearData, string Password)
        {
            // We are now using Password and Salt byte array to call a new instance of the 
            // password derive bytes class.  
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new byte[] { 
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
            0x00, 0x00, 0x00, 0x00});

            return Encrypt(clearData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

        /// <summary>
        /// Encrypts the file.
        /// </summary>
        /// <param name="fileIn">The file in.</param>
        /// <param name="fileOut">The file out.</param>
        /// <param name="Password">The password.</param>
        private static void EncryptFile(string fileIn, string fileOut, string Password)
        {
            using (FileStream fin = new FileStream(fileIn, FileMode.Open, FileAccess.Read))
            {
                using (FileStream fout = new FileStream(fileOut, FileMode.Create, FileAccess.Write))
                {
                    using (CryptoProvider cp = new CryptoProvider())
                    {
                        // We are now using Password and Salt byte array to call a new instance of the 
                        // password derive bytes class.  
                        using (PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new byte[] { 
                            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
                            0x00, 0x00, 0x00, 0x00}))
                        {
                            cp.Key = pdb.GetBytes(32);
                            cp.IV = pdb.GetBytes(16);
                        }

                        using (ICryptoTransform encryptor = cp.CreateEncryptor())
                        {
                            // Create the streams used for encryption.
                            using (CryptoStream cs = new CryptoStream(fout, encryptor, CryptoStreamMode.Write))
                            {
                                // Read the data from the input file and write it through the crypto stream.
                                int bufferLength = 4096;
                                byte[] buffer = new byte[bufferLength];
                                int bytesRead;
                                while ((bytesRead = fin.Read(buffer, 0, bufferLength)) != 0)
                                    cs.Write(buffer, 0, bytesRead);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Encrypts the internal.
        /// </summary>
        /// <param name="clearText">The clear text.</param>
        /// <param name="Password">The password.</param>
        /// <returns></returns>
        private static string EncryptInternal(string clearText, string Password)
        {
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);

            // We are now using Password and Salt byte array to call a new instance of the 
            // password derive bytes class.  
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new byte[] { 
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
            0x00, 0x00, 0x00, 0x00});

            byte[] encryptedData = Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));

            return Convert.ToBase64String(encryptedData);
        }

        /// <summary>
        /// Encrypts the secure internal.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="p">The password.</param>
        /// <returns></returns>
        private static string EncryptSecureInternal(SecureString text, SecureString p)
        {
            string valueText = SecureStringToStringInternal(text);
            string valuePassword = SecureStringToStringInternal(p);

            return EncryptInternal(valueText, valuePassword);
        }

        /// <summary>
        /// Encrypts the secure internal.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="p">The password.</param>
        /// <returns></returns>
        private static string EncryptSecureInternal(string text, SecureString p)
        {
            string valuePassword = SecureStringToStringInternal(p);

            return EncryptInternal(text, valuePassword);
        }

        /// <summary>
        /// Encrypts the secure internal.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="p">The password.</param>
        /// <returns></returns>
        private static byte[] EncryptSecureInternal(byte[] data, SecureString p)
        {
            string password = SecureStringToStringInternal(p);

            return EncryptArrayInternal(data, password);
        }

        /// <summary>
        /// Securestrings to string internal.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private static string SecureStringToStringInternal(SecureString value)
        {
            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                valuePtr = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(value);
                return System.Runtime.InteropServices.Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }
        #endregion
    }
}
