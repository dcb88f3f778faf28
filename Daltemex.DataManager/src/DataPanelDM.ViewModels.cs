/*
 * Holds the bindable state behind two progress displays: per-file transfer progress and the
 * progress window of a workspace export. FileItemTransferProgress wraps a data item, an integer
 * percentage and the last completion result, and writes that result's success back onto the item.
 * ExportWorkspaceProgressViewModel subscribes in its constructor to three events of the connection
 * it is given and keeps only events whose UserState equals its OperationGuid. It turns them into
 * stage and step text, a 0 to 100 progress value and lists of errors and warnings. Close detaches
 * those handlers, and UpdateComplete marks the export finished.
 */
namespace Daltemex.DataManager
{
    using Daltemex.Controls;
    using Daltemex.Data;
    using System;
    using System.ComponentModel;
    using ProgressChangedEventArgs = Daltemex.Data.ProgressChangedEventArgs;

    // Added for ORD-4272
    public class FileItemTransferProgress : INotifyPropertyChanged
    {
        private string _FilePath;
        private BackboneDataItem _DataItem;
        private int _Progress;
        private TransmissionCompletedEventArgs _TransmissionCompletedStatus;
        private FileItemTransferType _TransferType;

        /// <summary>
        /// Backing delegate for the PropertyChanged accessors below; it is raised only through
        /// OnPropertyChanged, which skips the call when nobody has subscribed.
        /// </summary>
        private event PropertyChangedEventHandler _PropertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }

        /// <summary>
        /// FilePath and TransferType raise no change notification, so a view bound to them will not
        /// refresh if they are reassigned after construction.
        /// </summary>
        public string FilePath
        {
            get { return _FilePath; }
            set { _FilePath = value; }
        }

        public BackboneDataItem DataItem
        {
            get { return _DataItem; }
            set
            {
                // Notifies on every assignment, even when the same item is set again.
                _DataItem = value;
                OnPropertyChanged("DataItem");
            }
        }

        public int Progress
        {
            get { return _Progress; }
            set
            {
                // Equal values are dropped, so a repeated percentage raises nothing; a real change
                // raises both Progress and the derived ProgressText, e.g. 42 becomes the text "42
                // %".
                if (_Progress != value)
                {
                    _Progress = value;
                    OnPropertyChanged("Progress");
                    OnPropertyChanged("ProgressText");
                }
            }
        }

        public string ProgressText
        {
            get { return string.Format("{0} %", _Progress); }
        }

        public TransmissionCompletedEventArgs TransmissionCompletedStatus
        {
            get { return _TransmissionCompletedStatus; }
            set
            {
                // A null result is ignored and the previous one is kept; assigning the same result
                // object again is also skipped, so the data item is not rewritten.
                if ((null != value) && (_TransmissionCompletedStatus != value))
                {
                    // ORD-5439 : 
                    // Set FileIsOnDataServer = false when file transfer failed.
                    if (null != DataItem)
                    {
                        // Writes the outcome onto the item as a string flag, "1" when Succeeded is
                        // true and "0" otherwise, before the new result is stored and announced.
                        DataItem.FileIsOnDataServer = value.Succeeded ? "1" : "0";
                    }

                    _TransmissionCompletedStatus = value;
                    OnPropertyChanged("TransmissionCompletedStatus");
                }
            }
        }

        public FileItemTransferType TransferType
        {
            get { return _TransferType; }
            set { _TransferType = value; }
        }

        public FileItemTransferProgress(BackboneDataItem item, FileItemTransferType transferType, string filePath)
            : this(item, transferType)
        { FilePath = filePath; }

        public FileItemTransferProgress(BackboneDataItem item, FileItemTransferType transferType)
        {
            this.DataItem = item;
            // _Progress already starts at 0, so this assignment raises no notification.
            this.Progress = 0;
            this.TransferType = transferType;
        }

        public FileItemTransferProgress(ProgressChangedEventArgs arg, FileItemTransferType transferType)
        {
            this.DataItem = arg.Item;
            // The event's progress is cast to int, so any fractional part is dropped.
            this.Progress = (int)arg.Progress;
            this.TransferType = transferType;
        }

        #region private methods
        private void OnPropertyChanged(string propertyName)
        {
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }

    public class ExportWorkspaceProgressViewModel : IProgressOperationStepAndStage, INotifyPropertyChanged
    {
        /// <summary>
        /// Source of the export, completion and download events; set once in the constructor and
        /// detached from in Close.
        /// </summary>
        private readonly BackboneConnection _Connection;
        private bool _CloseButtonEnabled;
        private string _ExportStageInfo;
        private string _ExportStepInfo;
        private double _Progress;
        private string _TitleWindow;
        private string _WorkspacePath;

