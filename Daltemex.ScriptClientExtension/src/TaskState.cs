namespace Daltemex.ScriptClientExtension
{
    /// <summary>
    /// Whether a task is still waiting for its script data.
    /// </summary>
    public enum TaskState
    {
        WaitingForScriptXml,
        ScriptXmlReceived,
        // The name ScriptTaskItem gives a task whose script has come.
        TaskCanRun = ScriptXmlReceived
    }
}
