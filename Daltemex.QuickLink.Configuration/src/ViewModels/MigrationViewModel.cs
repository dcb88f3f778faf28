/*
 * A wizard page that migrates data from the last known install location to the current one.
 * Loading the panel runs MigrationManager through a delegate started with BeginInvoke, then moves
 * the result onto the UI dispatcher to update IsMigrating, IsMigrationFailed, NextAllowed and the
 * summary list. IsMigrationNeeded decides whether this step applies. Cancel follows Next, so both
 * become available only after a successful migration.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Daltemex.QuickLink.Configuration.Business;
using Daltemex.QuickLink.Configuration.Helpers;
using Daltemex.QuickLink.Configuration.Models;
using Daltemex.QuickLink.Logging.Interfaces;

#pragma warning disable 1591

namespace Daltemex.QuickLink.Configuration.ViewModels
{
    public class MigrationViewModel : BaseViewModel, IWizardPage
    {
        #region Members

        private ILogService _logService;
        private ObservableCollection<OperationNotification> _summaryCollection;
        private bool _isMigrating;
        private bool _isMigrationFailed;
        private bool _nextAllowed;

        #endregion

        #region Constructors
        public MigrationViewModel()
        {
            _logService = new LogService();
            _summaryCollection = new ObservableCollection<OperationNotification>();
        }
        #endregion

        /// <summary>
        /// Reading this has a side effect: when the install has not moved, the current install
        /// folder is written as the last known path.
        /// </summary>
        public static bool IsMigrationNeeded
        {
            get
            {
                if (RegistryManager.IsQuickLinkMoved)
                {
                    return true;
                }
                RegistryManager.LastQuickLinkKnownPath = RegistryManager.QuickLinkInstallFolder;
                return false;
            }
        }

        public ObservableCollection<OperationNotification> SummaryCollection
        {
            get
            {
                return _summaryCollection;
            }
        }

        public ICommand LoadedCommand
        {
            get { return new DelegateCommand(ExecuteMigration); }
        }

        public bool IsMigrating
        {
            get { return _isMigrating; }
            set
            {
                _isMigrating = value;
                RaisePropertyChanged(()=>IsMigrating);
            }
        }

        public bool IsMigrationFailed
        {
            get { return _isMigrationFailed; }
            set
            {
                _isMigrationFailed = value;
                RaisePropertyChanged(() => IsMigrationFailed);
            }
        }

        public bool NextAllowed
        {
            get 
            {
                return _nextAllowed;
            }
            // CancelAllowed is derived from this value, so its change is raised as well.
            set
            {
                _nextAllowed = value;
                RaisePropertyChanged(()=>NextAllowed);
                RaisePropertyChanged(() => CancelAllowed);
            }
        }

        public bool PreviousAllowed
        {
            get { return false; }
        }

        public override bool CancelAllowed
        {
            get
            {
                return NextAllowed;
            }
        }

        /// <summary>
        /// Runs off the UI thread; both registry paths are read when it is invoked, and the
        /// notifications are copied to an array for the result.
        /// </summary>
        private Func<AsyncMigrationResult> AsyncMigrateData = () =>
            {
                List<OperationNotification> notificationCollection;
                var migrationManager = new MigrationManager(RegistryManager.LastQuickLinkKnownPath, RegistryManager.QuickLinkInstallFolder);
                return new AsyncMigrationResult
                    {
                        IsMigrated = migrationManager.TryPerformMigration(out notificationCollection),
                        NotificationCollection = notificationCollection.ToArray()
                    };
            };

        /// <summary>
        /// The flags and the summary are reset on the UI thread, then the method returns at once
        /// while migration continues. The catch covers only starting the call, because an exception
        /// inside the delegate is rethrown by EndInvoke in the callback.
        /// </summary>
        private void ExecuteMigration()
        {
            try
            {
                IsMigrating = true;
                SummaryCollection.Clear();
                // The delegate itself is passed as the async state so the callback can call
                // EndInvoke on the same instance.
                AsyncMigrateData.BeginInvoke(result =>
                    {
                        var migrated = ((Func<AsyncMigrationResult>)result.AsyncState).EndInvoke(result);
                        // Bound properties and the ObservableCollection are changed on the UI
                        // thread.
                        Application.Current.Dispatcher.Invoke(() =>
                            {
                                IsMigrating = false;
                                IsMigrationFailed = !migrated.IsMigrated;
                                if (migrated.IsMigrated)
                                {
                                    // NextAllowed is only ever set to true here, so after a
                                    // failure it keeps its earlier value, which starts as false.
                                    NextAllowed = true;
                                }
                                foreach (var message in migrated.NotificationCollection)
                                {
                                    SummaryCollection.Add(message);
                                }
                            });
                    }, AsyncMigrateData);
            }
            catch (Exception exception)
            {
                _logService.LogError(exception, MethodBase.GetCurrentMethod());
                SummaryCollection.Add(new OperationNotification(exception.Message, MessageType.Error));
            }
        }
    }
}
