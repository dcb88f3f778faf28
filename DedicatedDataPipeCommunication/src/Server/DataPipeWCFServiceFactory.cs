/*
 * Builds one DedicatedDataPipeService and wraps it in a ServiceHost with a single endpoint for
 * IDedicatedDataPipeService. That endpoint's logical address keeps the configured host name, while
 * its listen URI uses the resolved IP address. The binding comes from the options or the shared
 * reliable-session factory, and one throttling limit caps both sessions and concurrent calls. Both
 * objects come back through out parameters with the host still closed. Callers should attach to
 * ReceivedData before opening the host, because the service drops events that have no handler.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Description;
using DedicatedDataPipeCommunication.ComShared;

namespace DedicatedDataPipeCommunication.Server
{
    /// <summary>
    /// Builds the Dedicated Data Pipe service and its (not yet opened) host from the options.
    /// </summary>
    public class DataPipeWCFServiceFactory
    {
        public void BuildDedicatedNetTcpDataPipeServiceAndHost(ServerConfigurationOptions options, out IServerReceivedMessage serviceInstance, out ServiceHost serviceHost)
        {
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }

            var service = new DedicatedDataPipeService();
            var address = new Uri(string.Format(CultureInfo.InvariantCulture, "net.tcp://{0}:{1}/{2}", options.ListeningAddress, options.PortNumber, options.ServiceName));
            // The service listens on the address the host name resolves to (localhost: 127.0.0.1);
            // clients may name the server by host name or address.
            var listenUri = new Uri(string.Format(CultureInfo.InvariantCulture, "net.tcp://{0}:{1}/{2}", ListeningIPAddress(options.ListeningAddress), options.PortNumber, options.ServiceName));
            // Passing an instance rather than a type needs InstanceContextMode.Single, which
            // DedicatedDataPipeService declares.
            var host = new ServiceHost(service);
            host.AddServiceEndpoint(typeof(IDedicatedDataPipeService), options.ServerBinding ?? new DedicateDataPipeBindingFactory().GetReliableSessionBinding(), address, listenUri);

            // Reuses a throttling behavior already present, for example one added from
            // configuration, because the behaviors collection is keyed by type and would reject a
            // second one.
            var throttling = host.Description.Behaviors.Find<ServiceThrottlingBehavior>();
            if (throttling == null)
            {
                throttling = new ServiceThrottlingBehavior();
                host.Description.Behaviors.Add(throttling);
            }

            // Sessions and calls share the one limit, so each connected client can have at most
            // about one call running at a time.
            throttling.MaxConcurrentSessions = options.MaximumNumberConcurrentConnections;
            throttling.MaxConcurrentCalls = options.MaximumNumberConcurrentConnections;

            serviceInstance = service;
            serviceHost = host;
        }

        /// <summary>
        /// An address literal, IPv4 or IPv6, is returned as parsed. A name is resolved through DNS
        /// to its first IPv4 address, with loopback as the fallback when none is IPv4.
        /// </summary>
        private static IPAddress ListeningIPAddress(string listeningAddress)
        {
            IPAddress address;
            if (IPAddress.TryParse(listeningAddress, out address))
            {
                return address;
            }

            return Dns.GetHostAddresses(listeningAddress).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? IPAddress.Loopback;
        }
    }
}
