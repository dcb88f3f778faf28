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
        ViewPlayerLocalData
    }
}
