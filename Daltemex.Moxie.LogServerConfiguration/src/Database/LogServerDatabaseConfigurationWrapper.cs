using System;
using System.Globalization;
using System.Windows;
using Daltemex.Moxie.ContentLogging.Configuration.Database.SchemaHandlers;
using Daltemex.Moxie.ContentLogging.Configuration.Enums;
using Daltemex.Moxie.ContentLogging.Configuration.Properties;
using Daltemex.Moxie.ContentLogging.Configuration.SqlClient;
using Daltemex.Moxie.LogServer.Database.Management.Schema.Application;

namespace Daltemex.Moxie.ContentLogging.Configuration.Database
{
    /// <summary>
    /// this class wraps the creating and updating of the schema for a given Log Server database.
    /// </summary>
    internal class LogServerDatabaseConfigurationWrapper
    {
        #region Private Fields

        /// <summary>
        /// Each job run calls the move procedure with 10000 as its argument; {0} is the target
        /// database name after bracket escaping.
        /// </summary>
        private const string Stage1ToStage2TsqlCommandFormatString = "EXEC [{0}].dbo.[p_MoveFromStage1] 10000";
        private const string Stage2ToLogTsqlCommandFormatString = "EXEC [{0}].dbo.[p_MoveFromStage2] 10000";

        private readonly LogServerDatabaseType _DatabaseType;
        private readonly ILogServerDbSchemaHandler _SchemaHandler;
        private readonly string JobDescriptionFormatString = Resources.SqlJobDescriptionFormatString;
        private readonly string JobNameFormatString = Resources.SqlJobNameFormatString;

        #endregion

        #region Constructors

        /// <summary>
        /// initialize and instance of <see cref="LogServerDatabaseConfigurationWrapper"/>  with the expected database type
        /// </summary>
        /// <param name="databaseType">expected database type</param>
        internal LogServerDatabaseConfigurationWrapper(LogServerDatabaseType databaseType)
        {
            // Stage 2 and Log databases need the source stage name, so they must use the
            // two-argument constructor.
            if (databaseType == LogServerDatabaseType.Stage2Database)
            {
                throw new ArgumentException("is invalid", "databaseType");
            }

            _DatabaseType = databaseType;
            _SchemaHandler = new LogServerDbSchemaHandler(databaseType);
        }

