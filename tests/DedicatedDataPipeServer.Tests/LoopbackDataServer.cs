using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Daltemex.BackboneShared;
using DedicatedDataPipeCommon;
using DedicatedDataPipeServer;

namespace DedicatedDataPipe.Tests
{
    /// <summary>
    /// Does the data server's part (the data server is not in the suite): builds the Dedicated
    /// Data Pipe server with DedicatedDataPipeServerComponentFactory on a free port of this machine
    /// and wires the router's processors to the component the way a host would, recording what
    /// arrives.
    /// </summary>
    public sealed class LoopbackDataServer : IDisposable
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("0123456789abcdef0123456789abcdef");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("fedcba9876543210");

        public readonly BlockingCollection<string> Events = new BlockingCollection<string>();

        public LoopbackDataServer()
        {
            // Subscriptions a client re-sends on connect are kept process-wide.
            DedicatedDataPipeClient.ClientSubscriptionCache.CurrentDataPipeSubscriptions.Clear();
            DedicatedPerformanceCounters.Initialize();
            Port = FreePort();
            var router = new ServerMessageRouter();
            Component = DedicatedDataPipeServerComponentFactory.BuildServerComponent(Port, NewFormatters(), router, "data-server-rid", "data-server");
            router.SetConnectProcessor(cd => { Component.AddConnectedClient(cd); Events.Add("connect " + cd.ClientRid); });
            router.SetDisconnectProcessor(cd => { Component.RemoveConnectedClient(cd); Events.Add("disconnect " + cd.ClientRid); });
            router.SetSubscribeProcessor((requests, cd) =>
            {
                foreach (var request in requests) { Component.SubscriptionManager.AddSubscriberToSheetGuid(cd, request.Guid); }
                Events.Add("subscribe " + cd.ClientRid + " " + string.Join(",", requests.Select(r => r.Guid)));
            });
            router.SetUnsubscribeProcessor((guids, cd) =>
            {
                Component.SubscriptionManager.RemoveSubscriberFromSheetGuids(cd, guids);
                Events.Add("unsubscribe " + cd.ClientRid + " " + string.Join(",", guids));
            });
            router.SetSheetUpdateProcessor((guid, cells, cd) =>
            {
                Events.Add("sheet " + cd.ClientRid + " " + guid + " " + string.Join(",", cells.Select(c => c.Cell + "=" + c.Value)));
                Component.SendSheetUpdatesToSubscribers(cd.ClientRid, cells, guid);
            });
            Component.Start();
        }

        public int Port { get; private set; }

        public DedicatedDataPipeServerComponent Component { get; private set; }

        /// <summary>Waits for the next event the host saw, at most five seconds.</summary>
        public string Next()
        {
            string item;
            return Events.TryTake(out item, 5000) ? item : "(nothing)";
        }

        public void Dispose()
        {
            Component.Stop();
            Component.Dispose();
        }

        /// <summary>
        /// The formatters a host would inject: GZip compression and AES encryption of streams,
        /// AES plus Base64 for the registration id.
        /// </summary>
        public static IDedicatedTransportFormatters NewFormatters()
        {
            return new DedicatedTransportFormatters(true, true, Compress, s => Crypt(s, true), Decompress, s => Crypt(s, false))
            {
                IsSendingEncrypted = () => true,
                StringEncrypt = t => Convert.ToBase64String(Crypt(new MemoryStream(Encoding.UTF8.GetBytes(t)), true).ToArray()),
                StringDecrypt = t => Encoding.UTF8.GetString(Crypt(new MemoryStream(Convert.FromBase64String(t)), false).ToArray())
            };
        }

        public static List<TelvidorCellItem> Cells(params string[] cellAndValue)
        {
            return cellAndValue.Select(c => c.Split('=')).Select(p => new TelvidorCellItem { Cell = p[0], Value = p[1] }).ToList();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static MemoryStream Compress(MemoryStream s)
        {
            var result = new MemoryStream();
            using (var gzip = new GZipStream(result, CompressionMode.Compress, true)) { s.Position = 0; s.CopyTo(gzip); }
            return result;
        }

        private static MemoryStream Decompress(MemoryStream s)
        {
            var result = new MemoryStream();
            s.Position = 0;
            using (var gzip = new GZipStream(s, CompressionMode.Decompress, true)) { gzip.CopyTo(result); }
            return result;
        }

        private static MemoryStream Crypt(MemoryStream s, bool encrypt)
        {
            using (var aes = Aes.Create())
            {
                var transform = encrypt ? aes.CreateEncryptor(Key, IV) : aes.CreateDecryptor(Key, IV);
                byte[] input = s.ToArray();
                return new MemoryStream(transform.TransformFinalBlock(input, 0, input.Length));
            }
        }
    }
}
