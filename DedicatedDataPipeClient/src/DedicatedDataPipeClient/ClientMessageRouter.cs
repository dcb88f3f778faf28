/*
 * Converts client requests to the binary wire format and dispatches incoming messages. Each
 * Get...Raw method builds a transport container through a matching private BuildContainer
 * overload, writes it with a BinaryWriter into a new MemoryStream and hands that stream to the
 * caller. Route reads a container from a received stream and, by its data type, passes the payload
 * to one of three delegates registered through the Set...Processor methods. A message is dropped
 * if its delegate isn't set or its payload isn't the expected class.
 */
namespace DedicatedDataPipeClient
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Daltemex.BackboneShared;
    using Daltemex.BackboneShared.TransportContainer;

    public class ClientMessageRouter
    {
        /// <summary>
        /// LogError writes this prefix before each traced exception.
        /// </summary>
        private readonly string _errorSource = "DedicatedDataPipeClient ClientMessageRouter ";
        /// <summary>
        /// Each processor slot holds one delegate. Setting it again replaces the delegate, and null
        /// leaves that message type undelivered.
        /// </summary>
        private Action<List<ItemPayload>> _batchResolveResponseProcessor;
        private Action<List<ItemPayload>> _batchResponseProcessor;
        private Action<string, List<TelvidorCellItem>> _sheetUpdateProcessor;

        public ClientMessageRouter()
        {
        }

        /// <summary>
        /// After the write, the returned stream's position is at its end, so a reader must rewind
        /// it; Route does this itself. isResolveRequest selects the resolve-subscribe message type
        /// instead of plain subscribe. Failures are traced and rethrown.
        /// </summary>
        public MemoryStream GetBatchSubscribeRaw(List<IDedicatedSubscribeRequest> subs, string rid, string initiatingMachine, bool isResolveRequest)
        {
            MemoryStream returnValue = null;

            MemoryStream ms = null;
            try
            {
                ms = new MemoryStream();
                // The writer is not disposed, because disposing it would also close ms, which is
                // the stream being returned.
                BinaryWriter bw = new BinaryWriter(ms);
                ITransportContainer transCont = BuildContainer(subs, rid, initiatingMachine, isResolveRequest);
                transCont.Write(bw);

                bw.Flush();
                ms.Flush();

                returnValue = ms;
                // Clearing ms hands ownership to the caller, so the finally block closes the
                // stream only when an exception stopped the method before this point.
                ms = null;
            }
            catch (Exception ex)
            {
                LogError(ex);
                throw;
            }
            finally
            {
                if (ms != null)
                {
                    ms.Close();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Follows the same pattern as GetBatchSubscribeRaw and produces an unsubscribe command
        /// with one entry per guid.
        /// </summary>
        public MemoryStream GetBatchUnsubscribeRaw(string[] guids, string rid, string initiatingMachine)
        {
            MemoryStream returnValue = null;

            MemoryStream ms = null;
            try
            {
                ms = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(ms);
                ITransportContainer transCont = BuildContainer(guids, rid, initiatingMachine);
                transCont.Write(bw);

                bw.Flush();
                ms.Flush();

                returnValue = ms;
                ms = null;
            }
            catch (Exception ex)
            {
                LogError(ex);
                throw;
            }
            finally
            {
                if (ms != null)
                {
                    ms.Close();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Follows the same pattern and produces a sheet message carrying the cells and the sheet's
        /// guid.
        /// </summary>
        public MemoryStream GetSheetRaw(List<TelvidorCellItem> cells, string guid, string rid, string initiatingMachine)
        {
            MemoryStream returnValue = null;

            MemoryStream ms = null;
            try
            {
                ms = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(ms);
                ITransportContainer transCont = BuildContainer(cells, guid, rid, initiatingMachine);
                transCont.Write(bw);

                bw.Flush();
                ms.Flush();

                returnValue = ms;
                ms = null;
            }
            catch (Exception ex)
            {
                LogError(ex);
                throw;
            }
            finally
            {
                if (ms != null)
                {
                    ms.Close();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Reads from position 0 whatever the stream's current position is. Closing the reader at
        /// the end also closes receivedMessage. Any exception except out-of-memory is traced and
        /// swallowed, so a malformed message doesn't reach the caller.
        /// </summary>
        public void Route(MemoryStream receivedMessage)
        {
            try
            {
                BinaryReader br = new BinaryReader(receivedMessage);
                br.BaseStream.Position = 0;
                ITransportContainer transCont = new DedicatedTransportContainer(br);
                switch (transCont.DataType)
                {
                    case DedicatedTransportDataType.DataPipeSheet:
                        {
                            // The payload is cast with as, so a payload of another type yields
                            // null and the message is skipped.
                            DedicatedTransportSheet sheet = transCont.TelvidorDataTypeFactory.TelvidorType as DedicatedTransportSheet;
                            if (_sheetUpdateProcessor != null && sheet != null)
                            {
                                var cells = sheet.Cells;
                                var guid = sheet.Guid;
                                _sheetUpdateProcessor(guid, cells);
                            }

                            break;
                        }

                    case DedicatedTransportDataType.DataPipeBatchResponse:
                        {
                            DedicatedBatchResponse resp = transCont.TelvidorDataTypeFactory.TelvidorType as DedicatedBatchResponse;
                            if (resp != null && _batchResponseProcessor != null)
                            {
                                List<ItemPayload> itemPayloads = resp.Items;
                                _batchResponseProcessor(itemPayloads);
                            }

                            break;
                        }

                    // Command messages are accepted but not dispatched. Types not listed in this
                    // switch are passed over in the same way.
                    case DedicatedTransportDataType.DataPipeCommand:
                        {
                            break;
                        }

                    case DedicatedTransportDataType.DataPipeBatchResolveResponse:
                        {
                            DedicatedBatchResolveResponse resp = transCont.TelvidorDataTypeFactory.TelvidorType as DedicatedBatchResolveResponse;
                            if (resp != null && _batchResolveResponseProcessor != null)
                            {
                                List<ItemPayload> itemPayloads = resp.Items;
                                _batchResolveResponseProcessor(itemPayloads);
                            }

                            break;
                        }
                }

                br.Close();
                br = null;
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException)
                {
                    throw;
                }

                System.Diagnostics.Trace.TraceError("Ex: {0}", new object[] { ex });
            }
        }

        public void SetBatchResponseProcessor(Action<List<ItemPayload>> batchUpdateProcessor)
        {
            _batchResponseProcessor = batchUpdateProcessor;
        }

        public void SetBatchResolveResponseProcessor(Action<List<ItemPayload>> batchResolveUpdateProcessor)
        {
            _batchResolveResponseProcessor = batchResolveUpdateProcessor;
        }

        public void SetSheetUpdateProcessor(Action<string, List<TelvidorCellItem>> sheetUpdateProcessor)
        {
            _sheetUpdateProcessor = sheetUpdateProcessor;
        }

        /// <summary>
        /// The container's factory and its DataType are set to the same message type, and then the
        /// created payload is filled in. rid is stored both on the container and as the payload's
        /// SourceRid. If the payload isn't the expected class, the container is returned without
        /// the request list.
        /// </summary>
        private static ITransportContainer BuildContainer(List<IDedicatedSubscribeRequest> subs, string rid, string initiatingMachine, bool isResolveRequest)
        {
            if (subs == null)
            {
                throw new ArgumentNullException("subs");
            }

            ITransportContainer tc = new DedicatedTransportContainer(rid, initiatingMachine);
            if (!isResolveRequest)
            {
                tc.TelvidorDataTypeFactory = new DedicatedFactory(DedicatedTransportDataType.DataPipeBatchSubscribe);
                tc.DataType = DedicatedTransportDataType.DataPipeBatchSubscribe;
                DedicatedTransportSubscribe sub = tc.TelvidorDataTypeFactory.TelvidorType as DedicatedTransportSubscribe;
                if (sub != null)
                {
                    sub.SourceRid = rid;
                    sub.SubscribeRequest = subs;
                }
            }
            else
            {
                tc.TelvidorDataTypeFactory = new DedicatedFactory(DedicatedTransportDataType.DataPipeBatchResolveSubscribe);
                tc.DataType = DedicatedTransportDataType.DataPipeBatchResolveSubscribe;
                DedicatedTransportResolveSubscribe sub = tc.TelvidorDataTypeFactory.TelvidorType as DedicatedTransportResolveSubscribe;
                if (sub != null)
                {
                    sub.SourceRid = rid;
                    sub.SubscribeRequest = subs;
                }
            }

            return tc;
        }

        private static ITransportContainer BuildContainer(string[] guids, string rid, string initiatingMachine)
        {
            if (guids == null)
            {
                throw new ArgumentNullException("guids");
            }

            ITransportContainer tc = new DedicatedTransportContainer(rid, initiatingMachine);
            tc.TelvidorDataTypeFactory = new DedicatedFactory(DedicatedTransportDataType.DataPipeBatchUnsubscribe);
            tc.DataType = DedicatedTransportDataType.DataPipeBatchUnsubscribe;
            DedicatedCommand cmd = tc.TelvidorDataTypeFactory.TelvidorType as DedicatedCommand;
            // Each guid becomes one command entry keyed by UnsubscribeRequestItemGuid, so guids g1
            // and g2 give two entries, and an empty array gives a command with none.
            List<IDedicatedCommandData> cmdData = cmd.CmdInfo.CommandData;
            foreach (string guid in guids)
            {
                cmdData.Add(new DedicatedCommandData()
                {
                    Item = DedicatedFactory.UnsubscribeRequestItemGuid,
                    Value = guid
                });
            }

            return tc;
        }

        /// <summary>
        /// CellCount is taken from cells.Count, for example 3 for three cells, and ErrorMessage is
        /// set to empty for an outgoing sheet.
        /// </summary>
        private static ITransportContainer BuildContainer(List<TelvidorCellItem> cells, string guid, string rid, string initiatingMachine)
        {
            if (cells == null)
            {
                throw new ArgumentNullException("cells");
            }

            ITransportContainer tc = new DedicatedTransportContainer(rid, initiatingMachine);
            tc.TelvidorDataTypeFactory = new DedicatedFactory(DedicatedTransportDataType.DataPipeSheet);
            tc.DataType = DedicatedTransportDataType.DataPipeSheet;
            DedicatedTransportSheet ds = tc.TelvidorDataTypeFactory.TelvidorType as DedicatedTransportSheet;
            ds.CellCount = cells.Count;
            ds.Cells = cells;
            ds.SourceRid = rid;
            ds.ErrorMessage = string.Empty;
            ds.Guid = guid;

            return tc;
        }

        /// <summary>
        /// Writes the prefix, a colon and the exception to the trace listeners.
        /// </summary>
        private void LogError(Exception ex)
        {
            System.Diagnostics.Trace.TraceError("{0}:{1}", new object[] { _errorSource, ex });
        }
    }
}
