using System.ServiceModel;

namespace Daltemex.Diagnostics
{
    /// <summary>
    /// Contract hosted by WcfTraceListener: a client subscribes its callback channel to receive
    /// every trace line, and unsubscribes to stop.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ITraceListenerCallback))]
    public interface ITraceListenerService
    {
        [OperationContract]
        bool Subscribe();

        [OperationContract]
        bool Unsubscribe();
    }
}
