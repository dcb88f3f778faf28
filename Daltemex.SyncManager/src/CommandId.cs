/*
 * Declares the named commands, covering clipboard actions, task activation, folder browsing,
 * history control, log copying and connection testing.
 */
namespace Daltemex.SyncManager
{
    public enum CommandId
    {
        Add,
        Cut,
        Copy,
        Paste,
        Activate,
        Deactivate,
        Delete,
        BrowseDataFolder,
        BrowseFileFolder,
        Properties,
        StartLastActionHistory,
        StopLastActionHistory,
        ClearLocalHistoryList,
        NetworkAccessInfo,
        CopyLog,
        SaveTaskDefinition,
        TestInkConnection
    }
}
