namespace Daltemex.Moxie.ContentLogging.Configuration
{
    /// <summary>
    /// Defines properties to configure communication for a LogServer instance.
    /// </summary>
    public interface ILogServerCommunicationConfiguration
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the name of the log server.
        /// </summary>
        string LogServerName { get; set; }

        /// <summary>
        /// Gets and sets the HTTP port for HTTP traffic. Default is typically 10000.
        /// </summary>
        int HttpPort { get; set; }

        /// <summary>
        /// Gets and sets the HTTPS port for HTTPS traffic. Default is typically 10001.
        /// </summary>
        int HttpsPort { get; set; }

        /// <summary>
        /// Gets and sets the LogServerProtocl to use for communications with this Log Server. Possible values are Http or Https.
        /// </summary>
        LogServerProtocol Protocol { get; set; }

        /// <summary>
        /// The ThumbPrint or Subject Name of the X.509 certificate that the client will send to the server when requesting secure traffic.
        /// </summary>
        string ClientCertificate { get; set; }

        /// <summary>
        /// The location of the certificate store on the Moxie server that contains the certificate to be used for HTTPS (e.g., "cert:LocalMachine\My")
        /// </summary>
        string CertificateStore { get; set; }

        /// <summary>
        /// The ThumbPrint or Subject Name of the X.509 certificate that the Moxie server will send to requestors when HTTPS traffic is requested.
        /// </summary>
        string Certificate { get; set; }

        #endregion Public Properties
    }
}
