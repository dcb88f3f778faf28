/*
 * Unit tests for the pipe's shared parts. The message handler is one object serving as queue,
 * prioritized queue and pump; the tests check that waiting messages come out by priority and that
 * a Stop that times out followed by Start does not leave two pumps delivering at once. The
 * formatter tests pack a transport container and unpack it, and check that with both flags off
 * packing passes the stream through. The command sender test checks that requests go out by their
 * encryption flag and only for channels the predicate accepts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Daltemex.BackboneShared;
using Daltemex.BackboneShared.TransportContainer;
using DedicatedDataPipe.Tests;
using DedicatedDataPipeCommunication;
using Xunit;

namespace DedicatedDataPipeCommon.Tests
{
    public class MessageHandlerTests
    {
        [Fact]
        public void The_pump_delivers_waiting_messages_highest_priority_first()
        {
            var handler = new MessageHandler<string>();
            // The same handler is seen through each interface, so messages queued through one are
            // published by the pump side.
            IPrioritizedMessageQueue<string> queue = handler;
            IMessagePump<string> pump = handler;
            var delivered = new List<string>();
            var done = new CountdownEvent(5);
            // All five are queued before Start, so the pump finds them waiting and has to pick by
            // priority rather than by arrival.
            queue.Enqueue(MessagePriority.Low, "low");
            queue.Enqueue(MessagePriority.Immediate, "immediate");
            ((IMessageQueue<string>)handler).Enqueue("normal");
            queue.Enqueue(MessagePriority.Background, "background");
            queue.Enqueue(MessagePriority.High, "high");

            // The countdown reaches zero once all five messages are delivered; the subscription is
            // disposed only after Stop.
            using (pump.MessageReceived.Subscribe(m => { delivered.Add(m); done.Signal(); }))
            {
                pump.Start();
                Assert.True(done.Wait(30000));
                pump.Stop();
            }

            Assert.Equal(new[] { "immediate", "high", "normal", "low", "background" }, delivered);
        }

        [Fact]
        public void A_restart_while_a_subscriber_is_still_busy_leaves_one_pump_publishing()
        {
            var handler = new MessageHandler<string>();
            IMessageQueue<string> queue = handler;
            IMessagePump<string> pump = handler;
            var slowStarted = new ManualResetEventSlim();
            var slowRelease = new ManualResetEventSlim();
            var firstStarted = new ManualResetEventSlim();
            var done = new CountdownEvent(3);
            // busy counts subscriber calls in progress; any moment with more than one means two
            // pumps are publishing together, which sets overlapped.
            var busy = 0;
            var overlapped = false;

            using (pump.MessageReceived.Subscribe(m =>
            {
                if (Interlocked.Increment(ref busy) > 1) overlapped = true;
                // slow blocks until released, holding the first pump inside the subscriber through
                // the Stop and Start below.
                if (m == "slow") { slowStarted.Set(); slowRelease.Wait(30000); }
                else { if (m == "first") firstStarted.Set(); Thread.Sleep(300); }
                Interlocked.Decrement(ref busy);
                done.Signal();
            }))
            {
                pump.Start();
                queue.Enqueue("slow");
                Assert.True(slowStarted.Wait(30000));
                // Stop gives up waiting after one second while the subscriber still runs.
                pump.Stop();
                // Start runs while the old pump is still blocked in slow; the test expects this
                // not to yield a second publisher.
                pump.Start();
                slowRelease.Set();
                // Gives the released slow call time to finish before new messages arrive.
                Thread.Sleep(200);
                queue.Enqueue("first");
                Assert.True(firstStarted.Wait(30000));
                // second is queued while first is still sleeping in the subscriber, so a leftover
                // pump taking it would raise busy to two.
                queue.Enqueue("second");
                // Three signals: slow, first and second.
                Assert.True(done.Wait(30000));
                pump.Stop();
            }

            Assert.False(overlapped);
        }
    }

    public class DedicatedTransportFormattersTests
    {
        [Fact]
        public void A_packed_transport_container_unpacks_to_the_same_container()
        {
            var formatters = TestFormatters.NewFormatters();
            // A sheet container with one cell B2=42, written raw to a MemoryStream through
            // BinaryWriter.
            var container = new DedicatedTransportContainer(DedicatedTransportDataType.DataPipeSheet, "rid-1", "machine");
            var sheet = (DedicatedTransportSheet)container.TelvidorDataTypeFactory.TelvidorType;
            sheet.Guid = "sheet-guid";
            sheet.Cells = new List<TelvidorCellItem> { new TelvidorCellItem { Cell = "B2", Value = "42" } };
            sheet.CellCount = 1;
            var raw = new MemoryStream();
            container.Write(new BinaryWriter(raw));

            // Both flags are set in these formatters; the unpack side decrypts before it
            // decompresses, the reverse of the packing order.
            MemoryStream packed = formatters.TransportPackerFunc(raw);
            MemoryStream unpacked = formatters.Decompressor(formatters.Decryptor(packed));
            // Decompress leaves its result positioned at the end, so it is rewound before the
            // container is read back.
            unpacked.Position = 0;
            var received = new DedicatedTransportContainer(new BinaryReader(unpacked));

            // The packed bytes must differ from the raw ones, showing the packer did transform the
            // stream.
            Assert.NotEqual(raw.ToArray(), packed.ToArray());
            Assert.Equal("rid-1", received.SourceRid);
            var receivedSheet = (DedicatedTransportSheet)received.TelvidorDataTypeFactory.TelvidorType;
            Assert.Equal("sheet-guid", receivedSheet.Guid);
            Assert.Equal("42", Assert.Single(receivedSheet.Cells).Value);
        }

        [Fact]
        public void With_both_flags_off_the_packer_passes_the_stream_through()
        {
            var formatters = new DedicatedTransportFormatters(false, false, TestFormatters.Compress, s => TestFormatters.Crypt(s, true), TestFormatters.Decompress, s => TestFormatters.Crypt(s, false));
            var raw = new MemoryStream(new byte[] { 1, 2, 3 });

            // With both flags false the packer returns the very stream it was given, not a copy.
            Assert.Same(raw, formatters.TransportPackerFunc(raw));
        }
    }

    public class NonBlockingCommandSenderTests
    {
        private sealed class RecordingService : IDedicatedDataPipeService
        {
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// Two signals are expected, one per request aimed at open; the request for closed must
            /// add none.
            /// </summary>
            public readonly CountdownEvent Posted = new CountdownEvent(2);
            public void Connect(string rid) { }
            public void Disconnect(string rid) { }
            public void KeepAlive() { }
            /// <summary>
            /// Calls is locked since posts may arrive off the test thread while the test reads the
            /// list later.
            /// </summary>
            public void PostCommand(byte[] data) { lock (Calls) { Calls.Add("clear:" + data.Length); } Posted.Signal(); }
            public void PostCommandEncrypted(byte[] data) { lock (Calls) { Calls.Add("encrypted:" + data.Length); } Posted.Signal(); }
        }

        [Fact]
        public void Requests_are_posted_by_their_encryption_flag_only_over_verified_channels()
        {
            var open = new RecordingService();
            var closed = new RecordingService();
            // The predicate accepts only the open channel, so the request for closed is to be
            // dropped.
            var sender = new NonBlockingCommandSender<RecordingService>("test", channel => channel == open);

            // Flag true routes to PostCommandEncrypted and false to PostCommand; the payload
            // lengths 3, 2 and 1 tell the requests apart in Calls.
            sender.Enqueue(new DataPipeClientRequest<RecordingService>(open, new MemoryStream(new byte[3]), true));
            sender.Enqueue(new DataPipeClientRequest<RecordingService>(open, new MemoryStream(new byte[2]), false));
            sender.Enqueue(new DataPipeClientRequest<RecordingService>(closed, new MemoryStream(new byte[1]), false));

            Assert.True(open.Posted.Wait(30000));
            // A short pause lets a wrongly sent request for closed show up before Calls is
            // checked.
            Thread.Sleep(100);
            // Posting order is not fixed, so Calls is sorted ordinally, where clear:2 sorts before
            // encrypted:3.
            Assert.Equal(new[] { "clear:2", "encrypted:3" }, open.Calls.OrderBy(c => c, StringComparer.Ordinal));
            Assert.Empty(closed.Calls);
        }
    }
}