        /// <summary>
        /// Progress snapshot taken when the first download event arrives; -1 marks it as not yet
        /// taken, and the flag below keeps it from being taken a second time.
        /// </summary>
        private double _lastProgressBeforeDownload = -1;
        private bool _lastProgressBeforeDownloadSetOnce = false;

        /// <summary>
        /// Starts as the hide label and is switched to the OK label when the export completes or an
        /// error is recorded.
        /// </summary>
        private string _closeButtonLabel = Daltemex.DataManager.Properties.Resources.ButtonHideLabel;

        /// <summary>
        /// True once the export has completed.
        /// </summary>
        private bool _operationCompleted;
        private string _fileName;
        private string _fileLocation;
        private System.Collections.ObjectModel.ObservableCollection<string> _errors =
            new System.Collections.ObjectModel.ObservableCollection<string>();
        private System.Collections.ObjectModel.ObservableCollection<string> _warnings =
            new System.Collections.ObjectModel.ObservableCollection<string>();
        private int _errorsCount = 0;
        private bool _hasErrors = false;
        private int _warningsCount = 0;
        /// <summary>
        /// Collapsed until the first error or warning is counted; this class never sets it back to
        /// Collapsed.
        /// </summary>
        private System.Windows.Visibility _countersAreVisibile = System.Windows.Visibility.Collapsed;

        private event PropertyChangedEventHandler _PropertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }

        /// <summary>
        /// Not callable from outside the class, so every instance comes through the constructor
        /// that requires a connection.
        /// </summary>
        private ExportWorkspaceProgressViewModel()
        { }

        internal ExportWorkspaceProgressViewModel(string workspaceName, string exportFileName, string exportFileLocation, BackboneConnection connection, Guid operationGuid)
        {
            if (null == connection) { throw new ArgumentNullException("connection"); }
            _Connection = connection;
            // These subscriptions make the connection hold a reference to this instance until
            // Close removes them.
            _Connection.ExportOperationProgress += new EventHandler<BackboneConnectionOperationProgressEventArgs>(ExportOperationProgress);
            _Connection.ExportCompleted += new EventHandler<ExportOperationCompletedEventArgs>(Connection_ExportCompleted);
            _Connection.DownloadProgress += DownloadProgress;

            OperationGuid = operationGuid;
            _WorkspacePath = workspaceName;
            _TitleWindow = Daltemex.DataManager.Properties.Resources.ExportWorkspace;
            _fileName = exportFileName;
            _fileLocation = exportFileLocation;
            // Initial texts are set through the properties; no handler can be attached yet, so
            // these notifications reach no one.
            StageInfo = Daltemex.Common.ImportExportProgress.GetStageResourceString(Daltemex.Common.ImportExportProgress.Stage.DownloadPresentations);
            StepInfo = Daltemex.Common.ImportExportProgress.GetStepResourceString(Daltemex.Common.ImportExportProgress.Step.CollectingWSInformation);
        }

        public bool CloseButtonEnabled
        {
            get { return _CloseButtonEnabled; }
            set
            {
                // Raises a notification on every assignment, unlike the text properties, which
                // compare first.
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
            get { return _ExportStageInfo; }
            set
            {
                // string.Compare treats two nulls as equal, so only a real text change, including
                // to or from null, raises a notification; StepInfo, TitleWindow and WorkspacePath
                // follow the same rule.
                if (0 != string.Compare(_ExportStageInfo, value, StringComparison.InvariantCulture))
                {
                    _ExportStageInfo = value;
                    OnPropertyChanged("StageInfo");
                }
            }
        }

        public string StepInfo
        {
            get { return _ExportStepInfo; }
            set
            {
                if (0 != string.Compare(_ExportStepInfo, value, StringComparison.InvariantCulture))
                {
                    _ExportStepInfo = value;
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
                // No equality check: each SetProgress call or download event raises a notification
                // even if the value is unchanged.
                _Progress = value;
                OnPropertyChanged("Progress");
            }
        }

        public string TitleWindow
        {
            get { return _TitleWindow; }
            set
            {
                if (0 != string.Compare(_TitleWindow, value, StringComparison.InvariantCulture))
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
                if (0 != string.Compare(_WorkspacePath, value, StringComparison.InvariantCulture))
                {
                    _WorkspacePath = value;
                    OnPropertyChanged("WorkspacePath");
                }
            }
        }

        /// <summary>
        /// Specifies the file name for created mpk file
        /// </summary>
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                // String != is an ordinal comparison, unlike the invariant-culture comparison used
                // by the text properties above.
                if (value != this._fileName)
                { 
                    _fileName = value;
                    OnPropertyChanged("FileName");
                }
            }
        }

