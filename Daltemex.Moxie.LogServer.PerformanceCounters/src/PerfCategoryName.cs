/*
 * Names the six counter categories, and each member's text becomes its category name.
 */
namespace Daltemex.Moxie.LogServer.PerformanceCounters
{
    public enum PerfCategoryName
    {
        Logs,
        Containers,
        Database,
        LogProcessing,
        Status,
        StatusRequest,
    }
}
