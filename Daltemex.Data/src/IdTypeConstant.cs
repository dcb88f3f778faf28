namespace Daltemex.IdType.IdTypeConstants
{
    /// <summary>
    /// The kinds of data-server folders a dynamic list gathers (BackboneConnection.GetDynamicList).
    /// A folder's kind is the number kept in its system metadata field "IdType"; the connection
    /// marks the folder of its own application with ApplicationId. The list kinds Applications,
    /// AllApplications and ApplicationStore (the script manager's, 055, list of the installed
    /// applications) take every application kind, AllPlayers every player.
    /// </summary>
    public enum IdTypeConstant
    {
        None = 0,
        ApplicationId = 1,
        Player = 2,
        AnImApplication = 3,
        ApplicationStore = 4,
        Applications = 100,
        AllApplications = 101,
        AllPlayers = 102
    }

    public static class IdTypeConstants
    {
        /// <summary>The dynamic list of all applications, as the script API keeps it.</summary>
        public const IdTypeConstant DynamicApplicationListConstant = IdTypeConstant.AllApplications;

        /// <summary>The name of the system metadata field holding a folder's IdType.</summary>
        public const string MetadataName = "IdType";

        /// <summary>True when a folder of the kind belongs in a dynamic list of the list kind.</summary>
        public static bool Matches(IdTypeConstant listKind, IdTypeConstant folderKind)
        {
            if (folderKind == IdTypeConstant.None)
            {
                return false;
            }
            switch (listKind)
            {
                case IdTypeConstant.Applications:
                case IdTypeConstant.AllApplications:
                case IdTypeConstant.ApplicationStore:
                    return folderKind == IdTypeConstant.ApplicationId || folderKind == IdTypeConstant.Player
                        || folderKind == IdTypeConstant.AnImApplication || folderKind == IdTypeConstant.ApplicationStore;
                case IdTypeConstant.AllPlayers:
                    return folderKind == IdTypeConstant.Player;
                default:
                    return folderKind == listKind;
            }
        }
    }
}
