namespace Daltemex.Script.RunRequests
{
    /// <summary>
    /// When a script task runs. The two generations of task managers name the same modes
    /// differently: a manual run request is queued as Simulation and the 031 engine's manual
    /// tasks as ManuallyRun, both taken as Manual; timed runs are requested as Timed and queued
    /// as Scheduled; the 031 engine's value watch (CommWatchOnTime) is ValueChanged.
    /// ScheduledPlatformTime, RunWithPresentation and UseLastRun run once when the task is
    /// given to the 031 engine; its manual and script-action requests (ManuallyRun, and the
    /// default mode) must run that way, so ScheduledPlatformTime is Manual too.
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
        ScheduledPlatformTime = Manual,
        RunWithPresentation = 4,
        UseLastRun = 5,
        deleted = 6
    }
}
