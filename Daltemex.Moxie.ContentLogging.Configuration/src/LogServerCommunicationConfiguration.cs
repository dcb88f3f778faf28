namespace Daltemex.Moxie.ContentLogging.Configuration
{
    /// <summary>Represents the configuration needed and available to communicate with a Log Server.</summary>
    public class LogServerCommunicationConfiguration : ILogServerCommunicationConfiguration
    {
        #region ILogServerCommunicationConfiguration Members

        /// <summary>Gets or sets the name of the Log Server host.</summary>
        public string LogServerName { get; set; }

        /// <summary>Gets or sets the HTTP port of the Log Server.</summary>
        public int HttpPort { get; set; }

        /// <summary>Gets or sets the HTTPS port of the Log Server.</summary>
        public int HttpsPort { get; set; }

        /// <summary>Gets or sets the LogServerProtocol of the Log Server.</summary>
        public LogServerProtocol Protocol { get; set; }

        /// <summary>Gets or sets the client certificate of the Log Server.</summary>
        public string ClientCertificate { get; set; }

        /// <summary>Gets or sets the certificate store of the Log Server.</summary>
        public string CertificateStore { get; set; }

        /// <summary>Gets or sets the certificate of the Log Server.</summary>
        public string Certificate { get; set; }

        #endregion
    }
}
