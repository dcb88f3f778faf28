/*
 * Runs two pipe clients against the loopback data server. Each Start yields a connect event, the
 * reader subscribes to sheet-1, the writer posts a cell to sheet-1, and the host forwards it to
 * the reader's update callback. Host events are read in order with Next, so each assertion also
 * waits for its step to land before the next request is sent.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Daltemex.BackboneShared;
using Daltemex.BackboneShared.TransportContainer;
using DedicatedDataPipe.Tests;
using Xunit;

// The client's subscription cache is process-wide: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DedicatedDataPipeClient.Tests
{
    public class DedicatedDataPipeClientTests
    {
        [Fact]
        public void Connects_subscribes_receives_another_clients_cell_update_and_disconnects()
        {
            using (var host = new LoopbackDataServer())
            {
                var updates = new BlockingCollection<string>();
                // The callback turns the first changed cell into "guid cell=value", so the
                // writer's B2=42 on sheet-1 shows up as "sheet-1 B2=42".
                var reader = new DedicatedDataPipeClientComponentFactory().GetClientComponent("127.0.0.1", host.Port, 1, "reader",
                    (guid, cells) => updates.Add(guid + " " + cells[0].Cell + "=" + cells[0].Value), TestFormatters.NewFormatters());
                var writer = new DedicatedDataPipeClientComponentFactory().GetClientComponent("127.0.0.1", host.Port, 1, "writer",
                    (guid, cells) => updates.Add("writer got " + guid), TestFormatters.NewFormatters());
                reader.Start();
                Assert.Equal("connect reader", host.Next());
                // Waits up to thirty seconds for the client's own IsConnected before the writer is
                // started.
                Assert.True(SpinWait.SpinUntil(() => reader.IsConnected, 30000));
                writer.Start();
                Assert.Equal("connect writer", host.Next());
                // A subscription made while the writer connects would be re-sent by the writer too.
                Assert.True(SpinWait.SpinUntil(() => writer.IsConnected, 30000));

                reader.RequestBatchSubscribe(new List<IDedicatedSubscribeRequest> { new DedicatedSubscribeRequest { Guid = "sheet-1", RequestRid = "reader" } });
                Assert.Equal("subscribe reader sheet-1", host.Next());
                // The host records the post as "sheet writer sheet-1 B2=42" and sends the cells on
                // to sheet-1's subscribers, here the reader alone.
                writer.RequestPostSheetUpdates(null, null, LoopbackDataServer.Cells("B2=42"), "sheet-1", false, null);
                Assert.Equal("sheet writer sheet-1 B2=42", host.Next());

                string update;
                Assert.True(updates.TryTake(out update, 30000));
                Assert.Equal("sheet-1 B2=42", update);
                // The reader is closed first, which is why its disconnect event is expected first.
                reader.Close();
                writer.Close();
                Assert.Equal("disconnect reader", host.Next());
                Assert.Equal("disconnect writer", host.Next());
            }
        }
    }
}
