/*
 * WCF callback contract whose one-way Trace call sends a message without waiting for a reply.
 */
using System.ServiceModel;


namespace Daltemex.Diagnostics
{
    public interface ITraceListenerCallback
    {
        [OperationContract(IsOneWay = true)]
        void Trace(string message);
    }
}
