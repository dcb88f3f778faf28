/*
 * Names the tables, views, stored procedures and scalar functions expected in a log schema, with a
 * shorter procedure list for LogSchemaVersion.DaltemexLog610Rtm. GetObjectList picks the array by
 * object type and version and returns the stored field itself.
 */
namespace Daltemex.Moxie.LogServer.Database.Management.Schema.Validation
{
    internal static class LogSchemaObjects
    {
        /// <summary>
        /// The 19 table names, returned for every version.
        /// </summary>
        private static string[] _TableNames = new string[]{"MetaDataKey", "LogType", "LoggedUser", "Application", "DynamicValueSet", "ItemMetaDataSet", "Computer", "ApplicationMetaDataSet", "Version", "ApplicationMetaData", "ApplicationInstance", "DynamicColumn", "ItemMetaData", "DynamicValue", "ItemMetaDataSetItemMetaData", "ApplicationMetaDataSetApplicationMetaData", "Source", "DynamicValueSetDynamicValue", "Log"};
        /// <summary>
        /// The 13 view names, returned for every version.
        /// </summary>
        private static string[] _ViewNames = new string[]{"v_MetaDataKey", "v_Version", "v_ApplicationMetaData", "v_ItemMetaData", "v_DynamicColumn", "v_ApplicationMetaDataSet", "v_DynamicValue", "v_Source", "v_ItemMetaDataSet", "Information", "v_Log", "v_RecordCount", "v_DynamicValueSet"};
        /// <summary>
        /// The 37 procedure names, returned for every version other than DaltemexLog610Rtm.
        /// </summary>
        private static string[] _SpNames = new string[]{"p_GetSchemaName", "p_PrintError", "p_VersionExists", "p_GetMetaDataKeyID", "p_GetLogTypeID", "p_GetLoggedUserID", "p_GetComputerID", "p_GetApplicationID", "p_GetApplicationInstanceID2", "p_GetVersion", "p_GetApplicationMetaDataID2", "p_GetDynamicColumnID2", "p_GetItemMetaDataID2", "p_GetDynamicColumnDataType", "p_SetVersion", "p_GetItemMetaDataID", "p_GetDynamicValueID2", "p_GetDynamicColumnID", "p_GetApplicationMetaDataID", "p_GetSourceID2", "p_GetApplicationInstanceID", "p_InsertApplicationMetaDataSet", "p_GetSourceID", "p_GetDynamicValueID", "p_InsertItemMetaDataSet", "p_InsertSources", "p_InsertItemMetaDataSets", "p_InsertDynamicValueSet", "p_InsertApplicationMetaDataSets", "p_InsertDynamicValueSets", "p_MoveFromStage2", "p_MoveLogsFromStage2", "p_ImportLogTypesFromStage2", "p_ImportSourcesFromStage2", "p_ImportDynamicValuesFromStage2", "p_ImportItemMetaDataFromStage2", "p_ImportApplicationMetaDataFromStage2"};
        /// <summary>
        /// The six scalar function names, returned for every version.
        /// </summary>
        private static string[] _UdSFnNames = new string[]{"GetTicksFromTimeSpan", "GetErrorMessage", "GetDataTypeName", "GetDataTypeID", "GetTimeSpanTicksRounded", "GetTimeSpanFromTicks"};
        /// <summary>
        /// The first 31 entries of _SpNames in the same order, without the six procedures from
        /// p_MoveLogsFromStage2 onward.
        /// </summary>
        private static string[] _SpNames_610 = new string[]{"p_GetSchemaName", "p_PrintError", "p_VersionExists", "p_GetMetaDataKeyID", "p_GetLogTypeID", "p_GetLoggedUserID", "p_GetComputerID", "p_GetApplicationID", "p_GetApplicationInstanceID2", "p_GetVersion", "p_GetApplicationMetaDataID2", "p_GetDynamicColumnID2", "p_GetItemMetaDataID2", "p_GetDynamicColumnDataType", "p_SetVersion", "p_GetItemMetaDataID", "p_GetDynamicValueID2", "p_GetDynamicColumnID", "p_GetApplicationMetaDataID", "p_GetSourceID2", "p_GetApplicationInstanceID", "p_InsertApplicationMetaDataSet", "p_GetSourceID", "p_GetDynamicValueID", "p_InsertItemMetaDataSet", "p_InsertSources", "p_InsertItemMetaDataSets", "p_InsertDynamicValueSet", "p_InsertApplicationMetaDataSets", "p_InsertDynamicValueSets", "p_MoveFromStage2"};

        /// <summary>
        /// The arrays are returned without copying, so a caller that changes an element changes the
        /// list for every later caller. A SqlObjectType not handled below yields null rather than
        /// an empty array.
        /// </summary>
        public static string[] GetObjectList(SqlObjectType sqlObjectType, LogSchemaVersion version)
        {
            switch (sqlObjectType)
            {
                case SqlObjectType.Table:
                    return _TableNames;
                case SqlObjectType.View:
                    return _ViewNames;
                case SqlObjectType.StoredProcedure:
                    // Only the stored procedure list depends on the version: DaltemexLog610Rtm
                    // gets 31 names and any other version gets 37.
                    if (version == LogSchemaVersion.DaltemexLog610Rtm)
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
