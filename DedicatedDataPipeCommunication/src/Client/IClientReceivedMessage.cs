using System;

namespace DedicatedDataPipeCommunication.Client
{
    /// <summary>
    /// Raised for every message the server pushes to this client.
    /// </summary>
    public interface IClientReceivedMessage
    {
        event EventHandler<ClientReceivedDataEventArgs> ReceivedData;
    }
}
