/*
 * Declares the contract a data pipe client exposes: start and close, connection and state-change
 * reporting, its registration id and router, and the outbound requests for sheet updates, batch
 * subscribe, unsubscribe, locator resolution and settings changes. A second interface covers the
 * callbacks for data the server pushes back.
 */
using System;
using System.Collections.Generic;
using Daltemex.BackboneShared;
using Daltemex.BackboneShared.TransportContainer;

namespace DedicatedDataPipeClient
{
    public interface IDedicatedDataPipeClientComponent
    {
        event EventHandler<EventArgs> DedicatedDataPipeClientComponentStateChanges;

        void Start();
        void Close();

        bool IsConnected { get; }
        string RegistrationId { get; }

        ClientMessageRouter Router { get; }

        void RequestPostSheetUpdates(string targetMachine, string targetQueue, List<TelvidorCellItem> cells, string guid, bool isRange, string range);
        void RequestBatchSubscribe(List<IDedicatedSubscribeRequest> subscribeArgs);
        void RequestBatchUnsubscribe(string[] sheetGuids);
        /// <summary>
        /// Takes the same three settings the factory uses to build a comm client, so a change can
        /// rewire the connection.
        /// </summary>
        void UpdateCommunicationSetting(string serverListeningAddress, int port, int keepAliveFreqInMinutes);
        void RequestResolveDataPipeBatch(List<string> locators);
        void RequestResolveDataPipeLocator(string locator);
    }

    /// <summary>
    /// The receive-side counterpart: it mirrors the sheet-update request signature and adds a
    /// subscribe acknowledgement.
    /// </summary>
    public interface IReceivedDataProcessor
    {
        void ServerSentSheetUpdates(string targetMachine, string targetQueue, List<TelvidorCellItem> cells, string guid, bool isRange, string range);
        void ServerResponseSubscribe();
    }
}
