/*
 * Declares one-way operations the server invokes on a client: broadcasts arrive via
 * ServerToClientMessage, and request answers via ClientRequestCallback.
 */
namespace Daltemex.Moxie.NamedPipes
{
    using System.ServiceModel;

    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IIPCMessageServiceCallback
    {
        [OperationContract(IsOneWay = true)]
        void ServerToClientMessage(IPCMessageData message);

        [OperationContract(IsOneWay=true)]
        void ClientRequestCallback(IPCMessageData message);
    }
}