        /// <summary>
        /// Specifies the file location for created mpk file
        /// </summary>
        public string FileLocation
        {
            get
            {
                return _fileLocation;
            }
            set
            {
                if (value != this._fileLocation)
                {
                    _fileLocation = value;
                    OnPropertyChanged("FileLocation");
                }
            }
        }

        /// <summary>
        /// Stores Error Messages
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> Errors
        {
            get
            {
                // Returned directly, so callers can add to it; the counters and HasErrors only
                // follow such additions when HandleErrorsAndWarnUpdates runs, as
                // ExportStatusToFailed does.
                return _errors;
            }
        }

        /// <summary>
        /// Stores Warning Messages
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> Warnings
        {
            get
            {
                return _warnings;
            }
        }

        /// <summary>
        /// Total count of Errors
        /// </summary>
        public int ErrorsCount
        {
            get
            {
                return _errorsCount;
            }
            set
            {
                if (this._errorsCount != value)
                {
                    this._errorsCount = value;
                    OnPropertyChanged("ErrorsCount");
                }
            }
        }

        /// <summary>
        /// Defines if has any errors
        /// </summary>
        public bool HasErrors
        {
            get
            {
                return _hasErrors;
            }
            set
            {
                if (this._hasErrors != value)
                {
                    this._hasErrors = value;
                    OnPropertyChanged("HasErrors");
                }
            }
        }

        /// <summary>
        /// Total number of warnings
        /// </summary>
        public int WarningsCount
        {
            get
            {
                return _warningsCount;
            }
            set
            {
                if (this._warningsCount != value)
                {
                    this._warningsCount = value;
                    OnPropertyChanged("WarningsCount");
                }
            }
        }

        public System.Windows.Visibility CountersAreVisibile
        {
            get
            {
                return _countersAreVisibile;
            }
            set
            {
                if (this._countersAreVisibile != value)
                {
                    this._countersAreVisibile = value;
                    OnPropertyChanged("CountersAreVisibile");
                }
            }
        }

        #region private methods

        public void Close()
        {
            // A newly created delegate still removes the original subscription because delegates
            // compare equal by target and method.
            _Connection.ExportOperationProgress -= new EventHandler<BackboneConnectionOperationProgressEventArgs>(ExportOperationProgress);
            _Connection.DownloadProgress -= DownloadProgress;
            _Connection.ExportCompleted -= Connection_ExportCompleted;
        }

        public void ExportStatusToFailed(string error)
        {
            // Goes through the same update path as error events from the connection, so the window
            // switches to its failed state at 100 percent.
            this.Errors.Add(error);
            HandleErrorsAndWarnUpdates();
        }

        internal void UpdateStepToMoveFileFromCache()
        {
            StepInfo = Daltemex.Common.ImportExportProgress.GetStepResourceString(Daltemex.Common.ImportExportProgress.Step.MovingFilesFromCache);
        }

        public void UpdateComplete()
        {
            StepInfo = Daltemex.Common.ImportExportProgress.GetStepResourceString(Daltemex.Common.ImportExportProgress.Step.ExportOperationCompleted);
            StageInfo = Daltemex.Common.ImportExportProgress.GetStageResourceString(Daltemex.Common.ImportExportProgress.Stage.ExportOperationCompleted);
            // Passing the total as both arguments gives 100 percent.
            SetProgress(Daltemex.Common.ImportExportProgress.TotalExportSteps, Daltemex.Common.ImportExportProgress.TotalExportSteps);
            CloseButtonLabel = Daltemex.DataManager.Properties.Resources.ButtonOKLabel;
            CloseButtonEnabled = true;
            // Only this method sets the completed flag; the connection's completion event enables
            // the close button but leaves the flag false.
            _operationCompleted = true;
        }

        internal bool IsOperationCompleted()
        {
            // Any recorded error also counts as completed, so a failed export reads as finished.
            return ErrorsCount > 0 || _operationCompleted;
        }

