/*
 * End-to-end tests of the data pipe server hosted by the loopback data server. The first connects
 * a factory-built client, subscribes it to sheet-1, pushes updates for sheet-1 and sheet-2 from
 * the server side and expects only the sheet-1 update, then unsubscribes and disconnects. The
 * second drives the low-level comm client by hand, posts an unreadable encrypted command followed
 * by a valid packed subscribe, and expects the subscribe event next with the session still open
 * for the disconnect.
 */
using System.Collections.Concurrent;
using System.IO;
using DedicatedDataPipeCommunication;
using DedicatedDataPipeCommunication.Client;
using System.Collections.Generic;
using System.Threading;
using Daltemex.BackboneShared;
using Daltemex.BackboneShared.TransportContainer;
using DedicatedDataPipe.Tests;
using DedicatedDataPipeClient;
using Xunit;

// The client's subscription cache is process-wide: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DedicatedDataPipeServer.Tests
{
    public class DedicatedDataPipeServerTests
    {
        [Fact]
        public void Hosts_a_client_pushes_sheet_updates_to_subscribers_and_sees_the_disconnect()
        {
            using (var host = new LoopbackDataServer())
            {
                var updates = new BlockingCollection<string>();
                // The callback records the first cell as "guid cell=value".
                var client = new DedicatedDataPipeClientComponentFactory().GetClientComponent("127.0.0.1", host.Port, 1, "client-rid",
                    (guid, cells) => updates.Add(guid + " " + cells[0].Cell + "=" + cells[0].Value), TestFormatters.NewFormatters());
                client.Start();
                Assert.Equal("connect client-rid", host.Next());
                // Subscriptions made before the connect completes are also re-sent by it.
                Assert.True(SpinWait.SpinUntil(() => client.IsConnected, 30000));

                client.RequestBatchSubscribe(new List<IDedicatedSubscribeRequest> { new DedicatedSubscribeRequest { Guid = "sheet-1", RequestRid = "client-rid" } });
                Assert.Equal("subscribe client-rid sheet-1", host.Next());
                // The server side pushes to sheet-1's subscribers, naming data-server-rid as the
                // source; this client is the one subscriber.
                host.Component.SendSheetUpdatesToSubscribers("data-server-rid", LoopbackDataServer.Cells("C4=17"), "sheet-1");
                // No one subscribes to sheet-2, so this update must not reach the callback; the
                // empty 200 ms take at the end checks that.
                host.Component.SendSheetUpdatesToSubscribers("data-server-rid", LoopbackDataServer.Cells("A1=other"), "sheet-2");

                string update;
                Assert.True(updates.TryTake(out update, 30000));
                Assert.Equal("sheet-1 C4=17", update);
                // After this unsubscribe and the close below, no further update is expected.
                client.RequestBatchUnsubscribe(new[] { "sheet-1" });
                Assert.Equal("unsubscribe client-rid sheet-1", host.Next());
                client.Close();
                Assert.Equal("disconnect client-rid", host.Next());
                Assert.False(updates.TryTake(out update, 200));
            }
        }

        [Fact]
        public void A_malformed_message_is_dropped_and_the_session_goes_on()
        {
            using (var host = new LoopbackDataServer())
            {
                var formatters = TestFormatters.NewFormatters();
                // The comm client is set up by hand in this order: build the proxy with the client
                // as its context, hand the proxy to UpdateRequester, then Open.
                var client = new DedicatedDataPipeCommClient("127.0.0.1", host.Port, 1);
                IDedicatedDataPipeService proxy;
                DataPipeWCFClientFactory.BuildDedicatedNetTcpDataPipeClient(new ClientConfigurationOptions { PortNumber = host.Port, ServerListeningAddress = "127.0.0.1", ServiceName = "DDsDpRm", Context = client }, out proxy);
                client.UpdateRequester(proxy);
                client.Open();
                // The registration id goes out through StringEncrypt; the host's event shows the
                // plain id raw.
                client.Connect(formatters.StringEncrypt("raw"));
                Assert.Equal("connect raw", host.Next());

                // Five bytes that are not a packed container; the host must drop them without an
                // event and without ending the session.
                client.PostCommandEncrypted(new MemoryStream(new byte[] { 1, 2, 3, 4, 5 }));
                // A batch subscribe for sheet-7 built by the client router and packed with the
                // same formatters, so it is a well-formed message.
                var subscribe = new ClientMessageRouter().GetBatchSubscribeRaw(new List<IDedicatedSubscribeRequest> { new DedicatedSubscribeRequest { Guid = "sheet-7" } }, "raw", "machine", false);
                client.PostCommandEncrypted(formatters.TransportPackerFunc(subscribe));

                // The next event being this subscribe shows the malformed post left no event of
                // its own.
                Assert.Equal("subscribe raw sheet-7", host.Next());
                client.Disconnect();
                Assert.Equal("disconnect raw", host.Next());
            }
        }
    }
}
