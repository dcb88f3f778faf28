namespace Daltemex.Moxie.LogServer.Database.Management.Schema
{
    /// <summary>
    /// Enumerates the various sql schemas.
    /// </summary>
    public enum DatabaseSchemaType
    {
        /// <summary>
        /// No schema.
        /// </summary>
        None,
        /// <summary>
        /// The daltemex log status.
        /// </summary>
        DaltemexLogStatus,
        /// <summary>
        /// The daltemex log stage1 schema.
        /// </summary>
        DaltemexLogStage1,
        /// <summary>
        /// The daltemex log stage2 schema.
        /// </summary>
        DaltemexLogStage2,
        /// <summary>
        /// The daltemex log production schema.
        /// </summary>
        DaltemexLog,
        // The names the configuration wizard gives the schemas above.
        Status = DaltemexLogStatus,
        Stage1 = DaltemexLogStage1,
        Stage2 = DaltemexLogStage2,
        Log = DaltemexLog
    }
}
