using System.ServiceModel;
using DedicatedDataPipeCommunication.Common;

namespace DedicatedDataPipeCommunication
{
    /// <summary>
    /// The service a Dedicated Data Pipe client talks to. A session opens with Connect (the
    /// client's registration id, encrypted by the caller), carries packed transport containers in
    /// both directions and ends with Disconnect; the server answers through
    /// <see cref="IDedicatedDataPipeClientCallback"/>.
    /// </summary>
    [ServiceContract(Name = "DDsDpRm", SessionMode = SessionMode.Required, CallbackContract = typeof(IDedicatedDataPipeClientCallback))]
    public interface IDedicatedDataPipeService
    {
        [OperationContract]
        void Connect(string rid);

        /// <summary>
        /// One way: the server ends the session by dropping its channel, which a reply could not
        /// outrun.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Disconnect(string rid);

        /// <summary>
        /// A round trip that keeps the session alive and shows whether the channel still works.
        /// </summary>
        [OperationContract]
        void KeepAlive();

        [OperationContract(IsOneWay = true)]
        void PostCommand(byte[] data);

        [OperationContract(IsOneWay = true)]
        void PostCommandEncrypted(byte[] data);
    }
}
