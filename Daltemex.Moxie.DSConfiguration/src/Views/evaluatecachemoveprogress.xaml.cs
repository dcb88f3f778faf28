/*
 * Dialog that runs a CacheMover's work estimate on a BackgroundWorker and closes with DialogResult
 * true on success, or false on error or refusal. About a second after Loaded, TriggerWork attaches
 * the worker handlers on the UI thread. BeginEstimateWork then either asks to stop a running data
 * server service first or starts the estimate directly. CacheMover progress is forwarded through
 * ReportProgress, so the label changes on the UI thread. Closing sets windowClosing and detaches
 * and disposes the worker; only the constructor that takes a CacheMover hooks these events.
 */
using Daltemex.EnterpriseSetupLibrary;
using Daltemex.Moxie.DSConfiguration.Resources;
using Daltemex.Moxie.DSConfiguration.ViewModels;
using System;
using System.Windows;


namespace Daltemex.Moxie.DSConfiguration.Views
{
    /// <summary>
    /// Interaction logic for EvaluateCacheMoveProgress.xaml
    /// </summary>
    public partial class EvaluateCacheMoveProgress : Window
    {
        /// <summary>
        /// Runs EstimateWork or the service stop off the UI thread; its handlers are attached only
        /// in TriggerWork.
        /// </summary>
        private readonly System.ComponentModel.BackgroundWorker backgroundWorker1 = new System.ComponentModel.BackgroundWorker();

        /// <summary>
        /// Set in Closing so that a TriggerWork queued from Loaded does nothing if the window
        /// closed during the delay.
        /// </summary>
        private bool windowClosing;

        internal EvaluateCacheMoveProgress(CacheMover worker)
        {
            if(null == worker)
            {
                throw new ArgumentNullException("worker");
            }

            backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            // Needed because ReportProgress throws InvalidOperationException when progress
            // reporting is off.
            backgroundWorker1.WorkerReportsProgress = true;

            Worker = worker;
            Worker.ProgressChanged += Worker_ProgressChanged;
            this.Closing += EvaluateCacheMoveProgress_Closing;
            this.Loaded += EvaluateCacheMoveProgress_Loaded;
            InitializeComponent();
        }

        /// <summary>
        /// Only builds the XAML content: Worker stays null and none of the Loaded or Closing
        /// handlers are attached here.
        /// </summary>
        public EvaluateCacheMoveProgress()
        {
            InitializeComponent();
        }


        internal CacheMover Worker { get; private set; }

