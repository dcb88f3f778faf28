/*
 * Names the tables, views, stored procedures and scalar functions expected in a stage 1 schema.
 * GetObjectList returns the stored array for the requested object type, or null for a type it does
 * not handle.
 */
namespace Daltemex.Moxie.LogServer.Database.Management.Schema.Validation
{
    internal static class Stage1SchemaObjects
    {
        private static string[] _TableNames = new string[]{"FlatLog", "Version"};
        private static string[] _ViewNames = new string[]{"v_Version"};
        private static string[] _SpNames = new string[]{"p_VersionExists", "p_SetVersion", "p_GetVersion", "p_GetSchemaName"};
        /// <summary>
        /// An empty array rather than null, so callers can loop over it directly; only an unhandled
        /// object type gives null.
        /// </summary>
        private static string[] _UdSFnNames = new string[0];

        public static string[] GetObjectList(SqlObjectType sqlObjectType, StageSchemaVersion version)
        {
            switch (sqlObjectType)
            {
                case SqlObjectType.Table:
                    return _TableNames;
                case SqlObjectType.View:
                    return _ViewNames;
                case SqlObjectType.StoredProcedure:
                    return _SpNames;
                case SqlObjectType.UserDefinedScalarFunctions:
                    return _UdSFnNames;
                default:
                    return null;
            }
        }
    }
}
