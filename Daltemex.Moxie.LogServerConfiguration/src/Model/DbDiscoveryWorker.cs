/*
 * Checks the status, stage 1, stage 2 and log databases one after another on a background task and
 * reports the outcome through two events. Construction builds one action trail and one connection
 * configuration per database, all from the global ConfigOptions values. StartDiscovery queues a
 * single worker that, for each database in that fixed order, builds an unstarted status-check
 * task, attaches a success and a fault continuation, runs it on the worker thread and stores the
 * result in that database's trail. A successful check updates the trail's next action and raises
 * DatabaseDiscoveryCompleted with the trail, and a faulted check raises DatabaseDiscoveryFailed.
 * One shared cancellation source gates the worker and every check.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Daltemex.Moxie.ContentLogging.Configuration.Database;
using Daltemex.Moxie.ContentLogging.Configuration.Enums;

namespace Daltemex.Moxie.ContentLogging.Configuration.Model;

internal class DbDiscoveryWorker :IDisposable
{
        /// <summary>
        /// Static, so every worker instance writes to the same trace source.
        /// </summary>
        private static TraceSource _TraceSource = LogServerConfigGlobalTraces.DatabaseAccessVerifierTrace;

        /// <summary>
        /// The four configurations are built once in the constructor. The stage 1 and stage 2 names
        /// are also read later, when the stage 2 and log checks are built.
        /// </summary>
        private ILogServerDatabaseConfiguration                 _StatusDatabaseConfig;
        private ILogServerDatabaseConfiguration                 _Stage1DatabaseConfig;
        private ILogServerDatabaseConfiguration                 _Stage2DatabaseConfig;
        private ILogServerDatabaseConfiguration                 _LogDatabaseConfig;
        /// <summary>
        /// One source serves the worker's whole lifetime and is never replaced. Once cancelled,
        /// later checks and later StartDiscovery calls are cancelled as well.
        /// </summary>
        private CancellationTokenSource                         _CancellationTaskSource = new CancellationTokenSource();

        /// <summary>
        /// One trail per database, keyed by its database type. The check results and next actions
        /// are written into these objects, and subscribers receive the same instances.
        /// </summary>
        private DatabaseConfigurationActionTrail                _StatusDbConfigActionTracker;
        private DatabaseConfigurationActionTrail                _Stage1DbConfigActionTracker;
        private DatabaseConfigurationActionTrail                _Stage2DbConfigActionTracker;
        private DatabaseConfigurationActionTrail                _LogDbConfigActionTracker;

        /// <summary>
        /// Private backing event. The public accessors below only forward subscriptions to it.
        /// </summary>
        private event EventHandler<DbActionWorkerEventArgs>    _DatabaseDiscoveryCompleted;

        public event    EventHandler<DbActionWorkerEventArgs>   DatabaseDiscoveryCompleted
        {
            add    { _DatabaseDiscoveryCompleted += value; }
            remove { _DatabaseDiscoveryCompleted -= value; }
        }

        private event EventHandler<DbActionWorkerEventArgs> _DatabaseDiscoveryFailed;

        public event    EventHandler<DbActionWorkerEventArgs>   DatabaseDiscoveryFailed
        {
            add    { _DatabaseDiscoveryFailed += value; }
            remove { _DatabaseDiscoveryFailed -= value; }
        }

        /// <summary>
        /// All ConfigOptions values are read here, once. Later changes to ConfigOptions do not
        /// reach this instance.
        /// </summary>
        public DbDiscoveryWorker()
        {
            Initialize();
        }

        /// <summary>
        /// Returns at once. Both events are raised later on a thread-pool thread, not on the
        /// caller's thread.
        /// </summary>
        public void StartDiscovery()
        {
            StartDatabaseDiscoveryInternal();
        }

        /// <summary>
        /// Exceptions other than out-of-memory are traced and swallowed. For example, calling this
        /// after Dispose makes Cancel throw ObjectDisposedException, which only gets logged.
        /// </summary>
        public void CancelDiscovery()
        {
            try
            {
                if (_CancellationTaskSource != null)
                {
                    _CancellationTaskSource.Cancel();
                }
            }
            catch (OutOfMemoryException) { throw; }
            catch (Exception exception)
            {
                _TraceSource.TraceEvent(TraceEventType.Error,
                                         0,
                                         "DbDiscovery Cancel exception {0} {1}",
                                         exception.Message, 
                                         exception.StackTrace);
            }
        }

        private void OnDatabaseDiscoveryCompleted(DatabaseConfigurationActionTrail actionTrail)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot null it out.
            EventHandler<DbActionWorkerEventArgs> eventHandler = _DatabaseDiscoveryCompleted;
            if (eventHandler != null)
            {
                DbActionWorkerEventArgs args = new DbActionWorkerEventArgs
                                               {
                                                   ActionRecordTrail    = actionTrail,
                                                   ExceptionEncountered = null
                                               };
                eventHandler(this, args);
            }
        }

        private void OnDatabaseDiscoveryFailed(DatabaseConfigurationActionTrail actionTrail, Exception ex)
        {
            EventHandler<DbActionWorkerEventArgs> eventHandler = _DatabaseDiscoveryFailed;

            // With no subscribers the trail is left unchanged.
            if (eventHandler != null)
            {
                // The trail is null when the failure comes from the worker's catch block.
                // Otherwise it is marked failed and blocked from further actions before handlers
                // see it.
                if (actionTrail != null)
                {
                    actionTrail.DatabaseStatusCheckResult = DatabaseStatusCheckResult.UnexpectedErrorStatusCheckFailed;
                    actionTrail.NextAction                = DatabaseAction.NoFurtherActionIsAllowed;
                }
                DbActionWorkerEventArgs args = new DbActionWorkerEventArgs
                                               {
                                                   ActionRecordTrail    = actionTrail,
                                                   ExceptionEncountered = ex
                                               };

                eventHandler(this, args);
            }
        }

        private void StartDatabaseDiscoveryInternal()
        {
            // The worker runs the four checks strictly in sequence. Stage 2 and log depend on the
            // names of the stages before them, so the order is kept.
            Action<object> action = (x) =>
                                    {
                                        try
                                        {
                                            Task<DatabaseStatusCheckResult> statusTask = BuildDiscoverDatabaseStatusTask(_StatusDatabaseConfig, 
                                                                                                                          _StatusDbConfigActionTracker);
                                            // RunSynchronously executes the check on this worker
                                            // thread. The ExecuteSynchronously continuations are
                                            // requested to run on the thread that completes it.
                                            statusTask.RunSynchronously();
                                            // If the check faulted, reading Result rethrows it as
                                            // an AggregateException. The remaining databases are
                                            // then skipped, and the catch below reports the
                                            // failure again, this time with a null trail.
                                            _StatusDbConfigActionTracker.DatabaseStatusCheckResult = statusTask.Result;

                                            Task<DatabaseStatusCheckResult> stage1Task = BuildDiscoverDatabaseStatusTask(_Stage1DatabaseConfig, 
                                                                                                                          _Stage1DbConfigActionTracker);
                                            stage1Task.RunSynchronously();
                                            _Stage1DbConfigActionTracker.DatabaseStatusCheckResult = stage1Task.Result;

                                            Task<DatabaseStatusCheckResult> stage2Task = BuildDiscoverDatabaseStatusTask(_Stage2DatabaseConfig, 
                                                                                                                          _Stage2DbConfigActionTracker);
                                            stage2Task.RunSynchronously();
                                            _Stage2DbConfigActionTracker.DatabaseStatusCheckResult = stage2Task.Result;

                                            Task<DatabaseStatusCheckResult> logTask = BuildDiscoverDatabaseStatusTask(_LogDatabaseConfig, 
                                                                                                                      _LogDbConfigActionTracker);
                                            logTask.RunSynchronously();
                                            _LogDbConfigActionTracker.DatabaseStatusCheckResult = logTask.Result;
                                        }
                                        catch (OutOfMemoryException) { throw; }
                                        catch (Exception exception)
                                        {
                                            _TraceSource.TraceEvent(TraceEventType.Error,
                                                                    0,
                                                                    "Discovery database worker do work {0} {1}",
                                                                    exception.Message,
                                                                    exception.StackTrace);
                                            // A null trail tells handlers that the failure belongs
                                            // to the whole pass, not to one database.
                                            OnDatabaseDiscoveryFailed(null, exception);
                                        }
                                        finally
                                        {
                                            // Runs after every pass, including a failed one.
                                            // Per-database completions carry a trail; this final
                                            // one carries null and marks the end of the pass.
                                            OnDatabaseDiscoveryCompleted(null);
                                        }
                                    };

            // The token is passed so that cancelling before the worker starts leaves the action
            // unrun, and then no event is raised at all.
            Task.Factory.StartNew(action, null, _CancellationTaskSource.Token);
        }

        /// <summary>
        /// Picks the wrapper for the database type, wraps its status check in an unstarted task and
        /// attaches one continuation for success and one for fault. Returns null if building the
        /// task throws.
        /// </summary>
        private Task<DatabaseStatusCheckResult> BuildDiscoverDatabaseStatusTask(ILogServerDatabaseConfiguration configuration, 
                                                                                DatabaseConfigurationActionTrail dbConfigActionRecTrail )
        {
            Task<DatabaseStatusCheckResult> returnTask = null;
            Task<DatabaseStatusCheckResult> task       = null;

            LogServerDatabaseConfigurationWrapper dbConfigWrapper = null;
            if (dbConfigActionRecTrail.DatabaseType == LogServerDatabaseType.Stage2Database)
            {
                //If DiscoverStatusOfDatabase calls the default constructor, there would be no need to pass the DatabaseName.
                //Passing DatabaseName is to allow the Stage2 database a chance to check connection to Stage1 database as 
                //Database used as login for Stage1 and Stage2 must be same in order for the user to add other log databases later.
                dbConfigWrapper = new LogServerDatabaseConfigurationWrapper(LogServerDatabaseType.Stage2Database,  _Stage1DatabaseConfig.DatabaseName );
            }
            else if(dbConfigActionRecTrail.DatabaseType == LogServerDatabaseType.LogDatabase)
            {
                // The log database check likewise receives the stage 2 database name.
                dbConfigWrapper = new LogServerDatabaseConfigurationWrapper(LogServerDatabaseType.LogDatabase, _Stage2DatabaseConfig.DatabaseName);
            }
            else
            {
                // The status and stage 1 checks need no other database's name.
                dbConfigWrapper = new LogServerDatabaseConfigurationWrapper(dbConfigActionRecTrail.DatabaseType);
            }

            // The closure captures the configuration and wrapper. Nothing is contacted until the
            // task actually runs.
            Func<DatabaseStatusCheckResult> dbStatusCheck = () =>
                                                            {
                                                                return dbConfigWrapper.DiscoverStatusOfDatabase(configuration);
                                                            };

            try
            {
                // The task is created but not started. If the shared token is already cancelled
                // when it runs, it ends up cancelled rather than running the check.
                task = new Task<DatabaseStatusCheckResult>(dbStatusCheck, _CancellationTaskSource.Token);
                // These flags leave only the ran-to-completion case, so reading x.Result here
                // cannot throw.
                task.ContinueWith(x =>
                                  {
                                      OnTaskDatabaseDiscoveryCompletion(x.Result, dbConfigActionRecTrail);
                                  },
                                  TaskContinuationOptions.NotOnFaulted |
                                  TaskContinuationOptions.NotOnCanceled |
                                  TaskContinuationOptions.ExecuteSynchronously);

                // These flags leave only the faulted case.
                task.ContinueWith(x =>
                                  {
                                      OnTaskDatabaseDiscoveryFailed(x, dbConfigActionRecTrail);
                                  },
                                  TaskContinuationOptions.NotOnRanToCompletion |
                                  TaskContinuationOptions.NotOnCanceled |
                                  TaskContinuationOptions.ExecuteSynchronously);

                // Ownership passes to returnTask. Clearing task means the catch below only
                // disposes a task that was not handed out.
                returnTask = task;
                task       = null;
            }
            catch (Exception exception)
            {
                if (task != null)
                {
                    task.Dispose();
                }
                // Out-of-memory is rethrown after disposal. Any other exception is traced, and
                // null is returned.
                if (exception is OutOfMemoryException)
                {
                    throw;
                }
                _TraceSource.TraceEvent(TraceEventType.Error,
                                        0,
                                       "Discovery database worker BuildDiscoverDatabaseStatusTask {0} {1}", exception.Message, exception.StackTrace);
            }
            // A null return makes the caller's RunSynchronously throw, and the worker's catch then
            // reports that as a failure of the whole pass.
            return returnTask;
        }

        private void OnTaskDatabaseDiscoveryCompletion(DatabaseStatusCheckResult status, 
                                                       DatabaseConfigurationActionTrail actionRecTrail )
        {
            // The status is passed to DbActionWorker.UpdateNextAction with the trail before
            // subscribers receive it.
            DbActionWorker.UpdateNextAction(status, actionRecTrail);

            OnDatabaseDiscoveryCompleted(actionRecTrail);
        }

        private void OnTaskDatabaseDiscoveryFailed(Task<DatabaseStatusCheckResult> t, 
                                                   DatabaseConfigurationActionTrail actionRecTrail)
        {
            // Flatten merges nested AggregateExceptions into one level for the trace. The trail is
            // marked failed here whether or not anyone is subscribed.
            if (t.Exception != null)
            {
                AggregateException exception = t.Exception.Flatten();
                actionRecTrail.DatabaseStatusCheckResult = DatabaseStatusCheckResult.UnexpectedErrorStatusCheckFailed;
                _TraceSource.TraceEvent(TraceEventType.Error,
                                        0,
                                       "Discovery database worker failed {0} {1}", actionRecTrail.DatabaseName, exception);
                OnDatabaseDiscoveryFailed(actionRecTrail, exception );
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only the cancellation source is released. Disposing it does not cancel a worker that is
        /// already running.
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

        /// <summary>
        /// Each database gets a fresh configuration: its own name from ConfigOptions plus the
        /// shared server, port and credential settings.
        /// </summary>
        private void EnsureTheDatabaseConfigurationObjectsUpdated()
        {
            LogServerDatabaseConfiguration statusDatabase = new LogServerDatabaseConfiguration();
            statusDatabase.DatabaseName = ConfigOptions.ConfigurationOptions.StatusDatabaseName;
            EnsureDatabaseConfigurationIsUpdated(statusDatabase);
            _StatusDatabaseConfig = statusDatabase;

            LogServerDatabaseConfiguration stage1Database = new LogServerDatabaseConfiguration();
            stage1Database.DatabaseName = ConfigOptions.ConfigurationOptions.Stage1DatabaseName;
            EnsureDatabaseConfigurationIsUpdated(stage1Database);
            _Stage1DatabaseConfig = stage1Database;

            LogServerDatabaseConfiguration stage2Database = new LogServerDatabaseConfiguration();
            stage2Database.DatabaseName = ConfigOptions.ConfigurationOptions.Stage2DatabaseName;
            EnsureDatabaseConfigurationIsUpdated(stage2Database);
            _Stage2DatabaseConfig = stage2Database;

            LogServerDatabaseConfiguration logDatabase = new LogServerDatabaseConfiguration();
            logDatabase.DatabaseName = ConfigOptions.ConfigurationOptions.LogDatabaseName;
            EnsureDatabaseConfigurationIsUpdated(logDatabase);
            _LogDatabaseConfig = logDatabase;
        }

        private static void EnsureDatabaseConfigurationIsUpdated(LogServerDatabaseConfiguration dbConnfig)
        {
            dbConnfig.DataSource             = ConfigOptions.ConfigurationOptions.DatabaseServerName;
            dbConnfig.TcpPort                = ConfigOptions.ConfigurationOptions.DatabasePortNumber;
            dbConnfig.UseIntegratedSecurity  = ConfigOptions.ConfigurationOptions.UseWindowsAuthenticationForCreateAndManage;
            // The user name and password are copied only for SQL Server authentication. With
            // integrated security they stay at the new object's defaults.
            if (!dbConnfig.UseIntegratedSecurity)
            {
                dbConnfig.UserName               = ConfigOptions.ConfigurationOptions.SqlServerUserNameForCreateAndManage;
                dbConnfig.EncryptedPassword      = ConfigOptions.ConfigurationOptions.SqlServerPasswordForCreateAndManage;
            }
        }

        /// <summary>
        /// The trail and the configuration for each database take their names from the same
        /// ConfigOptions properties, so trail and configuration refer to the same database.
        /// </summary>
        private void Initialize()
        {
            _StatusDbConfigActionTracker = new DatabaseConfigurationActionTrail(LogServerDatabaseType.StatusDatabase, 
                                                                                ConfigOptions.ConfigurationOptions.StatusDatabaseName );
            _Stage1DbConfigActionTracker = new DatabaseConfigurationActionTrail(LogServerDatabaseType.Stage1Database, 
                                                                                ConfigOptions.ConfigurationOptions.Stage1DatabaseName);
            _Stage2DbConfigActionTracker = new DatabaseConfigurationActionTrail(LogServerDatabaseType.Stage2Database, 
                                                                                ConfigOptions.ConfigurationOptions.Stage2DatabaseName);
            _LogDbConfigActionTracker = new DatabaseConfigurationActionTrail(LogServerDatabaseType.LogDatabase, 
                                                                                ConfigOptions.ConfigurationOptions.LogDatabaseName);
            EnsureTheDatabaseConfigurationObjectsUpdated();
        }
}
