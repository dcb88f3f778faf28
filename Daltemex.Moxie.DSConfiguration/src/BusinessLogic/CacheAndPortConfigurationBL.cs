/*
 * Backs the cache-location and communication-port page of the configuration wizard. It loads the
 * cache, data-server port and dedicated data-pipe settings into a CommPortsViewModel, watches the
 * view model's property changes, and writes the values back when the page state is saved.
 * Initialize must run before the page reacts to edits, because it records the starting cache
 * location and subscribes to PropertyChanged. When the user picks a cache folder that differs from
 * the starting location and the move check reports that a move is needed, the move controls are
 * shown and the page stays invalid until a move succeeds or the user sets IgnoreCacheMove. A
 * successful move through the evaluation and move dialogs saves the new location at once and makes
 * it the new starting point. RunAnalyzer stops the services, then for a SQL CE store runs an
 * analyze-and-repair pass and appends the report to a timestamped text file beside the database.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Daltemex.BackboneShared;
using Daltemex.Controls.Commands;
using Daltemex.EnterpriseSetupLibrary;
using Daltemex.Moxie.DSConfiguration.Resources;
using Daltemex.Moxie.DSConfiguration.Utils;
using Daltemex.Moxie.DSConfiguration.ViewModels;
using Daltemex.Moxie.DSConfiguration.Views;

namespace Daltemex.Moxie.DSConfiguration.BusinessLogic
{
    internal sealed class CacheAndPortConfigurationBL : ConfigurationBusinessLogic
    {
        /// <summary>
        /// Mover created for each move attempt in DoCheckCacheMove; any previous instance is
        /// disposed before a new one replaces it.
        /// </summary>
        CacheMover _CacheMover;
        private readonly CommPortsViewModel _commPortsViewModel;
        /// <summary>
        /// Cache location as last loaded or last successfully moved; edits are compared against it
        /// to decide whether the location has changed.
        /// </summary>
        string _originalCacheLocation;
        /// <summary>
        /// Called when the analyzer runs rather than at construction, so the store type is read at
        /// that moment.
        /// </summary>
        Func<bool> _isSqlCE;
        /// <summary>
        /// Set by the move-required check and cleared when a move succeeds or no files are found;
        /// together with _hasCacheLocationChanged it drives move visibility, CanExecuteCacheMove
        /// and page validity.
        /// </summary>
        bool _isCacheMoveRequired;
        bool _hasCacheLocationChanged;
        /// <summary>
        /// Guards Initialize so settings are read and the PropertyChanged handler attached only
        /// once, however often the page is shown.
        /// </summary>
        bool _isInitialized;

        IUxNotifications _uIHelper;

        public override DSConfigurationViewModel ViewModel
        {
            get { return _commPortsViewModel; }
        }

        internal IUxNotifications UIHelper
        {
            get { return _uIHelper; }
        }

        /// <summary>
        /// Chains to the private constructor first, so isSqlCE is checked and the view model built
        /// before the uIHelper null check runs.
        /// </summary>
        public CacheAndPortConfigurationBL(ICommand helpCommand, Func<bool> isSqlCE, IUxNotifications uIHelper)
            : this(helpCommand, isSqlCE)
        {
            if(uIHelper == null)
            {
                throw new ArgumentNullException("uIHelper");
            }

            _uIHelper = uIHelper;
        }

        /// <summary>
        /// Builds the view model and wires its commands; the move command's can-execute is bound to
        /// CanExecuteCacheMove, so its enabled state only updates when SignalCommandChanges raises
        /// the change. The move parts start collapsed until a location change calls for a move.
        /// </summary>
        private CacheAndPortConfigurationBL(ICommand helpCommand, Func<bool> isSqlCE)
        {
            if (isSqlCE == null)
            {
                throw new ArgumentNullException("isSqlCE");
            }

            _isSqlCE = isSqlCE;
            _commPortsViewModel = new CommPortsViewModel();

            _commPortsViewModel.HelpCommand = helpCommand;

            _commPortsViewModel.PageTitle = CommAndCacheOptions.PageTitle;

            _commPortsViewModel.BrowseForCacheLocation = new DelegateCommand<object>((s) => BrowseForCache());
            _commPortsViewModel.MoveCacheLocation = new DelegateCommand<object>((s) => DoCheckCacheMove(), (s) => CanExecuteCacheMove());

            _commPortsViewModel.PageTitle = CommAndCacheOptions.PageTitle;
            _commPortsViewModel.FinishButtonVisibility = Visibility.Collapsed;

            _commPortsViewModel.CacheMovePartsVisiblity = Visibility.Collapsed;

        }

        /// <summary>
        /// Determines if the state of page is valid. Used to enable navigation (Next/Finish) buttons
        /// </summary>
        public override bool IsValid()
        {
            return IsValidConfiguration();
        }

        public override void SaveStateToRepository()
        {
            // Writes all three settings groups; a successful cache move has already saved its own
            // location in DoCheckCacheMove.
            SaveData(_commPortsViewModel);
        }

        /// <summary>
        /// Load data from repository to the BusinessLogic and perform any initialization.
        /// </summary>
        public override void Initialize()
        {
            if (!_isInitialized)
            {
                ReadData();

                // Captured after ReadData and before subscribing, so setting CacheLocation while
                // loading does not count as a user change.
                _originalCacheLocation = _commPortsViewModel.CacheLocation;

                _commPortsViewModel.PropertyChanged += _commPortsViewModel_PropertyChanged;

                _isInitialized = true;
            }
        }

        public override void RefreshState()
        {
        }

        /// <summary>
        /// Services are stopped before the analyzer opens the database; the finally block restores
        /// the cursor even if stopping or analysis throws.
        /// </summary>
        public void RunAnalyzer(Window owner, MoxieServiceRestartOptions configuration)
        {
            try
            {
                _uIHelper.SetBussyCursor();
                RestartServices.StopAllServices("", owner, configuration);

                RunAnalyzerInternal();
            }
            finally
            {
                _uIHelper.SetNormalCursor();
            }
        }

        /// <summary>
        /// A missing or non-numeric data-server port falls back to 2293; for the dedicated pipe, an
        /// unparsable port or enabled flag leaves the view model's existing value untouched.
        /// </summary>
        private void ReadData()
        {
            CacheSettings.Load();
            _commPortsViewModel.CacheLocation = CacheSettings.FindValue("CacheLocation");

            DataServerPortSettings.Load();
            int port;
            if (!Int32.TryParse(DataServerPortSettings.FindValue("Port"), out port))
            {
                port = 2293;
            }

            _commPortsViewModel.DataServerPort = port;

            DedicatedDataPipeSettings.Load();
            int dedicatedPort;
            if(Int32.TryParse(DedicatedDataPipeSettings.FindValue("Port"), out dedicatedPort))
            {
                _commPortsViewModel.DedicatedDataPipePort = dedicatedPort;
            }

            bool dedicatedIsUsed;
            if(bool.TryParse(DedicatedDataPipeSettings.FindValue("Enabled"), out dedicatedIsUsed))
            {
                _commPortsViewModel.DedicatedDataPipeIsUsed = dedicatedIsUsed;
            }
        }

        private void SaveData(CommPortsViewModel viewModel)
        {
            CacheSettings.Edit("CacheLocation", viewModel.CacheLocation);
            CacheSettings.Save();

            // Numbers and the boolean are written with the invariant culture so the stored text
            // does not depend on the user's locale.
            DataServerPortSettings.Edit("Port", viewModel.DataServerPort.ToString(CultureInfo.InvariantCulture));
            DataServerPortSettings.Save();

            DedicatedDataPipeSettings.Edit("Port", viewModel.DedicatedDataPipePort.ToString(CultureInfo.InvariantCulture));
            DedicatedDataPipeSettings.Edit("Enabled", viewModel.DedicatedDataPipeIsUsed.ToString(CultureInfo.InvariantCulture));
            DedicatedDataPipeSettings.Save();
        }

        /// <summary>
        /// Cache-location edits re-run the move check, and the equal-port error box appears only
        /// when the dedicated port itself is edited. Command states are refreshed after every
        /// property change.
        /// </summary>
        void _commPortsViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CacheLocation")
            {
                ProcessCacheLocationChanges();
            }
            if (e.PropertyName == "DedicatedDataPipePort")
            {
                // For example, with the data server on 2293 and the enabled dedicated pipe set to
                // 2293, the error box is shown.
                if(_commPortsViewModel.DedicatedDataPipeIsUsed  && (_commPortsViewModel.DedicatedDataPipePort == _commPortsViewModel.DataServerPort))
                {
                    string sCaption = CommAndCacheOptions.PortError;
                    string sMessage = CommAndCacheOptions.DedicatedPortError;
                    _uIHelper.ShowAMessageBox(sMessage, sCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            SignalCommandChanges();
        }

        /// <summary>
        /// The page is invalid when the cache location is empty, a needed move is still pending, or
        /// an enabled dedicated pipe shares the data-server port.
        /// </summary>
        private bool IsValidConfiguration()
        {
            if (string.IsNullOrEmpty(_commPortsViewModel.CacheLocation))
                return false;

            // A required cache move blocks the change unless the user has chosen to ignore it.
            if (_hasCacheLocationChanged && _isCacheMoveRequired && !_commPortsViewModel.IgnoreCacheMove)
                return false; //user has chosen to change cache located but cache move required needs to be performed

            // Same port check as in the property handler, but here it applies whichever property
            // changed last, e.g. enabling the pipe after the ports were already equal.
            if(_commPortsViewModel.DedicatedDataPipeIsUsed && (_commPortsViewModel.DedicatedDataPipePort == _commPortsViewModel.DataServerPort))
            {
                return false; // The ports are the same and will not allow the DataServer to start.
            }
            return true;
        }

        /// <summary>
        /// Reverting to the original location clears the changed flag and collapses the move parts.
        /// If the move check throws, the method returns before touching visibility, so the
        /// visibility keeps its prior state while _isCacheMoveRequired is left true.
        /// </summary>
        private void ProcessCacheLocationChanges()
        {
            if (_commPortsViewModel.CacheLocation != _originalCacheLocation)
            {
                _hasCacheLocationChanged = true;
            }
            else
            {
                _hasCacheLocationChanged = false;
            }

            if (!DetermineIfCacheMoveIsRequired())
                return; //there were problems geting the Cache Move information and message displayed to user

            if (_hasCacheLocationChanged && _isCacheMoveRequired)
            {
                _commPortsViewModel.CacheMovePartsVisiblity = Visibility.Visible;
            }
            else
            {
                _commPortsViewModel.CacheMovePartsVisiblity = Visibility.Collapsed;
            }
        }

        private void ProvideInfoToUser(string message, string caption)
        {
            _uIHelper.ShowAMessageBox(message, caption);
        }

        /// <summary>
        /// Only an OK result updates CacheLocation, which through PropertyChanged re-runs the move
        /// check; cancelling changes nothing.
        /// </summary>
        private void BrowseForCache()
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                _commPortsViewModel.CacheLocation = dialog.SelectedPath;
            }
        }

        /// <summary>
        /// Asks about the original location, where existing cache files would be left behind. On
        /// any exception it treats a move as required, tells the user, and returns false so the
        /// caller skips the visibility update.
        /// </summary>
        bool DetermineIfCacheMoveIsRequired()
        {
            try
            {
                _isCacheMoveRequired = CacheMover.CacheMoveIsRequired(_originalCacheLocation);
            }
            catch (Exception ex)
            {
                _isCacheMoveRequired = true;

                string sMessage = string.Format(Resources.CacheMove.ErrorIsCacheMoveRequired, Environment.NewLine, ex.Message);
                _uIHelper.ShowAMessageBox(sMessage, CacheMove.ErrorMsgboxCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Makes WPF re-query CanExecute for the Next and Move commands; commands of any other type
        /// are left alone.
        /// </summary>
        private void SignalCommandChanges()
        {
            if (_commPortsViewModel.NextCommand is DelegateCommand<object>)
            {
                (_commPortsViewModel.NextCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
            }

            if (_commPortsViewModel.MoveCacheLocation is DelegateCommand<object>)
            {
                (_commPortsViewModel.MoveCacheLocation as DelegateCommand<object>).RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Enabled only when the location differs from the original and a move is required.
        /// </summary>
        bool CanExecuteCacheMove()
        {
            if (_hasCacheLocationChanged && _isCacheMoveRequired)
            {
                return true; 
            }

            return false;

        }

        /// <summary>
        /// The path is validated first, any previous mover is disposed, and the move is evaluated
        /// in a modal progress dialog. If evaluation returns true and there is work, the move
        /// dialog runs; a true result with no work clears the move flag and tells the user there
        /// was nothing to move.
        /// </summary>
        void DoCheckCacheMove()
        {
            string newCacheLocation = _commPortsViewModel.CacheLocation;

            if (!IsCachePathValid(newCacheLocation))
            {
                ProvideInfoToUser(CacheMove.Lbl_InvalidCacheLocation, string.Empty);
                return;
            }

            if (_CacheMover != null)
            {
                _CacheMover.Dispose();
            }

            _isCacheMoveRequired = true;

            Window parent = System.Windows.Application.Current.MainWindow;

            _CacheMover = new CacheMover(_originalCacheLocation, newCacheLocation);

            var dialog = new EvaluateCacheMoveProgress(_CacheMover);
            dialog.Owner = parent;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            bool? result = dialog.ShowDialog();
            // Clearing Owner after the modal dialog closes removes its link to the main window.
            dialog.Owner = null;
            
            if (result.HasValue && result.Value)
            {
                if (_CacheMover.HasWork)
                {
                    var cachemovedialog = new CacheMoveDialog(_CacheMover);
                    cachemovedialog.Owner = parent;
                    cachemovedialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    cachemovedialog.ShowDialog();
                }
                else
                {
                    _isCacheMoveRequired = false;
                    _uIHelper.ShowAMessageBox(CacheMove.NoFilesAtPreviousLocation, CacheMove.NoFilesMsgboxCaption, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }

            // Checked whatever the evaluation dialog returned. On success the current location
            // becomes the new original and is saved immediately, so later edits are compared
            // against it.
            if (_CacheMover.Successful)
            {
                newCacheLocation = _commPortsViewModel.CacheLocation;
                _originalCacheLocation = newCacheLocation;

                CacheSettings.Edit("CacheLocation", newCacheLocation);
                CacheSettings.Save();

                _isCacheMoveRequired = false;
            }

            SignalCommandChanges();
        }

        /// <summary>
        /// Only checks that GetFullPath accepts the string; empty text or invalid path characters
        /// make it throw. Whether the folder exists is not checked.
        /// </summary>
        bool IsCachePathValid(string cachePath)
        {
            bool returnValue = false;

            try
            {
                System.IO.Path.GetFullPath(cachePath);
                returnValue = true;
            }
            catch
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Does nothing for a non-SQL CE store or when the database file is missing. The report is
        /// appended to a file named "Analyze " plus the local time as year, month, day, hour,
        /// minute and second; write failures are traced, not thrown.
        /// </summary>
        void RunAnalyzerInternal()
        {
            bool isSQLCe = _isSqlCE();

            if (isSQLCe)
            {
                using (var analyzer = new Utils.Analyzer())
                {
                    analyzer.IsSqlServer = false;
                    analyzer.DatabasePathName = CacheMover.GetSqlCEDatabaseFullPath();

                    if (!File.Exists(analyzer.DatabasePathName)) return;

                    string result = analyzer.AnalyzeRepair(true);

                    string logFileDirectory = Path.GetDirectoryName(analyzer.DatabasePathName);

                    try
                    {
                        if (!Directory.Exists(logFileDirectory))
                        {
                            Directory.CreateDirectory(logFileDirectory);
                        }

                        logFileDirectory += @"\" + "Analyze " + DateTime.Now.ToString("yyyy MM dd HH mm ss") + ".txt";

                        File.AppendAllText(logFileDirectory, result);
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError("RunAnalyzerInternal {0}", ex);
                    }
                }
            }
        }
    }
}
