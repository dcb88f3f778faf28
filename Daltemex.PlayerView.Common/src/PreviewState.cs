namespace Daltemex.PlayerView.Common
{
    /// <summary>
    /// Starts at 1, so the default value 0 is no named state.
    /// </summary>
    public enum PreviewState
    {
        PreviewPlayer = 1,
        Stopped,
        LogView,
        ProofOfPlay,
        PlayerMissingContent,
        ScriptLogView,
        ViewAssignedTasks,
        ViewPlayerLocalData,

        // The Player Manager's (040) names of the same states.
        Play = PreviewPlayer,
        Stop = Stopped,
        TransmissionLog = LogView,
        ProofOfPlayDetail = ProofOfPlay,
        MediaReport = PlayerMissingContent,
        ViewLocalData = ViewPlayerLocalData,

        // The Script Manager's (055) names, for its player views and its script engines' view: the grid alone (Data,
        // Clear, StoppedAll, Ready), the script log (Log, ScriptLog), the assigned tasks (Task, Tasks, EditAvailable)
        // and a previewed engine (Preview).
        Data = Stopped,
        Clear = Stopped,
        StoppedAll = Stopped,
        Ready = Stopped,
        Log = ScriptLogView,
        ScriptLog = ScriptLogView,
        Task = ViewAssignedTasks,
        Tasks = ViewAssignedTasks,
        EditAvailable = ViewAssignedTasks,
        Preview = PreviewPlayer
    }
}
