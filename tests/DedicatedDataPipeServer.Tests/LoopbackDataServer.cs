using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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
        public readonly BlockingCollection<string> Events = new BlockingCollection<string>();

        public LoopbackDataServer()
        {
            // Subscriptions a client re-sends on connect are kept process-wide.
            DedicatedDataPipeClient.ClientSubscriptionCache.CurrentDataPipeSubscriptions.Clear();
            DedicatedPerformanceCounters.Initialize();
            Port = FreePort();
            var router = new ServerMessageRouter();
            Component = DedicatedDataPipeServerComponentFactory.BuildServerComponent(Port, TestFormatters.NewFormatters(), router, "data-server-rid", "data-server");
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

        /// <summary>Waits for the next event the host saw, at most thirty seconds.</summary>
        public string Next()
        {
            string item;
            return Events.TryTake(out item, 30000) ? item : "(nothing)";
        }

        public void Dispose()
        {
            Component.Stop();
            Component.Dispose();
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
    }
}