        /// <summary>
        /// initialize and instance of <see cref="LogServerDatabaseConfigurationWrapper"/>  with the expected database type
        /// </summary>
        /// <param name="databaseType">expected database type</param>
        /// <param name="stageDbName">name of the stage database</param>
        internal LogServerDatabaseConfigurationWrapper(LogServerDatabaseType databaseType, string stageDbName)
        {
            // Only Stage 2 and Log databases take a source stage database.
            if ((databaseType != LogServerDatabaseType.Stage2Database) && (databaseType != LogServerDatabaseType.LogDatabase))
            {
                throw new ArgumentException("databaseType is invalid", "databaseType");
            }

            _DatabaseType = databaseType;
            _SchemaHandler = new LogServerDbSchemaHandler(databaseType, stageDbName);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// this method check the schema status of a given <see cref="LogServerDatabaseConfigurationWrapper"/>
        /// </summary>
        /// <returns><see cref="DatabaseStatusCheckResult"/></returns>
        public DatabaseStatusCheckResult DiscoverStatusOfDatabase(ILogServerDatabaseConfiguration configDetails)
        {
            DatabaseStatusCheckResult status = DatabaseStatusCheckResult.None;

            // Any status reported by the schema handler is returned unchanged, including failure
            // states.
            status = _SchemaHandler.DetermineStateSchema(configDetails);

            return status;
        }

        /// <summary>
        /// this method perform the given <see cref="DatabaseAction"/> to the provided <see cref="LogServerDatabaseConfigurationWrapper"/>.
        /// </summary>
        /// <param name="action"><see cref="DatabaseAction"/> : is the action to perform</param>
        /// <param name="configDetails"> <see cref="LogServerDatabaseConfigurationWrapper"/>: is the Log Server database configuration wrapper.
        ///          Whether this is a stage or Log database</param>
        public void DoDatabaseAction(DatabaseAction action, ILogServerDatabaseConfiguration configDetails)
        {
            DoDatabaseActionInternal(action, configDetails);
        }


        /// <summary>
        /// Only the two job-creation actions are accepted; schema actions go through
        /// DoDatabaseAction.
        /// </summary>
        public void CreateJob(DatabaseAction action, ILogServerDatabaseConfiguration configDetails, string sourceDbName)
        {
            if (action != DatabaseAction.CreateStage1ToStage2Job && action != DatabaseAction.CreateStage2ToLogJob)
            {
                throw new ArgumentException("not supported action in create job method", "action");
            }

            if (configDetails == null)
            {
                throw new ArgumentNullException("configDetails");
            }

            CreateJobInternal(action, configDetails, sourceDbName );
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// This method performs a given <see cref="DatabaseAction"/> to the provided <see cref="LogServerDatabaseConfigurationWrapper"/>.
        /// </summary>
        /// <param name="action"><see cref="DatabaseAction"/> : is the action to perform</param>
        /// <param name="configDetails"> <see cref="LogServerDatabaseConfigurationWrapper"/>: is the Log Server database configuration wrapper.
        ///          Whether this is a stage or Log database</param>
        private void DoDatabaseActionInternal(DatabaseAction action, ILogServerDatabaseConfiguration configDetails)
        {
            // Each action maps to at most one handler call; any other action, including None, does
            // nothing.
            if (action == DatabaseAction.CreateDbAndSchema)
            {
                _SchemaHandler.CreateDatabaseAndApplyCurrentSchema(configDetails);
            }

            if (action == DatabaseAction.CreateSchema)
            {
                _SchemaHandler.ApplyCurrentSchema(configDetails);
            }

            if (action == DatabaseAction.UpgradeSchema)
            {
                _SchemaHandler.UpgradeToCurrentSchema(configDetails);
            }
        }


        private void CreateJobInternal(DatabaseAction action, ILogServerDatabaseConfiguration configDetails, string sourceDbName)
        {
            // A Stage 1 wrapper cannot create jobs, as the wrapper for the target database owns
            // the job.
            if (_DatabaseType != LogServerDatabaseType.Stage2Database && _DatabaseType != LogServerDatabaseType.LogDatabase)
            {
                throw new InvalidOperationException("not supported _DatabaseType in create job method");
            }

            if (action == DatabaseAction.CreateStage1ToStage2Job)
            {
                // Job name arguments: source stage label, source database, target stage label,
                // target database.
                string jobName = string.Format(CultureInfo.InvariantCulture, JobNameFormatString, "Stage 1", sourceDbName, "Stage 2", configDetails.DatabaseName);
                // The name is placed inside [ ], so any ] in it is doubled to keep the identifier
                // closed.
                string tsqlCommand = string.Format(CultureInfo.InvariantCulture, Stage1ToStage2TsqlCommandFormatString, EscapeBracketedIdentifier(configDetails.DatabaseName));
                string jobDesc = string.Format(CultureInfo.InvariantCulture, JobDescriptionFormatString, sourceDbName, configDetails.DatabaseName);
                Stage1ToStage2JobCreator creator = new Stage1ToStage2JobCreator(jobName, jobDesc, tsqlCommand);
                string connectionString = new SqlClientConnectionStringFactory().GetAConnectionStringWithCatalog(configDetails);
                string[] stringDate = null;
                // A failed creation is reported by throwing, with the messages from TryCreateJob.
                if (!creator.TryCreateJob(configDetails.DatabaseName, connectionString, out stringDate))
                {
                    throw new InvalidOperationException(stringDate == null ? jobName : string.Join(Environment.NewLine, stringDate));
                }
            }

            if (action == DatabaseAction.CreateStage2ToLogJob)
            {
                string jobName = string.Format(CultureInfo.InvariantCulture, JobNameFormatString, "Stage 2", sourceDbName, "Log", configDetails.DatabaseName);
                string tsqlCommand = string.Format(CultureInfo.InvariantCulture, Stage2ToLogTsqlCommandFormatString, EscapeBracketedIdentifier(configDetails.DatabaseName));
                string jobDesc = string.Format(CultureInfo.InvariantCulture, JobDescriptionFormatString, sourceDbName, configDetails.DatabaseName);
                Stage2ToLogJobCreator creator = new Stage2ToLogJobCreator(jobName, jobDesc, tsqlCommand);
                string connectionString = new SqlClientConnectionStringFactory().GetAConnectionStringWithCatalog(configDetails);
                string[] stringDate = null;
                if (!creator.TryCreateJob(configDetails.DatabaseName, connectionString, out stringDate))
                {
                    throw new InvalidOperationException(stringDate == null ? jobName : string.Join(Environment.NewLine, stringDate));
                }
            }
        }

        /// <summary>
        /// Doubles each closing bracket, so "a]b" becomes "a]]b". Null stays null.
        /// </summary>
        private static string EscapeBracketedIdentifier(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }
        #endregion
    }
}
