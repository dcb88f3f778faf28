/*
 * Contract for loading and saving execution logs as one string.
 */
namespace Daltemex.ScriptClientExtension
{
    public interface IScriptExecutionLogsStorage
    {
        string LoadExecutionLogsFromStorage();

        void SaveExecutionLogsToStorage(string savedExecutionLogs, bool force);
    }
}
