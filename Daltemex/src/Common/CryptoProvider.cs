namespace Daltemex.Common
{
    using System;
    using System.IO;
    using System.Security;
    using System.Security.Cryptography;

    /// <summary>
    /// Provides methods for encrypting and decrypting data.
    /// </summary>
    public class CryptoProvider : IDisposable
    {
        /// <summary>
        /// Created in the constructor and set to null by Dispose(true); from then on every Create
        /// method returns null.
        /// </summary>
        private Aes _AESImplementation;
        private byte[] _Key;
        private byte[] _IV;

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        public byte[] Key
        {
            // Returns only the array last assigned here. The key that Aes.Create generates on its
            // own is not reported.
            get { return _Key; }
            set
            {
                _Key = value;
                // Aes accepts only 16, 24 or 32 byte keys and throws on any other length.
                _AESImplementation.Key = value;
            }
        }

        /// <summary>
        /// Gets or sets the iv.
        /// </summary>
        /// <value>
        /// The iv.
        /// </value>
        public byte[] IV
        {
            get { return _IV; }
            set
            {
                _IV = value;
                _AESImplementation.IV = value;
            }
        }

        #region Instantiate AES Implementation
        /// <summary>
        /// Initializes a new instance of the <see cref="CryptoProvider" /> class.
        /// </summary>
        public CryptoProvider()
        {
            int OSVer = Environment.OSVersion.Version.Major;

            if (OSVer == 6) // Vista / Window 7 / 8
            {
                _AESImplementation = Aes.Create();
                return;
            }

            // Aes.Create returns the platform's default AES implementation, with a random key and
            // IV.
            _AESImplementation = Aes.Create();
        }

        #endregion Instantiate AES Implementation

        #region Public Methods
        /// <summary>
        /// Creates the decryptor.
        /// </summary>
        /// <returns></returns>
        public ICryptoTransform CreateDecryptor()
        {
            // The transform uses whatever Key and IV the Aes instance holds at this moment.
            if (_AESImplementation != null)
                return _AESImplementation.CreateDecryptor();
            return null;
        }

        /// <summary>
        /// Creates the decryptor.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="iv">The iv.</param>
        /// <returns></returns>
        public ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            // The given key and iv apply only to this transform; the Key and IV properties stay
            // unchanged.
            if (_AESImplementation != null)
                return _AESImplementation.CreateDecryptor(key, iv);
            return null;
        }

        /// <summary>
        /// Creates the encryptor.
        /// </summary>
        /// <returns></returns>
        public ICryptoTransform CreateEncryptor()
        {
            if (_AESImplementation != null)
                return _AESImplementation.CreateEncryptor();
            return null;
        }

        /// <summary>
        /// Creates the encryptor.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="iv">The iv.</param>
        /// <returns></returns>
        public ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            if (_AESImplementation != null)
                return _AESImplementation.CreateEncryptor(key, iv);
            return null;
        }

        #endregion Public Methods

        #region IDisposable Members
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="CryptoProvider" /> class.
        /// </summary>
        ~CryptoProvider()
        {
            // Passes false so the Aes instance is not touched, because during finalization it may
            // already have been finalized.
            Dispose(false);
        }

        /// <summary>
        /// Releases unmanaged and optionally managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _AESImplementation != null)
            {
                _AESImplementation.Dispose();
                // Clearing the field makes a second Dispose do nothing.
                _AESImplementation = null;
            }
        }
        #endregion
    }
}
