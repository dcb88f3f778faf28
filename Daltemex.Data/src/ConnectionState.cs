using System;

namespace Daltemex.Data
{
    /// <summary>
    /// The steps of a connection to a data server; a connection ready for work has all of
    /// Connecting, Connected, Pairing, Paired and Initializing. Disconnected is none of them.
    /// </summary>
    [Flags]
    public enum ConnectionState
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Pairing = 4,
        Paired = 8,
        Initializing = 16,
        // The Studio's names of the same steps: the data server took the client (paired), and the tree it
        // loads while initializing carries the permissions.
        Authenticated = Paired,
        SecurityLoaded = Initializing,
        // The system, player and script managers' (010, 040, 055) names of a connection whose tree is loaded: logged in and
        // initialized.
        LoggedIn = Initializing,
        Initialized = Initializing,
        // The steps of queued saves and loads a connection tells (017 follows them); this library saves and loads at
        // once and tells none of them.
        Queuing = 32,
        Saving = 64,
        QueueRead = 128,
        SavingComplete = 256,
        Loading = 512,
        LoadingComplete = 1024
    }

    public class StateEventArgs : EventArgs
    {
        public StateEventArgs(ConnectionState stateChange)
        {
            StateChange = stateChange;
        }

        /// <summary>The state the connection is in now.</summary>
        public ConnectionState StateChange { get; private set; }
    }

    /// <summary>The result of a request answered later, with the caller's user state.</summary>
    public partial class OperationResultEventArgs<T> : EventArgs
    {
        public OperationResultEventArgs(T result, Exception error, object userState)
        {
            Result = result;
            Error = error;
            UserState = userState;
        }

        public T Result { get; private set; }

        public Exception Error { get; private set; }

        public object UserState { get; private set; }
    }
}
