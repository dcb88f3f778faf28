using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;

namespace Daltemex.CyleMex
{
    /// <summary>
    /// Component for text over TCP. One instance acts as a listening server (ConnectServerSocket)
    /// or as a client (ConnectClientSocket). Outgoing strings are UTF-8 and incoming bytes are
    /// decoded as UTF-8 chunk by chunk.
    /// </summary>
    public class cyleMex : System.ComponentModel.Component
    {
        // Set the event Boolean to nonsignaled, which causes threads to block
        public static ManualResetEvent allDone = new ManualResetEvent(false);
        private static ManualResetEvent sendDone =
            new ManualResetEvent(false);

        private Socket _Sock;
        private Socket _ConnectedClientSock;

        /// <summary>
        /// Class level variable used to allow the SocketID to
        /// act as a singleton (shared by all class objects)
        /// </summary>
        private static int _NextSocketID = 0;
        private static int _NumBytesToSend = 0;

        private const char unicodeDeg = '�';

        public delegate void Connect(object Sender, ClientConnectEventArgs e);
        /// <summary>
        /// Raised when an outbound connection is attempted
        /// </summary>
        public event Connect OnConnect;

        /// <summary>
        /// Delegate used to pass the Receive Data event to the application
        /// </summary>
        public delegate void Receive(object Sender, ClientReceiveEventArgs e);
        /// <summary>
        /// Raised when a Receive event occurs.
        /// </summary>
        public event Receive OnReceive;

        public delegate void Disconnect(object Sender, ClientDisconnectEventArgs e);
        /// <summary>
        /// Raised when a Disconnect event occurs.
        /// </summary>
        public event Disconnect OnDisconnect;

        private Queue _TransmitQueue = new Queue();
        private ReaderWriterLock _TransmitLock = new ReaderWriterLock();
        private ReaderWriterLock _ReceiveLock = new ReaderWriterLock();
        private int _ServerPort;
        private bool _IsConnected = false;
        private ManualResetEvent _StopEvent = new ManualResetEvent(false);
        private ManualResetEvent _StopServerEvent = new ManualResetEvent(false);
        private bool _IsServerConnected = false;
        private AutoResetEvent _DataReady = new AutoResetEvent(false);
        private bool _ClientIsConnected = false;
        private Socket _ListenerSock;

        /// <summary>
        /// Property used to see if the client and server are connected
        /// </summary>
        public bool IsConnected
        {
            // Reflects only the outbound client socket, not sockets accepted by the server.
            get { return (_Sock != null && _Sock.Connected); }
        }

        /// <summary>
        /// Unique ID public property passed through the connect event
        /// </summary>
        private int _SessionID;
        public int SessionID
        {
            get { return _SessionID; }
        }

        public bool IsServerConnected
        {
            get { return _IsServerConnected; }
        }

        // Class constructors
        public cyleMex()
        {
            // The counter is static and shared by every instance. The first instance gets 1, the
            // second 2, and so on.
            _NextSocketID++;
            _SessionID = _NextSocketID;
        }

