/*
 * Server endpoint contract, implemented by CommunicationServiceConfig, whose protocol, host, port,
 * service name and version compose EndPointAddress.
 */
namespace Daltemex.Moxie.ContentLogging.Communications.Common
{
    using System;

    public interface ICommunicationLoggerServerEndPointConfig
    {
        string CommunicationServiceName { get; }

        string Protocol { get; }

        string HostName { get; }

        int PortNumber { get; }

        string Version { get; }

        string CertificateStore { get; } 

        string Certificate { get; }

        string ClientCertificate { get; }

        Uri EndPointAddress { get; }

    }
}
