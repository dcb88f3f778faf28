/*
 * Translates between the editable ConfigOptions and a stored log server configuration, and passes
 * parse and serialize calls through to ConfigurationUtility. Adapt builds a whole server
 * configuration from the options, writing one server, port, security mode, user and encrypted
 * password into all four database entries. ReverseAdapter goes the other way and reads those
 * shared values back from the status database alone. The two also share a client certificate text
 * format: Adapt appends an identifier cut from the Certificate text and encrypts the result, and
 * ReverseAdapter decrypts it and cuts that identifier off again.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Daltemex.Moxie.Common.Certificates;
using Daltemex.Moxie.ContentLogging.Configuration.Constants;
using Daltemex.Moxie.ContentLogging.Configuration.Database;
using Daltemex.Moxie.ContentLogging.Configuration.Enums;
using Daltemex.Moxie.LogServer;
using Daltemex.Moxie.Serialization;
using Daltemex.Moxie.Serialization.Interfaces;

namespace Daltemex.Moxie.ContentLogging.Configuration.Model;

/// <summary>
/// Converts between the stored server configuration and the editable ConfigOptions, and wraps the
/// serialization helpers.
/// </summary>
internal static class ModelUtilities
{
        /// <summary>
        /// No argument is checked here, unlike TrySerializeToString. Null inputs go straight to
        /// ConfigurationUtility, and its return value is passed back unchanged.
        /// </summary>
        public static bool TryGetLogServerConfiguration(ISerializerService service, 
                                                        string xmlString,  
                                                        out ILogServerConfiguration config, 
                                                        out string[] errors)
        {
            // Both out values are reset to null before the call, so a failed parse never leaves
            // stale values.
            config               = null;
            errors               = null;
            bool retVal          = ConfigurationUtility.TryGetLogServerConfiguration(service, 
                                                                                     xmlString,  
                                                                                     out config, 
                                                                                     out errors);
            return retVal;
        }

        /// <summary>
        /// A null service or config throws ArgumentNullException instead of returning false. Any
        /// other outcome is ConfigurationUtility's own return value and errors.
        /// </summary>
        public static bool TrySerializeToString(ISerializerService service, 
                                                ILogServerConfiguration config,  
                                                out string result, 
                                                out string[] errors)
        {
            result      = null;
            errors      = null;

            if (service == null)
            {
                throw new ArgumentNullException("service");
            }
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            bool retVal = ConfigurationUtility.TrySerializeToString(service, config, out result, 
                                                                    out errors);
            return retVal;
        }

        /// <summary>
        /// The service returned here is the one the Try methods above expect as their first
        /// argument.
        /// </summary>
        public static ISerializerService GetSerializerService()
        {
            ISerializerService serializerService = ConfigurationUtility.BuildSerializerService();
            return serializerService;
        }

        /// <summary>
        /// Converts a client configuration to text. Unlike the server configuration methods, no
        /// serializer service is taken and nothing is checked for null.
        /// </summary>
        public static bool GetStringFromCLSConfig(IClientLogServerConfiguration instance, out string xmlString, out string[] errors)
        {
            xmlString = null;
            errors    = null;

            return ConfigurationUtility.GetStringFromClientConfig(instance, out xmlString, out errors);
        }

        /// <summary>
        /// The reverse of GetStringFromCLSConfig: it parses text into a client configuration
        /// through ConfigurationUtility.
        /// </summary>
        public static bool GetCLSConfigFromString(string xmlString, out IClientLogServerConfiguration instance, out string[] errors)
        {
            instance = null;
            errors    = null;

            return ConfigurationUtility.GetClientConfigFromString(xmlString, out instance, out errors);
        }


        /// <summary>
        /// Only the fields assigned below are overwritten. Other options, such as the
        /// create-and-manage credentials, keep their values. StatusDatabase, Communication, Cache
        /// and LogDatabase are dereferenced without checks, so they must be present; only the stage
        /// databases may be null.
        /// </summary>
        public static void ReverseAdapter(ILogServerConfiguration configuration, ConfigOptions configToBeUpdated)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            if (configToBeUpdated == null)
            {
                throw new ArgumentNullException("configToBeUpdated");
            }

            // The certificate text goes through DecryptPassword because Adapt encrypts it with
            // EncryptPassword. For the text Adapt stores, "abc [id]", the " [" match is at index 3
            // and the result is "abc", the original ClientCertificate.
            string statusDbPasswordStr                   = ConfigurationHelpers.DecryptPassword(configuration.StatusDatabase.EncryptedPassword);
            string clientCertificateInPlainTextWithOutID = ConfigurationHelpers.DecryptPassword(configuration.Communication.ClientCertificate);

            // Strips the " [id]" suffix that Adapt appends. For example, "abc [x]" becomes "abc".
            // A match at index 0 is not stripped, because the test is > 0.
            if (clientCertificateInPlainTextWithOutID.IndexOf(" [", StringComparison.OrdinalIgnoreCase) > 0)
            {
                clientCertificateInPlainTextWithOutID = clientCertificateInPlainTextWithOutID.Substring(0, 
                                                                                                        clientCertificateInPlainTextWithOutID.IndexOf(" [", 
                                                                                                           StringComparison.OrdinalIgnoreCase));
            }


            configToBeUpdated.DatabaseNamePrefix                = configuration.DatabaseNamesPrefix;
            // The server, port and general-operations credentials come from the status database
            // only. Adapt writes the same values to every database, so one entry is enough to
            // restore them.
            configToBeUpdated.DatabaseServerName                = configuration.StatusDatabase.DataSource;
            // Value throws InvalidOperationException if the stored port is null.
            configToBeUpdated.DatabasePortNumber                = configuration.StatusDatabase.TcpPort.Value;
            configToBeUpdated.SqlServerUserNameForGenOperations = configuration.StatusDatabase.UserName;
            configToBeUpdated.SqlServerPasswordForGenOperations = statusDbPasswordStr;
            // The user name and password are copied whatever the security mode. A stored entry
            // built by Adapt with integrated security has a null UserName, and that null is
            // copied.
            configToBeUpdated.UseWindowsAuthenticationForGenOperations = configuration.StatusDatabase.UseIntegratedSecurity;

            configToBeUpdated.LogServerName                     = configuration.Communication.LogServerName;
            configToBeUpdated.LogServerHttpPort                 = configuration.Communication.HttpPort;
            // The protocol defaults to Http. The certificate fields are copied only for Https;
            // otherwise the options keep whatever they already held.
            configToBeUpdated.LogServerCommunicationProtocol    = LogServerProtocol.Http;
            // The https port is restored even for an Http configuration, since Adapt always stores
            // it.
            configToBeUpdated.LogServerHttpsPort                = configuration.Communication.HttpsPort;

            //we are handling certificate with https only, as per design.
            if (configuration.Communication.Protocol == LogServerProtocol.Https) 
            {
                configToBeUpdated.LogServerCommunicationProtocol = LogServerProtocol.Https;
                configToBeUpdated.ClientCertificate              = clientCertificateInPlainTextWithOutID;
                // A null or empty store becomes string.Empty, so the options never receive null
                // for it.
                configToBeUpdated.CertificateStore              = !string.IsNullOrEmpty(configuration.Communication.CertificateStore) ?  configuration.Communication.CertificateStore : string.Empty;
                configToBeUpdated.Certificate                   = configuration.Communication.Certificate;
            }

            // Cache settings are copied as stored, with no range check on the free disk percent.
            configToBeUpdated.LogServerCacheLocation            = configuration.Cache.CacheLocation;
            configToBeUpdated.LogServerMinDiskSpace             = configuration.Cache.MinimumFreeDiskPercent;

            // LogDatabase has no null guard, unlike the stage databases.
            configToBeUpdated.StatusDatabaseName                = configuration.StatusDatabase.DatabaseName;
            // Stage databases may be absent. In that case the existing option names are left
            // unchanged.
            if (configuration.Stage1Database != null)
            {
                configToBeUpdated.Stage1DatabaseName            = configuration.Stage1Database.DatabaseName;
            }
            if (configuration.Stage2Database != null)
            {
                configToBeUpdated.Stage2DatabaseName            = configuration.Stage2Database.DatabaseName;
            }

            configToBeUpdated.LogDatabaseName                   = configuration.LogDatabase.DatabaseName;
        }

        /// <summary>
        /// options.Certificate must not be null, because IndexOf is called on it. Every value in
        /// the result comes from the options alone; nothing is merged from an earlier
        /// configuration.
        /// </summary>
        public static ILogServerConfiguration Adapt(ConfigOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }

            // This one encrypted password, with the general-operations user, is written to all
            // four databases.
            string statusDbPassword               = ConfigurationHelpers.EncryptPassword(options.SqlServerPasswordForGenOperations);
            string logServerDbGeneralOperationUser= options.SqlServerUserNameForGenOperations;
            // The identifier stays empty when ") [" is absent or sits at index 0, since the test
            // below is > 0.
            string certificateID                  = string.Empty;

            // Keeps the text from the " [" after ")". For example, "Name (x) [id]" gives " [id]",
            // and with ClientCertificate "abc" the stored text is "abc  [id]". With no match, it
            // is "abc " with a trailing space.
            if (options.Certificate.IndexOf(") [", StringComparison.OrdinalIgnoreCase) > 0)
            {
                // The offset of 2 skips the ")" and the space. In "Name (x) [id]" the match is at
                // 7, so the identifier starts at 9 and is "[id]". Joined with ClientCertificate
                // "abc", the stored text is then "abc [id]".
                certificateID                     = options.Certificate.Substring(options.Certificate.IndexOf(") [", 
                                                                                     StringComparison.OrdinalIgnoreCase) + 2);
            }

            string certificateFullStr             = string.Format(System.Globalization.CultureInfo.InvariantCulture, 
                                                                  "{0} {1}",  
                                                                  options.ClientCertificate, 
                                                                  certificateID );

            // The combined text is encrypted with the password helper. ReverseAdapter undoes this
            // with DecryptPassword.
            string clientCertificate              = ConfigurationHelpers.EncryptPassword(certificateFullStr);

           

            LogServerConfiguration value = new LogServerConfiguration();
            // The certificate fields are stored for both protocols. ReverseAdapter, however, reads
            // them back only when the protocol is Https.
            var communicationConfiguration = new LogServerCommunicationConfiguration
            {
                LogServerName      = options.LogServerName,
                HttpPort           = options.LogServerHttpPort,
                HttpsPort          = options.LogServerHttpsPort,
                Protocol           = LogServerProtocol.Http,
                ClientCertificate  = clientCertificate,
                Certificate        = options.Certificate,
                CertificateStore   = options.CertificateStore
            };

            // HttpsPort is already set above. Only the protocol actually changes here.
            if (options.LogServerCommunicationProtocol == LogServerProtocol.Https)
            {
                communicationConfiguration.Protocol            = LogServerProtocol.Https;
                communicationConfiguration.HttpsPort           = options.LogServerHttpsPort;
            }
            // Both cache values are passed through unchanged.
            var cacheConfiguration = new LogServerCacheConfiguration
            {
                CacheLocation        = options.LogServerCacheLocation,
                MinimumFreeDiskPercent = options.LogServerMinDiskSpace
            };
            // TcpPort is set here because ReverseAdapter later reads StatusDatabase.TcpPort.Value,
            // which would throw if the port were null.
            var statusDatabase     = new LogServerDatabaseConfiguration
            {
                DataSource              = options.DatabaseServerName,
                DatabaseName            = options.StatusDatabaseName,
                UseIntegratedSecurity   = options.UseWindowsAuthenticationForGenOperations,
                TcpPort                 = options.DatabasePortNumber,
            };

            // With integrated security the credentials are cleared explicitly, so none are saved.
            // The same rule is applied to each database below.
            if (!statusDatabase.UseIntegratedSecurity)
            {
                statusDatabase.UserName         = logServerDbGeneralOperationUser;
                statusDatabase.EncryptedPassword= statusDbPassword;
            }
            else
            {
                statusDatabase.UserName         = null;
                statusDatabase.EncryptedPassword= null;
            }

            // The stage 1, stage 2 and log entries repeat the status entry field for field. They
            // differ only in DatabaseName, so a change to the shared connection rules must be made
            // in all four blocks.
            var stage1Database     = new LogServerDatabaseConfiguration
                                     {
                                         DataSource              = options.DatabaseServerName,
                                         DatabaseName            = options.Stage1DatabaseName,
                                         UseIntegratedSecurity   = options.UseWindowsAuthenticationForGenOperations,
                                         TcpPort                 = options.DatabasePortNumber
                                     };

            if (!stage1Database.UseIntegratedSecurity)
            {
                stage1Database.UserName = logServerDbGeneralOperationUser;
                stage1Database.EncryptedPassword = statusDbPassword;
            }
            else
            {
                stage1Database.UserName = null;
                stage1Database.EncryptedPassword = null;
            }

            var stage2Database     = new LogServerDatabaseConfiguration
                                     {
                                         DataSource = options.DatabaseServerName,
                                         DatabaseName = options.Stage2DatabaseName,
                                         UseIntegratedSecurity = options.UseWindowsAuthenticationForGenOperations,
                                         TcpPort = options.DatabasePortNumber
                                     };

            if (!stage2Database.UseIntegratedSecurity)
            {
                stage2Database.UserName = logServerDbGeneralOperationUser;
                stage2Database.EncryptedPassword = statusDbPassword;
            }
            else
            {
                stage2Database.UserName = null;
                stage2Database.EncryptedPassword = null;
            }

            var logDatabase        = new LogServerDatabaseConfiguration
                                     {
                                         DataSource = options.DatabaseServerName,
                                         DatabaseName = options.LogDatabaseName,
                                         UseIntegratedSecurity = options.UseWindowsAuthenticationForGenOperations,
                                         TcpPort = options.DatabasePortNumber
                                     };

            if (!logDatabase.UseIntegratedSecurity)
            {
                logDatabase.UserName = logServerDbGeneralOperationUser;
                logDatabase.EncryptedPassword = statusDbPassword;
            }
            else
            {
                logDatabase.UserName = null;
                logDatabase.EncryptedPassword = null;
            }


            // All seven parts are assigned. Stage1Database and Stage2Database are therefore never
            // null in a configuration built here, though ReverseAdapter accepts them missing.
            value.DatabaseNamesPrefix       = options.DatabaseNamePrefix;
            value.Communication             = communicationConfiguration;
            value.Cache                     = cacheConfiguration;
            value.LogDatabase               = logDatabase;
            value.StatusDatabase            = statusDatabase;
            value.Stage1Database            = stage1Database;
            value.Stage2Database            = stage2Database;

            // The returned object is new on each call and shares no state with the options, except
            // the strings copied from them.
            return value;
        }
}
