/*
 * Event argument types that report a data pipe client's connection, reconnection status,
 * disconnection, log messages and received data. Each is a holder filled by its constructor. The
 * connect and disconnect arguments expose public fields, the log event fixes its text and type
 * once built, and the status and receive arguments offer settable properties.
 * DPClientReceiveEventArgs carries a batch of DataPipeDataStruct values, which DataPipeNotify
 * walks to route each value to the listeners of its cell.
 */
using System;
using System.Collections.Generic;

namespace Daltemex.Communication.DataPipe
{
    public class DPClientConnectEventArgs : EventArgs
    {
		public int SocketID;
		public bool Connected;

		public DPClientConnectEventArgs(int SocketID, bool Connected)
		{
			this.SocketID = SocketID;
			this.Connected = Connected;
		}
    }

    public class DPClientConnectionStatus : EventArgs
    {
        private bool _Connected;
        private int _ReconnectingIn;

        public bool Connected
        {
            get
            {
                return this._Connected;
            }
            set
            {
                this._Connected = value;
            }
        }

        public int ReconnectionIn
        {
            get
            {
                return this._ReconnectingIn;
            }
            set
            {
                this._ReconnectingIn = value;
            }
        }
        /// <summary>
        /// Both arguments are stored unvalidated, and ReconnectionIn simply exposes the stored
        /// ReconnectingIn value.
        /// </summary>
        public DPClientConnectionStatus(bool Connected, int ReconnectingIn)
        {
            this._Connected = Connected;
            this._ReconnectingIn = ReconnectingIn;
        }
    }

    public class DPClientDisconnectEventArgs : EventArgs
    {
        public int SocketID;
        public bool ConnectionRefused;

        public DPClientDisconnectEventArgs(int socketID, bool connectionRefused)
        {
            SocketID = socketID;
            ConnectionRefused = connectionRefused;
        }
    }

    public sealed class DPClientLogEvent : EventArgs
    {
        public string Log { get; private set; }
        public LogEventType LogType { get; private set; }
        /// <summary>
        /// Settable after construction, unlike Log and LogType. The constructor leaves it at false.
        /// </summary>
        public bool ShouldLogOnWindowsEventLog { get; set; }

        public DPClientLogEvent(string log, LogEventType type)
        {
            this.Log = log;
            this.LogType = type;
        }
    }

    public class DPClientReceiveEventArgs : EventArgs
    {
        private int _SocketID;
        private bool _LoadingInitialServerData;
        private List<DataPipeDataStruct> _ReceivedData;

        public int SocketID
        {
            get
            {
                return this._SocketID;
            }
            set
            {
                this._SocketID = value;
            }
        }

        public bool LoadingInitialServerData
        {
            get
            {
                return this._LoadingInitialServerData;
            }
            set
            {
                this._LoadingInitialServerData = value;
            }
        }

        public List<DataPipeDataStruct> ReceivedData
        {
            get
            {
                return this._ReceivedData;
            }
            set
            {
                this._ReceivedData = value;
            }
        }

        public DPClientReceiveEventArgs(int SocketID, List<DataPipeDataStruct> ReceivedData, bool loadingInitialServerData)
        {
            this._SocketID = SocketID;
            // The list is kept as passed, not copied, so a handler that alters it changes what
            // later handlers and the sender see.
            this._ReceivedData = ReceivedData;
            this.LoadingInitialServerData = loadingInitialServerData;
        }
    }
}
