/*
 * Turns server responses into wire-ready byte streams. Each public GetTransportData overload
 * builds a DedicatedTransportContainer: a batch or resolve response for payload items, or a sheet
 * for cells. It serializes the container through a BinaryWriter into a MemoryStream and passes
 * that stream to ApplyTransportFormat, which compresses it and, when the formatter says so,
 * encrypts it. Every container is stamped with the server rid and machine name given at
 * construction, and the formatter supplies all compression and encryption. The caller receives the
 * final stream, owns it from then on, and also gets a flag saying whether encryption was applied.
 */
using Daltemex.BackboneShared;
using Daltemex.BackboneShared.TransportContainer;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using DedicatedDataPipeCommon;

namespace DedicatedDataPipeServer
{
    /// <summary>
    /// Abstracts and encodes any data packets to fit the transport format
    /// </summary>
    internal class DataServerTransportResponseBuilder
    {       
        /// <summary>
        /// Source rid written both as the container's rid and as the payload's SourceRid.
        /// </summary>
        private readonly string _dataServerRid;

        private readonly string _dataServerMachineName;

        private IDedicatedTransportFormatters _formatter;

        private readonly string _errorSource = "DedicatedDataPipeServer Transport Server response builder";

        /// <summary>
        /// All three arguments are required; a null one throws ArgumentNullException before any
        /// field is set, so a built instance always has a formatter, rid and machine name.
        /// </summary>
        public DataServerTransportResponseBuilder(string dataServerRId, string dataServerMachineName, IDedicatedTransportFormatters formatter)
        {                       
            if(formatter == null)
            {
                throw new ArgumentNullException("formatter");
            }

            if(dataServerMachineName == null)
            {
                throw new ArgumentNullException("dataServerMachineName");
            }

            if(dataServerRId == null)
            {
                throw new ArgumentNullException("dataServerRId");
            }

            _formatter = formatter;

            _dataServerRid = dataServerRId;

            _dataServerMachineName = dataServerMachineName;
        }

        /// Main call interface to get transport data for Server resoonses
        public void GetTransportData(List<ItemPayload> batchItems, bool isResolveRequest, out MemoryStream result, out bool wasEncrypted)
        {
            result = null;
            MemoryStream containerStream = null;
            MemoryStream formattedStream = null;
            try
            {
                wasEncrypted = false;
                containerStream = new MemoryStream();
                BinaryWriter binaryWriter = new BinaryWriter(containerStream);
                ITransportContainer container = BuildContainer(batchItems, _dataServerRid, _dataServerMachineName, isResolveRequest);
                container.Write(binaryWriter);
                // Both flushes must happen before formatting so that every buffered byte of the
                // container is in containerStream when it is compressed.
                binaryWriter.Flush();
                containerStream.Flush();

                formattedStream = ApplyTransportFormat(containerStream, out wasEncrypted);

                result = formattedStream;

                containerStream.Close();
                containerStream = null;
                // Clearing formattedStream after handing it to result keeps the finally block from
                // closing the stream being returned; containerStream is cleared so it is not closed
                // twice.
                formattedStream = null;
            }
            catch (Exception ex)
            {
                LogError(ex);
                throw;
            }
            finally
            {
                if (containerStream != null)
                {
                    containerStream.Close();
                }

                if (formattedStream != null)
                {
                    formattedStream.Close();
                }
            }
        }

