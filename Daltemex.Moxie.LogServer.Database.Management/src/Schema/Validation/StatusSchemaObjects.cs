/*
 * Names the tables, views and stored procedures expected in a status schema, in two variants.
 * StatusSchemaVersion.DaltemexLog610StatusRtm gets the _610 table and procedure lists, and any
 * other version gets the larger ones. GetObjectList selects by object type and version and returns
 * the stored array itself, so callers share one instance per list. Views and the empty function
 * list are the same for every version.
 */
namespace Daltemex.Moxie.LogServer.Database.Management.Schema.Validation
{
    internal static class StatusSchemaObjects
    {
        /// <summary>
        /// Five tables; the same as _TableNames without ContentLogStatusArchive.
        /// </summary>
        private static string[] _TableNames_610 = new string[]{"Version", "ClientLoggingAgentComputer", "ContentLogStatus", "ContainerStatus", "RequestedContentLogStatus"};
        /// <summary>
        /// 33 procedures, identical in order to the first 33 entries of _SpNames.
        /// </summary>
        private static string[] _SpNames_610 = new string[]{"p_AddContainerStatus", "p_AddContainerStatuses", "p_AddContentLogStatus", "p_AddContentLogStatuses", "p_AddRequestedContentLogStatus", "p_AddRequestedContentLogStatuses", "p_DeleteContainerStatus", "p_DeleteContainerStatuses", "p_DeleteContentLogStatus", "p_DeleteContentLogStatuses", "p_DeleteRequestedContentLogStatus", "p_DeleteRequestedContentLogStatuses", "p_GetClientLoggingAgentComputerId", "p_GetContainerStatusForComputer", "p_GetContentLogStatusForComputer", "p_GetRequestedContentLogStatusForComputer", "p_GetSchemaName", "p_GetVersion", "p_ResetContainerStatusSentToClient", "p_ResetContentLogStatusSentToClient", "p_SetVersion", "p_UpdateContainerStatus", "p_UpdateContentLogStatus", "p_UpdateContentLogStatuses", "p_VersionExists", "p_DeleteSentContainerStatus", "p_DeleteSentContentLogStatusLogFileCorrupt", "p_DeleteSentContentLogStatusWrittenToPermanentStorage", "p_DeleteSentRequestedContentLogStatus", "p_ResetSentContainerStatus", "p_ResetSentContentLogStatusLogFileCorrupt", "p_ResetSentContentLogStatusWrittenToPermanentStorage", "p_ResetSentRequestedContentLogStatus"};
        /// <summary>
        /// Six tables, adding ContentLogStatusArchive to the DaltemexLog610StatusRtm list.
        /// </summary>
        private static string[] _TableNames = new string[]{"Version", "ClientLoggingAgentComputer", "ContentLogStatus", "ContainerStatus", "RequestedContentLogStatus", "ContentLogStatusArchive"};
        private static string[] _ViewNames = new string[]{"v_Version"};
        /// <summary>
        /// 36 procedures: the DaltemexLog610StatusRtm list followed by three procedures for the
        /// archive table.
        /// </summary>
        private static string[] _SpNames = new string[]{"p_AddContainerStatus", "p_AddContainerStatuses", "p_AddContentLogStatus", "p_AddContentLogStatuses", "p_AddRequestedContentLogStatus", "p_AddRequestedContentLogStatuses", "p_DeleteContainerStatus", "p_DeleteContainerStatuses", "p_DeleteContentLogStatus", "p_DeleteContentLogStatuses", "p_DeleteRequestedContentLogStatus", "p_DeleteRequestedContentLogStatuses", "p_GetClientLoggingAgentComputerId", "p_GetContainerStatusForComputer", "p_GetContentLogStatusForComputer", "p_GetRequestedContentLogStatusForComputer", "p_GetSchemaName", "p_GetVersion", "p_ResetContainerStatusSentToClient", "p_ResetContentLogStatusSentToClient", "p_SetVersion", "p_UpdateContainerStatus", "p_UpdateContentLogStatus", "p_UpdateContentLogStatuses", "p_VersionExists", "p_DeleteSentContainerStatus", "p_DeleteSentContentLogStatusLogFileCorrupt", "p_DeleteSentContentLogStatusWrittenToPermanentStorage", "p_DeleteSentRequestedContentLogStatus", "p_ResetSentContainerStatus", "p_ResetSentContentLogStatusLogFileCorrupt", "p_ResetSentContentLogStatusWrittenToPermanentStorage", "p_ResetSentRequestedContentLogStatus", "p_GetContentLogStatusFromArchive", "p_PurgeContentLogStatusArchive", "p_Purge10000ContentLogStatusArchive"};
        /// <summary>
        /// Empty rather than null, so only an unhandled object type returns null.
        /// </summary>
        private static string[] _UdSFnNames = new string[0];

        /// <summary>
        /// Any SqlObjectType not handled in the switch yields null.
        /// </summary>
        public static string[] GetObjectList(SqlObjectType sqlObjectType, StatusSchemaVersion version)
        {
            switch (sqlObjectType)
            {
                case SqlObjectType.Table:
                    // Tables and stored procedures depend on the version: DaltemexLog610StatusRtm
                    // gets 5 tables and 33 procedures, and every other version gets 6 and 36.
                    if (version == StatusSchemaVersion.DaltemexLog610StatusRtm)
                    {
                        return _TableNames_610;
                    }
                    return _TableNames;
                case SqlObjectType.View:
                    return _ViewNames;
                case SqlObjectType.StoredProcedure:
                    if (version == StatusSchemaVersion.DaltemexLog610StatusRtm)
                    {
                        return _SpNames_610;
                    }
                    return _SpNames;
                case SqlObjectType.UserDefinedScalarFunctions:
                    return _UdSFnNames;
                default:
                    return null;
            }
        }
    }
}
