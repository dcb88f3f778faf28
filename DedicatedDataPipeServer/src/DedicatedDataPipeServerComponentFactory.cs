/*
 * Builds a ready-to-start server component. It starts from default options, sets the caller's port
 * and a reliable-session binding, and creates the transport builder, subscription manager and
 * task-based sender. It then builds the WCF service and host from the finished options and
 * attaches them to the component. The options must be complete before the host is built, because
 * the host is built from them.
 */
using System.Diagnostics.CodeAnalysis;
using DedicatedDataPipeCommon;
using DedicatedDataPipeCommunication.ComShared;
using DedicatedDataPipeCommunication.Server;

namespace DedicatedDataPipeServer
{
    public static class DedicatedDataPipeServerComponentFactory
    {
        #region Default configuration constants

        private const string DefaultedDataPipeServiceListeningAddress = "localhost";
        /// <summary>
        /// Only seeds BuildConfigOptions; BuildServerComponent always overwrites it with its port
        /// argument.
        /// </summary>
        private const int DefaultDedicatedDataPipeServicePort = 2294;

        #endregion

        /// <summary>
        /// Static, so every component built here shares these two factory instances.
        /// </summary>
        private static readonly DataPipeWCFServiceFactory WcfServiceFactory = new DataPipeWCFServiceFactory();
        private static readonly DedicateDataPipeBindingFactory WcfBindingFactory = new DedicateDataPipeBindingFactory();


        /// <summary>
        /// The returned component is IDisposable and the caller owns it; disposing it stops the
        /// client cleanup timer.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public static DedicatedDataPipeServerComponent BuildServerComponent(int port, 
           IDedicatedTransportFormatters formatter, 
            ServerMessageRouter router,
            string dataServerRid,
            string dataServerMachineName)
        {
            // base configuration
            var configOptions = BuildConfigOptions();
            configOptions.PortNumber = port;

            var managers = new TransportServerRequestHandler(formatter, router);

            // custom configuration
            CustomizeConfiguration(configOptions);

            var transportBuilder = new DataServerTransportResponseBuilder(dataServerRid, dataServerMachineName, formatter);
            var subscriptionManager = new DedicatedSubscriptionManager();
            // Before each send, the sender checks the client's channel with ChannelVerifier;
            // clients that fail are returned as unreachable instead of being sent to.
            var sender = new TaskMessageSender(verifier => DedicatedDataPipeCommunication.ComShared.DedicatedDataPipeCommShared.ChannelVerifier(verifier));
            var component = new DedicatedDataPipeServerComponent(configOptions, subscriptionManager, transportBuilder, managers, sender);

            // Must follow CustomizeConfiguration, so the host is built with the binding and port
            // already in the options.
            BuildCommunicationLayer(configOptions, component);
            return component;
        }

        private static ServerConfigurationOptions BuildConfigOptions()
        {
            var configOptions = new ServerConfigurationOptions
            {
                PortNumber = DefaultDedicatedDataPipeServicePort,
                ServiceName = "DDsDpRm",
                ListeningAddress = DefaultedDataPipeServiceListeningAddress,
                MaximumNumberConcurrentConnections = int.MaxValue
            };
            return configOptions;
        }

        private static void BuildCommunicationLayer(ServerConfigurationOptions options, DedicatedDataPipeServerComponent comp)
        {
            IServerReceivedMessage svcInstance = null;
            System.ServiceModel.ServiceHost svcHost = null;

            WcfServiceFactory.BuildDedicatedNetTcpDataPipeServiceAndHost(options,
                                                                         out svcInstance,
                                                                         out svcHost);

            // Hooks incoming data to the request handler's queue; Start opens this host and has no
            // null check, so it needs this call first.
            comp.SetCommunicationLayer(svcHost, svcInstance);
        }


        private static void CustomizeConfiguration(ServerConfigurationOptions configOptions)
        {
            configOptions.ServerBinding = WcfBindingFactory.GetReliableSessionBinding();
        }
    }

}
