namespace Daltemex.Moxie.LogServer.Database.Management.Schema
{
    /// <summary>
    ///     Contains scripts/statements for use by the SqlClient platform
    /// </summary>
    internal static class SqlClientScriptReader
    {
        /// <summary>
        ///     The resource root for the embedded SqlClient scripts
        /// </summary>
        private const string ResourceRoot = "Daltemex.Moxie.LogServer.Database.Management.Schema.SqlClient";

        /// <summary>
        ///     Gets the script required to create the 6.1.0 RTM stage 1 to stage 2 job
        /// </summary>
        /// <returns>The script required to create the 6.1.0 RTM stage 1 to stage 2 job</returns>
        public static string Get610RTMCreateStage1ToStage2JobScript()
        {
            // A new reader is built on every call and nothing is cached, so each call reads the
            // resource again. Callers that need a script more than once should keep the returned
            // string.
            EmbeddedResourceReader reader = new EmbeddedResourceReader();
            // The full manifest name is matched exactly. Renaming, moving or un-embedding the .sql
            // file compiles cleanly but throws EmbeddedResourceNotFoundException here at run time.
            // Every name in this class starts with the same namespace and SqlClient folder prefix.
            return reader.GetResourceContents("Daltemex.Moxie.LogServer.Database.Management.Schema.SqlClient.610RTMCreateStage1ToStage2Job.sql");
        }

        /// <summary>
        ///     Gets the script required to create the 6.1.0 RTM stage 2 to log job
        /// </summary>
        /// <returns>The script required to create the 6.1.0 RTM stage 2 to log job</returns>
        public static string Get610RTMCreateStage2ToLogJobScript()
        {
            EmbeddedResourceReader reader = new EmbeddedResourceReader();
            // The stage 2 to log job reads from stage 2, so the stage 2 and log schemas must exist
            // before this script runs.
            return reader.GetResourceContents("Daltemex.Moxie.LogServer.Database.Management.Schema.SqlClient.610RTMCreateStage2ToLogJob.sql");
        }

        /// <summary>
        ///     Gets the script required to create the 6.1.0 RTM stage 1 schema
        /// </summary>
        /// <returns>The script required to create the 6.1.0 RTM stage 1 schema</returns>
        public static string Get610RTMCreateStage1SchemaScript()
        {
            EmbeddedResourceReader reader = new EmbeddedResourceReader();
            // Stage 1 is the first schema stage, so its tables have to exist before the stage 1 to
            // stage 2 job script can refer to them.
            return reader.GetResourceContents("Daltemex.Moxie.LogServer.Database.Management.Schema.SqlClient.610RTMCreateStage1Schema.sql");
        }

        /// <summary>
        ///     Gets the script required to create the 6.1.0 RTM stage 2 schema
        /// </summary>
        /// <returns>The script required to create the 6.1.0 RTM stage 2 schema</returns>
        public static string Get610RTMCreateStage2SchemaScript()
        {
            EmbeddedResourceReader reader = new EmbeddedResourceReader();
            return reader.GetResourceContents("Daltemex.Moxie.LogServer.Database.Management.Schema.SqlClient.610RTMCreateStage2Schema.sql");
        }

        /// <summary>
        ///     Gets the script required to create the 6.1.0 RTM status schema
        /// </summary>
        /// <returns>The script required to create the 6.1.0 RTM status schema</returns>
        public static string Get610RTMCreateStatusSchemaScript()
        {
            EmbeddedResourceReader reader = new EmbeddedResourceReader();
            return reader.GetResourceContents("Daltemex.Moxie.LogServer.Database.Management.Schema.SqlClient.610RTMCreateStatusSchema.sql");
        }

        /// <summary>
        ///     Gets the script required to create the 6.1.0 RTM log schema
        /// </summary>
        /// <returns>The script required to create the 6.1.0 RTM log schema</returns>
        public static string Get610RTMCreateLogSchemaScript()
        {
            EmbeddedResourceReader reader = new EmbeddedResourceReader();
            return reader.GetResourceContents("Daltemex.Moxie.LogServer.Database.Management.Schema.SqlClient.610RTMCreateLogSchema.sql");
        }

        /// <summary>
        ///     Gets the script required to create the 7.08 RTM stage 2 schema
        /// </summary>
        /// <returns>The script required to create the 7.08 RTM stage 2 schema</returns>
        public static string Get708RTMCreateStage2SchemaScript()
        {
            EmbeddedResourceReader reader = new EmbeddedResourceReader();
            // Only stage 2, log and status have 7.08 create scripts. Stage 1 and the transfer jobs
            // exist only as 6.1.0 scripts, so a 7.08 database still uses those.
            return reader.GetResourceContents("Daltemex.Moxie.LogServer.Database.Management.Schema.SqlClient.708RTMCreateStage2Schema.sql");
        }

        /// <summary>
        ///     Gets the script required to create the 6.1.1 RTM stage 2 schema
        /// </summary>
        /// <returns>The script required to create the 6.1.1 RTM stage 2 schema</returns>
        public static string Get611RTMCreateStage2SchemaScript()
        {
            EmbeddedResourceReader reader = new EmbeddedResourceReader();
            // Only stage 2, log and status have 6.1.1 scripts. Other parts keep their 6.1.0 form
            // at 6.1.1.
            return reader.GetResourceContents("Daltemex.Moxie.LogServer.Database.Management.Schema.SqlClient.611RTMCreateStage2Schema.sql");
        }

