namespace Daltemex.Communication.DataPipe
{
    using System.Collections.Generic;
    using nsoftware.IPWorks;

    /// <summary>
    /// Client Certificate Configuration Helper
    /// </summary>
    public static class ClientCertificateConfigHolderExtension
    {
        /// <summary>
        /// CertStore type Windows LocalMachine
        /// </summary>
        public const string LocalMachine = "LocalMachine";

        /// <summary>
        /// CertStore type Windows CurrentUser
        /// </summary>
        public const string CurrentUser = "CurrentUser";

        /// <summary>
        /// CertStore configuration type
        /// </summary>
        private const int ClientCertificateStoreTypeIndex = 0;

        /// <summary>
        /// CertStore configuration store
        /// </summary>
        private const int ClientCertificateStoreIndex = 1;

        /// <summary>
        /// CertStore configuration subject name
        /// </summary>
        private const int ClientCertificateSubjectNameIndex = 2;

        /// <summary>
        /// CertStore configuration sha1
        /// </summary>
        private const int ClientCertificateSha1ThumbprintIndex = 3;

        /// <summary>
        /// CertStore configuration sore password
        /// </summary>
        private const int ClientCertificateStorePassIndex = 4;

        /// <summary>
        /// certificate default store name
        /// </summary>
        private const string DefaultStoreName = "my";

        /// <summary>
        /// Sets the store type.
        /// </summary>
        /// <param name="configuration">the current configuration</param>
        /// <param name="storeType">Type of the store.</param>
        /// <returns>configuration with store type set to value</returns>
        public static IDictionary<int, string> SetStoreType(this IDictionary<int, string> configuration, string storeType)
        {
            // Changing the store type always resets the store name to "my" and the password to
            // empty, so call this before any later store name or password change or they are
            // overwritten.
            configuration[ClientCertificateStoreTypeIndex] = storeType;
            // The store name is tied to the store type; any name set earlier is lost here.
            SetStoreName(configuration, DefaultStoreName);
            // An empty password is stored rather than removing the key, so GetStorePassword
            // returns an empty string, not null, after a store type is set.
            SetStorePasswoord(configuration, string.Empty);
            return configuration;
        }

        /// <summary>
        /// Sets the name of the subject.
        /// </summary>
        /// <param name="configuration">the current configuration</param>
        /// <param name="subjectName">Name of the subject.</param>
        /// <returns>configuration with subject name set to value</returns>
        public static IDictionary<int, string> SetSubjectName(this IDictionary<int, string> configuration, string subjectName)
        {
            // Overwrites any existing subject name; a null value is stored as given and later read
            // back as null.
            configuration[ClientCertificateSubjectNameIndex] = subjectName;
            return configuration;
        }

        /// <summary>
        /// Sets the sha1 thumbprint.
        /// </summary>
        /// <param name="configuration">the current configuration</param>
        /// <param name="sha1">The sha1.</param>
        /// <returns>configuration with sha1 set to value</returns>
        public static IDictionary<int, string> SetSha1Thumbprint(this IDictionary<int, string> configuration, string sha1)
        {
            // The thumbprint is kept as given; LocateCertificate compares it without regard to
            // case, so either case works.
            configuration[ClientCertificateSha1ThumbprintIndex] = sha1;
            return configuration;
        }

        /// <summary>
        /// Gets the store type.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns>Store Type</returns>
        public static CertStoreTypes GetStoreType(this IDictionary<int, string> configuration)
        {
            string storeType;
            // Missing or unrecognised store types fall through to the machine store rather than
            // failing.
            if (configuration.TryGetValue(ClientCertificateStoreTypeIndex, out storeType))
            {
                // Compared without regard to case, so "localmachine" and "LOCALMACHINE" both
                // match.
                if (string.Compare(LocalMachine, storeType, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return CertStoreTypes.cstMachine;
                }

                if (string.Compare(CurrentUser, storeType, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return CertStoreTypes.cstUser;
                }
            }

            // Default for a missing key, an unknown text or null: the LocalMachine store.
            return CertStoreTypes.cstMachine;
        }

        /// <summary>
        /// Gets the name of the store.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns>store name</returns>
        public static string GetStoreName(this IDictionary<int, string> configuration)
        {
            string storeName = null;
            // Returns null when no store type has been set yet, because only SetStoreType writes
            // this key.
            configuration.TryGetValue(ClientCertificateStoreIndex, out storeName);
            return storeName;
        }

        /// <summary>
        /// Gets the subject name.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns>subject name</returns>
        public static string GetSubjectName(this IDictionary<int, string> configuration)
        {
            string subjectName = null;
            // Null when the subject was never set; LocateCertificate would then search for the
            // bare "CN=" prefix.
            configuration.TryGetValue(ClientCertificateSubjectNameIndex, out subjectName);
            return subjectName;
        }

        /// <summary>
        /// Gets the certificate sha1 thumbprint.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns>sha1</returns>
        public static string GetCertificateSha1Thumbprint(this IDictionary<int, string> configuration)
        {
            string sha1 = null;
            // Null or whitespace here means LocateCertificate accepts the first subject match
            // without checking the thumbprint.
            configuration.TryGetValue(ClientCertificateSha1ThumbprintIndex, out sha1);
            return sha1;
        }

        /// <summary>
        /// Gets the store password.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns>store password</returns>
        public static string GetStorePassword(this IDictionary<int, string> configuration)
        {
            string password = null;
            // Null if SetStoreType was never called, empty once it has been.
            configuration.TryGetValue(ClientCertificateStorePassIndex, out password);
            return password;
        }

        /// <summary>
        /// Sets the name of the store.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="storeName">Name of the store.</param>
        /// <returns>the configuration with the added store name</returns>
        private static IDictionary<int, string> SetStoreName(this IDictionary<int, string> configuration, string storeName)
        {
            // Private, so the store name can only change through SetStoreType and always follows
            // the store type.
            configuration[ClientCertificateStoreIndex] = storeName;
            return configuration;
        }

        /// <summary>
        /// Sets the storepassword.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="storePassword">certificate store password</param>
        /// <returns>the configuration with the added store password</returns>
        private static IDictionary<int, string> SetStorePasswoord(this IDictionary<int, string> configuration, string storePassword)
        {
            configuration[ClientCertificateStorePassIndex] = storePassword;
            return configuration;
        }
    }
}
