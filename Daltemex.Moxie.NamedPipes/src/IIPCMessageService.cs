/*
 * Declares the duplex WCF operations clients call on the server; required sessions let the server
 * capture each caller's callback channel.
 */
namespace Daltemex.Moxie.NamedPipes
{
    using System.ServiceModel;

    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IIPCMessageServiceCallback))]
    public interface IIPCMessageService
    {
        [OperationContract]
        void RegisterForServerMessages();

        [OperationContract]
        void PostMessageToServer(IPCMessageData message);

        [OperationContract]
        void SendHeartBeatToServer();
        
        /// <summary>
        /// The answer arrives later through ClientRequestCallback, not as a return value.
        /// </summary>
        [OperationContract]
        void RequestInformationFromHost(IPCMessageData message);
    }
}