        /// <summary>
        ///     Gets the script required to create the 6.1.1 RTM log schema
        /// </summary>
        /// <returns>The script required to create the 6.1.1 RTM log schema</returns>
        public static string Get611RTMCreateLogSchemaScript()
        {
            EmbeddedResourceReader reader = new EmbeddedResourceReader();
            return reader.GetResourceContents("Daltemex.Moxie.LogServer.Database.Management.Schema.SqlClient.611RTMCreateLogSchema.sql");
        }

        /// <summary>
        ///     Gets the script required to create the 7.08 RTM log schema
        /// </summary>
        /// <returns>The script required to create the 7.08 RTM log schema</returns>
        public static string Get708RTMCreateLogSchemaScript()
        {
            EmbeddedResourceReader reader = new EmbeddedResourceReader();
            return reader.GetResourceContents("Daltemex.Moxie.LogServer.Database.Management.Schema.SqlClient.708RTMCreateLogSchema.sql");
        }

        /// <summary>
        ///     Gets the script required to create the 6.1.1 RTM status schema
        /// </summary>
        /// <returns>The script required to create the 6.1.1 RTM status schema</returns>
        public static string Get611RTMCreateStatusSchemaScript()
        {
            EmbeddedResourceReader reader = new EmbeddedResourceReader();
            return reader.GetResourceContents("Daltemex.Moxie.LogServer.Database.Management.Schema.SqlClient.611RTMCreateStatusSchema.sql");
        }

        /// <summary>
        ///     Gets the script required to create the 7.08 RTM status schema
        /// </summary>
        /// <returns>The script required to create the 7.08 RTM status schema</returns>
        public static string Get708RTMCreateStatusSchemaScript()
        {
            EmbeddedResourceReader reader = new EmbeddedResourceReader();
            return reader.GetResourceContents("Daltemex.Moxie.LogServer.Database.Management.Schema.SqlClient.708RTMCreateStatusSchema.sql");
        }

        /// <summary>
        ///     Gets the script required to upgrade the 6.1.1 RTM stage 2 schema from the 6.1.0 RTM schema
        /// </summary>
        /// <returns>The script required to upgrade the 6.1.1 RTM stage 2 schema from the 6.1.0 RTM schema</returns>
        public static string Get611RTMUpgradeStage2From610RTMScript()
        {
            EmbeddedResourceReader reader = new EmbeddedResourceReader();
            // Upgrade resource names end in "Script" before the .sql extension, unlike the create
            // resources. A name copied from a create method without that suffix will not be found.
            return reader.GetResourceContents("Daltemex.Moxie.LogServer.Database.Management.Schema.SqlClient.611RTMUpgradeStage2From610RTMScript.sql");
        }

        /// <summary>
        ///     Gets the script required to upgrade the 6.1.1 RTM log schema from the 6.1.0 RTM schema
        /// </summary>
        /// <returns>The script required to upgrade the 6.1.1 RTM log schema from the 6.1.0 RTM schema</returns>
        public static string Get611RTMUpgradeLogFrom610RTMScript()
        {
            EmbeddedResourceReader reader = new EmbeddedResourceReader();
            // This applies to a log schema at 6.1.0. Running it on a schema created from the 6.1.1
            // or 7.08 log script is not the path its name describes.
            return reader.GetResourceContents("Daltemex.Moxie.LogServer.Database.Management.Schema.SqlClient.611RTMUpgradeLogFrom610RTMScript.sql");
        }

        /// <summary>
        ///     Gets the script required to upgrade the 6.1.1 RTM status schema from the 6.1.0 RTM schema
        /// </summary>
        /// <returns>The script required to upgrade the 6.1.1 RTM status schema from the 6.1.0 RTM schema</returns>
        public static string Get611RTMUpgradeStatusFrom610RTMScript()
        {
            EmbeddedResourceReader reader = new EmbeddedResourceReader();
            return reader.GetResourceContents("Daltemex.Moxie.LogServer.Database.Management.Schema.SqlClient.611RTMUpgradeStatusFrom610RTMScript.sql");
        }

        /// <summary>
        ///     Gets the script required to upgrade the 7.08 RTM status schema from the 6.1.1 RTM schema
        /// </summary>
        /// <returns>The script required to upgrade the 7.08 RTM status schema from the 6.1.1 RTM schema</returns>
        public static string Get708RTMUpgradeStatusFrom611RTMScript()
        {
            EmbeddedResourceReader reader = new EmbeddedResourceReader();
            // The source version here is 6.1.1, not 6.1.0. A 6.1.0 status schema reaches 7.08 only
            // by first running the 6.1.1 status upgrade. No 7.08 upgrade is read for stage 2 or
            // log.
            return reader.GetResourceContents("Daltemex.Moxie.LogServer.Database.Management.Schema.SqlClient.708RTMUpgradeStatusFrom611RTMScript.sql");
        }
    }
}
