/*
 * Exercises the named-pipe server's service contract without opening a pipe. Each test builds a
 * NamedPipesServer over a host and calls its service methods directly, inside an OperationContext
 * whose channel is a remoting proxy that forwards server callbacks to a real NamedPipesClient.
 * Client pairs that NamedPipesClient with its proxy and collects the messages it receives. It
 * signals an AutoResetEvent per message, so tests can wait for deliveries made off the test
 * thread. Setting a proxy's Dead flag makes later callbacks fail, which the broadcast test uses to
 * check that failing clients are dropped. The last test makes a RecordingContext current while the
 * request starts, so the worker's completion runs through it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using System.Threading;
using Daltemex.Moxie.NamedPipes;
using Xunit;

/// <summary>
/// WCF named pipes do not open under Mono, so these tests call the server's IIPCMessageService
/// side directly, inside an OperationContext whose channel is <see cref="FakeClientChannel"/>.
/// (Mono's OperationContext.GetCallbackChannel casts the context's channel to the callback
/// contract; .NET Framework returns null for a user-made context, so these tests are Mono-only.)
/// </summary>
public class NamedPipesServerTests
{
    /// <summary>A client's channel: passes server callbacks on to a NamedPipesClient, or fails like a dead client.</summary>
    private class FakeClientChannel : RealProxy, IRemotingTypeInfo
    {
        /// <summary>
        /// The client whose callback methods are run by reflection for each forwarded call.
        /// </summary>
        private readonly IIPCMessageServiceCallback _Client;
        /// <summary>
        /// When set, every later callback fails as if the client had disconnected; tests set it
        /// between broadcasts.
        /// </summary>
        public bool Dead;

        /// <summary>
        /// The proxy is typed as IContextChannel so that OperationContext accepts its transparent
        /// proxy; the callback contract is reached through CanCastTo.
        /// </summary>
        public FakeClientChannel(IIPCMessageServiceCallback client) : base(typeof(IContextChannel))
        {
            _Client = client;
        }

        /// <summary>
        /// Required by IRemotingTypeInfo; nothing in these tests reads it.
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// Lets the transparent proxy pass casts to the channel type and to the callback contract,
        /// which is what lets a cast of the context's channel to IIPCMessageServiceCallback
        /// succeed. Any other cast is refused.
        /// </summary>
        public bool CanCastTo(Type fromType, object o)
        {
            return fromType == typeof(IContextChannel) || fromType == typeof(IIPCMessageServiceCallback);
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            // Calls on members of any other interface, such as IContextChannel, get a null return
            // value and have no effect.
            if (call.MethodBase.DeclaringType != typeof(IIPCMessageServiceCallback))
            {
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
            // A ReturnMessage that carries an exception makes the proxy throw it at the caller, so
            // the server sees a CommunicationObjectAbortedException from the callback.
            if (Dead)
            {
                return new ReturnMessage(new CommunicationObjectAbortedException("client gone"), call);
            }
            // Runs the callback method on the NamedPipesClient with the server's arguments, so its
            // ServerMessageReceived event fires on the calling thread.
            call.MethodBase.Invoke(_Client, call.Args);
            return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
        }
    }

    private class Host : INamedPipesServerHost
    {
        public event EventHandler<EventArgs<IPCMessageData>> ClientRequestAdded;
        /// <summary>
        /// Managed thread id of the last thread that ran ProcessClientRequest; it is compared with
        /// the test thread's id.
        /// </summary>
        public int Thread;

        public IPCMessageData ProcessClientRequest(IPCMessageData message)
        {
            Thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
            // The answer keeps the request's key and prefixes its value: Key 7 with "counters"
            // gives Key 7 with "answer to counters".
            return new IPCMessageData { Key = message.Key, Value = "answer to " + message.Value };
        }
    }

    /// <summary>A NamedPipesClient whose ServerMessageReceived events are collected.</summary>
    private class Client
    {
        public readonly NamedPipesClient Pipes = new NamedPipesClient();
        public readonly FakeClientChannel Channel;
        /// <summary>
        /// Filled from whatever thread delivers the callback, hence the lock around Add.
        /// </summary>
        public readonly List<IPCMessageData> Received = new List<IPCMessageData>();
        /// <summary>
        /// Auto-reset: each Set releases one WaitOne, so a test that waits twice on the same client
        /// waits for two separate deliveries.
        /// </summary>
        public readonly AutoResetEvent Arrived = new AutoResetEvent(false);

        public Client()
        {
            Channel = new FakeClientChannel(Pipes);
            Pipes.ServerMessageReceived += (sender, e) => { lock (Received) Received.Add(e.Data); Arrived.Set(); };
        }

        public void Call(Action<IIPCMessageService> operation, IIPCMessageService server)
        {
            // The scope makes this context OperationContext.Current while the operation runs, so
            // this client's proxy is the context's channel. Disposing the scope restores the
            // previous context.
            using (new OperationContextScope(new OperationContext((IContextChannel)Channel.GetTransparentProxy())))
            {
                operation(server);
            }
        }
    }

    [Fact]
    public void PostedClientMessageRaisesClientMessageReceived()
    {
        using (var server = new NamedPipesServer(new Host(), null))
        {
            IPCMessageData received = null;
            // The test expects the event before PostMessageToServer returns, because received is
            // checked right after the call with no wait.
            server.ClientMessageReceived += (sender, e) => received = e.Data;

            var message = new IPCMessageData { Key = 4, Value = "status" };
            ((IIPCMessageService)server).PostMessageToServer(message);

            // The handler must get the very instance that was posted.
            Assert.Same(message, received);
        }
    }

    [Fact]
    public void ClientRequestIsAnsweredByHostOnBackgroundThread()
    {
        var host = new Host();
        using (var server = new NamedPipesServer(host, null))
        {
            var client = new Client();
            // The answer does not come back from this call; it arrives later through the client's
            // callback.
            client.Call(s => s.RequestInformationFromHost(new IPCMessageData { Key = 7, Value = "counters" }), server);

            // Waits at most ten seconds for the host's answer to be delivered to the client.
            Assert.True(client.Arrived.WaitOne(TimeSpan.FromSeconds(10)));
            Assert.Equal(7, client.Received[0].Key);
            Assert.Equal("answer to counters", client.Received[0].Value);
            // The host answered on a thread other than the test thread.
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, host.Thread);
        }
    }

    [Fact]
    public void BroadcastReachesRegisteredClientsAndDropsDeadOnes()
    {
        using (var server = new NamedPipesServer(new Host(), null))
        {
            Assert.False(server.HasConnectedClients);
            var first = new Client();
            var second = new Client();
            first.Call(s => s.RegisterForServerMessages(), server);
            second.Call(s => s.RegisterForServerMessages(), server);
            // Two RegisterForServerMessages calls turn HasConnectedClients from false to true.
            Assert.True(server.HasConnectedClients);

            // Both registered clients should receive this broadcast.
            server.SendMessageToClient(new IPCMessageData { Key = 1, Value = "hello" });
            Assert.True(first.Arrived.WaitOne(TimeSpan.FromSeconds(10)));
            Assert.True(second.Arrived.WaitOne(TimeSpan.FromSeconds(10)));
            Assert.Equal("hello", second.Received[0].Value);

            // From here on, the first client's callbacks throw, yet the next broadcast must still
            // reach the second client.
            first.Channel.Dead = true;
            server.SendMessageToClient(new IPCMessageData { Key = 2, Value = "again" });
            Assert.True(second.Arrived.WaitOne(TimeSpan.FromSeconds(10)));
            Assert.Equal("again", second.Received[1].Value);

            second.Channel.Dead = true;
            server.SendMessageToClient(new IPCMessageData { Key = 3, Value = "gone" });
            // This is checked right after the send without waiting, so the test expects failing
            // clients to be dropped by the time SendMessageToClient returns.
            Assert.False(server.HasConnectedClients);
            // The first client holds only the "hello" it received before it was marked dead.
            Assert.Single(first.Received);
        }
    }

    private class FailingHost : INamedPipesServerHost
    {
        public event EventHandler<EventArgs<IPCMessageData>> ClientRequestAdded;

        public IPCMessageData ProcessClientRequest(IPCMessageData message)
        {
            // Every request fails, so the test can see what happens to a host exception.
            throw new InvalidOperationException("host failed");
        }
    }

    /// <summary>Runs what the worker posts at its end, keeping what it throws.</summary>
    private class RecordingContext : SynchronizationContext
    {
        public readonly List<Exception> Thrown = new List<Exception>();
        /// <summary>
        /// Manual-reset, so it stays set once the first posted callback has finished.
        /// </summary>
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        public override void Post(SendOrPostCallback d, object state)
        {
            try
            {
                d(state);
            }
            catch (Exception ex)
            {
                // Locked because Post may be called from a worker thread.
                lock (Thrown) Thrown.Add(ex);
            }
            finally
            {
                Done.Set();
            }
        }
    }

    [Fact]
    public void HostRequestThatThrowsDoesNotThrowWhenTheWorkerCompletes()
    {
        // Kept so the test thread's context can be put back afterwards.
        var previous = SynchronizationContext.Current;
        var context = new RecordingContext();
        using (var server = new NamedPipesServer(new FailingHost(), null))
        {
            var client = new Client();
            // Made current only for the request, so it is the current context while the request
            // starts. The finally block restores the old one, even if Call throws.
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                client.Call(s => s.RequestInformationFromHost(new IPCMessageData { Key = 7, Value = "counters" }), server);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }

            // Waits for the posted callback to have run.
            Assert.True(context.Done.WaitOne(TimeSpan.FromSeconds(10)));
            // The host's exception must not escape the posted callback, and no answer may reach
            // the client.
            Assert.Empty(context.Thrown);
            Assert.Empty(client.Received);
        }
    }
}
