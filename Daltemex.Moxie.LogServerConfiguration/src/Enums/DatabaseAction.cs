namespace Daltemex.Moxie.ContentLogging.Configuration.Enums
{
    /// <summary>
    /// Database action that is to be performed.
    /// </summary>
    public enum DatabaseAction
    {
        /// <summary>
        /// The none.
        /// </summary>
        None,

        /// <summary>
        /// The create database and schema
        /// </summary>
        CreateDbAndSchema,

        /// <summary>
        /// The create schema.
        /// </summary>
        CreateSchema,

        /// <summary>
        /// The upgrade schema.
        /// </summary>
        UpgradeSchema,

        /// <summary>
        /// The create Stage1ToStage2Job.
        /// </summary>
        CreateStage1ToStage2Job,

        /// <summary>
        /// The create Stage2ToLogJob.
        /// </summary>
        CreateStage2ToLogJob,

        /// <summary>
        /// The action was attempted to completion and did not complete. Additional error and log information may available..
        /// </summary>
        NotCompleted,

        /// <summary>
        /// The action cannot advance as no proper further actions are applicable. This is a terminal state..
        /// </summary>
        NoFurtherActionIsAllowed,
    }
}