        internal void OnPropertyChanged(string propertyName)
        {
            if (this._PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Connection ExportCompleted handler: advances the progress and enables the close button.
        /// </summary>
        private void Connection_ExportCompleted(object sender, ExportOperationCompletedEventArgs e)
        {
            Guid guid;
            // A UserState that is not a Guid, including null, means the event belongs to no
            // tracked export and is dropped.
            if (e.UserState is Guid)
            {
                guid = (Guid)e.UserState;
            }
            else
            {
                return;
            }

            if (guid.Equals(OperationGuid))
            {
                // Stops one step short of the total, leaving the final step for UpdateComplete;
                // with a total of 5 this shows 80 percent.
                SetProgress(Daltemex.Common.ImportExportProgress.TotalExportSteps - 1, Daltemex.Common.ImportExportProgress.TotalExportSteps);
                CloseButtonEnabled = true;
            }
        }

        /// <summary>
        /// Connection Progress changed handler. Sets the export progress both for step and stage.
        /// </summary>
        private void ExportOperationProgress(object sender, BackboneConnectionOperationProgressEventArgs args)
        {
            // Events whose UserState is null or a Guid other than
            // OperationGuid are ignored.
            if (OperationGuid.Equals(args.UserState))
            {
                // An error or warning event leaves stage, step and progress as they were; only the
                // message lists and counters change.
                if (args.HasErrorsOrWarnings)
                {
                    ProcessErrorsOrWarnings(args);
                }
                else
                {
                    StageInfo = args.StageInfo;
                    StepInfo = args.StepInfo;
                    SetProgress(args.CurrentStep, args.TotalSteps);
                }
            }
        }

        private void ProcessErrorsOrWarnings(BackboneConnectionOperationProgressEventArgs args)
        {
            // At most one message is taken per event, and an error wins over a warning; if both
            // are blank nothing is added, but the counters are still refreshed.
            if (!String.IsNullOrWhiteSpace(args.Error)) _errors.Add(args.Error);
            else if (!String.IsNullOrWhiteSpace(args.Warning)) _warnings.Add(args.Warning);

            HandleErrorsAndWarnUpdates();
        }

        private void HandleErrorsAndWarnUpdates()
        {
            ErrorsCount = _errors.Count;
            WarningsCount = _warnings.Count;

            // Any error overrides the step text with the failure message and forces progress to
            // 100, whatever step the export had reached.
            if (Errors.Count > 0)
            {
                HasErrors = true;
                CloseButtonLabel = Daltemex.DataManager.Properties.Resources.ButtonOKLabel;
                StepInfo = Daltemex.DataManager.Properties.Resources.WorkspaceExportFailed;
                Progress = 100;
            }

            if (ErrorsCount > 0 || WarningsCount > 0)
            {
                CountersAreVisibile = System.Windows.Visibility.Visible;
            }
        }

        private void SetProgress(int currentStep, int totalSteps)
        {
            // The cast makes the division floating point, so step 3 of 12 gives 25 rather than 0;
            // a totalSteps of zero yields infinity or NaN instead of an exception.
            Progress = ((double)currentStep / totalSteps) * 100;
        }

        /// <summary>
        /// Shows download progress while exporting.
        /// </summary>
        private void DownloadProgress(object sender, ProgressChangedEventArgs e)
        {
            Guid guid;
            if (e.UserState is Guid)
            {
                guid = (Guid)e.UserState;
            }
            else
            {
                return;
            }

            //Set the progress last before download
            if (_lastProgressBeforeDownload == -1 && _lastProgressBeforeDownloadSetOnce == false)
            {
                // The snapshot is taken on the first event carrying any Guid, before that Guid is
                // checked against OperationGuid, and is kept for the life of this instance.
                _lastProgressBeforeDownload = Progress;
                _lastProgressBeforeDownloadSetOnce = true;
            }

            if (guid.Equals(OperationGuid))
            {
                // The fraction is scaled to a whole percent with truncation: 0.257 becomes 25,
                // which is also the number shown in the step text.
                double progress = (int)(e.Progress * 100);
                // The bar moves from the snapshot to 100 as the download runs: with a snapshot of
                // 40 and e.Progress 0.25, Progress is 25 + 40 * 0.75 = 55; at 0 it stays 40, and
                // at 1 it reaches 100.
                double downloadProgress = e.Progress;
                StepInfo = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                                         Daltemex.Common.ImportExportProgress.GetStepResourceString(Daltemex.Common.ImportExportProgress.Step.DownloadVisualElements),
                                         progress);
                //Show progress for each slide steps
                Progress = progress + _lastProgressBeforeDownload * (1 - downloadProgress);
            }
        }
        #endregion
    }
}
