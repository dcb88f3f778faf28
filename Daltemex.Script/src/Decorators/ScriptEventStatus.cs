namespace Daltemex.Script.Decorators
{
    /// <summary>The state of a script task in the engine, kept in the task item's metadata.</summary>
    public enum ScriptEventStatus
    {
        Unknown = 0,
        Loading,
        Idle,
        Inactive,
        Queued,
        Running,
        Executing,
        Missing,
        ShutDown
    }
}
