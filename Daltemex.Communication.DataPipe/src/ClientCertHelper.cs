namespace Daltemex.Communication.DataPipe
{
    using System;
    using System.Diagnostics;
    using System.Security.Cryptography.X509Certificates;
    using nsoftware.IPWorks;

    /// <summary>
    /// Client Certificate Helpers
    /// </summary>
    public static class ClientCertHelper
    {
        /// <summary>
        /// Certificate common name prefix
        /// </summary>
        private const string CertPrefixSubject = "CN=";

        /// <summary>
        /// Loads the client certificate.
        /// </summary>
        /// <param name="storeType">Type of the store.</param>
        /// <param name="certStoreName">Name of the cert store.</param>
        /// <param name="subjectName">Name of the subject.</param>
        /// <param name="certStorePassword">The cert store password.</param>
        /// <param name="sha1Thumbprint">The sha1 thumbprint.</param>
        /// <param name="cert">The cert.</param>
        /// <param name="message">The message.</param>
        /// <returns>
        /// indicates if it was succesfull or not
        /// </returns>
        public static bool LoadClientCertificate(CertStoreTypes storeType, string certStoreName, string subjectName, string certStorePassword, string sha1Thumbprint, out Certificate cert, out string message)
        {
            // Both out values are set first so every return path leaves them defined: cert is
            // non-null only when true is returned.
            cert = null;
            message = null;
            try
            {
                // Used only in the failure message; it mirrors the mapping of storeType to
                // windowsStoreLocation below.
                var loc = "LocalMachine";
                StoreLocation windowsStoreLocation = StoreLocation.LocalMachine;
                // Any store type other than cstUser is searched in the LocalMachine location.
                if (storeType == CertStoreTypes.cstUser)
                {
                    windowsStoreLocation = StoreLocation.CurrentUser;
                }

                // Null means no certificate matched the subject, or none matched the given
                // thumbprint.
                byte[] rawCert = LocateCertificate(certStoreName, windowsStoreLocation, subjectName, sha1Thumbprint);

                if (rawCert != null)
                {
                    // found it
                    cert = new Certificate(storeType, certStoreName, certStorePassword, rawCert);
                    // The password is passed along with the raw bytes; it is not used to find the
                    // certificate.
                    return true;
                }

                if (storeType == CertStoreTypes.cstUser)
                {
                    loc = "CurrentUser";
                }

                // Reached only when nothing matched; it uses the path form location\store, for
                // example LocalMachine\my.
                message = string.Format("Could not locate client certificate. SubjectName: {0} in {1}\\{2} thumbprint {3}", subjectName, loc, certStoreName, sha1Thumbprint);
                Trace.TraceError(message);
            }
            catch (Exception e)
            {
                // Any exception, such as a store that cannot be opened, is turned into a false
                // return with the text in message instead of being thrown.
                message = string.Format("LoadClientCertificate Error: {0}", e);
                Trace.TraceError(message);
            }

            return false;
        }

        /// <summary>
        /// Locates the certificate.
        /// </summary>
        /// <param name="storeName">Name of the store.</param>
        /// <param name="storeLocation">The store location.</param>
        /// <param name="subjectName">Name of the subject.</param>
        /// <param name="sha1Thumbprint">The sha1 thumbprint.</param>
        /// <returns>certificate raw data</returns>
        private static byte[] LocateCertificate(string storeName, StoreLocation storeLocation, string subjectName, string sha1Thumbprint)
        {
            X509Store store = new X509Store(storeName, storeLocation);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                // The subject name is given without "CN="; the prefix is added here. With
                // validOnly false, expired or untrusted certificates are also returned.
                X509Certificate2Collection certificates = store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, CertPrefixSubject + subjectName, false);

                int count = certificates.Count;

                // A null, empty or whitespace thumbprint turns off the thumbprint check.
                bool hasSha1 = !string.IsNullOrWhiteSpace(sha1Thumbprint);

                if (count == 0)
                {
                    return null;
                }

                // just return the first one
                if (!hasSha1)
                {
                    // With several certificates for the same subject, the one returned depends on
                    // store order.
                    return certificates[0].RawData;
                }

                // check if there is one with the correct thumbprint
                foreach (X509Certificate2 x509Certificate in certificates)
                {
                    // If subject matches exist but none has this thumbprint, the loop ends and
                    // null is returned; there is no fallback to the first match.
                    if (string.Compare(x509Certificate.Thumbprint, sha1Thumbprint, System.StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return x509Certificate.RawData;
                    }
                }
            }
            finally
            {
                // Runs on every path, including early returns and exceptions from Open or Find.
                store.Close();
            }

            return null;
        }
    }
}
