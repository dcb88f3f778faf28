namespace Daltemex.Sync.Manager.Shared
{
    /// <summary>
    /// The direction of a sync task: which side is copied to which. The Sync Manager's files name the directions in
    /// several ways (FSToDS, Capture ...); those names stand for the same values.
    /// </summary>
    public enum TaskType
    {
        none = 0,
        FileSystemToDataServer = 1,
        DataServerToFileSystem = 2,
        TwoWaySync = 3,
        InkToDataServer = 4,
        InkFolderToDataServer = 5,
        FileSystemToInk = 6,
        DataServerToInkFolder = 7,

        FSToDS = FileSystemToDataServer,
        Capture = FileSystemToDataServer,
        DSToFS = DataServerToFileSystem,
        DataServerTofileSystem = DataServerToFileSystem,
        FileSystem = DataServerToFileSystem,
        TwoWay = TwoWaySync,
        INKToDS = InkToDataServer,
        Gallery = InkToDataServer,
        INKFolderToDS = InkFolderToDataServer,
        Folder = InkFolderToDataServer
    }

    /// <summary>Whether the Sync Service runs a task (the number is what the service stores as the task's "Status").</summary>
    public enum SyncTaskStatusValue
    {
        Inactive = 0,
        Active = 1,

        Disabled = Inactive,
        Enabled = Active
    }

    /// <summary>How the last runs of an active task went, as its log records tell.</summary>
    public enum SyncTaskRunningStatusValue
    {
        Normal,
        Warnings,
        Errors
    }

    /// <summary>The status the Sync Manager asked the service for, until the service reports the task's own.</summary>
    public enum ClientSyncTaskStatusValue
    {
        None,
        Active,
        Inactive
    }

    /// <summary>The commands the Sync Manager sends to a Sync Service (their numbers are the commands' data types).</summary>
    public enum SyncDSRoutedCommand
    {
        ActivateCommand = 1,
        DeactivateCommand = 2,
        DeleteCommand = 3
    }
}
