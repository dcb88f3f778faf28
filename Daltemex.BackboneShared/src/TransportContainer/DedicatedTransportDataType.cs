/*
 * Tags what a dedicated transport message carries: a command, a sheet, a single subscribe, or a
 * batch variant. Each value is set explicitly.
 */
namespace Daltemex.BackboneShared.TransportContainer
{
    public enum DedicatedTransportDataType
    {
        DataPipeCommand = 0,
        DataPipeSheet = 1,
        DataPipeSubscribe = 2,
        DataPipeBatchResponse = 3,
        DataPipeBatchSubscribe = 4,
        DataPipeBatchUnsubscribe = 5,
        DataPipeBatchResolveResponse = 6,
        DataPipeBatchResolveSubscribe = 7
    }
}