        /// <summary>
        /// Runs on the UI thread. It shows a Yes/No prompt if the service is running, and starts
        /// the worker with the matching task. An exception from the running check shows the generic
        /// error and closes with false.
        /// </summary>
        void BeginEstimateWork(CacheMover cacheMover)
        {
            string errorMessage = string.Empty;
            try
            {
                var attemptStopDataServerService = cacheMover.IsDataServerRunning();
                if (attemptStopDataServerService)
                {

                    var msgboxMsg = string.Format(CacheMove.DataServerServiceStopConfirmation, Environment.NewLine);
                    MessageBoxResult messageBoxResult = MessageBox.Show(Application.Current.MainWindow, msgboxMsg, CacheMove.DataServerStopMsgboxCaption, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (messageBoxResult == MessageBoxResult.Yes)
                    {
                        this.labelProgress.Text = CacheMove.DataServerServiceStopping;
                        // StopService also runs the estimate once the stop succeeds, as DoWork
                        // shows.
                        this.backgroundWorker1.RunWorkerAsync(MoveTaskEnum.StopService);
                    }
                    else
                    {
                        // Setting DialogResult closes the dialog, which in turn runs the Closing
                        // cleanup.
                        DialogResult = false;
                    }
                    return;
                }
                else
                {
                    backgroundWorker1.RunWorkerAsync(MoveTaskEnum.EstimateWork);
                }
            }
            catch (Exception exc)
            {
                errorMessage = exc.Message;
                var msgboxMsg = string.Format(CacheMove.ErrorGeneric, Environment.NewLine, errorMessage);
                MessageBox.Show(Application.Current.MainWindow, msgboxMsg, CacheMove.ErrorMsgboxCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                DialogResult = false;
                return;
            }
        }

        /// <summary>
        /// May be raised on the worker thread; only the UserState is used later, so the percentage
        /// value of 1 is not read.
        /// </summary>
        void Worker_ProgressChanged(object sender, CacheMoveOperationProgressArgs e)
        {
            if(null != backgroundWorker1)
            {
                backgroundWorker1.ReportProgress(1, e);
            }
        }

        private void backgroundWorker1_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            CacheMoveOperationProgressArgs progressState = e.UserState as CacheMoveOperationProgressArgs;

            if(null != progressState)
            {
                string displayMessage = CacheMoveHelper.GetDisplayString(progressState.State);

                // Copying states leave the previous text in place instead of replacing it.
                if (progressState.State != CacheMoveOperationProgress.Copying)
                {
                    labelProgress.Text = displayMessage;
                    labelProgress.InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// e.Error holds any exception thrown in DoWork, including the InvalidOperationException
        /// carrying the stop error message. For example, an UnauthorizedAccessException or
        /// FileNotFoundException gets the file-system access text, and anything else gets the
        /// generic text.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if(null != e.Error)
            {
                string msgboxMsg = e.Error.Message;
                if(e.Error is UnauthorizedAccessException || e.Error is System.IO.FileNotFoundException)
                {
                    msgboxMsg = string.Format(CacheMove.ErrorFileSystemAccess, Environment.NewLine, e.Error.Message);
                }
                else
                {
                    msgboxMsg = string.Format(CacheMove.ErrorGeneric, Environment.NewLine, e.Error.Message);
                }

                System.Windows.MessageBox.Show(Application.Current.MainWindow, msgboxMsg, CacheMove.ErrorMsgboxCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                DialogResult = false;
            }
            else
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// Runs on a pool thread and touches no UI elements; exceptions thrown here reach
        /// RunWorkerCompleted as e.Error.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            var moveTask = (MoveTaskEnum)e.Argument;
            if (moveTask == MoveTaskEnum.EstimateWork)
            {
                Worker.EstimateWork();
            }
            else if (moveTask == MoveTaskEnum.StopService)
            {
                string errorMessage;
                // Only a true result continues to the estimate; otherwise the returned message
                // becomes the error shown to the user.
                var result = Worker.EnsureDataServerServiceIsStopped(out errorMessage);
                if (result == true)
                {
                    Worker.EstimateWork();
                }
                else
                {
                    throw new InvalidOperationException(errorMessage);
                }
            }
        }


        /// <summary>
        /// Sleeps one second on a pool thread, then queues TriggerWork back on the dispatcher. The
        /// window is therefore shown for about a second before any prompt or work begins.
        /// </summary>
        void EvaluateCacheMoveProgress_Loaded(object sender, RoutedEventArgs e)
        {
            Action trigworker = TriggerWork;

            var trigTask = new Action(
                () =>
                {
                    System.Threading.Thread.Sleep(1000);
                    this.Dispatcher.BeginInvoke(trigworker);
                }
                );

            System.Threading.Tasks.Task.Factory.StartNew(trigTask);
        }

        /// <summary>
        /// Attaches the handlers on each call, so it has to run only once, as it does from the
        /// single Loaded hook.
        /// </summary>
        void TriggerWork()
        {
            if (windowClosing)
            {
                return;
            }
            // hook up events
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            BeginEstimateWork(Worker);
        }

        /// <summary>
        /// Removing a new delegate instance works because delegates compare equal when their target
        /// and method match.
        /// </summary>
        void EvaluateCacheMoveProgress_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            windowClosing = true;
            Worker.ProgressChanged -= Worker_ProgressChanged;
            backgroundWorker1.DoWork -= new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            backgroundWorker1.ProgressChanged -= new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            backgroundWorker1.RunWorkerCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            backgroundWorker1.Dispose();

        }

        /// <summary>
        /// Closes the dialog with a false result, which triggers the same Closing cleanup.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
