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
    /// The task dialogs and lists (043, 039) name Timed also Time, ValueChanged also Change, ValueChange
    /// and Value, a task that does not run by itself Off (Manual), and add the modes of player-manager
    /// tasks run by command (PlayerManager, also Player and CommandEvent; the Player Manager, 040, offers
    /// them as the Client tasks), of tasks run at start-up, of
    /// tasks run both on a value change and timed, of reporting and of file-import tasks.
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
        deleted = 6,
        Time = Timed,
        Change = ValueChanged,
        ValueChange = ValueChanged,
        Value = ValueChanged,
        Off = Manual,
        PlayerManager = 7,
        Player = PlayerManager,
        CommandEvent = PlayerManager,
        Client = PlayerManager,
        OnStartup = 8,
        ValueChangeAndTimed = 9,
        Reporting = 10,
        FileImport = 11
    }
}
