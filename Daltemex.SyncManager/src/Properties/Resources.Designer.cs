namespace Daltemex.SyncManager.Properties
{
    /// <summary>The module's texts (Resources.resx), read in the UI culture.</summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Daltemex.SyncManager.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string DataServerPathValidationNoWritePermission
        {
            get { return ResourceManager.GetString("DataServerPathValidationNoWritePermission", Culture); }
        }

        internal static string DataServerPathValidationPathIsNotFolder
        {
            get { return ResourceManager.GetString("DataServerPathValidationPathIsNotFolder", Culture); }
        }

        internal static string DataServerPathValidationPathIsSystemFolder
        {
            get { return ResourceManager.GetString("DataServerPathValidationPathIsSystemFolder", Culture); }
        }

        internal static string ErrorAccessingClipboard
        {
            get { return ResourceManager.GetString("ErrorAccessingClipboard", Culture); }
        }

        internal static string InvalidApiKeyEmpty
        {
            get { return ResourceManager.GetString("InvalidApiKeyEmpty", Culture); }
        }

        internal static string InvalidApiKeyError
        {
            get { return ResourceManager.GetString("InvalidApiKeyError", Culture); }
        }

        internal static string InvalidDataServerPath
        {
            get { return ResourceManager.GetString("InvalidDataServerPath", Culture); }
        }

        internal static string InvalidDataServerPathEmpty
        {
            get { return ResourceManager.GetString("InvalidDataServerPathEmpty", Culture); }
        }

        internal static string InvalidPathRootFolderSelected
        {
            get { return ResourceManager.GetString("InvalidPathRootFolderSelected", Culture); }
        }

        internal static string InvalidPathString
        {
            get { return ResourceManager.GetString("InvalidPathString", Culture); }
        }

        internal static string InvalidPathStringEmpty
        {
            get { return ResourceManager.GetString("InvalidPathStringEmpty", Culture); }
        }

        internal static string InvalidPathSystemFolderSelected
        {
            get { return ResourceManager.GetString("InvalidPathSystemFolderSelected", Culture); }
        }

        internal static string InvalidTaskNameDuplicate
        {
            get { return ResourceManager.GetString("InvalidTaskNameDuplicate", Culture); }
        }

        internal static string InvalidTaskNameEmpty
        {
            get { return ResourceManager.GetString("InvalidTaskNameEmpty", Culture); }
        }

        internal static string LocalLogNotAvailable
        {
            get { return ResourceManager.GetString("LocalLogNotAvailable", Culture); }
        }

        internal static string PreparingToConnect
        {
            get { return ResourceManager.GetString("PreparingToConnect", Culture); }
        }

        internal static string SelectAFolder
        {
            get { return ResourceManager.GetString("SelectAFolder", Culture); }
        }

        internal static string SyncManagerInitializationError
        {
            get { return ResourceManager.GetString("SyncManagerInitializationError", Culture); }
        }

        internal static string SyncManagerModuleDescription
        {
            get { return ResourceManager.GetString("SyncManagerModuleDescription", Culture); }
        }

        internal static string SyncManagerName
        {
            get { return ResourceManager.GetString("SyncManagerName", Culture); }
        }

        internal static string SyncManagerNotConnected
        {
            get { return ResourceManager.GetString("SyncManagerNotConnected", Culture); }
        }

        internal static string SyncManagerTabDescription
        {
            get { return ResourceManager.GetString("SyncManagerTabDescription", Culture); }
        }

        internal static string SyncManagerTabName
        {
            get { return ResourceManager.GetString("SyncManagerTabName", Culture); }
        }

        internal static string SyncServiceFolderNoLongerAccessible
        {
            get { return ResourceManager.GetString("SyncServiceFolderNoLongerAccessible", Culture); }
        }

        internal static string TaskPropertyDlgPathWarning
        {
            get { return ResourceManager.GetString("TaskPropertyDlgPathWarning", Culture); }
        }

        internal static string TaskPropertyDlgTitleAddTask
        {
            get { return ResourceManager.GetString("TaskPropertyDlgTitleAddTask", Culture); }
        }

        internal static string TaskPropertyDlgTitleEditTask
        {
            get { return ResourceManager.GetString("TaskPropertyDlgTitleEditTask", Culture); }
        }

        internal static string TaskSelectionDeleteConfirm
        {
            get { return ResourceManager.GetString("TaskSelectionDeleteConfirm", Culture); }
        }

        internal static string TaskType_DataServerToFileSystem
        {
            get { return ResourceManager.GetString("TaskType_DataServerToFileSystem", Culture); }
        }

        internal static string TaskType_FileSystemToDataServer
        {
            get { return ResourceManager.GetString("TaskType_FileSystemToDataServer", Culture); }
        }

        internal static string TaskType_InkFolderToDataServer
        {
            get { return ResourceManager.GetString("TaskType_InkFolderToDataServer", Culture); }
        }

        internal static string TaskType_InkToDataServer
        {
            get { return ResourceManager.GetString("TaskType_InkToDataServer", Culture); }
        }

        internal static string TaskType_TwoWaySync
        {
            get { return ResourceManager.GetString("TaskType_TwoWaySync", Culture); }
        }

        internal static string UnauthorizedInkResource
        {
            get { return ResourceManager.GetString("UnauthorizedInkResource", Culture); }
        }
    }
}
