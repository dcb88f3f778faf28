/*
 * Fixed names for well-known tree folders and the default workspace, plus the metadata key that
 * records a folder's type. Being const, these values are copied into calling assemblies at compile
 * time, so a change needs those assemblies rebuilt.
 */
namespace Daltemex.Controls
{
    public static class KnownTreeItemsStrings
    {
        public const string DefaultWorkspaceName = "Workspace 1";

        public const string WorkspaceFolderName = "Workspaces";

        public const string NetworkFolderName = "NETWORK";

        public const string ComputersFolderName = "COMPUTERS";

        public const string GroupsFolderName = "GROUPS";

        public const string UsersFolderName = "USERS";

        public const string DomainFolderName = "[DOMAIN]";

        public const string ForestFolderName = "[FOREST]";

        public const string WorkgroupFolderName = "[WORKGROUP]";

        public const string FolderTypeMedataFieldName = "folderType";
    }
}
