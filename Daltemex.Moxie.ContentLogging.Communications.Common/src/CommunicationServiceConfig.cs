/*
 * Describes how to reach the log server: protocol, host, port, certificates, a fixed service name
 * and a version. The endpoint URI is derived from these. Each constructor fills the fields once
 * through its own initializer, and there are no setters, so the values do not change afterward.
 * EndPointAddress is composed lazily from Protocol, HostName, PortNumber, CommunicationServiceName
 * and Version on first read, then cached.
 */
namespace Daltemex.Moxie.ContentLogging.Communications.Common
{
    using System;
    using System.Globalization;

    using Daltemex.Moxie.ContentLogging.Configuration;

    public class CommunicationServiceConfig : ICommunicationLoggerServerEndPointConfig
    {
        private const string CommServerNameDefault = "logserver";
        private const string HTTP = "http";
        private const string HTTPS = "https";

        private string _certificate;
        private string _clientCertificate;
        private string _certificateStore;
        private Uri _EndPointAddress;
        private string _HostName;
        private int _PortNumber;
        private string _Protocol;
        private string _Version;

        public string Certificate
        {
            get
            {
                return _certificate;
            }
        }

        public string ClientCertificate
        {
            get
            {
               return _clientCertificate;
            }
            
        }

        public string CertificateStore {
            get {
                return _certificateStore;
            }
        }

        public string CommunicationServiceName
        {
            get
            {
                // Fixed value that forms the first path segment of EndPointAddress.
                return CommServerNameDefault;
            }
        }

        public Uri EndPointAddress
        {
            get
            {
                // Built on first read and cached; fields are written only by constructors, so the
                // cached URI stays in step with them.
                if (_EndPointAddress == null)
                {
                    InitializeURI();
                }

                return _EndPointAddress;
            }
        }

        public string HostName
        {
            get
            {
                return _HostName;
            }
        }

        public int PortNumber
        {
            get
            {
                return _PortNumber;
            }
        }

        public string Protocol
        {
            get
            {
                return _Protocol;
            }
        }

        public string Version
        {
            get
            {
                return _Version;
            }
        }

        public CommunicationServiceConfig(string hostName, int port)
        {
            if (hostName == null)
            {
                throw new System.ArgumentNullException("hostName");
            }

            IntializeConfig(hostName, port);

        }

        public CommunicationServiceConfig(ILogServerCommunicationConfiguration newCommunicationConfig)
        {
            if (newCommunicationConfig == null)
            {
                throw new System.ArgumentNullException("newCommunicationConfig");
            }

            this.InitializeConfig(newCommunicationConfig);

        }

        public CommunicationServiceConfig(IClientLogServerConfiguration newCommunicationConfig)
        {
            if (newCommunicationConfig == null)
            {
                throw new System.ArgumentNullException("newCommunicationConfig");
            }

            this.InitializeConfig(newCommunicationConfig);
        }

        private void InitializeConfig(ILogServerCommunicationConfiguration newCommConfig)
        {
            // Only the Http and Https enum values are mapped; any other value leaves Protocol null
            // and PortNumber 0.
            if (newCommConfig.Protocol == LogServerProtocol.Http)
            {
                _Protocol = HTTP;
                _PortNumber = newCommConfig.HttpPort;
            }
            else if (newCommConfig.Protocol == LogServerProtocol.Https)
            {
                _Protocol = HTTPS;
                _PortNumber = newCommConfig.HttpsPort;
            }

            this._clientCertificate = newCommConfig.ClientCertificate;
            this._certificateStore = newCommConfig.CertificateStore;
            this._certificate = newCommConfig.Certificate;
            _HostName = newCommConfig.LogServerName;
            _Version = "V2";
        }

        private void InitializeConfig(IClientLogServerConfiguration newCommConfig)
        {
            _Version = "V2";
            // Case-insensitive match on "Http"; every other string, including "https" or an
            // unknown value, selects https with HttpsPort.
            if (newCommConfig.Protocol.Equals("Http", StringComparison.OrdinalIgnoreCase))
            {
                _Protocol = HTTP;
                _PortNumber = newCommConfig.HttpPort;
            }

            else
            {
                _Protocol = HTTPS;
                _PortNumber = newCommConfig.HttpsPort;
            }

            // This path copies only the client certificate, so Certificate and CertificateStore
            // stay null.
            this._clientCertificate = newCommConfig.ClientCertificate;
            _HostName = newCommConfig.LogServer;
        }

        private void InitializeURI()
        {
            if (_EndPointAddress == null)
            {
                string portString = this.PortNumber.ToString(CultureInfo.InvariantCulture);

                string uriString = string.Format(CultureInfo.InvariantCulture, "{0}://{1}:{2}/{3}/{4}", Protocol, HostName, portString, CommunicationServiceName, Version);

                _EndPointAddress = new System.Uri(uriString);
            }
        }

        /// <summary>
        /// Used by the host/port constructor. It sets plain http, Version "V1" instead of "V2", the
        /// store "Local Machine" and an empty client certificate, and leaves Certificate null.
        /// </summary>
        private void IntializeConfig(string hostName, int port)
        {
            _Protocol = HTTP;
            _PortNumber = port;
            _clientCertificate = string.Empty;
            _certificateStore = "Local Machine";
            _clientCertificate = string.Empty;
            _HostName = hostName;
            _Version = "V1";
        }

    }
}
