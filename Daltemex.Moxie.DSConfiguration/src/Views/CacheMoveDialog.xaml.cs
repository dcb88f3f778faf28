/*
 * Drives a cache relocation from a modal window, running each stage of a CacheMover on one
 * BackgroundWorker and showing progress as it goes. Clicking Start runs a chain of tasks:
 * StopService, then EstimateWork, then CheckSpaceRequirements, then UpdateDbAndMoveFiles. If the
 * data server is not running, the chain begins at CheckSpaceRequirements. Each stage's result,
 * handled on the completion event, picks and starts the next stage. CacheMover events raised
 * during a stage are passed through ReportProgress so the UI thread can update the controls. The
 * mover's events are subscribed in the constructor and unsubscribed when the window closes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Daltemex.BackboneShared;
using Daltemex.EnterpriseSetupLibrary;
using Daltemex.Moxie.DSConfiguration.ViewModels;

namespace Daltemex.Moxie.DSConfiguration.Views
{
    /// <summary>
    /// Interaction logic for CacheMoveDialog.xaml
    /// </summary>
    public partial class CacheMoveDialog : Window
    {
        /// <summary>
        /// Divisor used by FormatFileSize to turn byte counts into whole megabytes.
        /// </summary>
        private const int MBSize = 1048576; // 1 megabyte
        private CacheMover _CacheMover;
        /// <summary>
        /// Counts DataItemMove events and is never reset, so it feeds the percentage only while one
        /// move runs per dialog.
        /// </summary>
        private int _FilesProcessed;
        private bool _OverwriteExstingTargetFiles;
        /// <summary>
        /// Created only by the CacheMover constructor; the parameterless constructor leaves it
        /// null.
        /// </summary>
        private readonly BackgroundWorker backgroundWorker1;

        public CacheMoveDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The worker is created and the mover wired before InitializeComponent, and SetValues
        /// comes after it because it writes into controls that exist only once the XAML is loaded.
        /// </summary>
        internal CacheMoveDialog(CacheMover cacheMover)
        {
            backgroundWorker1 = new BackgroundWorker();
            // Without this flag, every ReportProgress call in this class would throw
            // InvalidOperationException.
            backgroundWorker1.WorkerReportsProgress = true;
            _CacheMover = cacheMover;
            WireCacheMover();

            // Setup callbacks
            Loaded += FormCacheMove_Load;
            Closed += FormCacheMove_FormClosed;

            // Initialize GUI
            InitializeComponent();

            // Show current values
            SetValues();
        }

        private void SetValues()
        {
            if (_CacheMover != null)
            {
                textBoxDatabaseDetails.Text = _CacheMover.DatabaseDetails;
                textBoxNumberOfItems.Text = _CacheMover.NumberOfFiles.ToString();
                textBoxSpaceAvailable.Text = FormatFileSize(_CacheMover.SpaceAvailable);
                textBoxSpaceRequired.Text = FormatFileSize(_CacheMover.SpaceRequired);
                textBoxOldLocation.Text = _CacheMover.OldCacheLocationPath;
                textBoxNewLocation.Text = _CacheMover.NewCacheLocationPath;
                // Passing false updates the status and buttons without a message box, so a
                // shortfall found at open time is shown quietly.
                EnsureUIUpdatesForNotAvailableSpace(false);
            }
        }

        private void EnsureUIUpdatesForNotAvailableSpace(bool useMessageBox)
        {
            // When space is short, Start is disabled and Cancel enabled, so the user can only
            // leave the dialog.
            if (!_CacheMover.CheckSpaceRequirements())
            {
                textBoxStatus.Text = Moxie.DSConfiguration.Resources.CacheMove.NotEnoughSpaceAvailable;
                this._ButtonStartMove.IsEnabled = false;
                this._ButtonCancel.IsEnabled = true;
            }

            // Shows the box whenever asked, whatever the check found; the only caller passing true
            // does so after the check has already failed.
            if (useMessageBox)
            {
                System.Windows.MessageBox.Show(Application.Current.MainWindow, Moxie.DSConfiguration.Resources.CacheMove.NotEnoughSpaceAvailable);
            }
        }

        private void _ButtonClose_Click(object sender, EventArgs e)
        {
            DialogResult = false;
        }

        private void WireCacheMover()
        {
            if (_CacheMover != null)
            {
                _CacheMover.DataItemMove += _CacheMover_DataItemMove;
                _CacheMover.CacheMoveSpaceChanged += _CacheMover_CacheMoveSpaceChanged;
                _CacheMover.ProgressChanged += _CacheMover_ProgressChanged;
            }
        }

        private void UnwireCacheMover()
        {
            if (_CacheMover != null)
            {
                _CacheMover.DataItemMove -= _CacheMover_DataItemMove;
                _CacheMover.CacheMoveSpaceChanged -= _CacheMover_CacheMoveSpaceChanged;
                _CacheMover.ProgressChanged -= _CacheMover_ProgressChanged;
            }
        }

        /// <summary>
        /// Raised during DoWork on the worker thread; ReportProgress hands the item to the UI
        /// thread instead of touching controls here.
        /// </summary>
        private void _CacheMover_DataItemMove(object sender, CacheItemMoveEventArgs e)
        {
            _FilesProcessed++;
            if (_CacheMover.NumberOfFiles != 0)
            {
                // Integer percentage, e.g. 50 of 200 files gives (100*50)/200 = 25. The zero check
                // above prevents a divide-by-zero.
                int progress = (100 * _FilesProcessed) / _CacheMover.NumberOfFiles;
                backgroundWorker1.ReportProgress(progress, e);
            }
        }

        private void _CacheMover_ProgressChanged(object sender, CacheMoveOperationProgressArgs e)
        {
            if (backgroundWorker1 != null)
            {
                // The fixed value 1 only fills the percentage argument; the progress handler uses
                // just the state object for these arguments.
                backgroundWorker1.ReportProgress(1, e);
            }
        }

        private void _CacheMover_CacheMoveSpaceChanged(object sender, CacheMoveSpaceEventArgs e)
        {
            backgroundWorker1.ReportProgress(e.Progress, e);
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // The argument passed to RunWorkerAsync selects which single stage this run performs.
            var task = ((MoveTaskEnum)e.Argument);

            switch (task)
            {
                case MoveTaskEnum.StopService:
                    {
                        worker.ReportProgress(1, Moxie.DSConfiguration.Resources.CacheMove.DataServerServiceStopping);
                        string errorMsg;
                        if (_CacheMover.EnsureDataServerServiceIsStopped(out errorMsg))
                        {
                            e.Result = MoveTaskResultEnum.ServicesStopped;
                        }
                        else
                        {
                            // An exception thrown in DoWork is captured by the worker and arrives
                            // as e.Error in RunWorkerCompleted, where its message is shown.
                            throw new InvalidOperationException(errorMsg);
                        }
                        break;
                    }
                case MoveTaskEnum.CheckSpaceRequirements:
                    {
                        worker.ReportProgress(1, Moxie.DSConfiguration.Resources.CacheMove.CheckingAvailableSpace);
                        // The boolean result is ignored here; the completion handler calls the
                        // check again on the UI thread to decide whether to go on.
                        _CacheMover.CheckSpaceRequirements();
                        e.Result = MoveTaskResultEnum.CheckedSpaceRequirements;
                        break;
                    }
                case MoveTaskEnum.EstimateWork:
                    {
                        _CacheMover.EstimateWork();
                        e.Result = MoveTaskResultEnum.EstimateWorkDone;
                        break;
                    }

                case MoveTaskEnum.UpdateDbAndMoveFiles:
                    {
                        worker.ReportProgress(1, Moxie.DSConfiguration.Resources.CacheMove.UpdateRecordsAndMoveFiels);
                        _CacheMover.DoWork();
                        e.Result = MoveTaskResultEnum.UpdatedDbAndMovedFiles;
                        break;
                    }
                default:
                    break;
            }
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // Any failure ends the chain; only Cancel is re-enabled, so the user can close but not
            // restart.
            if (e.Cancelled || e.Error != null)
            {
                // Error ending process
                var msg = string.Format(Moxie.DSConfiguration.Resources.CacheMove.ErrorProcessWillNotContinue, System.Environment.NewLine, e.Error.Message);
                MessageBox.Show(Application.Current.MainWindow, msg, Moxie.DSConfiguration.Resources.CacheMove.ErrorMsgboxCaption, MessageBoxButton.OK, MessageBoxImage.Stop);
                _ButtonCancel.IsEnabled = true;
            }
            else
            {
                // Setup new task based on the result of the previous task
                switch ((MoveTaskResultEnum)e.Result)
                {
                    case MoveTaskResultEnum.ServicesStopped:
                        // Starting the next run here is allowed because the worker is no longer
                        // busy once RunWorkerCompleted is raised.
                        worker.RunWorkerAsync(MoveTaskEnum.EstimateWork);
                        break;
                    case MoveTaskResultEnum.CheckedSpaceRequirements:
                        if (_CacheMover.CheckSpaceRequirements())
                        {
                            worker.RunWorkerAsync(MoveTaskEnum.UpdateDbAndMoveFiles);
                        }
                        else
                        {
                            EnsureUIUpdatesForNotAvailableSpace(true);
                        }
                        break;
                    case MoveTaskResultEnum.EstimateWorkDone:
                        // The overwrite choice is copied to the mover before the space check, so
                        // the later file move uses it.
                        if (GetUserConfimationForFileOverwrite())
                        {
                            _CacheMover.OverwriteFilesInTargetFolder = _OverwriteExstingTargetFiles;
                            worker.RunWorkerAsync(MoveTaskEnum.CheckSpaceRequirements);
                        }
                        else
                        {
                            // stop everything, the user decided not ofervrite.
                        }
                        break;
                    case MoveTaskResultEnum.UpdatedDbAndMovedFiles:
                        textBoxStatus.Text = Moxie.DSConfiguration.Resources.CacheMove.CacheMoveCompleted;
                        _ButtonCancel.IsEnabled = true;
                        break;
                    default:
                        break;
                }
            }
        }

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

            // The handler tells updates apart by the type of UserState: a moved item, new space
            // figures, an operation state, or a plain status string.
            CacheItemMoveEventArgs ea = e.UserState as CacheItemMoveEventArgs;
            if (ea != null)
            {
                // Clamps the bar to 1–100, so a count past the estimate, or a zero percentage,
                // stays within range.
                int progress = Math.Max(Math.Min(e.ProgressPercentage, 100), 1);
                progressBarCacheMove.Value = progress;
                string text = ""; 
                var item = ea.DataItem;
                if (item != null)
                {
                    text = item.Locator;
                }
                else
                {
                    text = ea.Filename;
                }
                textBoxCurrentItem.Text = text;
                if(!string.IsNullOrEmpty(text))
                {
                    // The guard keeps the start index from becoming -1, which would throw for an
                    // empty string.
                    textBoxCurrentItem.Select(text.Length -1, 0); // always show the last part of the string which is more important to us. 
                }
            }
            else
            {
                CacheMoveSpaceEventArgs sa = e.UserState as CacheMoveSpaceEventArgs;
                if (sa != null)
                {
                    textBoxSpaceAvailable.Text = FormatFileSize(sa.SpaceAvailable);
                    textBoxSpaceRequired.Text = FormatFileSize(sa.SpaceRequired);
                    // The file count is read again here because a space update can follow an
                    // estimate that changed it.
                    textBoxNumberOfItems.Text = _CacheMover.NumberOfFiles.ToString();
                }
                else
                {
                    CacheMoveOperationProgressArgs ga = e.UserState as CacheMoveOperationProgressArgs;
                    if (ga != null)
                    {
                        var value = CacheMoveHelper.GetDisplayString(ga.State);
                        textBoxStatus.Text = value;
                    }
                    else
                    {
                        string text = e.UserState as string;
                        if (!string.IsNullOrEmpty(text))
                        {
                            textBoxStatus.Text = text;
                        }
                    }
                }
            }
        }

        private bool GetUserFinalConfirmationStartMove()
        {
             var msg = string.Format(Moxie.DSConfiguration.Resources.CacheMove.StartMoveFilesConfirmation, System.Environment.NewLine);
             var result = System.Windows.MessageBox.Show(this, msg, Moxie.DSConfiguration.Resources.CacheMove.StartMoveFilesConfirmationMsgboxCaption, MessageBoxButton.YesNo, MessageBoxImage.Question);
            return result == MessageBoxResult.Yes;

        }

        private bool GetUserConfimationForFileOverwrite()
        {
            // Resets the stored choice to false and returns true, so the chain always continues,
            // with overwriting off.
            _OverwriteExstingTargetFiles = false;
            return true;
        }


        private string FormatFileSize(long value)
        {
            // Integer division truncates: 1,572,864 bytes shows as "1 MB", and anything under 1 MB
            // shows as "0 MB".
            return string.Format("{0} MB", (value / MBSize));
        }

        private void _ButtonStartMove_Click(object sender, EventArgs e)
        {
            // A running service must be stopped first, so the chain begins at StopService only
            // after the user agrees.
            if (_CacheMover.IsDataServerRunning())
            {
                var msg = string.Format(Moxie.DSConfiguration.Resources.CacheMove.DataServerServiceStopConfirmation, System.Environment.NewLine);
                var result = System.Windows.MessageBox.Show(Application.Current.MainWindow, msg, Moxie.DSConfiguration.Resources.CacheMove.DataServerStopMsgboxCaption, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    backgroundWorker1.RunWorkerAsync(MoveTaskEnum.StopService);
                    this._ButtonStartMove.IsEnabled = false;
                    this._ButtonCancel.IsEnabled = false;
                }
                else
                {
                    // If the user declines, Start stays disabled for the life of this dialog, and
                    // only Cancel is left.
                    this._ButtonStartMove.IsEnabled = false;
                    this._ButtonCancel.IsEnabled = true;
                }
            }
            else
            {
                // When the service is already stopped, the estimate stage is skipped and the chain
                // begins with the space check.
                if (!GetUserFinalConfirmationStartMove())
                {
                    return;
                }
                _CacheMover.OverwriteFilesInTargetFolder = false; // depends on a later question. 
                this._ButtonStartMove.IsEnabled = false;
                // Both buttons stay disabled while the chain runs, until completion or an error
                // turns Cancel back on.
                this._ButtonCancel.IsEnabled = false;
                backgroundWorker1.RunWorkerAsync(MoveTaskEnum.CheckSpaceRequirements);

            }
        }

        private void FormCacheMove_FormClosed(object sender, EventArgs e)
        {
            // Removes this window's handlers from the mover so it no longer raises events into a
            // closed dialog.
            UnwireCacheMover();
        }

        private void FormCacheMove_Load(object sender, EventArgs e)
        {
            // The worker's handlers are attached on Loaded, so Start depends on the window having
            // loaded first.
            backgroundWorker1.DoWork += backgroundWorker1_DoWork;
            backgroundWorker1.ProgressChanged += backgroundWorker1_ProgressChanged;
            backgroundWorker1.RunWorkerCompleted += backgroundWorker1_RunWorkerCompleted;
            _ButtonCancel.Focus();
        }
    }
}