        ~cyleMex()
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public void DisconnectServer()
        {
            ClientDisconnectEventArgs DisconnectArgs = null;

            if (_IsServerConnected)
            {
                // Flags are cleared first so a repeated call skips the whole block.
                _IsServerConnected = false;
                _IsConnected = false;

                // Client SocketID being used as the connection Handle too
                DisconnectArgs = new ClientDisconnectEventArgs(this._SessionID);
                // Handlers run before the sockets are shut down, so they can still see them open.
                if (OnDisconnect != null)
                    OnDisconnect(this, DisconnectArgs);

                try { _StopServerEvent.Set(); }
                catch { }

                try
                {
                    if (_ListenerSock != null)
                        _ListenerSock.Close();
                }
                catch { }

                try
                {
                    if (_Sock != null)
                    {
                        // Shutdown can throw on a socket that is not connected. The shared catch
                        // then skips closing _ConnectedClientSock.
                        _Sock.Shutdown(SocketShutdown.Both);
                        _Sock.Close();
                    }

                    if (_ConnectedClientSock != null)
                    {
                        _ConnectedClientSock.Shutdown(SocketShutdown.Both);
                        _ConnectedClientSock.Close();
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Shuts down and closes the client socket and raises the disconnect event
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="Handle"></param>
        public void DisconnectClientSocket(object Sender, int Handle)
        {
            ClientDisconnectEventArgs DisconnectArgs = null;

            _ClientIsConnected = false;

            try
            {
                if (_Sock != null)
                {
                    _Sock.Shutdown(SocketShutdown.Both);
                    _Sock.Close();
                }
            }
            catch { }

            if (_IsConnected)
            {
                _IsConnected = false;

                // Client SocketID being used as the connection Handle too
                DisconnectArgs = new ClientDisconnectEventArgs(this._SessionID);
                if (OnDisconnect != null)
                    OnDisconnect(this, DisconnectArgs);
                // Raised only when a connection was marked open, so a second call raises no second
                // event.
                try { _StopEvent.Set(); }
                catch { }
            }
            // Reset afterwards so threads started by a later ConnectClientSocket do not see a
            // stale stop signal and exit at once.
            try { _StopEvent.Reset(); }
            catch { }
            try { _DataReady.Reset(); }
            catch { }
        }

        public void PutString(string Data)
        {
            _Sock.SendBufferSize = 65000;
            // Sends directly and asynchronously, without the transmit lock or queue.
            Send(_Sock, Data);
        }

        public void PutClientString(string Data)
        {
            // The writer lock serializes this synchronous send with the send thread draining the
            // transmit queue.
            _TransmitLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                try
                {
                    if (_ConnectedClientSock == null)
                        return;

                    // Sets the send buffer to 4096 bytes on every call. On PutString it is 65000
                    // bytes.
                    _ConnectedClientSock.SendBufferSize = 4096;
                    byte[] bytData = System.Text.Encoding.UTF8.GetBytes(Data);

                    int ByteCount = bytData.Length;
                    Console.WriteLine("ByteCount: " + ByteCount.ToString());

                    // Turns off Nagle batching so small messages go out without delay.
                    _ConnectedClientSock.NoDelay = true;

                    //Send the data and get the Failure code
                    System.Net.Sockets.SocketError Error;
                    int dataSent = _ConnectedClientSock.Send(bytData, 0, bytData.Length,
                                    System.Net.Sockets.SocketFlags.None, out Error);
                    ProcessSocketErrorCode(Error);
                }
                catch (Exception Ex)
                {
                    Console.WriteLine("PutString Exception: " + Ex.Message);
                }
            }
            finally
            {
                _TransmitLock.ReleaseWriterLock();
            }

            // Signal the SendThread that there is data ready
            _DataReady.Set();
        }

        private void ConnectSocketThread()
        {
            IPHostEntry ipHostInfo = Dns.GetHostEntry(Dns.GetHostName());
            IPAddress ipAddress = IPAddress.Any;
            IPEndPoint localEndPoint = new IPEndPoint(ipAddress, _ServerPort);
            Socket listener = new Socket(AddressFamily.InterNetwork,SocketType.Stream, ProtocolType.Tcp);
            _ListenerSock = listener;

            try
            {
                // Bind and listen on the socket and port
                listener.Bind(localEndPoint);
                // Up to 100 connections may wait in the backlog before being accepted.
                listener.Listen(100);

                while (true)
                {
                    // Set the event to nonsignaled state.
                    allDone.Reset();
                    // Start an asynchronous socket to listen for connections. 
                    Console.WriteLine("Waiting for a connection...");
                    // Only one accept is pending at a time. The loop posts the next one after
                    // AcceptCallback signals allDone.
                    listener.BeginAccept(new System.AsyncCallback(AcceptCallback), listener);
                    // Wait until a connection is made before continuing. 
                    allDone.WaitOne();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        private void RunConnectSocketThread()
        {
            Thread ConnectThread = new Thread(new ThreadStart(ConnectSocketThread));
            ConnectThread.IsBackground = true;
            ConnectThread.Start();
        }

        /// <summary>
        /// Same body as ConnectSocketThread. It accepts any number of clients in turn.
        /// </summary>
        private void ConnectSocketSingleClientThread()
        {
            IPHostEntry ipHostInfo = Dns.GetHostEntry(Dns.GetHostName());
            IPAddress ipAddress = IPAddress.Any;
            IPEndPoint localEndPoint = new IPEndPoint(ipAddress, _ServerPort);
            Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _ListenerSock = listener;

            try
            {
                // Bind and listen on the socket and port
                listener.Bind(localEndPoint);
                listener.Listen(100);

                while (true)
                {
                    // Set the event to nonsignaled state.
                    allDone.Reset();
                    // Start an asynchronous socket to listen for connections. 
                    Console.WriteLine("Waiting for a connection...");
                    listener.BeginAccept(new System.AsyncCallback(AcceptCallback), listener);
                    // Wait until a connection is made before continuing. 
                    allDone.WaitOne();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        private void RunConnectSocketSingleClientThread()
        {
            Thread ConnectThread = new Thread(new ThreadStart(ConnectSocketSingleClientThread));
            ConnectThread.IsBackground = true;
            ConnectThread.Start();
        }

        public void ConnectServerSockerAllowSingleClientConnection(int Port)
        {
            // Already connected, no need to reconnect so exit
            if (_IsServerConnected)
                return;

            _ServerPort = Port;
            RunConnectSocketSingleClientThread();
            // Set right after the thread starts, before Bind runs. A bind failure is only written
            // to the console and the flag stays true.
            _IsServerConnected = true;
        }

        /// <summary>
        /// Service side entry point used to accept client connection
        /// </summary>
        /// <param name="Port"></param>
        public void ConnectServerSocket(int Port)
        {
            // Already connected, no need to reconnect so exit
            if (_IsServerConnected)
                return;

            _ServerPort = Port;
            RunConnectSocketThread();
            // A second call while the flag is set does nothing, even with a different port.
            _IsServerConnected = true;
        }

        public void AcceptCallback(IAsyncResult ar)
        {
            _ClientIsConnected = true;
            // Signal the main thread to continue.
            allDone.Set();

            // Get the socket that handles the client request.
            Socket listener = (Socket)ar.AsyncState;
            Socket handler;
            try
            {
                handler = listener.EndAccept(ar);
            }
            catch (ObjectDisposedException) { return; }
            catch (SocketException) { return; }
            // Holds only the most recently accepted client. PutClientString and DisconnectServer
            // act on that one socket.
            _ConnectedClientSock = handler;

            // Create the state object.
            TelvidorSocketState state = new TelvidorSocketState(handler);
            // Bumps the shared counter without changing _SessionID. SendDisconnect reports
            // _SessionID, so its ID does not move with accepts.
            _NextSocketID++;
            state.ClientHandle = handler.Handle.ToString();
            state.ClientIP = handler.RemoteEndPoint.ToString();
            Console.WriteLine("state.ClientIP: {0}", state.ClientIP);

            if (OnConnect != null)
            {
                // Signal that we are connected to the client 
                ClientConnectEventArgs Args = new ClientConnectEventArgs(handler.Handle.ToInt32(), true, handler);
                OnConnect(this, Args);
            }

            // Start conversation with the client
            SocketError Error;
            // The greeting is sent before any read is posted. AsyncSendData starts the read loop
            // only after this send completes.
            string sendResponce = "Welcome to my server";
            byte[] byteResponce = Encoding.ASCII.GetBytes(sendResponce);
            handler.BeginSend(byteResponce, 0, byteResponce.Length, SocketFlags.None,
                new System.AsyncCallback(AsyncSendData), state);
        }

        private void AsyncSendData(IAsyncResult iar)
        {
            // Retrieve the state object and the handler socket
            // from the asynchronous state object.
            SocketError Error;
            TelvidorSocketState state = (TelvidorSocketState)iar.AsyncState;
            Socket handler = state.TelvidorSocket;

            int bytesSent = handler.EndSend(iar);

            // The receive is posted only after EndSend, so reading for this client depends on the
            // greeting send succeeding.
            handler.BeginReceive(state.Buffer, 0, TelvidorSocketState.BUFFER_IN_SIZE, SocketFlags.None, out Error,
                new System.AsyncCallback(AsyncReadServerCallback), state);
            ProcessSocketErrorCode(Error);
        }

        private void AsyncReadServerCallback(IAsyncResult IAResult)
        {
            ClientReceiveEventArgs Args = null;
            TelvidorSocketState TelvidorSS = (TelvidorSocketState)IAResult.AsyncState;
            Socket TelvidorSock = TelvidorSS.TelvidorSocket;

            try
            {
                // Returning without EndReceive ends the read chain for this socket.
                if (TelvidorSock == null || TelvidorSock.Connected == false)
                {
                    return;
                }
                SocketError Error;
                int bytesRead = TelvidorSock.EndReceive(IAResult, out Error);
                ProcessSocketErrorCode(Error);
                // On the server side a zero-byte read means the peer closed the connection and
                // is reported as a disconnect.
                if (bytesRead > 0)
                {
                    string sData = System.Text.Encoding.UTF8.GetString(TelvidorSS.Buffer, 0, bytesRead);
                    // Service degree conversion issue
                    sData = CleanUpDegrees(sData);
                    if (OnReceive != null)
                    {
                        // Signal receive event with string name
                        Args = new ClientReceiveEventArgs(this._SessionID, sData);
                        OnReceive(this, Args);

                        // Wait for more data
                        TelvidorSock.BeginReceive(TelvidorSS.Buffer, 0, TelvidorSocketState.BUFFER_IN_SIZE, SocketFlags.None, out Error,
                            new System.AsyncCallback(AsyncReadServerCallback), TelvidorSS);
                        ProcessSocketErrorCode(Error);
                    }
                }
                else
                {
                    // The peer closed the connection
                    TelvidorSock.Close();
                    ProcessSocketErrorCode(SocketError.Disconnecting);
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("cyleMex AsyncReadServerCallback: " + e.Message);
                System.Console.WriteLine("AsyncReadServerCallback: Exception");
                System.Console.WriteLine("Source: " + e.Source);
                System.Console.WriteLine("Stack Trace: " + e.StackTrace);
                throw;
            }
            return;
        }

        private string CleanUpDegrees(string s)
        {
            // Convert double-record degree to single
            if (s.IndexOf('�') < 0)
                return s;

            // Every occurrence is replaced with a degree sign. Text without the character is
            // returned unchanged.
            return s.Replace('�', '°');
        }

        /// <summary>
        /// Public client used by the AFC to connect to the
        /// CCDService server to exchange data.
        /// </summary>
        /// <param name="Host">Server/Service Name of the app</param>
        /// <param name="Port">Port used to open and connect</param>
        public int ConnectClientSocket(string Host, int Port)
        {
            // Initialize the handle to -1
            try
            {
                int socketHandle = -1;
                ClientConnectEventArgs ConnectArgs = null;

                IPHostEntry hostInfo = null;

                if (hostInfo == null)
                {
                    _Sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    try
                    {
                        _Sock.Connect(Host, Port);
                    }
                    catch
                    {
                        // Signal that the connection to the server failed
                        ConnectArgs = new ClientConnectEventArgs(_NextSocketID, false, _Sock);
                        if (OnConnect != null)
                            OnConnect(this, ConnectArgs);
                        socketHandle = -1;
                        return socketHandle;
                    }

                    // A successful connect takes a fresh ID. An instance built as ID 1 gets 2 here
                    // if nothing else has bumped the counter.
                    _NextSocketID++;
                    _SessionID = _NextSocketID;

                    // Signal that we are connected to the server
                    ConnectArgs = new ClientConnectEventArgs(_Sock.Handle.ToInt32(), true, _Sock);
                    if (OnConnect != null)
                        OnConnect(this, ConnectArgs);

                    // Set the return Handle for the caller
                    try
                    {
                        socketHandle = _Sock.Handle.ToInt32();
                    }
                    catch { socketHandle = 1; }

                    // Queue the thread for the read process...
                    // this will setup the BeginRead loops to get data from server
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ReceiveThreadDataEntryPoint));
                    // Both loops wait on _StopEvent. DisconnectClientSocket sets it to end them.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(SendThreadDataEntryPoint));

                    _IsConnected = true;

                    return socketHandle;
                }

                socketHandle = -1;
                return socketHandle;
            }
            catch (System.Exception)
            {
                ClientConnectEventArgs ClientConnectArgs = null;

                // Signal that the connection failed
                ClientConnectArgs = new ClientConnectEventArgs(-1, false, null);
                // Raised in the outer failure path, which returns -1 like the inner connect
                // failure.
                OnConnect(this, ClientConnectArgs);

                return -1;
            }
        }

        private void ReceiveThreadDataEntryPoint(object State)
        {
            try
            {
                while (true)
                {
                    WaitHandle[] WaitHandles = new WaitHandle[1];
                    WaitHandles[0] = _StopEvent;

                    if (_Sock != null && _Sock.Connected)
                    {
                        try
                        {
                            TelvidorSocketState TelvidorSS = new TelvidorSocketState(_Sock);
                            SocketError Error;
                            IAsyncResult IAResult =
                                _Sock.BeginReceive(TelvidorSS.Buffer, 0, TelvidorSocketState.BUFFER_IN_SIZE, SocketFlags.None,
                                                    out Error, new AsyncCallback(AsyncReadCallback), TelvidorSS);
                            ProcessSocketErrorCode(Error);

                            // WaitAny waits for the User Stoppage signal
                            int WaitStatus = WaitHandle.WaitAny(WaitHandles);
                            if (WaitStatus == 0)
                            {
                                // Stop event
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch { }
        }

        private void AsyncReadCallback(IAsyncResult IAResult)
        {
            ClientReceiveEventArgs Args = null;
            TelvidorSocketState TelvidorSS = (TelvidorSocketState)IAResult.AsyncState;
            Socket TelvidorSock = TelvidorSS.TelvidorSocket;

            try
            {
                if (TelvidorSock == null || TelvidorSock.Connected == false)
                {
                    return;
                }
                SocketError Error;
                int BytesReceived = TelvidorSock.EndReceive(IAResult, out Error);
                ProcessSocketErrorCode(Error);

                if (BytesReceived > 0)
                {
                    string sData = System.Text.Encoding.UTF8.GetString(TelvidorSS.Buffer, 0, BytesReceived);
                    // Service degree conversion issue
                    sData = CleanUpDegrees(sData);
                    // The next read is posted only inside this branch. With no OnReceive handler
                    // attached, the data is dropped and reading stops.
                    if (OnReceive != null)
                    {
                        // Signal receive event with string name
                        Args = new ClientReceiveEventArgs(_SessionID, sData);
                        OnReceive(this, Args);

                        // Wait for more data
                        TelvidorSock.BeginReceive(TelvidorSS.Buffer, 0,
                                            TelvidorSocketState.BUFFER_IN_SIZE, SocketFlags.None,
                                            out Error, new AsyncCallback(AsyncReadCallback),
                                            TelvidorSS);
                        ProcessSocketErrorCode(Error);
                    }
                }
                else
                {
                    // Zero bytes means the peer closed the connection, so it is reported through
                    // OnDisconnect.
                    ProcessSocketErrorCode(SocketError.Disconnecting);
                }
                return;
            }
            catch (Exception e)
            {
                Console.WriteLine("cyleMex AsyncReadCallback: " + e.Message);
                System.Console.WriteLine("AsyncReadCallback: Exception");
                System.Console.WriteLine("Source: " + e.Source);
                System.Console.WriteLine("Stack Trace: " + e.StackTrace);
                // Rethrow the exception to the caller
                throw;
            }
        }

        private void ProcessSocketErrorCode(SocketError Error)
        {
            // Every code other than Success raises OnDisconnect. ConnectionAborted takes the same
            // path as the default case.
            switch (Error)
            {
                case SocketError.ConnectionAborted:
                    SendDisconnect(Error);
                    break;
                case SocketError.Success:
                    break;
                default:
                    SendDisconnect(Error);
                    break;
            }
        }

        private void SendDisconnect(SocketError Error)
        {
            if (OnDisconnect != null)
            {
                // Uses _SessionID, the same ID DisconnectServer and DisconnectClientSocket
                // report.
                ClientDisconnectEventArgs ClientDisconnectArgs = new ClientDisconnectEventArgs(this._SessionID);
                OnDisconnect(this, ClientDisconnectArgs);
            }
        }

        private void SendToAllClients(TelvidorSocketState SocketState, string Data)
        {
        }

        private void RemoveClient(string Handle)
        {
        }

        private void Send(Socket client, String data)
        {
            // Convert the string data to byte data using UTF8 encoding.
            byte[] byteData = System.Text.Encoding.UTF8.GetBytes(data);
			SocketError Error;

            // Begin sending the data to the remote device.
			client.BeginSend(byteData, 0, byteData.Length, 0, out Error,
													new AsyncCallback(SendCallback), client);
			ProcessSocketErrorCode(Error);
        }

        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                Socket client = (Socket)ar.AsyncState;

                // Complete sending the data to the remote device.
                int bytesSent = client.EndSend(ar);
                // A signal raised between Send and this completion is cleared here. The send loop
                // only wakes again on a later Set.
                _DataReady.Reset();

                // Signal that all bytes have been sent.
                sendDone.Set();

                return;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        private void SendThreadDataEntryPoint(object State)
        {
            try
            {
                Queue SendQueue = new Queue();

                while (true)
                {
                    // WaitAny returns the lowest signalled index, so a stop wins over pending data
                    // when both are set.
                    WaitHandle[] WaitHandles = new WaitHandle[2];
                    WaitHandles[0] = _StopEvent;
                    WaitHandles[1] = _DataReady;

                    int WaitStatus = WaitHandle.WaitAny(WaitHandles);
                    if (WaitStatus == 0)
                    {
                        // Stop event
                        break;
                    }

                    if ((_Sock != null) && _Sock.Connected)
                    {
                        // remove the data from the queue and prepare for transmit (needs locking)
                        _TransmitLock.AcquireWriterLock(Timeout.Infinite);
                        try
                        {
                            try
                            {
                                // Empty the transmit queue
                                SendQueue.Clear();
                                // The queue is copied and cleared under the writer lock so
                                // producers never see a partly drained queue.
                                foreach (string S in _TransmitQueue)
                                {
                                    SendQueue.Enqueue(S);
                                }
                                _TransmitQueue.Clear();
                            }
                            catch
                            {
                            }
                        }
                        finally
                        {
                            _TransmitLock.ReleaseWriterLock();
                        }

                        // Send to server
                        TelvidorSocketState TelvidorSS = new TelvidorSocketState(_Sock);

                        // Queued strings are joined in order into one payload, so "A" then "B"
                        // goes out as "AB". The receiver sees no boundary between them. An empty
                        // queue sends an empty string.
                        string S_ToSend = string.Empty;
                        foreach (string S in SendQueue)
                        {
                            S_ToSend += S;
                        }
                        SendQueue.Clear();
                        Send(_Sock, S_ToSend);

                        // Loop quickly back up to wait for data to be ready
                        if (WaitHandle.WaitAny(WaitHandles) == 0)
                            break;
                        // The wait above consumes the auto-reset signal from the next
                        // PutClientString. Setting it again makes the WaitAny at the top of the
                        // loop return at once with index 1, so that data goes out on the next
                        // pass.
                        _DataReady.Set();
                    }
                }
            }
            catch
            {
            }
        }

        private void AsyncSendCallback(IAsyncResult IAResult)
        {
            TelvidorSocketState TelvidorSS = (TelvidorSocketState)IAResult.AsyncState;
            Socket TelvidorSock = TelvidorSS.TelvidorSocket;

            try
            {
                if (TelvidorSock == null || TelvidorSock.Connected == false) return;

                int BytesSent = TelvidorSock.EndSend(IAResult);
            }
            catch { }
        }
    }

    public class TelvidorSocketState
    {
        /// <summary>
        /// Each receive reads at most 64000 bytes. Each chunk is decoded on its own, so a
        /// multi-byte UTF-8 character split across two reads is not rejoined.
        /// </summary>
        public const int BUFFER_IN_SIZE = 64000;

        private Socket _TelvidorSocket;
        public Socket TelvidorSocket
        {
            get { return _TelvidorSocket; }
        }

        private byte[] _Buffer;
        public byte[] Buffer
        {
            get { return _Buffer; }
            set { _Buffer = value; }
        }

        private string _ClientHandle;
        public string ClientHandle
        {
            get { return _ClientHandle; }
            set { _ClientHandle = value; }
        }

        private string _ClientIP;
        public string ClientIP
        {
            get { return _ClientIP; }
            set { _ClientIP = value; }
        }

        // Constructor
        public TelvidorSocketState(Socket Sock)
        {
            _TelvidorSocket = Sock;
            // One buffer per state object, reused by every chained read on that socket. Data must
            // be copied out, as the decoded string is, before the next BeginReceive.
            _Buffer = new byte[BUFFER_IN_SIZE];
        }
    }

    public class ClientConnectEventArgs : System.EventArgs
    {
        /// <summary>
        /// Depending on the caller this holds a socket handle, the shared counter, or -1 when
        /// connecting failed.
        /// </summary>
        public int SocketID;
        public bool Connected;
        public Socket ConnectedSocket;

        public ClientConnectEventArgs(int SocketID, bool Connected, Socket ConnectedSocket)
        {
            this.SocketID = SocketID;
            this.Connected = Connected;
            this.ConnectedSocket = ConnectedSocket;
        }
    }

    public class ClientDisconnectEventArgs : System.EventArgs
    {
        public int SocketID;

        public ClientDisconnectEventArgs(int SocketID)
        {
            this.SocketID = SocketID;
        }
    }

    public class ClientReceiveEventArgs : System.EventArgs
    {
        private int _SocketID;
        public int SocketID
        {
            get { return _SocketID; }
            set { _SocketID = value; }
        }

        private string _Data;
        public string Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        private TransportObjectArgs _TransportObject;
        public TransportObjectArgs TransportObject
        {
            get { return _TransportObject; }
            set { _TransportObject = value; }
        }

        // Constructor(s)
        public ClientReceiveEventArgs(int SocketID, string Data)
        {
            _SocketID = SocketID;
            _Data = Data;
        }

        public ClientReceiveEventArgs(int SocketID, string Data, TransportObjectArgs TransportObject)
        {
            _SocketID = SocketID;
            _Data = Data;
            _TransportObject = TransportObject;
        }
    }

    public sealed class TransportObjectArgs
    {
        private string _ApplicationName;
        public string ApplicationName
        {
            get { return _ApplicationName; }
            set { _ApplicationName = value; }
        }

        private string _Version;
        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        private CommunicationCommands _Command;
        public CommunicationCommands Command
        {
            get { return _Command; }
            set { _Command = value; }
        }

        private string _Text;
        public string Text
        {
            get { return _Text; }
            set { _Text = value; }
        }

        // Constructor
        public TransportObjectArgs()
        {
            _ApplicationName = string.Empty;
            _Version = string.Empty;
            _Command = CommunicationCommands.Undefined;
            _Text = string.Empty;
        }
    }

    public enum CommunicationCommands
    {
        Undefined = 0,
        Open = 1,
        Exit = 2,
        Version = 3,
        LogEntry = 4,
        StatusBarConnections = 5,
        StatusBarUpdates = 6,
        StatusBarAccess = 7,
        Monitor1 = 8,
        Monitor2 = 9,
        HeartBeat = 10,
        TrayIcon = 11,
        ConnectionsFileUpdated = 12,
        OptionsFileUpdated = 13,
        RegistrationFailed = 14,
        DaysLeft = 15,
        KeyType = 16,
        RegisteredTo = 17,
        MachineCode = 18,
        ProgramDifficulty = 19
    }
}
