using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.Script.Execution;
using Daltemex.Script.Module.Core;
using Daltemex.ScriptClientExtension;

namespace Daltemex.Script.Editor.Module
{
    public partial class TestRunScriptWindow : Window, INotifyPropertyChanged
    {
        private string _scriptPath;
        private ScriptRunner _ScriptRunner;
        private Task _Task;
        private CancellationTokenSource _CancellationTokenSource;
        private DispatcherTimer _cellUpdatesTimer;
        private LocalBackboneServer _Server;
        private BackboneConnection _Connection;
        private bool _IsScriptRunning;

        private delegate void NoArgsDelegate();

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var changedHandler = PropertyChanged;
            if (changedHandler != null)
            {
                changedHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event EventHandler ServerChanged;

        protected void OnServerChanged()
        {
            var changedHandler = ServerChanged;
            if (changedHandler != null)
            {
                changedHandler(this, EventArgs.Empty);
            }
        }

        public event EventHandler ConnectionChanged;

        protected void OnConnectionChanged()
        {
            var changedHandler = ConnectionChanged;
            if (changedHandler != null)
            {
                changedHandler(this, EventArgs.Empty);
            }
        }

        public event EventHandler ScriptTextChanged;

        protected void OnScriptTextChanged()
        {
            var changedHandler = ScriptTextChanged;
            if (changedHandler != null)
            {
                changedHandler(this, EventArgs.Empty);
            }
        }

        public event EventHandler ChangedItemChanged;

        protected void OnChangedItemChanged()
        {
            var changedHandler = ChangedItemChanged;
            if (changedHandler != null)
            {
                changedHandler(this, EventArgs.Empty);
            }
        }

        public event EventHandler IsScriptRunningChanged;

        protected void OnIsScriptRunningChanged()
        {
            var changedHandler = IsScriptRunningChanged;
            if (changedHandler != null)
            {
                changedHandler(this, EventArgs.Empty);
            }
        }

        public event EventHandler DeleteScriptFiles;

        private void OnDeleteScriptFiles()
        {
            var changedHandler = DeleteScriptFiles;
            if (changedHandler != null)
            {
                changedHandler(this, EventArgs.Empty);
            }
        }

        #region Data members and properties

        public LocalBackboneServer Server
        {
            get { return _Server; }
            set
            {
                _Server = value;
                OnPropertyChanged("Server");
                OnServerChanged();
            }
        }

        public BackboneConnection Connection
        {
            get { return _Connection; }
            set
            {
                _Connection = value;
                OnPropertyChanged("Connection");
                OnConnectionChanged();
            }
        }

        public string ScriptText
        {
            get { return _SyntaxEditor.Text; }
            set
            {
                _SyntaxEditor.Text = value;
                OnPropertyChanged("ScriptText");
                OnScriptTextChanged();
            }
        }

        public string ChangedItem
        {
            get { return _ChangedItem; }
            set
            {
                _ChangedItem = value;
                OnPropertyChanged("ChangedItem");
                OnChangedItemChanged();
            }
        }

        public bool IsScriptRunning
        {
            get { return _IsScriptRunning; }
            private set
            {
                _IsScriptRunning = value;
                OnPropertyChanged("IsScriptRunning");
                OnIsScriptRunningChanged();
            }
        }

        public ScriptEditorSettings ScriptEditorSettings
        {
            get
            {
                return ScriptEditorSettings.Instance;
            }
        }
        #endregion

        private readonly TextThrottler _TextThrottler = new TextThrottler();
        private string _ChangedItem = String.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="TestRunScriptWindow" /> class.
        /// </summary>
        public TestRunScriptWindow(LocalBackboneServer server, BackboneConnection connection, string scriptText, string scriptPath)
        {
            InitializeComponent();

            // The editor is read-only: this window runs the text it was given and does not allow
            // editing it.
            _SyntaxEditor.Document.Language = new QuaneniaSoftware.Windows.ProductSamples.SyntaxEditorSamples.QuickStart.AdornmentsSquigglesIntro.CustomSyntaxLanguage();
            _SyntaxEditor.Document.IsReadOnly = true;

            Server = server;
            Connection = connection;
            ScriptText = scriptText;
            // DataContext is set after the properties so the first bindings see populated values.
            DataContext = this;

            // Both placeholders in the warning resource are filled with line breaks.
            this._WarningTextBox.Text =
                String.Format(Properties.Resources.TestRunWarning, System.Environment.NewLine, System.Environment.NewLine);

            this._TextThrottler.Flushed += _TextThrottler_Flushed;

            _scriptPath = scriptPath;

            Closing += TestRunScriptWindow_Closing;
            Closed += TestRunScriptWindow_Closed;

            // Initialize the connecitivty to show up to date state in the ScriptingAPI conctivity property methods.
            this.UpdateConnectivityStateForScriptingAPI();
            this.Server.IsDataServerConnectedChanged += DataServerConnectedStatesChanged;
            this.Server.LocalDataPipeStatusChanged += DataServerConnectedStatesChanged;
            this.Server.GlobalDataPipeStatusChanged += DataServerConnectedStatesChanged;
        }

        /// <summary>
        /// Keeps the connectivity states of the TestRunScriptWindow.ScriptingAPI in sync with the connectivity states o the (backbone) server
        /// </summary>
        private void DataServerConnectedStatesChanged(object sender, EventArgs e)
        {
            this.UpdateConnectivityStateForScriptingAPI();
        }

        /// <summary>
        /// Performs clean up necessary due to the window closing.
        /// CancleEventHandler for the Closing event of TestRunScriptWindow
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TestRunScriptWindow_Closing(object sender, CancelEventArgs e)
        {
            // Cancellation is only requested; the script task may still be running after the
            // window closes.
            try
            {
                // In case there is a script running, request it to cancel
                if (_CancellationTokenSource != null)
                {
                    _CancellationTokenSource.Cancel();
                }

                // Unsubscribing from the long-lived server keeps it from holding a reference to
                // this window after close.
                this.Server.IsDataServerConnectedChanged -= DataServerConnectedStatesChanged;
                this.Server.LocalDataPipeStatusChanged -= DataServerConnectedStatesChanged;
                this.Server.GlobalDataPipeStatusChanged -= DataServerConnectedStatesChanged;
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0}", ex);
            }
        }

