/*
 * Builds client components and the communication clients beneath them. GetClientComponent first
 * obtains a fully wired comm client from GetCommClient, then wraps it with the formatters, stamps
 * the registration id and installs the response callback. Wiring a comm client is a two-step
 * sequence: construct it, then build a requester through DataPipeWCFClientFactory with the comm
 * client as the config context and hand that requester back via UpdateRequester. UpdateCommClient
 * repeats the requester step on an existing instance so callers keep the same object.
 */
using System;
using System.Collections.Generic;
using DedicatedDataPipeCommon;
using DedicatedDataPipeCommunication;
using DedicatedDataPipeCommunication.Client;
using Daltemex.BackboneShared;

namespace DedicatedDataPipeClient
{
    public class DedicatedDataPipeClientComponentFactory
    {
        public IDedicatedDataPipeClientComponent GetClientComponent(string serverName, int port, int keepAliveFreqInMinutes,
                                                                    string rid,
                                                                    Action<string, List<TelvidorCellItem>> responseHandlerIndication,
                                                                    IDedicatedTransportFormatters formatters)
        {
            // The comm client already has its requester attached here, so the component is never
            // built around an unwired client.
            DedicatedDataPipeCommClient commClient = GetCommClient(serverName, port, keepAliveFreqInMinutes);

            var component = new DedicatedDataPipeClientComponent(commClient, formatters);
            component.RegistrationId = rid;
            // The callback receives a string and a list of cells; it is installed after the
            // registration id is set.
            component.UpdateProcessor(responseHandlerIndication);

            return component;
        }
        /// <summary>
        /// Rewires an existing comm client in place: a fresh requester is built with the instance
        /// itself as context and swapped in, so references held elsewhere stay valid.
        /// </summary>
        internal void UpdateCommClient(DedicatedDataPipeCommClient instance, string serverListeningAddress, int port, int keepAliveFreqInMinutes)
        {
            IDedicatedDataPipeService communicationObject = GetACommunicationObject(serverListeningAddress, port, keepAliveFreqInMinutes, instance);
            instance.UpdateRequester(communicationObject);
        }

        /// <summary>
        /// Packs the settings into a ClientConfigurationOptions and lets the library factory build
        /// the requester; context is the comm client that will own the returned requester.
        /// </summary>
        private IDedicatedDataPipeService GetACommunicationObject(string serverListeningAddress, int port, int keepAliveFreqInMinutes, object context)
        {
            ClientConfigurationOptions config = new ClientConfigurationOptions();
            config.PortNumber = port;
            config.KeepAliveFrequencyInMinutes = keepAliveFreqInMinutes;
            config.ServerListeningAddress = serverListeningAddress;
            config.Context = context;
            // The service name is a fixed literal shared by every requester this factory builds.
            config.ServiceName = "DDsDpRm";

            IDedicatedDataPipeService dataPipeRequester = null;

            DataPipeWCFClientFactory.BuildDedicatedNetTcpDataPipeClient(config, out dataPipeRequester);

            return dataPipeRequester;
        }

        internal DedicatedDataPipeCommClient GetCommClient(string serverListeningAddress, int port, int keepAliveFreqInMinutes)
        {
            DedicatedDataPipeCommClient commClient = new DedicatedDataPipeCommClient(serverListeningAddress, port, keepAliveFreqInMinutes);
            // The comm client must exist before the requester, because it is passed in as that
            // requester's context.
            var communicationObject = this.GetACommunicationObject(serverListeningAddress, port, keepAliveFreqInMinutes, commClient);

            commClient.UpdateRequester(communicationObject);

            return commClient;
        }
        /// <summary>
        /// Runs the same steps as GetCommClient and returns a new comm client; it does not modify
        /// any existing one.
        /// </summary>
        internal DedicatedDataPipeCommClient UpdateCommClientSetting(string serverName, int port, int keepAliveFreqInMinutes)
        {
            DedicatedDataPipeCommClient commClient = new DedicatedDataPipeCommClient(serverName, port, keepAliveFreqInMinutes);
            var communicationObject = this.GetACommunicationObject(serverName, port, keepAliveFreqInMinutes, commClient);

            commClient.UpdateRequester(communicationObject);

            return commClient;
        }
    }
}
