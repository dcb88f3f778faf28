/*
 * Kinds of last-run timestamp a script log entry can record.
 */
namespace Daltemex.ScriptClientExtension
{
    public enum ScriptLogTimeType
    {
        LastRunStart,
        LastRunEnd,
        LastRunSucceed,
        LastRunFail
    }
}
