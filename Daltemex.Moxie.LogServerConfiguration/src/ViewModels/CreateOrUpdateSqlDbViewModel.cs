/*
 * Drives a wizard step that finds out the state of four log-server databases and then runs the
 * create or upgrade actions they need. On construction it seeds one action trail per database,
 * attaches handlers to a discovery worker and an action worker, and starts discovery at once. Both
 * workers report through events that may arrive off the UI thread, so each handler re-posts itself
 * to the dispatcher captured at construction and all state changes happen on that thread. An event
 * carrying a trail updates or records one database, while an event with a null trail ends a phase.
 * Discovery success gates the command that starts the actions, and a finished action run allows
 * the next button.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Daltemex.Controls.Commands;
using Daltemex.Moxie.ContentLogging.Configuration.Enums;
using Daltemex.Moxie.ContentLogging.Configuration.Model;
using Daltemex.Moxie.ContentLogging.Configuration.Properties;

namespace Daltemex.Moxie.ContentLogging.Configuration.ViewModels
{
    public class CreateOrUpdateSqlDbViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Captured from the constructing thread; worker callbacks and cursor changes are
        /// marshalled back onto it, so the view model has to be created on the UI thread.
        /// </summary>
        private readonly Dispatcher _UIDispatcher;
        private readonly DelegateCommand<object> _PerformDatabaseActionsCommand;
        /// <summary>
        /// Cursor put back when the wait cursor is switched off; it starts as the arrow.
        /// </summary>
        private Cursor _LastMouseCursor = Cursors.Arrow;
        private DatabaseConfigurationActionTrail _StatusDbConfigActionTracker;
        private DatabaseConfigurationActionTrail _Stage1DbConfigActionTracker;
        private DatabaseConfigurationActionTrail _Stage2DbConfigActionTracker;
        private DatabaseConfigurationActionTrail _LogDbConfigActionTracker;
        /// <summary>
        /// Set only by the discovery handlers: true when the completed event arrives with a null
        /// trail, false on any failure event. It gates both the command and the enabling of the
        /// actions.
        /// </summary>
        private bool _DiscoverySuccesfullyCompleted;
        private readonly DbDiscoveryWorker _DiscoveryWorker;
        private readonly DbActionWorker _ActionWorker;
        private bool _DatabaseActionsRunning;
        private bool _DatabaseActionsDone;
        private bool _ProcessDatabaseActionsIsEnabled;
        private readonly ObservableCollection<string> _ActionsPerformed = new ObservableCollection<string>();

        public CreateOrUpdateSqlDbViewModel()
        {
            _UIDispatcher = Dispatcher.CurrentDispatcher;                                   
            // The command parameter is ignored; CanExecute depends only on discovery success and
            // on no run being active.
            _PerformDatabaseActionsCommand = new DelegateCommand<object>(x => PerformDatabaseActions(), x => CanPerformDatabaseActions());
                        
            _DiscoveryWorker = new DbDiscoveryWorker();
            _DiscoveryWorker.DatabaseDiscoveryCompleted += _DiscoveryWorker_DatabaseDiscoveryCompleted;
            _DiscoveryWorker.DatabaseDiscoveryFailed += _DiscoveryWorker_DatabaseDiscoveryFailed;

            _ActionWorker = new DbActionWorker();
            _ActionWorker.DatabaseActionCompleted += _ActionWorker_DatabaseActionCompleted;
            _ActionWorker.DatabaseActionFailed += _ActionWorker_DatabaseActionFailed;

            // The collection has to exist before seeding, which adds to it, and seeding has to
            // come before discovery so that discovery results find a matching trail.
            DatabasesConfigurationActionTracker = new ObservableCollection<DatabaseConfigurationActionTrail>();                       
            EnsureDatabaseActionListIsSeeded();
            StartDatabaseDiscoveryPhase();           
        }

       

        public bool DatabaseActionsRunning
        {
            get { return _DatabaseActionsRunning; }
            private set
            {
                _DatabaseActionsRunning = value;
                NotifyPropertyChanged("DatabaseActionsRunning");
            }
        }

        public bool DatabaseActionsDone
        {
            get { return _DatabaseActionsDone; }
            // Read by IsNextButtonAllowed; it becomes true only when a run ends, or when discovery
            // finds that no database needs an action, and a failed run sets it back to false.
            private set { _DatabaseActionsDone = value; }
        }

        public bool ProcessDatabaseActionsIsEnabled
        {
            get { return _ProcessDatabaseActionsIsEnabled; }
            set
            {
                _ProcessDatabaseActionsIsEnabled = value;
                NotifyPropertyChanged("ProcessDatabaseActionsIsEnabled");
            }
        }

        public ObservableCollection<DatabaseConfigurationActionTrail> DatabasesConfigurationActionTracker { get; private set; }       
        public ICommand PerformDatabaseActionsCommand { get { return _PerformDatabaseActionsCommand; }}
        public ObservableCollection<String> ActionsPerformed { get { return _ActionsPerformed; } }
       
        public override bool IsNextButtonAllowed()
        {
            // The next button needs a finished run and nothing still running.
            return !_DatabaseActionsRunning && DatabaseActionsDone;
        }

        public void PerformDatabaseActions()
        {
            ProtectedTraceSource.TraceInformation("PerformDatabaseActions has been called");
            PerformDatabaseActionsInternal();
        }

        /// <summary>
        /// Cancels both workers and detaches the handlers so no callback reaches this object after
        /// the view is gone, then restores the cursor. Any exception except out-of-memory is traced
        /// and swallowed.
        /// </summary>
        internal void PerformCleanUpOnViewUnload()
        {
            try
            {
                if (_DiscoveryWorker != null)
                {
                    _DiscoveryWorker.CancelDiscovery();
                    _DiscoveryWorker.DatabaseDiscoveryCompleted -= _DiscoveryWorker_DatabaseDiscoveryCompleted;
                    _DiscoveryWorker.DatabaseDiscoveryFailed -= _DiscoveryWorker_DatabaseDiscoveryFailed;
                }

                if (_ActionWorker != null)
                {
                    _ActionWorker.CancelActions();
                    _ActionWorker.DatabaseActionCompleted -= _ActionWorker_DatabaseActionCompleted;
                    _ActionWorker.DatabaseActionFailed -= _ActionWorker_DatabaseActionFailed;
                }

                UpdateMouseWaitCurrsor(false);
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException) { throw; }
                ProtectedTraceSource.TraceEvent(TraceEventType.Error, 0, "PerformCleanUpOnViewUnload {0} {1}", ex.Message, ex.StackTrace);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
      
        private void StartDatabaseDiscoveryPhase()
        {
            EnsureUIUpdatesOnBeginDatabaseDiscovery();
            _DiscoveryWorker.StartDiscovery();
        }
       
        private void _DiscoveryWorker_DatabaseDiscoveryFailed(object sender, DbActionWorkerEventArgs e)
        {
            if (!_UIDispatcher.CheckAccess())
            {
                // Queues the same handler with the same arguments on the UI thread; BeginInvoke
                // returns without waiting, so this call ends here.
                Action<object, DbActionWorkerEventArgs> d = (s, args) => { _DiscoveryWorker_DatabaseDiscoveryFailed(s, args); };
                _UIDispatcher.BeginInvoke(d, sender, e);
                return;
            }

            // Any failure event, whether for one database or final, leaves discovery unsuccessful,
            // so the command stays unavailable.
            _DiscoverySuccesfullyCompleted = false;
            // A null trail ends the discovery phase, and the UI state is worked out once from all
            // seeded trails.
            if (e.ActionRecordTrail == null)
            {
                EnsureUIUpdatesOnDatabaseDiscoveryPhaseCompletion();
                return;
            }

            // Matched by database type against the seeded trails; a result for a type that was not
            // seeded is ignored.
            var dbActionTracker = DatabasesConfigurationActionTracker.Where(a => a.DatabaseType == e.ActionRecordTrail.DatabaseType).FirstOrDefault();
            if (dbActionTracker == null)
            {
                return;
            }

            if (dbActionTracker != null)
            {
                // The check result and the planned next action are copied into the seeded trail,
                // which is the instance bound to the view.
                dbActionTracker.DatabaseStatusCheckResult = e.ActionRecordTrail.DatabaseStatusCheckResult;
                dbActionTracker.NextAction = e.ActionRecordTrail.NextAction;
            }
        }

        private void _DiscoveryWorker_DatabaseDiscoveryCompleted(object sender, DbActionWorkerEventArgs e)
        {
            if (!_UIDispatcher.CheckAccess())
            {
                Action<object, DbActionWorkerEventArgs> d = (s, args) => { _DiscoveryWorker_DatabaseDiscoveryCompleted(s, args); };
                _UIDispatcher.BeginInvoke(d, sender, e);
                return;
            }

            // The flag is set before the completion method runs because that method reads it to
            // decide whether actions may be enabled.
            if (e.ActionRecordTrail == null)
            {
                _DiscoverySuccesfullyCompleted = true;
                EnsureUIUpdatesOnDatabaseDiscoveryPhaseCompletion();
                return;
            }

            var dbActionTracker = DatabasesConfigurationActionTracker.Where(a => a.DatabaseType == e.ActionRecordTrail.DatabaseType).FirstOrDefault();
            if (dbActionTracker == null)
            {
                return;
            }
            dbActionTracker.DatabaseStatusCheckResult = e.ActionRecordTrail.DatabaseStatusCheckResult;
            dbActionTracker.NextAction = e.ActionRecordTrail.NextAction;
        }

        private void EnsureUIUpdatesOnBeginDatabaseDiscovery()
        {
            UpdateMouseWaitCurrsor(true);
            ProcessDatabaseActionsIsEnabled = false;
        }

        private void EnsureUIUpdatesOnDatabaseDiscoveryPhaseCompletion()
        {
            UpdateMouseWaitCurrsor(false);
            //Database actions are enabled only when no trail is NotCompleted or NoFurtherActionIsAllowed
            var processDatabaseActionsIsEnabled = !DatabasesConfigurationActionTracker.Any(i => i.NextAction == DatabaseAction.NotCompleted || i.NextAction == DatabaseAction.NoFurtherActionIsAllowed);
            if (_DiscoverySuccesfullyCompleted)
            {
                ProcessDatabaseActionsIsEnabled = processDatabaseActionsIsEnabled;
            }
            else
            {
                ProcessDatabaseActionsIsEnabled = false;
            }
            //We will enable Proceed button when no action is needed.In this case, All pf connection tests has passed And no database action is needed
            var proceedBtnIsEnabled = DatabasesConfigurationActionTracker.All(s => s.NextAction == DatabaseAction.None);
            if (proceedBtnIsEnabled)
            {
                UpdateStateOnAllDbActionsCompleted();
            }

            // Both the command's own notification and a global requery are raised so buttons bound
            // to the command check CanExecute again after the flags changed.
            _PerformDatabaseActionsCommand.RaiseCanExecuteChanged();
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        private void _ActionWorker_DatabaseActionFailed(object sender, DbActionWorkerEventArgs e)
        {
            if (!_UIDispatcher.CheckAccess())
            {
                Action<object, DbActionWorkerEventArgs> d = (s, args) => { _ActionWorker_DatabaseActionFailed(s, args); };
                _UIDispatcher.BeginInvoke(d, sender, e);
                return;
            }

            // A failure ends the run: running and done are reset and actions disabled, then the
            // cursor is restored and the command may run again if discovery had succeeded.
            UpdateStateOnDbActionFailed();
            EnsureUIUpdatesOnCompleteDbActions();

            if (e.ActionRecordTrail == null)
            {
                return;
            }
            // With an exception present the history gets the failure message for this database.
            EnsureActionHistory(e.ActionRecordTrail, e.ExceptionEncountered);
        }

        private void _ActionWorker_DatabaseActionCompleted(object sender, DbActionWorkerEventArgs e)
        {
            if (!_UIDispatcher.CheckAccess())
            {
                Action<object, DbActionWorkerEventArgs> d = (s, args) => { _ActionWorker_DatabaseActionCompleted(s, args); };
                _UIDispatcher.BeginInvoke(d, sender, e);
                return;
            }

            // Only the final null trail marks the step done and no longer running; a trail for one
            // database comes while the later ones are still being processed. The null trail carries
            // no database to report, so nothing is added to the history.
            if (e.ActionRecordTrail == null)
            {
                // Running is cleared here, which lets CanPerformDatabaseActions return true again.
                UpdateStateOnAllDbActionsCompleted();
                EnsureUIUpdatesOnCompleteDbActions();
                return;
            }
            // A trail for one database only adds a history entry and restores the cursor; running
            // stays true until the null trail arrives.
            EnsureActionHistory(e.ActionRecordTrail, e.ExceptionEncountered);
            EnsureUIUpdatesOnCompleteDbActions();
        }

        private bool CanPerformDatabaseActions()
        {
            // Example: after a successful discovery and before any run this is true; while a run
            // is active it is false.
            return _DiscoverySuccesfullyCompleted && !_DatabaseActionsRunning;
        }

        private void PerformDatabaseActionsInternal()
        {
            EnsureUIUpdatesOnBeginDbActions();
            // UI state is set before the worker starts so the command is already disabled when the
            // first callback can arrive.
            _ActionWorker.StartActions();
        }

        private void EnsureActionHistory(DatabaseConfigurationActionTrail action, Exception ex)
        {
            string actionResult = null;
            // A null exception means success and the message is chosen by the trail's next action.
            // Any other action leaves the result null, which the format below writes as empty
            // text, so the entry shows only the time.
            if (ex == null)//means action was completed successfully
            {
               switch (action.NextAction)
               {
                   case DatabaseAction.None:                                               
                        actionResult = string.Format(CultureInfo.InvariantCulture, Resources.DatabaseActionResultDbNoActionPerfomed, action.DatabaseName, action.NextAction);
                        break;
                   case DatabaseAction.CreateDbAndSchema:                    
                        actionResult = string.Format(CultureInfo.InvariantCulture,Resources.DatabaseActionResultDbWasCreated, action.DatabaseName, action.NextAction);
                        break;
                   case DatabaseAction.UpgradeSchema:           
                        actionResult = string.Format(CultureInfo.InvariantCulture, Resources.DatabaseActionResultDatabaseUpgraded, action.DatabaseName, action.NextAction);
                        break;
                   case DatabaseAction.CreateSchema:
                        actionResult = string.Format(CultureInfo.InvariantCulture, Resources.DatabaseActionResultDbSchemaApplied, action.DatabaseName, action.NextAction);
                        break;
               }                               
            }
            else
            {
                // The failure message names only the database, not the action that was attempted.
                actionResult = string.Format(CultureInfo.InvariantCulture, Resources.DatabaseActionFailure, action.DatabaseName);             
            }
            // Local time in 24-hour form with invariant culture, for example "14:05:09 " followed
            // by the message.
            var actionStampString = string.Format(CultureInfo.InvariantCulture,"{0:HH:mm:ss} {1}",DateTime.Now,actionResult);
            ActionsPerformed.Add(actionStampString);
        }

       
        private void EnsureUIUpdatesOnBeginDbActions()
        {
            // Flags are changed before the command notifications so the requery sees running as
            // true and CanExecute returns false.
            ProcessDatabaseActionsIsEnabled = false;
            DatabaseActionsRunning = true;
            UpdateMouseWaitCurrsor(true);
            _PerformDatabaseActionsCommand.RaiseCanExecuteChanged();
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        private void EnsureUIUpdatesOnCompleteDbActions()
        {
            UpdateMouseWaitCurrsor(false);
            _PerformDatabaseActionsCommand.RaiseCanExecuteChanged();
            CommandManager.InvalidateRequerySuggested();
        }

        private void UpdateStateOnDbActionFailed()
        {
            DatabaseActionsRunning = false;
            DatabaseActionsDone = false;
            ProcessDatabaseActionsIsEnabled = false;
        }

        private void UpdateStateOnAllDbActionsCompleted()
        {
            DatabaseActionsRunning = false;
            DatabaseActionsDone = true;
            // The action button stays off after a finished run, so actions cannot be started again
            // from this step by that button.
            ProcessDatabaseActionsIsEnabled = false;            
        }
        
        private void EnsureDatabaseActionListIsSeeded()
        {           
            //Create a new DatabaseConfigurationActionTrail for every database
            _StatusDbConfigActionTracker = new DatabaseConfigurationActionTrail(LogServerDatabaseType.StatusDatabase, ConfigOptions.ConfigurationOptions.StatusDatabaseName);
            _Stage1DbConfigActionTracker = new DatabaseConfigurationActionTrail(LogServerDatabaseType.Stage1Database, ConfigOptions.ConfigurationOptions.Stage1DatabaseName);
            _Stage2DbConfigActionTracker = new DatabaseConfigurationActionTrail(LogServerDatabaseType.Stage2Database, ConfigOptions.ConfigurationOptions.Stage2DatabaseName);          
            _LogDbConfigActionTracker = new DatabaseConfigurationActionTrail(LogServerDatabaseType.LogDatabase, ConfigOptions.ConfigurationOptions.LogDatabaseName);            

            // The order of adding fixes the display order; each database type is added once, so a
            // lookup by type finds at most one trail. Database names are read from the
            // configuration options at seeding time.
            DatabasesConfigurationActionTracker.Add(_StatusDbConfigActionTracker);
            DatabasesConfigurationActionTracker.Add(_Stage1DbConfigActionTracker);
            DatabasesConfigurationActionTracker.Add(_Stage2DbConfigActionTracker);         
            DatabasesConfigurationActionTracker.Add(_LogDbConfigActionTracker);           
        }

        private void UpdateMouseWaitCurrsor(bool isOn)
        {
            // Mouse.OverrideCursor has to be set on the UI thread, so calls from other threads,
            // such as cleanup, are queued there.
            if (!_UIDispatcher.CheckAccess())
            {
                Action<bool> d = a => { UpdateMouseWaitCurrsor(a); };
                _UIDispatcher.BeginInvoke(d, isOn);
                return;
            }

            if (isOn)
            {
                // OverrideCursor applies to the whole application while set, not just to this
                // view.
                System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
            }
            else
            {
                System.Windows.Input.Mouse.OverrideCursor = _LastMouseCursor; 
            }            
        }

        /// <summary>
        /// The trace is written on every call; the workers are disposed only when disposing is
        /// true, as the public Dispose passes.
        /// </summary>
        private void Dispose(bool disposing)
        {

            ProtectedTraceSource.TraceEvent(TraceEventType.Information, 0, "Dispose call");
            if (disposing)
            {
                if (_ActionWorker != null) { _ActionWorker.Dispose(); }
                if (_DiscoveryWorker != null) { _DiscoveryWorker.Dispose(); }
                if (_ActionWorker != null) { _ActionWorker.Dispose(); }
            }
         }
    }
}
