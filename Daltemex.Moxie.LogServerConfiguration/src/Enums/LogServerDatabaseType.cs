namespace Daltemex.Moxie.ContentLogging.Configuration.Enums
{
    /// <summary>
    /// Types of database within the system
    /// </summary>
    public enum LogServerDatabaseType
    {
        /// <summary>The status database instance</summary>
        StatusDatabase,

        /// <summary>The stage 1 database instance</summary>
        Stage1Database,

        /// <summary>The stage 2 database instance</summary>
        Stage2Database,

        /// <summary>The log database instance</summary>
        LogDatabase,
    };
}