        /// <summary>
        /// Same sequence as the item overload, but for a sheet of cells tagged with guid; the
        /// caller owns the returned stream and reads its encryption state from wasEncrypted.
        /// </summary>
        public void GetTransportData(List<TelvidorCellItem> cells, string guid, out MemoryStream result, out bool wasEncrypted)
        {
            result = null;
            MemoryStream containerStream = null;            
            MemoryStream formattedStream = null;
            try
            {
                wasEncrypted = false;
                containerStream = new MemoryStream();
                BinaryWriter binaryWriter = new BinaryWriter(containerStream);
                ITransportContainer container = BuildContainer(cells, guid, _dataServerRid, _dataServerMachineName);
                container.Write(binaryWriter);
                binaryWriter.Flush();
                containerStream.Flush();

                formattedStream = ApplyTransportFormat(containerStream, out wasEncrypted);

                result = formattedStream;

                containerStream.Close();
                containerStream = null;
                formattedStream = null;
            }
            catch (Exception ex)
            {
                LogError(ex);
                throw;
            }
            finally
            {
                if (containerStream != null)
                {
                    containerStream.Close();
                }               

                if (formattedStream != null)
                {
                    formattedStream.Close();
                }
            }
        }

        /// Creates a Dedicated transport container with a batch response for a given set of items
        private static ITransportContainer BuildContainer(List<ItemPayload> response, string rid, string initiatingMachine, bool isResolveRequest)
        {
            // A null list throws here rather than later on response.Count.
            if(response == null)
            {
                throw new ArgumentNullException("response");
            }
   
            ITransportContainer container = new DedicatedTransportContainer(rid, initiatingMachine);
            if (!isResolveRequest)
            {
                container.TelvidorDataTypeFactory = new DedicatedFactory(DedicatedTransportDataType.DataPipeBatchResponse);
                container.DataType = DedicatedTransportDataType.DataPipeBatchResponse;

                DedicatedBatchResponse br = container.TelvidorDataTypeFactory.TelvidorType as  DedicatedBatchResponse;
                if (br != null)
                {
                    br.SourceRid = rid;
                    br.ItemCount = response.Count;
                    br.Items = response;
                }
            }
            else
            {
                container.TelvidorDataTypeFactory = new DedicatedFactory(DedicatedTransportDataType.DataPipeBatchResolveResponse);
                container.DataType = DedicatedTransportDataType.DataPipeBatchResolveResponse;
                DedicatedBatchResolveResponse brs = container.TelvidorDataTypeFactory.TelvidorType as DedicatedBatchResolveResponse;
                if (brs != null)
                {
                    brs.SourceRid = rid;
                    brs.ItemCount = response.Count;
                    brs.Items = response;
                }
            }

            return container;
        }

        /// <summary>
        /// Builds a DataPipeSheet container whose payload carries the cells, their count, the
        /// source rid, the caller's guid and an empty error message. As with the batch builder, an
        /// unexpected payload type leaves the container unfilled.
        /// </summary>
        private static ITransportContainer BuildContainer(List<TelvidorCellItem> cells, string guid, string rid, string initiatingMachine)
        {
            if (cells == null)
            {
                throw new ArgumentNullException("cells");
            }

            ITransportContainer container = new DedicatedTransportContainer(rid, initiatingMachine);
            container.TelvidorDataTypeFactory = new DedicatedFactory(DedicatedTransportDataType.DataPipeSheet);
            container.DataType = DedicatedTransportDataType.DataPipeSheet;
            DedicatedTransportSheet ts = container.TelvidorDataTypeFactory.TelvidorType as DedicatedTransportSheet;
            if (ts != null)
            {
                ts.CellCount = cells.Count;
                ts.Cells = cells;
                ts.SourceRid = rid;
                ts.ErrorMessage = string.Empty;
                ts.Guid = guid;
            }

            return container;
        }

        /// Applies transport compression and binary blob encryption (if enabled) 
        private MemoryStream ApplyTransportFormat(MemoryStream ms, out bool wasEncrypted)
        {
            wasEncrypted = false;
            MemoryStream compressed = _formatter.Compressor(ms);
            
            if (_formatter.IsSendingEncrypted())
            {
                wasEncrypted = true;
                compressed = _formatter.Encryptor(compressed);
            }


            return compressed;
        }

        private void LogError(Exception ex)
        {
            // Prefixes each trace entry with _errorSource so that failures from this builder can
            // be told apart in the trace output.
            Trace.TraceError("{0}:{1}", _errorSource, ex);
        }
    }
}
