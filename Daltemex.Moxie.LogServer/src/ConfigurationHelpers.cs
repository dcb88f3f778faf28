/*
 * Reads and writes the log server configuration string under a writable registry key in
 * HKEY_LOCAL_MACHINE, and converts database passwords between stored and clear form. A single key,
 * built from four constants, drives encryption and decryption. ExtractConfiguration deserializes a
 * raw configuration value and replaces the stored password in each database section with its
 * decrypted form. Registry and deserialization failures come back as an empty string or null
 * rather than as exceptions, except out-of-memory errors.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Globalization;
using System.Security;
using Microsoft.Win32;
using Daltemex.Common;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.LogServer;
using Res = Daltemex.Moxie.LogServer.Properties.Resources;

namespace Daltemex.Moxie.LogServer
{
    /// <summary>
    /// Common configuration utility methods
    /// data modification methods
    /// </summary>
    public static class ConfigurationHelpers
    {
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId="REGISTRY")]

        #region public variables

        /// <summary>
        /// returns a registry name for Daltemex configuration registry
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "NAME")]
        public const string REGISTRY_NAME = "Daltemex Log Server";

        const string CONFIG = "Configuration";
        /// <summary>
        /// EP1 to EP4 are always concatenated in the order EP2, EP3, EP1, EP4 to form the key. That
        /// order has to stay identical in EncryptPassword, DecryptPassword and
        /// ExtractConfiguration, or values already stored will no longer decrypt.
        /// </summary>
        const string EP4 = "KEY_PART_4_PLACEHOLDER";
        const string CURRENT_CONTROL_SET = "CurrentControlSet";
        const string DESCRIPTION = "Description";
        const string MOXIE = "Moxie";
        const string EP3 = "KEY_PART_3_PLACEHOLDER";
        const string DALTEMEX = "Daltemex";
        const string SERVICES = "Services";
        const string SOFTWARE = "SOFTWARE";
        const string EP1 = "KEY_PART_1_PLACEHOLDER";
        const string SYSTEM = "System";
        const string EP2 = "KEY_PART_2_PLACEHOLDER";
        #endregion

        #region Obfuscated password methods

        /// <summary>
        /// Encrypt a clear text password, so it can be stored in the DB
        /// </summary>
        /// <param name="clearText">The clear text password</param>
        /// <returns>Hidden password</returns>
        public static string EncryptPassword(string clearText)
        {
            // Both the key and the input are copied into SecureString instances that the using
            // blocks dispose, even if encryption throws.
            using (SecureString key = ToSecureStringInternal($"{EP2}{EP3}{EP1}{EP4}"))
            using (SecureString text = ToSecureStringInternal(clearText))
            {
                var encryptedText = Secure.EncryptSecure(text, key);
                return encryptedText;
            }
        }

        /// <summary>
        /// Decrypt a hidden password, so it can be used to log into a DB
        /// </summary>
        /// <param name="text">A hidden password</param>
        /// <returns>Clear text password</returns>
        public static string DecryptPassword(string text)
        {
            // Uses the same key as EncryptPassword, so a value returned by EncryptPassword comes
            // back as the original text here.
            using (SecureString key = ToSecureStringInternal($"{EP2}{EP3}{EP1}{EP4}"))
            using (SecureString pass = ToSecureStringInternal(text))
            {
                var decryptedText = Secure.DecryptSecure(pass, key);
                return decryptedText;
            }
        }

        #endregion

        public static ILogServerConfiguration ExtractConfiguration(string newRawConfigurationValue)
        {
            // A new serializer service is built on every call, so repeated calls do not share
            // serializer state.
            var serializerService = ConfigurationUtility.BuildSerializerService();

            ILogServerConfiguration logServerConfiguration = null;
            string[] errorMessages = null;

            // If parsing fails, control skips to the final return null and the collected error
            // messages are not passed on to the caller.
            if (ConfigurationUtility.TryGetLogServerConfiguration(serializerService, newRawConfigurationValue, out logServerConfiguration, out errorMessages))
            {
                // A successful parse that still yields a null configuration also ends as null,
                // through the return below.
                if (logServerConfiguration != null)
                {
                    // One key instance serves all four database sections and is disposed once they
                    // are all processed.
                    using (SecureString key = ToSecureStringInternal($"{EP2}{EP3}{EP1}{EP4}"))
                    {
                        SecureString pass = null;

                        // Only a section whose runtime type is LogServerDatabaseConfiguration is
                        // changed; a null section or any other implementation passes through
                        // untouched. After this block EncryptedPassword holds the clear-text
                        // password, so the returned object must not be written back as if it were
                        // still encrypted.
                        if (logServerConfiguration.LogDatabase is LogServerDatabaseConfiguration lc)
                        {
                            lc.UserName = lc.UserName;
                            pass = ToSecureStringInternal(lc.EncryptedPassword);
                            lc.EncryptedPassword = Secure.DecryptSecure(pass, key);
                            pass.Dispose();
                        }

                        // Same decryption steps as the log database section, applied to the stage
                        // 1 database.
                        if (logServerConfiguration.Stage1Database is LogServerDatabaseConfiguration s1)
                        {
                            s1.UserName = s1.UserName;
                            pass = ToSecureStringInternal(s1.EncryptedPassword);
                            s1.EncryptedPassword = Secure.DecryptSecure(pass, key);
                            pass.Dispose();
                        }

                        // Same decryption steps, applied to the stage 2 database.
                        if (logServerConfiguration.Stage2Database is LogServerDatabaseConfiguration s2)
                        {
                            s2.UserName = s2.UserName;
                            pass = ToSecureStringInternal(s2.EncryptedPassword);
                            s2.EncryptedPassword = Secure.DecryptSecure(pass, key);
                            pass.Dispose();
                        }

                        // Same decryption steps, applied to the status database. This is the last
                        // section handled.
                        if (logServerConfiguration.StatusDatabase is LogServerDatabaseConfiguration st)
                        {
                            st.UserName = st.UserName;
                            pass = ToSecureStringInternal(st.EncryptedPassword);
                            st.EncryptedPassword = Secure.DecryptSecure(pass, key);
                            pass.Dispose();
                        }
                    }
                }
                return logServerConfiguration;
            }
            return null;
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId="Daltemex.ClientLoggingAgent.CommonMethods.UpdateEventLog(System.Diagnostics.EventLogEntryType,System.String)")]
        // =====================================================================
        // term::LoadConfigFromRegistry
        // ---------------------------------------------------------------------
        // Loads the log server configuration from the registry.
        //
        // Parameters:
        //	 location		The location of the registry
        //
        // Return:
        //	The configuration string if success, empty string if failure
        // =====================================================================
        public static string LoadConfigFromRegistry(string location)
        {
            // GetDaltemexLogServerSubKey catches its own exceptions and returns null, so this
            // handler mainly covers failures from GetValue itself.
            try
            {
                var subKey = GetDaltemexLogServerSubKey(location);

                // A null subkey, or a subkey with no Configuration value, also ends with
                // string.Empty. An empty result therefore does not show which of these happened.
                if (subKey != null)
                {
                    // Read the path for the configuration.
                    return (subKey.GetValue(CONFIG, string.Empty).ToString());
                }
            }
            catch (Exception e)
            {
                // Out-of-memory is rethrown unchanged. Every other exception is written to the
                // event log as an Error, with the time of day prefixed, and the method falls
                // through to return an empty string.
                if (e is OutOfMemoryException)
                {
                    throw;
                }

                LogServerCommon.UpdateEventLog(EventLogEntryType.Error,
                    DateTime.Now.ToLongTimeString()
                     + string.Format(CultureInfo.CurrentCulture, " {0} {1}", Res.Separator, Res.ServiceRegistryFailed));
            }

            return string.Empty;
        }

        /// <summary>
        /// Creates the key path if it is missing. When the subkey cannot be obtained, nothing is
        /// written and the caller is not told. Exceptions thrown by SetValue are not caught here.
        /// </summary>
        public static void SaveConfigToRegistry(string location, string configXml)
        {
            var subKey = GetDaltemexLogServerSubKey(location);

            if (subKey != null)
            {
                subKey.SetValue(CONFIG, configXml);
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        static SecureString ToSecureStringInternal(string source)
        {
            // Null, empty and whitespace-only input all produce an empty SecureString. For
            // example, a password of three spaces is encrypted as if it were empty.
            if (string.IsNullOrWhiteSpace(source))
            {
                return new SecureString();
            }

            // The caller owns the returned SecureString and must dispose it, which is why the
            // dispose-before-losing-scope warning is suppressed.
            var result = new SecureString();

            foreach (char c in source.ToCharArray())
            {
                result.AppendChar(c);
            }

            return result;
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId="Daltemex.ClientLoggingAgent.CommonMethods.UpdateEventLog(System.Diagnostics.EventLogEntryType,System.String)")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId="System.Diagnostics.EventLog.WriteEntry(System.String,System.String)")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId="Daltemex.Moxie.LogServer.LogServerCommon.UpdateEventLog(System.Diagnostics.EventLogEntryType,System.String)")]
        // =====================================================================
        // term::GetDaltemexLogServerSubKey
        // ---------------------------------------------------------------------
        // Returns the log server subkey from the registry.  Follow the hierarchy
        //  to HKEY_LOCAL_MACHINE\SOFTWARE\Daltemex\Moxie\<location>, creating
        //  missing keys on the way
        //
        // Parameters:
        //	 location		The subkey name under the Moxie key
        //
        // Return:
        //	The specified subkey, if success, null if failure
        // =====================================================================
        private static RegistryKey GetDaltemexLogServerSubKey(string location)
        {
            try
            {
                // Opening the key writable needs write access to HKEY_LOCAL_MACHINE\SOFTWARE.
                // Without it the open throws, and the catch below logs that and returns null.
                var currentControlSet = Registry.LocalMachine.OpenSubKey(SOFTWARE, true);

                if (currentControlSet == null)
                {
                    return null;
                }

                var daltemexKey = currentControlSet.OpenSubKey(DALTEMEX, true);

                if (daltemexKey == null)
                {
                    // Each missing level is created with read/write access to its subtree, so a
                    // first run builds the whole Daltemex\Moxie\location chain.
                    daltemexKey = currentControlSet.CreateSubKey(DALTEMEX, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (daltemexKey == null)
                    {
                        return null;
                    }
                }

                var daltemexMoxieKey = daltemexKey.OpenSubKey(MOXIE, true);

                if (daltemexMoxieKey == null)
                {
                    daltemexMoxieKey = daltemexKey.CreateSubKey(MOXIE, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (daltemexMoxieKey == null)
                    {
                        return null;
                    }
                }

                // location is used exactly as passed, so a different spelling of it opens or
                // creates a separate subkey.
                var result = daltemexMoxieKey.OpenSubKey(location, true);

                if (result == null)
                {
                    result = daltemexMoxieKey.CreateSubKey(location, RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (result == null)
                    {
                        return null;
                    }
                }

                return result;
            }               
            catch (Exception e)
            {
                // Unlike LoadConfigFromRegistry, this handler logs the failure as a Warning. Null
                // is returned for every exception except out-of-memory.
                if (e is OutOfMemoryException)
                {
                    throw;
                }

                LogServerCommon.UpdateEventLog(EventLogEntryType.Warning,
                    DateTime.Now.ToLongTimeString()
                        + string.Format(CultureInfo.CurrentCulture, " {0} {1}", Res.Separator, Res.ServiceRegistryFailed));
                return null;
            }
        }
    }
}
