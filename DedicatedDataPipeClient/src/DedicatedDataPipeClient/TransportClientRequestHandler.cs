/*
 * Turns client requests into encrypted commands sent to the server. Every send follows the same
 * pipeline: the router serializes the request into a raw stream stamped with the registration id
 * and initiating machine, the compressor runs, the encryptor runs on the compressed result, and
 * the output goes to PostCommandEncrypted on the comm client supplied with that call. A single
 * lock covers all three request kinds, so messages from this handler are formed and posted one at
 * a time in the order the calls take the lock. Resolve requests reuse the subscribe path with a
 * flag set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Daltemex.BackboneShared;
using Daltemex.BackboneShared.TransportContainer;
using DedicatedDataPipeCommunication.Client;

namespace DedicatedDataPipeClient
{
    internal class TransportClientRequestHandler
    {
        private const bool EncryptCells = true;
        private readonly Func<MemoryStream, MemoryStream> _compressor;
        private readonly Func<MemoryStream, MemoryStream> _encryptor;
        private readonly string _rid;
        private readonly string _initiatingMachine;

        /// <summary>
        /// This handler owns its router and uses it only to serialize outbound messages.
        /// </summary>
        private readonly ClientMessageRouter _router = new ClientMessageRouter();

        // We need a lock so that we can track message forming order per session.
        private readonly object _lock = new object();

        /// <summary>
        /// The compressor and encryptor are applied in that order on every send; the rid and
        /// machine are fixed for the handler's lifetime.
        /// </summary>
        internal TransportClientRequestHandler(Func<MemoryStream, MemoryStream> compressor,
                                               Func<MemoryStream, MemoryStream> encryptor,
                                               string rid,
                                               string initiatingMachine)
        {
            _compressor = compressor;
            _encryptor = encryptor;
            _rid = rid;
            _initiatingMachine = initiatingMachine;
        }

        public void SendBatchSubscribe(DedicatedDataPipeCommClient commClient, List<IDedicatedSubscribeRequest> subs)
        {
            SendBatchSubscribeInternal(commClient, subs, false);
        }

        /// <summary>
        /// Differs from SendBatchSubscribe only by the flag passed to the router.
        /// </summary>
        public void SendBatchResolve(DedicatedDataPipeCommClient commClient, List<IDedicatedSubscribeRequest> subs)
        {
            SendBatchSubscribeInternal(commClient, subs, true);
        }

        public void SendBatchUnsubscribe(DedicatedDataPipeCommClient commClient, string[] sheetGuids)
        {
            SendBatchUnsubscribeInternal(commClient, sheetGuids);
        }

        public void SendCellUpdates(DedicatedDataPipeCommClient commClient, List<TelvidorCellItem> cells, string guid, bool isRange, string range)
        {
            SendCellUpdatesInternal(commClient, cells, guid, isRange, range);
        }

        private void SendBatchSubscribeInternal(DedicatedDataPipeCommClient commClient, List<IDedicatedSubscribeRequest> subs, bool isResolveRequest)
        {
            // The post is inside the lock too, so a later send cannot reach the comm client before
            // an earlier one has been handed off.
            lock (_lock)
            {
                MemoryStream stream = _router.GetBatchSubscribeRaw(subs, _rid, _initiatingMachine, isResolveRequest);
                // Compression comes before encryption; the receive side reverses this, decrypting
                // first and then decompressing.
                MemoryStream memoryStreamCompressed = _compressor(stream);
                MemoryStream memoryStreamEncrypted = _encryptor(memoryStreamCompressed);

                commClient.PostCommandEncrypted(memoryStreamEncrypted);
            }
        }

        private void SendBatchUnsubscribeInternal(DedicatedDataPipeCommClient commClient, string[] sheetGuids)
        {
            lock (_lock)
            {
                MemoryStream stream = _router.GetBatchUnsubscribeRaw(sheetGuids, _rid, _initiatingMachine);
                MemoryStream memoryStreamCompressed = _compressor(stream);
                MemoryStream memoryStreamEncrypted = _encryptor(memoryStreamCompressed);

                commClient.PostCommandEncrypted(memoryStreamEncrypted);
            }
        }

        private void SendCellUpdatesInternal(DedicatedDataPipeCommClient commClient, List<TelvidorCellItem> cells, string guid, bool isRange, string range)
        {
            lock (_lock)
            {
                // The guid identifies the sheet the cells belong to.
                MemoryStream stream = _router.GetSheetRaw(cells, guid, _rid, _initiatingMachine);
                MemoryStream memoryStreamCompressed = _compressor(stream);
                MemoryStream memoryStreamEncrypted = _encryptor(memoryStreamCompressed);

                commClient.PostCommandEncrypted(memoryStreamEncrypted);
            }
        }
    }
}