        /// <summary>
        /// Posts an event that is picked up by the app in which this diaog is running,
        /// notifying that the file is no longer being used, and therefore may be deleted.
        /// Cleans up event handlers.
        /// EventHandler for the Closed event of TestRunScriptWindow
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TestRunScriptWindow_Closed(object sender, EventArgs e)
        {
            // Raised after the window is gone; the handler unsubscribes itself so a second Closed
            // cannot re-raise it.
            OnDeleteScriptFiles();
            this.Closed -= TestRunScriptWindow_Closed;
        }

        /// <summary>
        /// Server may be null when a null server was passed in; the constructor's later
        /// subscriptions would then throw.
        /// </summary>
        private void UpdateConnectivityStateForScriptingAPI()
        {
            if (Server == null)
            {
                return;
            }

            // Pushes the three connection states, read now, to the scripting API; it is refreshed
            // on each server status event.
            ClientScriptComponentFactory.UpdateConnectivityForScriptingAPI(
                Server.IsDataServerConnected,
                Server.LocalDataPipeStatus == DataPipeConnectionStatus.Connected,
                Server.GlobalDataPipeStatus == DataPipeConnectionStatus.Connected);
        }

        private void RunScript()
        {
            // Make sure there is something to run
            if (this.ScriptText.Trim().Length == 0)
            {
                MessageBox.Show(Properties.Resources.CannotRunBlankScript);
                return;
            }

            // Clear out the old test run
            this._RunResultsTextBox.Items.Clear();

            // Create a CancellationToken and hook it up to the cancel button
            this._CancellationTokenSource = new CancellationTokenSource();

            // Create the ScriptRunner
            this._ScriptRunner = new ScriptRunner(this._SyntaxEditor.Text)
            {
                ScriptCancellationToken = this._CancellationTokenSource.Token
            };

            // Hook up events
            _ScriptRunner.RunEnded += this.ScriptRunner_RunEnded;
            _ScriptRunner.RunSucceeded += this.ScriptRunner_RunSucceeded;
            _ScriptRunner.RunFailed += this.ScriptRunner_RunFailed;
            _ScriptRunner.DebugMessageWritten += _ScriptRunner_DebugMessageWritten;
            _ScriptRunner.TaskStatusMessageWritten += _ScriptRunner_TaskStatusMessageWritten;

            // Update the UI
            this.IsScriptRunning = true;

            String changedItem = this._ChangedBackboneDataItemTextBox.Text.Trim();

            // With FlushOnAdd set, every Add raises Flushed immediately on the adding thread
            // instead of waiting for the flush timer; the Flushed handler marshals to the UI with
            // BeginInvoke, so lines keep their order but arrive asynchronously.
            this._TextThrottler.FlushOnAdd = true;

            // Run the script
            this._Task = new Task(() =>
            {
                try
                {
                    this._ScriptRunner.Run(this.Connection, changedItem, _scriptPath, false);
                }
                catch (Exception ex)
                {
                    // Unhandled exceptions from Run never reach RunEnded, so cleanup is called
                    // here as well; otherwise IsScriptRunning would stay true and F5 would stay
                    // blocked.
                    this._TextThrottler.Add(Environment.NewLine + "Run Generated an Unhandled Exception: " + ex.Message);
                    RunEndCleanUp();
                }
            });

            this._Task.Start();
        }

