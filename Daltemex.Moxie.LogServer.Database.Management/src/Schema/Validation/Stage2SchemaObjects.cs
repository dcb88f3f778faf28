/*
 * Names the objects expected in a stage 2 schema. GetObjectList hands back the stored array for
 * the requested object type, or null for a type not listed.
 */
namespace Daltemex.Moxie.LogServer.Database.Management.Schema.Validation
{
    internal static class Stage2SchemaObjects
    {
        private static string[] _TableNames = new string[]{"FlatLog", "Version"};
        private static string[] _ViewNames = new string[]{"v_Version"};
        /// <summary>
        /// The stage 1 procedure list plus p_MoveFromStage1.
        /// </summary>
        private static string[] _SpNames = new string[]{"p_VersionExists", "p_SetVersion", "p_GetVersion", "p_GetSchemaName", "p_MoveFromStage1"};
        /// <summary>
        /// Empty, not null, so an absence of scalar functions can be told apart from an unhandled
        /// object type.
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
