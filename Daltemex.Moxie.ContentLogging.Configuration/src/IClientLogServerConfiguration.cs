using System;
using System.ComponentModel;

namespace Daltemex.Moxie.ContentLogging.Configuration
{
    /// <summary>
    /// Defines properties to configure a LogServer instance in a general-purpose object to easily serializing and deserialize to a user-editable configuration file.
    /// </summary>
    public interface IClientLogServerConfiguration : INotifyPropertyChanged
    {
        /// <summary>
        /// Version of this configuration. This is typically the app version.
        /// </summary>
        int Version { get; set; }

        /// <summary>
        /// Of these properties, only MinimumFreeDiskPercent, HttpPort, HttpsPort and
        /// ClientCertificate share a name with the server-side interfaces. Protocol here is a
        /// string, while ILogServerCommunicationConfiguration uses the LogServerProtocol enum.
        /// </summary>
        int MinimumFreeDiskPercent { get; set; }
        string LogServer { get; set; }

        /// <summary>
        /// The path from the application directory. e.g., \Bin\ for installed systems, or \ for development.
        /// </summary>
        string DefaultLogServerPath { get; set; }

        int HttpPort { get; set; }
        int HttpsPort { get; set; }
        string Protocol { get; set; }

        /// <summary>
        /// The ThumbPrint or Subject Name of the X.509 certificate that the client will send to the server when requesting secure traffic.
        /// </summary>
        string ClientCertificate { get; set; }

        /// <summary>
        /// The proxy settings are kept separate from UseHttpProxy. Nothing in this interface forces
        /// the other proxy values to be set or cleared to match it.
        /// </summary>
        bool UseHttpProxy { get; set; }
        string HttpProxyHostName { get; set; }
        int HttpProxyPort { get; set; }
        string HttpProxyUserName { get; set; }
        string HttpProxyPassword { get; set; }
        string HttpProxyCredentialType { get; set; }
        TimeSpan StatusRequestFrequency { get; set; }
        TimeSpan ContainerPackageFrequency { get; set; }
        bool DefaultContentLoggingSetting { get; set; }

        /// <summary>
        /// Whether the client sends its content logs over the pipe rather than through the data
        /// server (the log server's ExcludeDataServerLogging).
        /// </summary>
        bool LogToPipe { get; set; }
    }
}
