/*
 * Drives the cyleMex socket wrapper over loopback TCP, with one instance as server and another as
 * client. A test takes a port the OS reports as free, starts the server and connects the client by
 * retrying. It then checks received text, connect and disconnect events, session ids and the
 * connected flags. The events may be raised away from the test thread, so Probe records them under
 * a lock or with Interlocked. WaitFor polls a probe until a condition holds or 30 seconds pass.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Daltemex.CyleMex;
using Xunit;

public class CyleMexTests
{
    private static readonly TimeSpan Limit = TimeSpan.FromSeconds(30);

    /// <summary>Collects what one cyleMex instance raises.</summary>
    private class Probe
    {
        /// <summary>
        /// Received also serves as the lock for its own appends and reads, because OnReceive can
        /// fire while the test reads Text.
        /// </summary>
        public readonly StringBuilder Received = new StringBuilder();
        public int Connects, Disconnects;
        public ClientConnectEventArgs LastConnect;
        public int LastDisconnectId;
        public readonly System.Collections.Generic.List<int> DisconnectIds = new System.Collections.Generic.List<int>();

        public Probe(cyleMex mex)
        {
            mex.OnReceive += (s, e) => { lock (Received) Received.Append(e.Data); };
            mex.OnConnect += (s, e) => { LastConnect = e; Interlocked.Increment(ref Connects); };
            // DisconnectIds keeps every id, so a test can find one among several disconnects;
            // LastDisconnectId holds only the latest.
            mex.OnDisconnect += (s, e) => { LastDisconnectId = e.SocketID; lock (DisconnectIds) DisconnectIds.Add(e.SocketID); Interlocked.Increment(ref Disconnects); };
        }

        public string Text { get { lock (Received) return Received.ToString(); } }
    }

    private static void WaitFor(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            // Fails the test with "timed out" instead of hanging, and checks again every 20 ms.
            Assert.True(watch.Elapsed < Limit, "timed out");
            Thread.Sleep(20);
        }
    }

    private static int FreePort()
    {
        // Binding to port 0 lets the OS pick an unused port. The listener is stopped right away so
        // that cyleMex can bind the same number.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>Starts a server on 127.0.0.1 and connects a client to it (retrying until the listener is up).</summary>
    private static void Connect(cyleMex server, cyleMex client, int port)
    {
        server.ConnectServerSocket(port);
        var watch = Stopwatch.StartNew();
        // -1 marks a failed connect, which is expected while the server's listener is not yet
        // accepting. The loop retries every 50 ms for up to 30 seconds.
        while (client.ConnectClientSocket("127.0.0.1", port) == -1)
        {
            Assert.True(watch.Elapsed < Limit, "server did not listen");
            Thread.Sleep(50);
        }
    }

    [Fact]
    public void ServerAndClientExchangeText()
    {
        var server = new cyleMex();
        var client = new cyleMex();
        var atServer = new Probe(server);
        var atClient = new Probe(client);
        Connect(server, client, FreePort());
        try
        {
            // The server greets each new client with this fixed text, so it is the first thing the
            // client receives.
            WaitFor(() => atClient.Text == "Welcome to my server");
            Assert.True(atServer.LastConnect.Connected);
            Assert.True(client.IsConnected);

            // The non-ASCII letters check that multi-byte characters arrive unchanged.
            client.PutString("Grüße from client");
            WaitFor(() => atServer.Text == "Grüße from client");

            server.PutClientString("reply from server");
            // Probe appends every receive, so the client's text is now the greeting followed
            // directly by the reply.
            WaitFor(() => atClient.Text == "Welcome to my serverreply from server");
        }
        finally
        {
            server.DisconnectServer();
            client.DisconnectClientSocket(client, 0);
        }
    }

    [Fact]
    public void ReceivedReplacementCharacterBecomesDegreeSign()
    {
        var server = new cyleMex();
        var client = new cyleMex();
        var atServer = new Probe(server);
        var atClient = new Probe(client);
        Connect(server, client, FreePort());
        try
        {
            WaitFor(() => atClient.Text.Length > 0);
            // U+FFFD is the Unicode replacement character. The receiving side is expected to turn
            // it into a degree sign, giving "21°C".
            client.PutString("21\uFFFDC");
            WaitFor(() => atServer.Text == "21°C");
        }
        finally
        {
            server.DisconnectServer();
            client.DisconnectClientSocket(client, 0);
        }
    }

    [Fact]
    public void DisconnectRaisesEventsOnceAndClosesTheClient()
    {
        var server = new cyleMex();
        var client = new cyleMex();
        var atServer = new Probe(server);
        var atClient = new Probe(client);
        Connect(server, client, FreePort());
        WaitFor(() => atClient.Text.Length > 0);

        // DisconnectServer raises the event itself, with the session's id; the server's own read loop may
        // then report the closed socket once more, at a time of its own.
        int before = atServer.Disconnects;
        server.DisconnectServer();
        Assert.True(atServer.Disconnects > before);
        Assert.Contains(server.SessionID, atServer.DisconnectIds);
        Assert.False(server.IsServerConnected);
        WaitFor(() => atClient.Disconnects == 1);   // the client sees the server close
        // The pause lets any late report from the server's read loop arrive before seen is taken.
        // The next check then measures only the second DisconnectServer call.
        Thread.Sleep(200);

        int seen = atServer.Disconnects;
        // A second DisconnectServer on a server that is already closed must raise nothing.
        server.DisconnectServer();
        Assert.Equal(seen, atServer.Disconnects);

        // The client's count goes from 1 to 2. One event is for the server closing, and one is for
        // its own disconnect, which carries the client's SessionID. A repeated disconnect leaves
        // the count at 2.
        client.DisconnectClientSocket(client, 0);
        Assert.False(client.IsConnected);
        Assert.Equal(2, atClient.Disconnects);
        Assert.Equal(client.SessionID, atClient.LastDisconnectId);
        client.DisconnectClientSocket(client, 0);
        Assert.Equal(2, atClient.Disconnects);
    }

    [Fact]
    public void ConnectToClosedPortFails()
    {
        var client = new cyleMex();
        var atClient = new Probe(client);
        // Nothing listens on the port FreePort just released, so the connect returns -1.
        // LastConnect being set shows that OnConnect is raised on failure too, with Connected
        // false.
        Assert.Equal(-1, client.ConnectClientSocket("127.0.0.1", FreePort()));
        Assert.False(atClient.LastConnect.Connected);
        Assert.False(client.IsConnected);
    }

    [Fact]
    public void DisconnectServerStopsListening()
    {
        var server = new cyleMex();
        var client = new cyleMex();
        var atClient = new Probe(client);
        int port = FreePort();
        Connect(server, client, port);
        WaitFor(() => atClient.Text.Length > 0);
        // The client leaves first, and only then is the server shut down.
        client.DisconnectClientSocket(client, 0);
        server.DisconnectServer();

        // The listener is closed with the server, so the port takes no new client.
        var late = new cyleMex();
        Assert.Equal(-1, late.ConnectClientSocket("127.0.0.1", port));
    }

    [Fact]
    public void ServerReportsAClientThatClosesWithItsSessionId()
    {
        var server = new cyleMex();
        var client = new cyleMex();
        var atServer = new Probe(server);
        var atClient = new Probe(client);
        Connect(server, client, FreePort());
        try
        {
            WaitFor(() => atClient.Text.Length > 0);
            client.DisconnectClientSocket(client, 0);
            // The server's event for a peer that closed carries the server's own SessionID.
            WaitFor(() => atServer.Disconnects == 1);
            Assert.Equal(server.SessionID, atServer.LastDisconnectId);
        }
        finally
        {
            server.DisconnectServer();
        }
    }
}
