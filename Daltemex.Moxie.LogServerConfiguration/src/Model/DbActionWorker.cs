/*
 * Sets up the four log-server databases (status, stage 1, stage 2, log) one after another on a
 * background task and reports each outcome through events. The constructor builds one action trail
 * and one connection configuration per database from the shared ConfigOptions settings.
 * StartActions then queues a task that walks the trails in that fixed order. For each database it
 * checks the current state, maps that state to an action with GetNextAction, performs the action,
 * and for the two later stages also creates a job that feeds from the previous stage. The run
 * stops at the first failure, and a final event with a null trail marks the end of the whole run.
 */
namespace Daltemex.Moxie.ContentLogging.Configuration.Model
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Daltemex.Moxie.ContentLogging.Configuration.Database;
    using Daltemex.Moxie.ContentLogging.Configuration.Enums;

    internal class DbActionWorker : IDisposable
    {
        /// <summary>
        /// Its token is only handed to Task.Factory.StartNew, so cancelling before the scheduler
        /// starts the task keeps the task from running at all.
        /// </summary>
        private CancellationTokenSource _CancellationTaskSource = new CancellationTokenSource();
        /// <summary>
        /// Filled once by EnsureDatabaseActionListIsSeeded. Its order (status, stage 1, stage 2,
        /// log) is the order in which the background task processes the databases.
        /// </summary>
        private List<DatabaseConfigurationActionTrail> _DatabaseActions;
        private ILogServerDatabaseConfiguration _StatusDatabaseConfig;
        private ILogServerDatabaseConfiguration _Stage1DatabaseConfig;
        private ILogServerDatabaseConfiguration _Stage2DatabaseConfig;
        private ILogServerDatabaseConfiguration _LogDatabaseConfig;
        private DatabaseConfigurationActionTrail _StatusDbConfigActionTracker;
        private DatabaseConfigurationActionTrail _Stage1DbConfigActionTracker;
        private DatabaseConfigurationActionTrail _Stage2DbConfigActionTracker;
        private DatabaseConfigurationActionTrail _LogDbConfigActionTracker;

        /// <summary>
        /// Both setup steps read database names and connection settings from ConfigOptions at this
        /// moment, so later changes to those options only take effect in a new worker.
        /// </summary>
        public DbActionWorker()
        {
            _DatabaseActions = new List<DatabaseConfigurationActionTrail>();
            EnsureDatabaseActionListIsSeeded();
            EnsureTheDatabaseConfigurationObjectsUpdated();
        }

        /// <summary>
        /// Private backing event. The public event below forwards add and remove to it, so only
        /// this class can raise it through OnDatabaseActionCompleted.
        /// </summary>
        private event EventHandler<DbActionWorkerEventArgs> _DatabaseActionCompleted;

        public event EventHandler<DbActionWorkerEventArgs> DatabaseActionCompleted {
            add
            {
                _DatabaseActionCompleted += value;
            }
            remove
            {
                _DatabaseActionCompleted -= value;
            }
        }

        private event EventHandler<DbActionWorkerEventArgs> _DatabaseActionFailed;

        public event EventHandler<DbActionWorkerEventArgs> DatabaseActionFailed {
            add
            {
                _DatabaseActionFailed += value;
            }
            remove
            {
                _DatabaseActionFailed -= value;
            }
        }

        private void OnDatabaseActionCompleted(DatabaseConfigurationActionTrail actionTrail)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            var eh = _DatabaseActionCompleted;
            if (eh != null)
            {
                var args = new DbActionWorkerEventArgs
                {
                    ActionRecordTrail = actionTrail,
                    ExceptionEncountered = null,
                };
                // Invoked on the background task's thread, not on the thread that called
                // StartActions, so subscribers must marshal to a UI thread themselves if they need
                // one.
                eh(this, args);
            }
        }

        private void OnDatabaseActionFailed(DatabaseConfigurationActionTrail actionTrail, Exception ex)
        {
            var eh = _DatabaseActionFailed;
            if (eh != null)
            {
                var args = new DbActionWorkerEventArgs
				{
					ActionRecordTrail = actionTrail,
					ExceptionEncountered = ex,
				};
                eh(this, args);
            }
        }

        /// <summary>
        /// Returns as soon as the task is queued. Callers learn the results only from the
        /// DatabaseActionCompleted and DatabaseActionFailed events.
        /// </summary>
        public void StartActions()
        {
            PerformDatabaseActionsInternal();
        }

        public void CancelActions()
        {
            try
            {
                if (_CancellationTaskSource != null)
                {
                    _CancellationTaskSource.Cancel();
                }
            }
            catch (Exception ex)
            {
                // OutOfMemoryException is rethrown. Any other exception, such as
                // ObjectDisposedException once Dispose has run, is only traced.
                if (ex is OutOfMemoryException)
                {
                    throw;
                }

                _TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "DbAction Cancel exception {0} {1}", ex.Message, ex.StackTrace);
            }
        }
        
        /// <summary>
        /// Implement IDiposable.
        /// Do not make this method virtual.
        /// A derived class should not be able to override this method.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Static, so every instance writes to the same trace source as the verifier code.
        /// </summary>
        private static System.Diagnostics.TraceSource _TraceSource = LogServerConfigGlobalTraces.DatabaseAccessVerifierTrace;
        /// <summary>
        /// Static lock object, shared across all instances, that serialises UpdateNextAction calls.
        /// </summary>
        private static object NextActionUpdateLock = new object();

        /// <summary>
        /// Stores a status on a trail and derives its next action under one lock, so the two fields
        /// are written together. DoPerformDatabaseAction sets the same two fields directly without
        /// taking this lock.
        /// </summary>
        public static void UpdateNextAction(DatabaseStatusCheckResult status, DatabaseConfigurationActionTrail actionRecTrail)
        {
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(NextActionUpdateLock, ref lockTaken);
                
                actionRecTrail.DatabaseStatusCheckResult = status;
                actionRecTrail.NextAction = GetNextAction(status);
            }
            finally {
                if (lockTaken) System.Threading.Monitor.Exit(NextActionUpdateLock);
            }
        }

        private void PerformDatabaseActionsInternal()
        {
            System.Action action = () =>
            {
                // Set when any database step throws. It chooses which end-of-run event is raised
                // after the loop.
                bool anyErrorsEncountered = false;
                foreach (DatabaseConfigurationActionTrail actionRecTrail in _DatabaseActions)
                {
                    try {
                        DoPerformDatabaseAction(actionRecTrail);
                        // A per-database completion event carries the trail that just finished.
                        // The end-of-run event below carries null instead.
                        OnDatabaseActionCompleted(actionRecTrail);
                    }
                    catch (Exception ex) {
                        if (ex is OutOfMemoryException)
                        {
                            // Rethrowing here leaves the lambda, so neither the failure event nor
                            // the end-of-run event is raised.
                            throw;
                        }
                        _TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Perform database action exception {0} {1} {2} {3}", actionRecTrail.DatabaseName, actionRecTrail.NextAction, ex.Message, ex.StackTrace);
                        OnDatabaseActionFailed(actionRecTrail, ex);
                        anyErrorsEncountered = true;
                        // Stops at the first failure. Later databases depend on earlier ones
                        // (stage 2 reads stage 1, log reads stage 2), so they are not attempted.
                        break;
                    }
                }
                if (anyErrorsEncountered)
                {
                    // A null trail and a null exception signal that the run as a whole ended in
                    // failure. Handlers must allow for these nulls.
                    OnDatabaseActionFailed(null, null);
                }
                else
                {
                    OnDatabaseActionCompleted(null);
                }
            };

            // The returned Task is not kept, so an exception that escapes the lambda is observed
            // only through the task object.
            System.Threading.Tasks.Task.Factory.StartNew(action, _CancellationTaskSource.Token);
        }

        /// <summary>
        /// Takes the trail's database type and runs the matching block: discover the database's
        /// status, record it and the derived action on the trail, and then perform that action. The
        /// NextAction read at the top is overwritten before it is used.
        /// </summary>
        private void DoPerformDatabaseAction(DatabaseConfigurationActionTrail actionTrail)
        {
            var dbType = actionTrail.DatabaseType;
            DatabaseAction dbAction = actionTrail.NextAction;
            LogServerDatabaseConfigurationWrapper logServerDbWrapper = null;
            

            if (dbType == LogServerDatabaseType.StatusDatabase ) {
                logServerDbWrapper = new LogServerDatabaseConfigurationWrapper(dbType);
                actionTrail.DatabaseStatusCheckResult = logServerDbWrapper.DiscoverStatusOfDatabase(_StatusDatabaseConfig);
                dbAction = GetNextAction(actionTrail.DatabaseStatusCheckResult);
                actionTrail.NextAction = dbAction;
                logServerDbWrapper.DoDatabaseAction(dbAction, _StatusDatabaseConfig);
            }

            if (dbType == LogServerDatabaseType.Stage1Database )
            {
                logServerDbWrapper = new LogServerDatabaseConfigurationWrapper(dbType);
                actionTrail.DatabaseStatusCheckResult = logServerDbWrapper.DiscoverStatusOfDatabase(_Stage1DatabaseConfig);
                dbAction = GetNextAction(actionTrail.DatabaseStatusCheckResult);
                actionTrail.NextAction = dbAction;
                logServerDbWrapper.DoDatabaseAction(dbAction, _Stage1DatabaseConfig);
            }

            if (dbType == LogServerDatabaseType.Stage2Database)
            {
                // The stage 2 wrapper is constructed with the stage 1 database name, the source it
                // feeds from.
                logServerDbWrapper = new LogServerDatabaseConfigurationWrapper(dbType, _Stage1DatabaseConfig.DatabaseName);
                actionTrail.DatabaseStatusCheckResult = logServerDbWrapper.DiscoverStatusOfDatabase(_Stage2DatabaseConfig);
                dbAction = GetNextAction(actionTrail.DatabaseStatusCheckResult);
                actionTrail.NextAction = dbAction;
                logServerDbWrapper.DoDatabaseAction(dbAction, _Stage2DatabaseConfig);
                // Always runs after the schema action, whatever action was chosen, and creates the
                // job that moves data from stage 1 into stage 2.
                logServerDbWrapper.CreateJob(DatabaseAction.CreateStage1ToStage2Job, _Stage2DatabaseConfig, _Stage1DatabaseConfig.DatabaseName);
            }

            if (dbType == LogServerDatabaseType.LogDatabase)
            {
                // The log database wrapper is given the stage 2 name, because the log database is
                // fed from stage 2.
                logServerDbWrapper = new LogServerDatabaseConfigurationWrapper(dbType, _Stage2DatabaseConfig.DatabaseName);
                actionTrail.DatabaseStatusCheckResult = logServerDbWrapper.DiscoverStatusOfDatabase(_LogDatabaseConfig);
                dbAction = GetNextAction(actionTrail.DatabaseStatusCheckResult);
                actionTrail.NextAction = dbAction;
                logServerDbWrapper.DoDatabaseAction(dbAction, _LogDatabaseConfig);
                // Creates the stage 2 to log job in the same way as the stage 1 to stage 2 job
                // above.
                logServerDbWrapper.CreateJob(DatabaseAction.CreateStage2ToLogJob, _LogDatabaseConfig, _Stage2DatabaseConfig.DatabaseName);
            }

        }

        /// <summary>
        /// Maps a discovery result to the action to take. For example, DatabaseNotFound yields
        /// CreateDbAndSchema, while DatabaseFoundAndNotCompatible yields NoFurtherActionIsAllowed.
        /// </summary>
        private static DatabaseAction GetNextAction(DatabaseStatusCheckResult  status)
        {
            // A status not listed in the switch, as well as DatabaseFoundAndCurrent, leaves the
            // result as None.
            DatabaseAction nextAction = DatabaseAction.None;
            switch (status)
            {
                case DatabaseStatusCheckResult.None:
                    nextAction = DatabaseAction.NoFurtherActionIsAllowed;
                    break;
                case DatabaseStatusCheckResult.Discovering:
                    nextAction = DatabaseAction.NotCompleted;
                    break;
                case DatabaseStatusCheckResult.DatabaseNotFound:
                    nextAction = DatabaseAction.CreateDbAndSchema;
                    break;
                case DatabaseStatusCheckResult.DatabaseFound:
                    // A plain DatabaseFound status is treated the same as
                    // DatabaseFoundAndNeedsSchemaUpgrade.
                    nextAction = DatabaseAction.UpgradeSchema;
                    break;
                case DatabaseStatusCheckResult.DatabaseFoundAndCurrent:
                    nextAction = DatabaseAction.None;
                    break;
                case DatabaseStatusCheckResult.DatabaseFoundAndNeedsSchema:
                    nextAction = DatabaseAction.CreateSchema;
                    break;
                case DatabaseStatusCheckResult.DatabaseFoundAndNeedsSchemaUpgrade:
                    nextAction = DatabaseAction.UpgradeSchema;
                    break;
                case DatabaseStatusCheckResult.DatabaseFoundAndNotCompatible:
                    nextAction = DatabaseAction.NoFurtherActionIsAllowed;
                    break;
                case DatabaseStatusCheckResult.DatabaseFoundAndIncompleteSchema:
                    nextAction = DatabaseAction.NoFurtherActionIsAllowed;
                    break;
                case DatabaseStatusCheckResult.UnexpectedErrorStatusCheckFailed:
                    nextAction = DatabaseAction.NoFurtherActionIsAllowed;
                    break;
            }

            return nextAction;
        }

        /// <summary>
        /// Builds the four connection configurations from the same option names that seeded the
        /// trails, so each trail and its configuration refer to the same database.
        /// </summary>
        private void EnsureTheDatabaseConfigurationObjectsUpdated()
        {
            string statusDatabaseName = ConfigOptions.ConfigurationOptions.StatusDatabaseName;
            var statusDatabaseConfig = new LogServerDatabaseConfiguration
                                                    {
                                                        DatabaseName = statusDatabaseName,
                                                    };
            EnsureDatabaseConfigurationIsUpdated(statusDatabaseConfig);
            _StatusDatabaseConfig = statusDatabaseConfig;

            string stage1DatabaseName = ConfigOptions.ConfigurationOptions.Stage1DatabaseName;
            var stage1DatabaseConfig = new LogServerDatabaseConfiguration
                                                   {
                                                       DatabaseName = stage1DatabaseName,
                                                   };
            EnsureDatabaseConfigurationIsUpdated(stage1DatabaseConfig);
            _Stage1DatabaseConfig = stage1DatabaseConfig;

            string stage2DatabaseName = ConfigOptions.ConfigurationOptions.Stage2DatabaseName;
            var stage2DatabaseConfig = new LogServerDatabaseConfiguration
                                                   {
                                                       DatabaseName = stage2DatabaseName,
                                                   };
            EnsureDatabaseConfigurationIsUpdated(stage2DatabaseConfig);
            _Stage2DatabaseConfig = stage2DatabaseConfig;
            
            string logDatabaseName = ConfigOptions.ConfigurationOptions.LogDatabaseName;
            var logDatabaseConfig = new LogServerDatabaseConfiguration
                                                    {
                                                        DatabaseName = logDatabaseName,
                                                    };
            EnsureDatabaseConfigurationIsUpdated(logDatabaseConfig);
            _LogDatabaseConfig = logDatabaseConfig;
        }

        /// <summary>
        /// Copies the server, port and credential settings into a configuration. These are the same
        /// for all four databases; only DatabaseName differs.
        /// </summary>
        private static void EnsureDatabaseConfigurationIsUpdated(LogServerDatabaseConfiguration dbConnfig)
        {
            dbConnfig.DataSource = ConfigOptions.ConfigurationOptions.DatabaseServerName;
            dbConnfig.TcpPort = ConfigOptions.ConfigurationOptions.DatabasePortNumber;
            
            dbConnfig.UseIntegratedSecurity = ConfigOptions.ConfigurationOptions.UseWindowsAuthenticationForCreateAndManage;
            // When Windows authentication is used, UserName and EncryptedPassword are left unset.
            // The stored password value is passed through as-is.
            if (!dbConnfig.UseIntegratedSecurity)
            {
                dbConnfig.UserName = ConfigOptions.ConfigurationOptions.SqlServerUserNameForCreateAndManage;
                dbConnfig.EncryptedPassword = ConfigOptions.ConfigurationOptions.SqlServerPasswordForCreateAndManage;
            }
        }

        /// <summary>
        /// Creates one trail per database type and adds them in processing order. The four tracker
        /// fields refer to the same objects as the list entries.
        /// </summary>
        private void EnsureDatabaseActionListIsSeeded()
        {
            _StatusDbConfigActionTracker = new DatabaseConfigurationActionTrail(LogServerDatabaseType.StatusDatabase, ConfigOptions.ConfigurationOptions.StatusDatabaseName );

            _Stage1DbConfigActionTracker = new DatabaseConfigurationActionTrail(LogServerDatabaseType.Stage1Database, ConfigOptions.ConfigurationOptions.Stage1DatabaseName);

            _Stage2DbConfigActionTracker = new DatabaseConfigurationActionTrail(LogServerDatabaseType.Stage2Database, ConfigOptions.ConfigurationOptions.Stage2DatabaseName);
            
            _LogDbConfigActionTracker = new DatabaseConfigurationActionTrail(LogServerDatabaseType.LogDatabase, ConfigOptions.ConfigurationOptions.LogDatabaseName);

            _DatabaseActions.Add(_StatusDbConfigActionTracker);
            _DatabaseActions.Add(_Stage1DbConfigActionTracker);
            _DatabaseActions.Add(_Stage2DbConfigActionTracker);
            _DatabaseActions.Add(_LogDbConfigActionTracker);
        }

        /// <summary>
        /// Only the cancellation source is released. The field is not cleared, so CancelActions
        /// still reaches it afterwards.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_CancellationTaskSource != null)
                {
                    _CancellationTaskSource.Dispose();
                }
            }
        }
    }
}