        private void RunEndCleanUp()
        {
            NoArgsDelegate d = () =>
            {
                // Clean up
                if (_ScriptRunner != null)
                {
                    _ScriptRunner.RunEnded -= this.ScriptRunner_RunEnded;
                    _ScriptRunner.RunSucceeded -= this.ScriptRunner_RunSucceeded;
                    _ScriptRunner.RunFailed -= this.ScriptRunner_RunFailed;
                    _ScriptRunner.DebugMessageWritten -= _ScriptRunner_DebugMessageWritten;
                    _ScriptRunner.TaskStatusMessageWritten -= _ScriptRunner_TaskStatusMessageWritten;
                }

                _ScriptRunner = null;

                // Update the run state
                IsScriptRunning = false;

                // Disabling the timer first stops a timer tick from flushing concurrently; Flush
                // then pushes any queued lines to the list before Clear drops state, so the last
                // output of a run is not lost.
                if (_TextThrottler != null)
                {
                    _TextThrottler.IsTimerEnabled = false;
                    _TextThrottler.Flush();
                    _TextThrottler.Clear();
                }
            };

            this.Dispatcher.Invoke(d, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Handles the Click event of the _RunButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void _RunButton_Click(object sender, RoutedEventArgs e)
        {
            RunScript();
        }

        private void _ScriptRunner_DebugMessageWritten(object sender, Api.DebugMessageEventArgs e)
        {
            this._TextThrottler.Add(e.Message);
        }

        private void _ScriptRunner_TaskStatusMessageWritten(object sender, Api.DebugMessageEventArgs e)
        {
            this._TextThrottler.Add(e.Message);
        }

        /// <summary>
        /// Handles the RunEnded event of the ScriptRunner control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void ScriptRunner_RunEnded(object sender, EventArgs e)
        {
            RunEndCleanUp();
        }

        /// <summary>
        /// Handles the RunFailed event of the ScriptRunner control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunFailedEventArgs" /> instance containing the event data.</param>
        private void ScriptRunner_RunFailed(object sender, RunFailedEventArgs e)
        {
            this._TextThrottler.Add(Environment.NewLine + string.Join(Environment.NewLine, e.Errors));
        }

        /// <summary>
        /// Handles the RunSucceeded event of the ScriptRunner control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void ScriptRunner_RunSucceeded(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Flushed is detached first so queued output cannot add items to a closing window. Close
        /// raises Closed, which already calls OnDeleteScriptFiles and unsubscribes itself, so
        /// DeleteScriptFiles may be raised twice per close; handlers should tolerate that.
        /// </summary>
        private void _CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this._TextThrottler.Flushed -= this._TextThrottler_Flushed;
            Close();
            OnDeleteScriptFiles();
            this.Closed -= TestRunScriptWindow_Closed;
        }

        /// <summary>
        /// Button Click EventHandler for _ChangedBackboneDataItemButton,
        /// this button opens up the LocatorSelectionWindow and gives access to the backbone data tree.
        /// </summary>
        /// <param name="sender"> the object which raised the event</param>
        /// <param name="e">EventArgs from the Button Click event</param>
        private void _ChangedBackboneDataItemButton_Click(object sender, RoutedEventArgs e)
        {
            var currentPath = _ChangedBackboneDataItemTextBox.Text;
            if (string.IsNullOrWhiteSpace(currentPath))
            {
                currentPath = new Api.Concrete.Environment().GlobalDataPipePath;
            }
            // The picker starts at the current text or, when blank, at the global data pipe path;
            // an empty selection leaves the text unchanged.
            var selectedItem = LocatorHelper.GetLocator(Server, Connection, this, currentPath);
            if (selectedItem != null && !String.IsNullOrEmpty(selectedItem))
            {
                _ChangedBackboneDataItemTextBox.Text = selectedItem;
            }
        }

        /// <summary>
        /// Event handler for the Window.Loaded event.
        /// When this window is loaded, it will remove the minimize and maximize buttons on the titlebar,
        /// the and remove the icon on the titlebar.
        /// </summary>
        /// <param name="sender"> the object which raised the event</param>
        /// <param name="e">EventArgs from the Window.Load event for this window</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }


        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5)
            {
                e.Handled = true;
                // F5 is always swallowed so the editor never sees it, but only starts a run when
                // none is active.
                if (!IsScriptRunning)
                {
                    RunScript();
                }
            }
        }

