/*
 * Dispatches messages received by the server to processor delegates that the owner registers
 * through the Set methods. Connect and disconnect notices go straight to their processors, with
 * the client rid taken from ContactData. Data messages are parsed into a
 * DedicatedTransportContainer and passed, by data type, to the sheet update, unsubscribe,
 * subscribe or resolve processor. Every failure except OutOfMemoryException is traced and
 * swallowed, so one bad message does not stop routing of the next.
 */
using System;
using System.IO;
using System.Diagnostics;
using DedicatedDataPipeCommonExtension.Common;
using DedicatedDataPipeCommunication.Server;
using Daltemex.BackboneShared.TransportContainer;
using System.Collections.Generic;
using System.Linq;
using Daltemex.BackboneShared;

namespace DedicatedDataPipeServer
{
    public sealed class ServerMessageRouter
    {
        /// <summary>
        /// Receives the sheet guid, its cells and the sending client's descriptor.
        /// </summary>
        private Action<string, List<TelvidorCellItem>, DedicatedClientDescriptor> _sheetUpdateProcessor;

        private Action<DedicatedClientDescriptor> _connectProcessor;
        
        private Action<DedicatedClientDescriptor> _disconnectProcessor;

        private Action<string[], DedicatedClientDescriptor> _unsubscribeProcessor;

        private Action<IDedicatedSubscribeRequest[], DedicatedClientDescriptor> _subscribeProcessor;

        private Action<IDedicatedSubscribeRequest[], DedicatedClientDescriptor> _resolveProcessor;

        public ServerMessageRouter()
        {

        }

        /// <summary>
        /// Each setter simply overwrites its field. The data-message processors are null-checked
        /// before use, but the connect and disconnect processors are invoked directly, so those two
        /// must be set before such messages arrive.
        /// </summary>
        public void SetDisconnectProcessor(Action<DedicatedClientDescriptor> disconnectProcessor)
        {
            _disconnectProcessor = disconnectProcessor;
        }

        public void SetConnectProcessor(Action<DedicatedClientDescriptor> connectProcessor)
        {
            _connectProcessor = connectProcessor;
        }

        public void SetSheetUpdateProcessor(Action<string, List<TelvidorCellItem>, DedicatedClientDescriptor> sheetUpdateProcessor)
        {
              _sheetUpdateProcessor = sheetUpdateProcessor;
        }

        public void SetUnsubscribeProcessor(Action<string[], DedicatedClientDescriptor>unsubscribeProcessor)
        {
            _unsubscribeProcessor = unsubscribeProcessor;
        }

        public void SetSubscribeProcessor(Action<IDedicatedSubscribeRequest[], DedicatedClientDescriptor> subscribeProcessor)
        {
            _subscribeProcessor = subscribeProcessor;
        }

        public void SetResolveSubscribeProcessor(Action<IDedicatedSubscribeRequest[], DedicatedClientDescriptor> resolveProcessor)
        {
            _resolveProcessor = resolveProcessor;
        }

        public void Route(ServerReceivedDataEventArgs data)
        {
            if (data == null)
            {
                return;
            }
            SafeRoute(data);
        }

        private void SafeRoute(ServerReceivedDataEventArgs data)
        {
            try
            {
                // Only the Data, Connect and Disconnect contact types are acted on; any other type
                // is ignored.
                if(data.ContactType == SessionControlContactType.Data)
                {
                    // ClientRid starts empty here and is filled from the container's SourceRid
                    // once the stream is parsed.
                    DedicatedClientDescriptor descriptor = new DedicatedClientDescriptor() { ClientCommunication = data.ClientCommunication, ClientRid = string.Empty };
                    RouteInternal(data.StreamData, descriptor);
                }
                else if (data.ContactType == SessionControlContactType.Connect)
                {
                    // For session control, the rid arrives in ContactData, which the request
                    // handler decrypts before routing.
                    DedicatedClientDescriptor descriptor = new DedicatedClientDescriptor() { ClientCommunication = data.ClientCommunication, ClientRid = data.ContactData };
                    _connectProcessor(descriptor);
                }
                else if(data.ContactType == SessionControlContactType.Disconnect)
                {
                    DedicatedClientDescriptor descriptor = new DedicatedClientDescriptor() { ClientCommunication = data.ClientCommunication, ClientRid = data.ContactData };
                    _disconnectProcessor(descriptor);
                }
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException) { throw; }
                Trace.TraceError("Server message router", ex);
            }
        }

        private void RouteInternal(MemoryStream receivedMessage, DedicatedClientDescriptor cd)
        {
            try
            {
                BinaryReader binaryReader = new BinaryReader(receivedMessage);
                // Rewinds the stream so the container is read from its start, even if the stream
                // was left positioned at its end after being filled.
                binaryReader.BaseStream.Position = 0;

                ITransportContainer container = new DedicatedTransportContainer(binaryReader);
                
                string rid = container.SourceRid;

                // The descriptor is updated in place, so each processor sees the rid the client
                // wrote into the container.
                cd.ClientRid = rid;

                switch (container.DataType)
                {
                    case DedicatedTransportDataType.DataPipeSheet:
                        DedicatedTransportSheet sheet = container.TelvidorDataTypeFactory.TelvidorType as DedicatedTransportSheet;
                        if (_sheetUpdateProcessor != null && sheet != null)
                        {
                            List<TelvidorCellItem> cells = sheet.Cells;
                            string guid = sheet.Guid;
                            _sheetUpdateProcessor(guid, cells, cd);
                        }
                        break;
                    case DedicatedTransportDataType.DataPipeBatchUnsubscribe:
                        DedicatedCommand command = container.TelvidorDataTypeFactory.TelvidorType as DedicatedCommand;
                        if (_unsubscribeProcessor != null && command != null)
                        {                            
                            // Keeps only command entries whose Item equals the unsubscribe marker
                            // and takes their Value, skipping null entries. For example, entries
                            // (marker, "a"), (other, "b") and (marker, "c") yield ["a", "c"].
                            string[] guids = command.CmdInfo.CommandData.Where(d => d != null && d.Item == DedicatedFactory.UnsubscribeRequestItemGuid).Select(d => d.Value).ToArray();
                            _unsubscribeProcessor(guids, cd);
                        }
                        break;
                    case DedicatedTransportDataType.DataPipeBatchResolveSubscribe:
                        // Resolve requests and plain subscribe requests share the same delegate
                        // signature but go to separate processors.
                        DedicatedTransportResolveSubscribe dedicatedTransportResolveSubscribe = container.TelvidorDataTypeFactory.TelvidorType as DedicatedTransportResolveSubscribe;
                        if(dedicatedTransportResolveSubscribe != null && _resolveProcessor != null)
                        {
                            _resolveProcessor(dedicatedTransportResolveSubscribe.SubscribeRequest.ToArray(), cd);
                        }
                        break;
                    case DedicatedTransportDataType.DataPipeBatchSubscribe:
                        DedicatedTransportSubscribe dedicatedTransportSubscribe = container.TelvidorDataTypeFactory.TelvidorType as DedicatedTransportSubscribe;
                        if(dedicatedTransportSubscribe != null && _subscribeProcessor != null)
                        {
                            _subscribeProcessor(dedicatedTransportSubscribe.SubscribeRequest.ToArray(), cd);
                        }
                        break;                   
                    // Other data types are parsed and then dropped without notice.
                    default:
                        break;
                }

                // Closing the reader also closes the received stream; this happens only when
                // parsing and dispatch succeed.
                binaryReader.Close();
                binaryReader = null;
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException) { throw; }
                Trace.TraceError("Server message router data : {0}", ex);
            }
        }
    }
}
