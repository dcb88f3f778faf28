namespace Daltemex.Script.RunRequests
{
    /// <summary>
    /// When a script task runs. The two generations of task managers name the same modes
    /// differently: a manual run request is queued as Simulation and the 031 engine's manual
    /// tasks as ManuallyRun, both taken as Manual; timed runs are requested as Timed and queued
    /// as Scheduled; the 031 engine's value watch (CommWatchOnTime) is ValueChanged.
    /// ScheduledPlatformTime, RunWithPresentation and UseLastRun run once when the task is
    /// given to the engine.
    /// </summary>
    public enum ScriptRunMode
    {
        Manual = 0,
        Simulation = Manual,
        ManuallyRun = Manual,
        Timed = 1,
        Scheduled = Timed,
        ValueChanged = 2,
        CommWatchOnTime = ValueChanged,
        Procedural = 3,
        ScheduledPlatformTime = 4,
        RunWithPresentation = 5,
        UseLastRun = 6,
        deleted = 7
    }
}
