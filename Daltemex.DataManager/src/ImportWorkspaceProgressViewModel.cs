/*
 * Tracks the progress of one workspace import and exposes it as bindable properties for a progress
 * window. The constructor subscribes to the connection's import-progress, import-completed and
 * upload-progress events. Each handler acts only on events whose UserState is this instance's
 * OperationGuid, so several imports can share one connection. Upload progress fills the first
 * tenth of the bar, and stage progress events set the stage, step and percentage. Errors and
 * warnings are collected into lists whose counters switch the window into a failed state, and
 * Close removes the three subscriptions made by the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.DataManager.Properties;

namespace Daltemex.DataManager
{
    public class ImportWorkspaceProgressViewModel : IProgressOperationStepAndStage, INotifyPropertyChanged
    {
        /// <summary>
        /// The connection whose events drive this instance. The subscriptions made in the
        /// constructor keep this object reachable from the connection until Close removes them.
        /// </summary>
        private readonly BackboneConnection _Connection;

        private bool _CloseButtonEnabled;
        /// <summary>
        /// Starts as the hide label and switches to the OK label once the import completes or an
        /// error is recorded.
        /// </summary>
        private string _closeButtonLabel = Resources.ButtonHideLabel;
        private string _ImportStageInfo;
        private string _ImportStepInfo;
        private double _Progress;
        private string _TitleWindow;
        private string _WorkspacePath;

        private bool _operationCompleted;
        private string _fileName;
        private string _fileLocation;

        private readonly ObservableCollection<string> _errors = new ObservableCollection<string>();
        private readonly ObservableCollection<string> _warnings = new ObservableCollection<string>();
        private int _errorsCount;
        private bool _hasErrors;
        private int _warningsCount;
        /// <summary>
        /// Collapsed until the first error or warning arrives, because HandleErrorsAndWarnUpdates
        /// only ever sets it to Visible.
        /// </summary>
        private Visibility _countersAreVisibile = Visibility.Collapsed;

        private ImportWorkspaceProgressViewModel()
        {
        }

        internal ImportWorkspaceProgressViewModel(string workspaceName, string exportFileName,
            string exportFileLocation, BackboneConnection connection, Guid operationGuid)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }


            _Connection = connection;

            _Connection.ImportOperationProgress += ImportOperationProgress;
            _Connection.ImportCompleted += ImportCompleted;
            _Connection.UploadProgress += UploadProgress;

            OperationGuid = operationGuid;
            _WorkspacePath = workspaceName;
            _TitleWindow = Resources.ImportWorkspace;
            _fileName = exportFileName;
            _fileLocation = exportFileLocation;
        }


        /* I I N T E R F A C E     M E M B E R S */

        public bool CloseButtonEnabled
        {
            get { return _CloseButtonEnabled; }
            set
            {
                _CloseButtonEnabled = value;
                OnPropertyChanged("CloseButtonEnabled");
            }
        }


        public string CloseButtonLabel
        {
            get { return _closeButtonLabel; }
            set
            {
                _closeButtonLabel = value;
                OnPropertyChanged("CloseButtonLabel");
            }
        }

        public string StageInfo
        {
            get { return _ImportStageInfo; }
            set
            {
                // Raises a change only when the text differs, so repeated identical step texts do
                // not refresh bound views. StepInfo, TitleWindow and WorkspacePath follow the same
                // rule.
                if (String.Compare(_ImportStageInfo, value, StringComparison.InvariantCulture) != 0)
                {
                    _ImportStageInfo = value;
                    OnPropertyChanged("StageInfo");
                }
            }
        }

        public string StepInfo
        {
            get { return _ImportStepInfo; }
            set
            {
                if (String.Compare(_ImportStepInfo, value, StringComparison.InvariantCulture) != 0)
                {
                    _ImportStepInfo = value;
                    OnPropertyChanged("StepInfo");
                }
            }
        }

        public Guid OperationGuid { get; private set; }

        public double Progress
        {
            get { return _Progress; }
            set
            {
                // Raises PropertyChanged on every assignment, even when the value is unchanged.
                // BackgroundOperationMonitor relies on this to refresh the status bar on each
                // tick.
                _Progress = value;
                OnPropertyChanged("Progress");
            }
        }

        public string TitleWindow
        {
            get { return _TitleWindow; }
            set
            {
                if (String.Compare(_TitleWindow, value, StringComparison.InvariantCulture) != 0)
                {
                    _TitleWindow = value;
                    OnPropertyChanged("TitleWindow");
                }
            }
        }

        public string WorkspacePath
        {
            get { return _WorkspacePath; }
            set
            {
                if (String.Compare(_WorkspacePath, value, StringComparison.InvariantCulture) != 0)
                {
                    _WorkspacePath = value;
                    OnPropertyChanged("WorkspacePath");
                }
            }
        }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                // Uses ordinal string inequality, unlike the culture-invariant comparison used by
                // the other text properties.
                if (value != _fileName)
                {
                    _fileName = value;
                    OnPropertyChanged("FileName");
                }
            }
        }

        public string FileLocation
        {
            get { return _fileLocation; }
            set
            {
                if (value != _fileLocation)
                {
                    _fileLocation = value;
                    OnPropertyChanged("FileLocation");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<string> Errors
        {
            get { return _errors; }
        }

        public ObservableCollection<string> Warnings
        {
            get { return _warnings; }
        }

        public int ErrorsCount
        {
            get { return _errorsCount; }
            set
            {
                if (_errorsCount != value)
                {
                    _errorsCount = value;
                    OnPropertyChanged("ErrorsCount");
                }
            }
        }

        public bool HasErrors
        {
            get { return _hasErrors; }
            set
            {
                if (_hasErrors != value)
                {
                    _hasErrors = value;
                    OnPropertyChanged("HasErrors");
                }
            }
        }


        public int WarningsCount
        {
            get { return _warningsCount; }
            set
            {
                if (_warningsCount != value)
                {
                    _warningsCount = value;
                    OnPropertyChanged("WarningsCount");
                }
            }
        }

        public Visibility CountersAreVisibile
        {
            get { return _countersAreVisibile; }
            set
            {
                if (_countersAreVisibile != value)
                {
                    _countersAreVisibile = value;
                    OnPropertyChanged("CountersAreVisibile");
                }
            }
        }


        /* I M P L E M E N T A T I O N    O F    I P R O G R E S S - H O L D E R - I N T E R F A C E   */

        public void Close()
        {
            _Connection.UploadProgress -= UploadProgress;
            _Connection.ImportOperationProgress -= ImportOperationProgress;
            _Connection.ImportCompleted -= ImportCompleted;
        }

        /// <summary>
        /// Reports the local-cache copy as step 1 of the import. With a total of 10 steps,
        /// SetProgress would give 10 percent. The 1 passed to string.Format fills the step resource
        /// string's format argument.
        /// </summary>
        internal void UpdateStepToCopyMxdFileInLocalCache()
        {
            StageInfo = ImportExportProgress.GetStageResourceString(ImportExportProgress.Stage.WorkspaceImport);
            StepInfo = string.Format(CultureInfo.CurrentCulture,
                ImportExportProgress.GetStepResourceString(ImportExportProgress.Step.CopyingRemoteFileToLocalCache),
                1);
            SetProgress(1, ImportExportProgress.TotalImportSteps);
        }

        internal bool IsOperationCompleted()
        {
            // Returns true once any error has been recorded or UpdateComplete has run. A failed
            // import therefore counts as over even if no completion event arrives.
            return ErrorsCount > 0 || _operationCompleted;
        }

        public void ImportStatusToFailed(string error)
        {
            // Goes through the same counter refresh as errors from progress events, so the window
            // switches to its failed state.
            _errors.Add(error);
            HandleErrorsAndWarnUpdates();
        }

        /// <summary>
        /// Marks the import completed and forces the bar to 100 percent by calling SetProgress with
        /// equal step counts. The finish text is formatted with WorkspacePath.
        /// </summary>
        public void UpdateComplete()
        {
            CloseButtonEnabled = true;
            _operationCompleted = true;

            StepInfo =
                string.Format(CultureInfo.CurrentCulture,
                    ImportExportProgress.GetStageResourceString(ImportExportProgress.Stage.WorkspaceCompleted),
                    WorkspacePath);
            StageInfo =
                ImportExportProgress.GetStepResourceString(ImportExportProgress.Step
                    .DeleteTemporaryExtractionFolder);
            SetProgress(ImportExportProgress.TotalImportSteps, ImportExportProgress.TotalImportSteps);
            CloseButtonLabel = Resources.ButtonOKLabel;
        }

        internal void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local so that a handler removed between the null check
            // and the call cannot cause a null reference.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        internal void StartImportWorkspaceInternal()
        {
            // The constructor assigned these fields directly without notifying. Re-raising the two
            // notifications lets a view bound later pick up those values.
            if (!string.IsNullOrEmpty(WorkspacePath))
            {
                OnPropertyChanged("WorkspacePath");
                OnPropertyChanged("TitleWindow");
            }
        }

        private void ImportCompleted(object sender, OperationCompletedEventArgs e)
        {
            // UserState must be a boxed Guid equal to OperationGuid. Completions for other
            // operations on the shared connection are ignored.
            if (e.UserState is Guid)
            {
                if (((Guid) e.UserState).Equals(OperationGuid))
                {
                    UpdateComplete();
                }
            }
        }

        private void ImportOperationProgress(object sender, BackboneConnectionOperationProgressEventArgs args)
        {
            // Events whose UserState is null or a Guid other than OperationGuid are ignored.
            if (OperationGuid.Equals(args.UserState))
            {
                // Error or warning events return early, leaving stage, step and progress as they
                // were.
                if (args.HasErrorsOrWarnings)
                {
                    ProcessErrorsOrWarnings(args);
                    return;
                }

                StageInfo = args.StageInfo;
                StepInfo = args.StepInfo;
                SetProgress(args.CurrentStep, args.TotalSteps);
            }
        }

        private void ProcessErrorsOrWarnings(BackboneConnectionOperationProgressEventArgs args)
        {
            // An error takes precedence, so an event carrying both records only the error.
            // Whitespace-only text records nothing but still refreshes the counters.
            if (!string.IsNullOrWhiteSpace(args.Error))
            {
                _errors.Add(args.Error);
            }
            else if (!string.IsNullOrWhiteSpace(args.Warning))
            {
                _warnings.Add(args.Warning);
            }

            HandleErrorsAndWarnUpdates();
        }

        private void HandleErrorsAndWarnUpdates()
        {
            ErrorsCount = _errors.Count;
            WarningsCount = _warnings.Count;

            // Any recorded error marks the import as failed: the bar is forced to 100 and the
            // Close button becomes OK. Warnings alone only make the counters visible.
            if (Errors.Count > 0)
            {
                HasErrors = true;
                CloseButtonLabel = Resources.ButtonOKLabel;
                StepInfo = Resources.WorkspaceImportFailed;
                Progress = 100.0;
            }

            if (ErrorsCount > 0 || WarningsCount > 0)
            {
                CountersAreVisibile = Visibility.Visible;
            }
        }

        private void SetProgress(int currentStep, int totalSteps)
        {
            // The double casts avoid integer division. For example, 3 of 12 gives 0.25 * 100 =
            // 25.0, whereas int division would give 0. A totalSteps of zero yields infinity or NaN
            // rather than an exception.
            Progress = ((double) currentStep/(double) totalSteps)*100;
        }

        private void UploadProgress(object sender, Daltemex.Data.ProgressChangedEventArgs e)
        {
            if (e.UserState is Guid)
            {
                if (((Guid) e.UserState).Equals(OperationGuid))
                {
                    // e.Progress is scaled by 100 and truncated to a whole number. For example,
                    // 0.456 becomes 45, which later maps to 4.5 on the bar.
                    double progress = (int) (e.Progress*100.0);

                    StepInfo = string.Format(CultureInfo.CurrentCulture,
                        ImportExportProgress.GetStepResourceString(
                            ImportExportProgress.Step.UploadingInternalGeodatabaseToServer),
                        progress);

                    // After truncation the value is a whole number, so this tolerance check is in
                    // effect progress == 100.
                    if (Math.Abs(progress - 100.0) < .0000001)
                    {
                        // Queued on the current thread's dispatcher so that it runs after this
                        // handler returns, replacing the upload step text just set with the
                        // rebuild step text.
                        Dispatcher.CurrentDispatcher.BeginInvoke((Action) TransitionToDataserverRebuildStep, null);
                    }

                    //1 of 10 parts of the overall progress   
                    Progress = progress/10.0;
                }
            }
        }

        private void TransitionToDataserverRebuildStep()
        {
            // Changes only the step text. Progress stays at the 10 percent left by the final
            // upload event.
            StepInfo =
                ImportExportProgress.GetStepResourceString(
                    ImportExportProgress.Step.RebuildingDataServerDatabase);
        }
    }
}
