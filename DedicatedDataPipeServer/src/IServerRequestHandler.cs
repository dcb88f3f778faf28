/*
 * Contract for a handler that is started, stopped and fed received server messages.
 */
using DedicatedDataPipeCommunication.Server;

namespace DedicatedDataPipeServer
{
    public interface IServerRequestHandler
    {
        void StartHandler();

        void StopHandler();

        void EnqueueMessage(ServerReceivedDataEventArgs rawDataArgs);
    }
}
