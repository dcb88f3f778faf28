namespace Daltemex.Common.Diagnostics
{
    /// <summary>
    /// Event-log categories of the script engine's task manager, written as EventLogArea
    /// values (the numbers follow the script engine's EventLogArea names).
    /// </summary>
    public enum InfostarEventLogCategories
    {
        ScriptTaskManagerScriptExecutionLogManagement = 124
    }
}
