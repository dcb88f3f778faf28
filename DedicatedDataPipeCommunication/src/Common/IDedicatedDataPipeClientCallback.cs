using System.ServiceModel;

namespace DedicatedDataPipeCommunication.Common
{
    /// <summary>
    /// The callback contract: how the server pushes packed transport containers to a client.
    /// </summary>
    public interface IDedicatedDataPipeClientCallback
    {
        [OperationContract(IsOneWay = true)]
        void PostResponseCommand(byte[] data);

        [OperationContract(IsOneWay = true)]
        void PostResponseCommandEncrypted(byte[] data);
    }
}
