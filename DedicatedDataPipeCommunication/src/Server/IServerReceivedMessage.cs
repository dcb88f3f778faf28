using System;

namespace DedicatedDataPipeCommunication.Server
{
    /// <summary>
    /// Raised for every message a client sends: its session opening and closing and its data.
    /// </summary>
    public interface IServerReceivedMessage
    {
        event EventHandler<ServerReceivedDataEventArgs> ReceivedData;
    }
}
