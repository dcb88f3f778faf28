/*
 * Read-only view of client endpoint settings, implemented by CommunicationClientConfig, bundling
 * the server endpoint with local storage, proxy, certificate and disk-space values.
 */
namespace Daltemex.Moxie.ContentLogging.Communications.Common
{
    public interface ICommunicationLoggerClientEndpointConfig
    {
        ICommunicationLoggerServerEndPointConfig ServerConfig { get; }

        string FileStoragePath { get; }

        bool UseHttpProxy { get; }

        string ProxyHostName { get; }

        int ProxyPortNumber { get; }

        string ClientProxyCredentials { get; }

        string ClientProxyCredentialsType { get; }

        string ClientCertificate { get; }

        int MinDiskSpaceThreshold { get; }
    }
}
