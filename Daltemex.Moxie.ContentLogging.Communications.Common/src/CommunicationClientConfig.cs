/*
 * Builds the client-side communication settings from an IClientLogServerConfiguration and a local
 * storage path. The constructor passes both to InitializeConfig. InitializeConfig first derives a
 * CommunicationServiceConfig, then validates the inputs. It copies protocol, port and client
 * certificate from that server config, and proxy and disk settings from the source configuration.
 * The private setters of ServerConfig and FileStoragePath rerun their checks on every assignment.
 * An object built through the public constructor therefore has a non-null server config with an
 * endpoint address and a non-null storage path.
 */
namespace Daltemex.Moxie.ContentLogging.Communications.Common
{
    using System;
    using System.IO;

    using Daltemex.Moxie.ContentLogging.Configuration;

    public class CommunicationClientConfig : ICommunicationLoggerClientEndpointConfig
    {
        private string _ClientCertificate;
        private string _ClientProxyCredentials;
        private string _ClientProxyCredentialsType;
        private int _Port;
        private string _FileStoragePath;
        private int _MinDiskSpaceThreshold;
        private string _ProxyHostName;
        private int _ProxyPortNumber;
        private ICommunicationLoggerServerEndPointConfig _ServerConfig;
        private bool _UseHttpProxy;
        /// <summary>
        /// Starts as "Http", but the public constructor overwrites it with the lowercase "http" or
        /// "https" chosen by CommunicationServiceConfig.
        /// </summary>
        private string _protocol = "Http";

        public CommunicationClientConfig(IClientLogServerConfiguration clsConfiguration, string fileStoragePath)
        {
            if (clsConfiguration == null)
            {
                throw new System.ArgumentNullException("clsConfiguration");
            }

            this.InitializeConfig(clsConfiguration, fileStoragePath);
        }

        /// <summary>
        /// Leaves every field at its default and skips all validation; only code inside this class
        /// can call it.
        /// </summary>
        private CommunicationClientConfig()
        {
        }

        public string ClientCertificate
        {
            get
            {
                return _ClientCertificate;
            }

            set
            {
                _ClientCertificate = value;
            }
        }

        public string Protocol
        {
            get
            {
                return this._protocol;
            }

            set
            {
                _protocol = value;
            }
        }

        public int Port {
            get
            {
                return _Port;
            }

            set
            {
                _Port = value;

            }

        }

        public string ClientProxyCredentials
        {
            get
            {
                return _ClientProxyCredentials;
            }

            set
            {
                _ClientProxyCredentials = value;
            }
        }

        public string ClientProxyCredentialsType
        {
            get
            {
                return _ClientProxyCredentialsType;
            }

            set
            {
                _ClientProxyCredentialsType = value;
            }
        }

        public string FileStoragePath
        {
            get
            {
                return _FileStoragePath;
            }

            // Validation runs before the field is written, so a rejected path leaves the previous
            // value in place.
            private set
            {
                ValidateFileStoragePath(value);
                _FileStoragePath = value;
            }
        }

        /// <summary>
        /// Read-only; InitializeConfig copies MinimumFreeDiskPercent straight into the backing
        /// field.
        /// </summary>
        public int MinDiskSpaceThreshold
        {
            get
            {
                return _MinDiskSpaceThreshold;
            }
        }

        public string ProxyHostName
        {
            get
            {
                return _ProxyHostName;
            }

            set
            {
                _ProxyHostName = value;
            }
        }

        /// <summary>
        /// InitializeConfig never fills this, so it stays 0 unless a caller sets it; the two proxy
        /// credential properties likewise stay null.
        /// </summary>
        public int ProxyPortNumber
        {
            get
            {
                return _ProxyPortNumber;
            }

            set
            {
                _ProxyPortNumber = value;
            }
        }

        public ICommunicationLoggerServerEndPointConfig ServerConfig
        {
            get
            {
                return _ServerConfig;
            }

            private set
            {
               
                // Reading EndPointAddress inside this check makes CommunicationServiceConfig build
                // its URI now. A host name that cannot form a valid URI therefore fails here, with
                // the Uri constructor's exception, rather than on first use.
                ValidateServerConfigSettings(value);

                _ServerConfig = value;
            }
        }

        public bool UseHttpProxy
        {
            get
            {
                return _UseHttpProxy;
            }

            set
            {
                _UseHttpProxy = value;
            }
        }

        private void InitializeConfig(IClientLogServerConfiguration clsConfig, string fileStoragePath)
        {
            // The server config is built before the parameter checks run, so any exception from
            // its construction surfaces ahead of the LogServer and path checks.
            CommunicationServiceConfig newServerConfig = new CommunicationServiceConfig(clsConfig);

            // Confirms LogServer is non-null before ServerConfig is assigned, because that
            // assignment builds the URI from this host name.
            ValidateConstructorParmeters(clsConfig, fileStoragePath);

            this.ServerConfig = newServerConfig;

            this.FileStoragePath = fileStoragePath;

            this.UseHttpProxy = clsConfig.UseHttpProxy;

            this.ProxyHostName = clsConfig.HttpProxyHostName;

            // Written to the field directly because MinDiskSpaceThreshold has no setter.
            this._MinDiskSpaceThreshold = clsConfig.MinimumFreeDiskPercent;

            this.ClientCertificate = newServerConfig.ClientCertificate;

            // Port and protocol come from the server config, not the raw settings. They follow its
            // rule: "Http" in any letter case gives http with HttpPort, and any other value gives
            // https with HttpsPort.
            this.Port = newServerConfig.PortNumber;
            this.Protocol = newServerConfig.Protocol;
        }

        private static void ValidateConstructorParmeters(IClientLogServerConfiguration clsConfig, string fileStoragePath)
        {
            if (clsConfig == null)
            {
                throw new System.ArgumentNullException("clsConfig");
            }

            if (clsConfig.LogServer== null)
            {
                throw new System.ArgumentNullException("clsConfig", "log server is null");
            }

            ValidateFileStoragePath(fileStoragePath);
        }

        private static void ValidateFileStoragePath(string fileStoragePath)
        {
            if (fileStoragePath == null)
            {
                throw new System.ArgumentNullException("fileStoragePath");
            }

            // Path.GetFullPath throws its own exceptions for an empty or malformed path, and those
            // escape from the constructor unchanged.
            string fullPath = System.IO.Path.GetFullPath(fileStoragePath);

            if (fullPath == null)
            {
                throw new System.ArgumentException("is not a valid file system path", "fileStoragePath");
            }
        }

        private static void ValidateServerConfigSettings(ICommunicationLoggerServerEndPointConfig serverConfig)
        {
            if (serverConfig == null)
            {
                throw new System.ArgumentNullException("serverConfig");
            }

            if (serverConfig.EndPointAddress == null)
            {
                throw new System.ArgumentNullException("serverConfig", "serverConfig.EndPointAddress is null");
            }
        }
    }
}