        private void _CancelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Request cancellation
                this._CancellationTokenSource.Cancel();
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0}", ex);
            }
        }

        /// <summary>
        /// Fires once: it scrolls to the newest line then destroys the timer, so the next flush
        /// starts a fresh one.
        /// </summary>
        private void CellUpdatesTimer_Elapsed(object sender, EventArgs e)
        {
            // A new run may clear the list within the 50 ms window, so an empty list is skipped.
            if (this._RunResultsTextBox.Items.Count > 0)
            {
                this._RunResultsTextBox.ScrollIntoView(
                        this._RunResultsTextBox.Items[this._RunResultsTextBox.Items.Count - 1]);
            }

            DebugLogUpdatesTimerDestroy();
        }

        private void DebugLogUpdatesTimerDestroy()
        {
            if (this._cellUpdatesTimer != null)
            {
                this._cellUpdatesTimer.Stop();
                this._cellUpdatesTimer.Tick -= CellUpdatesTimer_Elapsed;
                this._cellUpdatesTimer = null;
            }
        }

        private void DebugLogUpdatesTimerStart()
        {
            if (this._cellUpdatesTimer == null)
            {
                this._cellUpdatesTimer = new DispatcherTimer();
                this._cellUpdatesTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
                this._cellUpdatesTimer.Tick += CellUpdatesTimer_Elapsed;
                this._cellUpdatesTimer.Start();
            }
        }

        /// <summary>
        /// Raised from whichever thread called Flush (script worker, timer thread or UI);
        /// BeginInvoke queues the additions so a flush under the throttler lock never waits on the
        /// UI thread.
        /// </summary>
        void _TextThrottler_Flushed(object sender, TextThrottlerFlushEventArgs e)
        {
            NoArgsDelegate d = () =>
            {
                foreach (var message in e.Messages)
                {
                    this._RunResultsTextBox.Items.Add(message);
                }

                // Scrolling is deferred to a 50 ms one-shot timer so a burst of flushes scrolls
                // once, after the items exist in the list.
                DebugLogUpdatesTimerStart();
            };
            this.Dispatcher.BeginInvoke(d, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Handles the control of the copy event eminating from the context menu and ctrl+c on the listview.
        /// CommandBinding EventHandler for both CommandBindings of the RunResultListBox CommandCopy
        ///
        /// </summary>
        /// <param name="sender">the object which raised the event [CommandBinding]</param>
        /// <param name="e">the event args</param>
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //only enable this option if there are items currently selected.
            e.CanExecute = (this._RunResultsTextBox.SelectedItems != null
                && this._RunResultsTextBox.SelectedItems.Count > 0);
        }

        /// <summary>
        /// Handles the content of the copy event eminating from the context menu and ctrl+c on the listview.
        /// CommandBinding EventHandler for both CommandBindings of the RunResultListBox CommandCopy.
        /// </summary>
        /// <param name="sender">the object which raised the event [CommandBinding]</param>
        /// <param name="e">the event args</param>
        private void RightClickCopyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Each selected line is followed by a newline, including the last. Clipboard
                // failures are swallowed on purpose so a locked clipboard does not crash the
                // dialog.
                string selectedItemsToCopy = "";

                if (this._RunResultsTextBox.SelectedItems != null
                    && this._RunResultsTextBox.SelectedItems.Count > 0)
                {
                    foreach (var item in this._RunResultsTextBox.SelectedItems)
                    {
                        selectedItemsToCopy += item.ToString() + Environment.NewLine;
                    }

                    if (this._RunResultsTextBox.SelectedItems != null)
                    {
                        // sets the OS clipboard to include our string of log information.
                        Clipboard.SetText(selectedItemsToCopy);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Buffers text lines from any thread and hands them out in batches through Flushed, either on
    /// a one-shot timer or immediately on Add.
    /// </summary>
    public class TextThrottler
    {
        private readonly Timer _FlushTimer;
        private readonly Queue<string> _TextQueue = new Queue<string>();

        private int _TimerInterval = 1000;
        private bool _IsInTimerEventHandler;
        private readonly object _FlushLockObject = new object();
        private EventHandler<TextThrottlerFlushEventArgs> _Flushed;
        private bool _IsTimerEnabled;

        public event EventHandler<TextThrottlerFlushEventArgs> Flushed
        {
            add
            {
                this._Flushed += value;
            }

            remove
            {
                this._Flushed -= value;
            }
        }

        private void OnFlushed(List<string> messages)
        {
            if (this._Flushed != null)
            {
                this._Flushed(this, new TextThrottlerFlushEventArgs(messages));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to flush on add.
        /// </summary>
        /// <value><c>true</c> if [flush on add]; otherwise, <c>false</c>.</value>
        public bool FlushOnAdd { get; set; }

        /// <summary>
        /// Gets the last flushed.
        /// </summary>
        /// <value>The last flushed.</value>
        public DateTime? LastFlushed { get; private set; }

        public bool IsTimerEnabled
        {
            get
            {
                return this._IsTimerEnabled;
            }
            set
            {
                this._IsTimerEnabled = value;

                // We do not want to auto start again if if is being called within the timer event handler because it will
                // create a loop. Instead the timer event handler will start the timer again.
                if (!this._IsInTimerEventHandler)
                {
                    this._FlushTimer.Change(this.TimerInterval, -1);
                }
            }
        }

        public int TimerInterval
        {
            get
            {
                return this._TimerInterval;
            }
            set
            {
                this._TimerInterval = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextThrottler" /> class.
        /// </summary>
        public TextThrottler()
        {
            // Overrides the field default of 1000, so the effective interval is 250 ms.
            this.TimerInterval = 250;
            this._FlushTimer = new Timer(this._FlushTimer_Elapsed);
        }

        /// <summary>
        /// flush timet event handler for the Timer instance.
        /// </summary>
        /// <param name="state"></param>
        private void _FlushTimer_Elapsed(Object state)
        {
            if (!this.IsTimerEnabled)
            {
                return;
            }

            this._IsInTimerEventHandler = true;

            try
            {
                this.Flush();
            }
            catch (Exception)
            {
            }

            // Start the timer again
            if (this.IsTimerEnabled)
            {
                this._FlushTimer.Change(this.TimerInterval, -1);
            }

            this._IsInTimerEventHandler = false;
        }

        /// <summary>
        /// Adds the specified text.
        /// </summary>
        /// <param name="text">The text.</param>
        public void Add(string text)
        {
            // Multi-line text becomes one queued entry per line; an empty string or a trailing
            // newline queues an empty line.
            lock (this._FlushLockObject)
            {
                foreach (var line in text.Split(new[] { Environment.NewLine },
                    StringSplitOptions.None))
                {
                    this._TextQueue.Enqueue(line);
                }
            }

            if (this.FlushOnAdd)
            {
                this.Flush();
            }
        }

        /// <summary>
        /// Clears the remaining buffer.
        /// </summary>
        public void Clear()
        {
            lock (this._FlushLockObject)
            {
                this._TextQueue.Clear();
                this.LastFlushed = null;
            }
        }

        /// <summary>
        /// Flushes this instance.
        /// </summary>
        public void Flush()
        {
            this.Flush(-1);
        }

        /// <summary>
        /// Flushes the specified max messages.
        /// </summary>
        /// <param name="maxMessages">The max messages.</param>
        public void Flush(int maxMessages)
        {
            // Count is read outside the lock as a fast exit; Enqueue and Clear take the same lock
            // as the drain below.
            if (this._TextQueue.Count == 0)
            {
                return;
            }

            lock (this._FlushLockObject)
            {
                // Populate a list of messages to flush
                var messages = new List<string>();

                var i = 0;

                // maxMessages of -1 drains the whole queue; e.g. 5 queued with maxMessages 2 hands
                // out 2 and leaves 3.
                while (this._TextQueue.Count > 0 && (maxMessages == -1 || i < maxMessages))
                {
                    messages.Add(this._TextQueue.Dequeue());
                    i++;
                }

                // Raise the event so that it can be throttled
                try
                {
                    // Subscriber exceptions are swallowed so one failing handler cannot break
                    // flushing; LastFlushed is still updated.
                    this.OnFlushed(messages);
                }
                catch (Exception)
                {
                }

                this.LastFlushed = DateTime.Now;
            }
        }
    }

    /// <summary>
    /// Carries the batch in dequeue order; the list is newly built per flush.
    /// </summary>
    public class TextThrottlerFlushEventArgs : EventArgs
    {

        public List<string> Messages { get; private set; }

        public TextThrottlerFlushEventArgs(List<string> messages)
        {
            Messages = messages;
        }
    }
}
