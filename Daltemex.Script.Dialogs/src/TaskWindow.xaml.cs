/*
 * Lets the user edit a script task (its script, run mode, time window, watched locators and ignore
 * values) on a clone of the event, then either writes the clone back to the caller or saves it
 * through TaskUtils. The constructor picks one of two modes: a player task, which is saved to a
 * data server file, or a script engine task, which is handed back to the caller by copying the
 * clone into the original. Assigning ScriptTask must come before editing, because that setter
 * makes the clone and syncs the radio buttons. The UI handlers then change the clone's
 * collections, and CheckSaveAndSaveAsButtons runs again on each script name, time or run mode
 * change. On save, EnsureScriptTaskOnTimeUpdate and UpdateTaskModifications fix up the clone
 * before it is saved or copied back, and Server must be set so the modifier's user name can be
 * read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Module;
using static Daltemex.Controls.Localized;
using Daltemex.Script.Common;
using Daltemex.Script.Module.Core;
using Daltemex.Script.RunRequests;
using Daltemex.Common;

namespace Daltemex.Script.Dialogs
{
    /// <summary>
    /// Interaction logic for TaskWindow.xaml
    /// </summary>
    public partial class TaskWindow : Window, INotifyPropertyChanged
    {

        #region Data Fields

        /// <summary>
        /// One time task value with respect to time interval
        /// </summary>
        private const int OneTimeTaskDefaultIntervalValue = 15;

        /// <summary>
        /// One time task end time addition time interval
        /// with respect to start time
        /// </summary>
        private const int OneTimeTaskEndTimeIncrement = 10;

        /// <summary>
        /// True for a player task, which is saved to a data server file; false for a script engine
        /// task, which goes back to the caller through _scriptTaskOriginal.
        /// </summary>
        private readonly bool _playerTask;
        /// <summary>
        /// Backing field of Connection; the player save path also passes it to
        /// TaskUtils.SaveTaskData.
        /// </summary>
        private BackboneConnection _dataServer;
        /// <summary>
        /// Backing field of Server; it supplies the connection flags and the user name written into
        /// ModifiedBy.
        /// </summary>
        private LocalBackboneServer _localServer;
        private AddInBase _moduleRef;
        /// <summary>
        /// Working copy that all edits change; the ScriptTask setter fills it with a clone of the
        /// caller's event.
        /// </summary>
        private ScriptEvent _scriptTask;
        /// <summary>
        /// The caller's own event instance; SaveScriptEngineTask copies the edited clone into it.
        /// </summary>
        private ScriptEvent _scriptTaskOriginal;
        /// <summary>
        /// Border brush of the time boxes, taken after InitializeComponent so it can be put back
        /// after the red invalid-range highlight.
        /// </summary>
        private Brush _timeSpanBorderBrush;
        #endregion

        #region Event Members
        /// <summary>
        /// Static, so it is raised with a null sender and is shared by every window instance.
        /// </summary>
        public static event EventHandler LastScriptPathChanged;
        public event EventHandler ConnectionChanged;
        public event EventHandler IsScriptNameValidChanged;
        public event EventHandler IsTaskNameValidChanged;
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ScriptNameValidationMessageChanged;
        public event EventHandler ScriptTaskChanged;
        public event EventHandler ServerChanged;
        public event EventHandler TaskNameChanged;
        #endregion

        #region Constructor
        /// <summary>
        /// Only player tasks may use the Reporting run mode. Removing it from _runModes here drops
        /// it from the RunModes list the combo box shows, and the list indices 1 (Time) and 2
        /// (Change) stay the same.
        /// </summary>
        public TaskWindow(Window parent, AddInBase moduleRef, LocalBackboneServer server, BackboneConnection connection, bool playerTask, string filename, string taskName)
        {
            if (!playerTask)
            {
                _runModes.Remove(ScriptRunMode.Reporting);
            }
            InitializeComponent();
            this.Owner = parent;
            _AllDayRadioButton.IsChecked = true;
            _moduleRef = moduleRef;
            // Read after InitializeComponent, because the named controls exist only once the XAML
            // is loaded.
            _timeSpanBorderBrush = _StartTimeEditBox.BorderBrush;
            _fileName = filename;
            if (!string.IsNullOrEmpty(taskName))
            {
                this.Title = String.Format("{0} - [{1}]", Properties.Resources.EditTask, taskName);
            }
            else
            {
                this.Title = Properties.Resources.NewTask;
            }
            // Set through the properties, not the fields, so their change events and
            // PropertyChanged are raised.
            this.Server = server;
            this.Connection = connection;
            // Bindings in the XAML resolve against the window's own properties, such as RunModes
            // and ScriptTask.
            this.DataContext = this;
            // Placeholder so that TaskName and the button checks have an object to read before the
            // caller assigns ScriptTask.
            _scriptTask = new ScriptEvent();
            _playerTask = playerTask;
            // Engine tasks show OK plus a "save as player task" button. Player tasks show Save,
            // and hide the task name box because the file name identifies them.
            if (!playerTask)
            {
                _saveAsButton.Content = Properties.Resources.SaveAsPlayerTask;
                _saveButton.Content = MoxieCommon.OK;
            }
            else
            {
                _saveButton.Content = MoxieCommon.Save;
                _saveAsButton.Visibility = Visibility.Visible;
                _TaskNameTextBox.Visibility = Visibility.Collapsed;
                _TaskNameTextLabel.Visibility = Visibility.Collapsed;
            }
            // With the placeholder event this only acts if its run mode is Time. The ScriptTask
            // setter runs it again for the real task.
            ComputeOneTimeRadioButtonState();
            // Keeps the window open whenever DialogResult has been set to false (see OnClosing).
            this.Closing += OnClosing;
        }
        #endregion

        #region Operations
        /// <summary>
        /// Each On...Changed raiser fires its matching event with empty args, and does nothing if
        /// no handler is attached.
        /// </summary>
        protected void OnConnectionChanged()
        {
            this.ConnectionChanged?.Invoke(this, new EventArgs());
        }
        protected void OnIsScriptNameValidChanged()
        {
            this.IsScriptNameValidChanged?.Invoke(this, new EventArgs());
        }
        protected void OnIsTaskNameValidChanged()
        {
            this.IsTaskNameValidChanged?.Invoke(this, new EventArgs());
        }
        protected void OnScriptNameValidationMessageChanged()
        {
            this.ScriptNameValidationMessageChanged?.Invoke(this, new EventArgs());
        }
        protected void OnScriptTaskChanged()
        {
            this.ScriptTaskChanged?.Invoke(this, new EventArgs());
        }
        protected void OnServerChanged()
        {
            this.ServerChanged?.Invoke(this, new EventArgs());
        }
        protected void OnTaskNameChanged()
        {
            this.TaskNameChanged?.Invoke(this, new EventArgs());
        }        

        /// <summary>
        /// Sets the result to false before closing. OnClosing checks this value.
        /// </summary>
        private void ButtonCancel_Click(Object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void ButtonCloseClick(Object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Replaces the selected ignore value with one edited in a modal dialog, after trimming
        /// trailing whitespace. An empty result changes nothing. A result that differs from the old
        /// value only in letter case, e.g. "abc" to "ABC", is thrown away. A value already in the
        /// list raises a message and leaves the list unchanged.
        /// </summary>
        private void ButtonEditIgnoreValue_Click(Object sender, RoutedEventArgs e)
        {
            if (_ignoreLocatorsListBox.SelectedItem == null)
            {
                MessageBox.Show(Properties.Resources.SelectEditListBoxValue, Properties.Resources.Modify);
                return;
            }
            IgnoreValuesDialog idb = new IgnoreValuesDialog();
            idb.Owner = this;
            string oldValue = _ignoreLocatorsListBox.SelectedValue.ToString();
            idb._valueToIgnore.Text =  oldValue;
            bool? dialogResult = idb.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                string newValue = idb._valueToIgnore.Text.TrimEnd();
                if (newValue != null && !string.IsNullOrEmpty(newValue))
                {
                    if (string.Compare(oldValue, newValue, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return;
                    }
                    // The old value is removed only after the duplicate check passes, so a
                    // rejected edit keeps the original entry.
                    if (!ScriptTask.IgnoreValues.Contains(newValue))
                    {
                        ScriptTask.IgnoreValues.Remove(oldValue);
                        ScriptTask.IgnoreValues.Add(newValue);                        
                        return;
                    }
                    else
                    {
                        MessageBox.Show(String.Format(Properties.Resources.IgnoreValueAlreadyExists, newValue));
                    }
                }
            }
        }
     
        /// <summary>
        /// Opens the locator picker on the selected locator's path. A null return means the picker
        /// was cancelled and the list stays as it is.
        /// </summary>
        private void ButtonEditWatchedLocator_Click(Object sender, RoutedEventArgs e)
        {
            if (_watchedLocatorsListBox.SelectedItem == null)
            {
                MessageBox.Show(Properties.Resources.SelectEditListBoxValue, Properties.Resources.Modify);
                return;
            }
            string selectedLocator = ((Locator)_watchedLocatorsListBox.SelectedItem).Path;
            string path = null;
            path = LocatorHelper.GetLocator(this.Server, this.Connection, Window.GetWindow(this), selectedLocator, true, _playerTask);
            if (path != null)
            {
                ScriptTask.WatchedLocators.Remove(selectedLocator);
                // The string path is assigned straight to a Locator through that type's conversion
                // from string.
                Locator locator = path;
                ScriptTask.WatchedLocators.Add(locator);
                // The next add or edit picker starts in this locator's parent folder.
                _lastWatchedLocatorPath = locator.ParentPath;
            }
        }

        /// <summary>
        /// Adds a new ignore value with the same trimming, empty check and duplicate check as the
        /// edit handler.
        /// </summary>
        private void ButtonIgnoreValue_Click(Object sender, RoutedEventArgs e)
        {
            IgnoreValuesDialog idb = new IgnoreValuesDialog();
            idb.Owner = this;
            bool? dialogResult = idb.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                string newValue = idb._valueToIgnore.Text.TrimEnd();
                if (newValue != null  && !string.IsNullOrEmpty(newValue))
                {
                    if (!ScriptTask.IgnoreValues.Contains(newValue))
                    {
                        ScriptTask.IgnoreValues.Add(newValue);
                        return;
                    }
                    else
                    {
                        MessageBox.Show(String.Format(Properties.Resources.IgnoreValueAlreadyExists, newValue));
                    }
                }
            }
        }

        /// <summary>
        /// Opens the script picker. When the text box holds a path that resolves to an item, the
        /// picker first opens in that item's folder with the item selected.
        /// </summary>
        private void ButtonLookupScriptName_Click(Object sender, RoutedEventArgs e)
        {
            FileOpenSaveDialog openWin = FileOpenSaveScriptDialogFactory.GetSelectScriptDialog(false, true, this.Server, this.Connection, FileOpenSaveDialog.FileViews.Normal);

            openWin.ModuleReference = _moduleRef;
            openWin.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Scripts);
            try
            {
                string scriptName = _ScriptNameTextBox.Text.Trim();

                if (!string.IsNullOrWhiteSpace(scriptName))
                {
                    // validate the path
                    BackboneDataPointer validPointer = Connection.ResolvePointer(scriptName);
                    if (validPointer.IsValid && validPointer.IsItem)
                    {
                        Locator locator = new Locator(scriptName);
                        // The parent path is resolved before FindItems searches by full path; the
                        // result of this call is not used.
                        Connection.ResolvePointer(locator.ParentPath);

                        // get the item by using item name
                        BackboneDataItem scriptItem = Connection.FindItems(item => item.Pointer.FullPath == scriptName).FirstOrDefault();
                        // A script at the root has no parent, so the picker falls back to the
                        // default directory.
                        if (scriptItem != null && scriptItem.Parent != null)
                        {
                            // set initial directory and selectedItemName
                            openWin.InitialDirectory = scriptItem.Parent.Pointer.FullPath;
                            openWin.InitialDirectorySelectedItemName = scriptItem.Name;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // not unhandled exception
            }
            openWin.Owner = this;
            bool? resultCheck = openWin.ShowDialog();
            // The script is taken when the picker reports a found item, even if ShowDialog did not
            // return true.
            if (openWin.UserFoundItem || (resultCheck.HasValue && resultCheck == true)) { ScriptTask.ScriptName = openWin.SelectedItemFullName; }
        }

        /// <summary>
        /// Engine tasks are validated and copied back in SaveScriptEngineTask. Player tasks need a
        /// connected data server and SQL link, and are saved in place only when the file name
        /// already lies under the "||Data|" root. Otherwise they go through Save As.
        /// </summary>
        private void ButtonOK_Click(Object sender, RoutedEventArgs e)
        {
            // OK
            if (!_playerTask && string.IsNullOrWhiteSpace(this.TaskName))
            {
                MessageBox.Show(Properties.Resources.TaskNameBlank);
                return;
            }
            // ensure start time, interval and end time are valid
            this.EnsureScriptTaskOnTimeUpdate(this._scriptTask, this._OneTimeRadioButton.IsChecked.Value);
            // update modified
            UpdateTaskModifications(_scriptTask);

            if (_playerTask)
            {
                bool isConnected;
                bool? isWorkspaceConnected = false;

                isWorkspaceConnected = _localServer.IsDataServerSqlConnected;
                // Counts as connected only when the SQL flag is non-null and true; a null flag
                // counts as disconnected.
                isConnected = isWorkspaceConnected != null && (bool)_localServer.IsDataServerSqlConnected;

                if (!_localServer.IsDataServerConnected || !isConnected)
                {
                    FileOpenSaveDialog.DataServerIsDisconnectedWarning(isConnected);
                    return;
                }
                // A null file name, or one outside the data root, has no stored location, so a new
                // file is created instead.
                if (_fileName == null || !_fileName.StartsWith(@"||Data|"))
                {
                    DoSaveAs();
                    return;
                }
                if (TaskUtils.SaveTaskData(_fileName, _dataServer, _scriptTask))
                {
                    this.DialogResult = true;
                }
                else
                {
                    this.DialogResult = false;
                }
            }
            else
            {
                this.SaveScriptEngineTask();
            }
        }

        /// <summary>
        /// Sets the created stamp only the first time, while last-modified and ModifiedBy change on
        /// every save. Stamps are UTC times formatted with the current culture. It reads
        /// _scriptTask directly.
        /// </summary>
        private void UpdateTaskModifications(ScriptEvent scriptTask)
        {
            if (string.IsNullOrEmpty(_scriptTask.CreatedDateTime))
            {
                _scriptTask.CreatedDateTime = DateTime.UtcNow.ToString();
            }
            _scriptTask.LastModifiedDateTime = DateTime.UtcNow.ToString();
            _scriptTask.ModifiedBy = _localServer.UserName;
        }

        /// <summary>
        /// Removes the selected ignore value by its string form; with nothing selected it shows a
        /// message instead.
        /// </summary>
        private void ButtonRemoveIgnoreValue_Click(Object sender, RoutedEventArgs e)
        {
            if (_ignoreLocatorsListBox.SelectedItem == null)
            {
                MessageBox.Show(Properties.Resources.SelectRemoveListBoxValue, Properties.Resources.RemoveWatchedLocation);
                return;
            }
            string selectedValue = _ignoreLocatorsListBox.SelectedValue.ToString();
            ScriptTask.IgnoreValues.Remove(selectedValue);
        }

        /// <summary>
        /// Removes the selected watched locator by its path string.
        /// </summary>
        private void ButtonRemoveWatchedLocator_Click(Object sender, RoutedEventArgs e)
        {
            if (_watchedLocatorsListBox.SelectedItem == null)
            {
                MessageBox.Show(Properties.Resources.SelectRemoveListBoxValue, Properties.Resources.RemoveWatchedLocation);
                return;
            }
            string selectedLocator = ((Locator)_watchedLocatorsListBox.SelectedItem).Path;
            ScriptTask.WatchedLocators.Remove(selectedLocator);
        }

        /// <summary>
        /// Same connection and task-name checks as OK, then always creates a new file through
        /// DoSaveAs, even for an engine task.
        /// </summary>
        private void ButtonSaveAs_Click(Object sender, RoutedEventArgs e)
        {
            bool isConnected;
            bool? isWorkspaceConnected = false;

            isWorkspaceConnected = this.Connection.LocalServer.IsDataServerSqlConnected;
            isConnected = isWorkspaceConnected == null ? false : (bool)this.Connection.LocalServer.IsDataServerSqlConnected;

            if (this.Connection != null && this.Connection.LocalServer != null)
            {
                if (!this.Connection.LocalServer.IsDataServerConnected || !isConnected)
                {
                    FileOpenSaveDialog.DataServerIsDisconnectedWarning(!isConnected);
                    return;
                }
            }
            if (!_playerTask && string.IsNullOrWhiteSpace(this.TaskName))
            {
                MessageBox.Show(Properties.Resources.TaskNameBlank);
                return;
            }
            UpdateTaskModifications(_scriptTask);

            // ensure start time, interval and end time are valid
            this.EnsureScriptTaskOnTimeUpdate(this._scriptTask, this._OneTimeRadioButton.IsChecked.Value);
            this.DoSaveAs();

        }

        /// <summary>
        /// Enables saving and the run mode choice only when a script name is set and the data
        /// server is connected. The index checks depend on the _runModes order: 1 is Time (timed
        /// settings) and 2 is Change (value-change settings).
        /// </summary>
        private void CheckSaveAndSaveAsButtons()
        {
            bool enableButtons = (!string.IsNullOrEmpty(ScriptTask?.ScriptName) && Connection.LocalServer.IsDataServerConnected);
            _saveAsButton.IsEnabled = enableButtons;
            _RunModeComboBox.IsEnabled = enableButtons;
            // This runs before _saveButton copies _saveAsButton's state, so an invalid Between
            // range found inside CheckTimedSettings also disables the Save button.
            CheckTimedSettings(enableButtons && _RunModeComboBox.SelectedIndex == 1);
            _saveButton.IsEnabled = _saveAsButton.IsEnabled;
            _valueChangeSettingsLabel.IsEnabled = enableButtons && (_RunModeComboBox.SelectedIndex == 2);
            // Disabled setting groups are dimmed to 0.7 opacity as well as disabled. Children of
            // nested StackPanels are dimmed one level deep.
            double opacity = enableButtons && _RunModeComboBox.SelectedIndex == 2 ? 1.0 : 0.7;
            foreach (var child in _valueSettings.Children)
            {
                if (child is StackPanel)
                {
                    foreach (var subChild in (child as StackPanel).Children)
                    {
                        (subChild as UIElement).Opacity = opacity;
                    }
                }
                (child as UIElement).Opacity = opacity;
                (child as UIElement).IsEnabled = enableButtons && _RunModeComboBox.SelectedIndex == 2;
            }
        }

        /// <summary>
        /// Enables or dims the timed-settings panel. In Between mode it also requires the start to
        /// be strictly earlier than the end: 09:00 to 09:00 disables Save As and turns both borders
        /// red, while 09:00 to 10:00 enables it and restores the saved brush.
        /// </summary>
        private void CheckTimedSettings(bool timedModeEnabled)
        {            
            _timedModeLabel.IsEnabled = timedModeEnabled;
            double opacity = timedModeEnabled ? 1.0 : 0.7;            
            foreach (var child in _timedSettings.Children)
            {
                if (child is StackPanel)
                {
                    foreach (var subChild in (child as StackPanel).Children)
                    {
                        (subChild as UIElement).Opacity = opacity;
                    }
                }
                if (child is RadioButton)
                {
                    (child as RadioButton).Opacity = opacity;
                }
                (child as UIElement).IsEnabled = timedModeEnabled;
            }
            _timedSettings.IsEnabled = timedModeEnabled;
            if(timedModeEnabled && _BetweenRadioButton.IsChecked != null && _BetweenRadioButton.IsChecked.Value)
            {
                if(this._StartTimeEditBox.Value != null && this._EndTimeEditBox.Value != null)
                {
                    TimeSpan startTime = this._StartTimeEditBox.Value.Value;
                    TimeSpan endTime = this._EndTimeEditBox.Value.Value;
                    this._saveAsButton.IsEnabled = startTime < endTime;
                    if (this._saveAsButton.IsEnabled)
                    {
                        this._StartTimeEditBox.BorderBrush = this._timeSpanBorderBrush;
                        this._EndTimeEditBox.BorderBrush = this._timeSpanBorderBrush;
                    }
                    else
                    {
                        this._StartTimeEditBox.BorderBrush = System.Windows.Media.Brushes.IndianRed;
                        this._EndTimeEditBox.BorderBrush = System.Windows.Media.Brushes.IndianRed;
                    }
                }
                else
                {
                    this._saveAsButton.IsEnabled = false;
                }
            }
            else
            {
                this._StartTimeEditBox.BorderBrush = this._timeSpanBorderBrush;
                this._EndTimeEditBox.BorderBrush = this._timeSpanBorderBrush;
            }
        }

        /// <summary>
        /// Infers one-time mode from stored values: a timed task that is not all-day, where the
        /// start plus the interval (read as milliseconds) passes the end. For example, start
        /// 10:00:00, interval 15000, end 10:00:10 gives 10:00:15, which is after the end, so One
        /// Time is selected and only the start box stays editable.
        /// </summary>
        private void ComputeOneTimeRadioButtonState()
        {
            // time based
            if (_scriptTask?.RunMode == ScriptRunMode.Time)
            {
                // one day event
                if (!_scriptTask.TimedSettings.AllDay)
                {
                    TimeSpan startTime = _scriptTask.TimedSettings.StartTime;
                    int interval = _scriptTask.TimedSettings.Interval;
                    TimeSpan endTime = _scriptTask.TimedSettings.EndTime;
                    if (startTime.Add(TimeSpan.FromMilliseconds(interval)) > endTime)
                    {
                        // endTime less than the startTime and interval value combined
                        _OneTimeRadioButton.IsChecked = true;
                        _StartTimeEditBox.IsEnabled = true;
                        _EndTimeEditBox.IsEnabled = false;
                        _IntervalSecondsEditBox.IsEnabled = false;
                    }
                }
            }
        }

        #region SaveScriptTask/DoSaveAs

        /// <summary>
        /// Engine tasks take their file name from the task name box. An empty name falls back to a
        /// generated "Task N". DialogResult becomes true only when a player task is saved
        /// successfully; every other outcome sets it to false.
        /// </summary>
        private void DoSaveAs()
        {
            if (!_playerTask)
            {
                _fileName = _TaskNameTextBox.Text;
            }
            if (string.IsNullOrEmpty(_fileName))
            {
                _fileName = GetNextTaskFilename();
            }
            if (TaskUtils.SaveAsTask(_localServer, _scriptTask, _fileName))
            {                
                if (_playerTask)
                {                    
                    DialogResult = true;
                }
                else
                {
                    DialogResult = false;
                }
            }
            else
            {
                DialogResult = false;
            }
        }

        /// <summary>
        /// For timed one-time tasks only, it forces values that ComputeOneTimeRadioButtonState will
        /// later read back as one-time. First, an end before the start becomes start + 10 s. Then,
        /// if start + interval (ms) does not pass the end, the end is reset to start + 10 s and the
        /// interval to 15000 ms. For example, 08:00 with a 60000 ms interval and 09:00 end becomes
        /// end 08:00:10 and interval 15000, and 08:00:15 is after 08:00:10.
        /// </summary>
        private void EnsureScriptTaskOnTimeUpdate(ScriptEvent script, Boolean isOneTime)
        {
            // not time based, return
            if (script.RunMode != ScriptRunMode.Time)
            {
                return;
            }
            // one time event
            if (isOneTime)
            {
                TimeSpan startTime = script.TimedSettings.StartTime;
                int interval = script.TimedSettings.Interval;
                TimeSpan endTime = script.TimedSettings.EndTime;
                if (endTime < startTime)
                {
                    endTime = startTime.Add(TimeSpan.FromSeconds(OneTimeTaskEndTimeIncrement));
                    script.TimedSettings.EndTime = endTime;
                }
                if (startTime.Add(TimeSpan.FromMilliseconds(interval)) > endTime)
                {
                    return;
                }
                else
                {
                    script.TimedSettings.EndTime = startTime.Add(TimeSpan.FromSeconds(OneTimeTaskEndTimeIncrement));
                    script.TimedSettings.Interval = OneTimeTaskDefaultIntervalValue * 1000;
                }
            }
        }

        #region Task Count Functionality
        /// <summary>
        /// Static counter shared by all windows in the process. The post-increment in
        /// GetNextTaskFilename gives "Task 1" first, then "Task 2".
        /// </summary>
        public static int TaskCount = 1;
        #endregion

        private string GetNextTaskFilename()
        {
            return string.Format("Task {0}", TaskCount++);
        }

        #endregion

        /// <summary>
        /// A double click on the ignore list runs the same edit flow as the Edit button.
        /// </summary>
        private void IgnoreLocatorsListBox_MouseDoubleClick(Object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.ButtonEditIgnoreValue_Click(sender, e);
        }

        /// <summary>
        /// Cancels closing whenever DialogResult is false. A null result (plain Close) or true lets
        /// the window close.
        /// </summary>
        private void OnClosing(Object sender, CancelEventArgs cancelEventArgs)
        {
            if (this.DialogResult != null && !(bool)this.DialogResult)
            {
                cancelEventArgs.Cancel = true;
            }
        }

        /// <summary>
        /// One time: the task is not all-day and only the start time is editable. The end and
        /// interval are derived when saving by EnsureScriptTaskOnTimeUpdate.
        /// </summary>
        private void OneTime_OnClick(Object sender, RoutedEventArgs e)
        {
            _scriptTask.TimedSettings.AllDay = false;
            _StartTimeEditBox.IsEnabled = true;
            _EndTimeEditBox.IsEnabled = false;
            _IntervalSecondsEditBox.IsEnabled = false;
            this.CheckSaveAndSaveAsButtons();
        }

        /// <summary>
        /// Static because the last script path is shared by every instance.
        /// </summary>
        private static void OnLastScriptPathChanged()
        {
            LastScriptPathChanged?.Invoke(null, new EventArgs());
        }

        /// <summary>
        /// Raises PropertyChanged so WPF bindings on this window refresh.
        /// </summary>
        private void OnPropertyChanged(String propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// helper method which saves the script engine task
        /// by performing sanity checks prior
        /// </summary>
        private void SaveScriptEngineTask()
        {
            // no task name
            if (string.IsNullOrWhiteSpace(this.TaskName))
            {
                MessageBox.Show(Properties.Resources.TaskNameBlank);
                return;
            }
            // no script name
            if (string.IsNullOrEmpty(this.ScriptTask.ScriptName))
            {
                MessageBox.Show(Properties.Resources.ScriptNameBlank);
                return;
            }
            // start time greater than end time
            if(_scriptTask.TimedSettings.StartTime > _scriptTask.TimedSettings.EndTime)
            {
                MessageBox.Show(Properties.Resources.InvalidTimeRange);
                return;
            }
            // check if the task name already exists
            MessageBoxResult result;
            // The caller-supplied checks are optional. A null predicate skips its check, and
            // answering No to either prompt aborts the save.
            if (this.IsTaskNameAlreadyTaken != null && this.IsTaskNameAlreadyTaken(this.TaskName))
            {
                result = MessageBox.Show(String.Format(Properties.Resources.TaskNameAlreadyTaken, Environment.NewLine), Properties.Resources.OverwriteCaption, MessageBoxButton.YesNo);
                if (result == MessageBoxResult.No)
                {
                    return;
                }
            }

            // check if the script name is valid location
            if (this.IsScriptLocationValid != null && !this.IsScriptLocationValid(this.ScriptTask.ScriptName))
            {
                result = MessageBox.Show(String.Format(Properties.Resources.ConfirmScriptNameDoesNotExist, Environment.NewLine), Properties.Resources.ContinueCaption, MessageBoxButton.YesNo);
                if (result == MessageBoxResult.No)
                {
                    return;
                }
            }

            // Every message returned by the task-name validator is shown in one box, one per line,
            // and the save is blocked.
            bool hasErrors = false;
            if (this.TaskNameErrorInfo != null)
            {
                // check the Task Name using an explicit sanity check method
                var taskNameErrors = this.TaskNameErrorInfo(this.TaskName);
                if (taskNameErrors != null && taskNameErrors.Length > 0)
                {
                    MessageBox.Show(String.Join(Environment.NewLine, taskNameErrors));
                    hasErrors = true;
                }                
            }            
            if (!hasErrors)
            {
                //Save Modified date and modified by
                UpdateTaskModifications(_scriptTask);
                // All-day is read from the radio button again here, so the stored flag matches
                // what is on screen at save time.
                _scriptTask.TimedSettings.AllDay = _AllDayRadioButton.IsChecked == true ? true : false;
                // all good
                _scriptTask.CopyTo(_scriptTaskOriginal);
                this.DialogResult = true;
                this.Close();
            }
        }

        private void WatchedLocatorsListBox_MouseDoubleClick(Object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.ButtonEditWatchedLocator_Click(sender, e);
        }

        private void Window_Loaded(Object sender, RoutedEventArgs e)
        {
            // Called on Loaded, once the window exists, to remove the minimize and maximize
            // buttons and apply the modal dialog style.
            WindowHelper.RemoveMinMax(this);
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }
        #endregion

        /// <summary>
        /// Opens the locator picker at the last used parent folder, which defaults to the data pipe
        /// sources path. It adds the chosen locator and remembers its parent for the next time.
        /// </summary>
        private void _AddWatchedLocatorButton_Click(Object sender, RoutedEventArgs e)
        {
            string path = LocatorHelper.GetLocator(this.Server, this.Connection, Window.GetWindow(this), _lastWatchedLocatorPath, true, _playerTask);
            if (path != null && !string.IsNullOrEmpty(path))
            {
                Locator locator = path;
                ScriptTask.WatchedLocators.Add(locator);
                _lastWatchedLocatorPath = locator.ParentPath;
            }
        }

        /// <summary>
        /// All day: the start and end are disabled and only the repeat interval can be edited.
        /// </summary>
        private void _AllDayRadioButton_OnClick(Object sender, RoutedEventArgs e)
        {
            _scriptTask.TimedSettings.AllDay = true;
            _StartTimeEditBox.IsEnabled = false;
            _EndTimeEditBox.IsEnabled = false;
            _IntervalSecondsEditBox.IsEnabled = true;
            this.CheckSaveAndSaveAsButtons();
        }

        /// <summary>
        /// Between: the start, end and interval are all editable, and the start must stay before
        /// the end (see CheckTimedSettings).
        /// </summary>
        private void _BetweenRadioButton_OnClick(Object sender, RoutedEventArgs e)
        {
            _scriptTask.TimedSettings.AllDay = false;
            _StartTimeEditBox.IsEnabled = true;
            _EndTimeEditBox.IsEnabled = true;
            _IntervalSecondsEditBox.IsEnabled = true;
            this.CheckSaveAndSaveAsButtons();
        }

        /// <summary>
        /// These three properties are computed from ScriptTask.RunMode with no backing field, so
        /// their change notices are raised here by hand.
        /// </summary>
        private void _RunModeComboBox_SelectionChanged(Object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            this.OnPropertyChanged("IsTimedSettingsAvailable");
            this.OnPropertyChanged("IsValueChangedSettingsAvailable");
            this.OnPropertyChanged("IsNotValueChangedSetting");
            this.CheckSaveAndSaveAsButtons();
        }

        /// <summary>
        /// Typing a script name can switch the save buttons on or off.
        /// </summary>
        private void _ScriptNameTextBox_TextChanged(Object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            this.CheckSaveAndSaveAsButtons();
        }

        /// <summary>
        /// Each time edit re-runs the start-before-end check.
        /// </summary>
        private void _TimeEditBox_ValueChanged(Object sender, QuaneniaSoftware.Windows.PropertyChangedRoutedEventArgs<Nullable<TimeSpan>> e)
        {
            this.CheckSaveAndSaveAsButtons();
        }

        #region Properties

        /// <summary>
        /// Setting it raises both PropertyChanged and ConnectionChanged. It is also the store the
        /// player save path passes to TaskUtils.
        /// </summary>
        public BackboneConnection Connection
        {
            get { return _dataServer; }
            set
            {
                _dataServer = value;
                this.OnPropertyChanged("Connection");
                this.OnConnectionChanged();
            }
        }

        /// <summary>
        /// False when no task is assigned; otherwise true for every run mode except Change.
        /// </summary>
        public bool IsNotValueChangedSetting
        {
            get
            {
                return this.ScriptTask == null ? false : this.ScriptTask.RunMode != ScriptRunMode.Change;
            }
        }

        /// <summary>
        /// Optional caller check of the script location. If it returns false, the user is asked
        /// whether to save anyway.
        /// </summary>
        public Predicate<String> IsScriptLocationValid { get; set; }

        public Boolean IsScriptNameValid
        {
            get { return _isScriptNameValid; }
            private set
            {
                _isScriptNameValid = value;
                this.OnPropertyChanged("IsScriptNameValid");
                this.OnIsScriptNameValidChanged();
            }
        }

        /// <summary>
        /// Optional caller check that returns true when the name is already in use, which prompts
        /// for overwrite.
        /// </summary>
        public Predicate<String> IsTaskNameAlreadyTaken { get; set; }

        public Boolean IsTaskNameValid
        {
            get { return _isTaskNameValid; }
            set
            {
                _isTaskNameValid = value;
                this.OnPropertyChanged("IsTaskNameValid");
                this.OnIsTaskNameValidChanged();
            }
        }        

        /// <summary>
        /// Drives the timed panel binding; false when no task is assigned.
        /// </summary>
        public Boolean IsTimedSettingsAvailable
        {
            get { return this.ScriptTask == null ? false : this.ScriptTask.RunMode == ScriptRunMode.Time; }
        }

        public Boolean IsValueChangedSettingsAvailable
        {
            get { return this.ScriptTask == null ? false : this.ScriptTask.RunMode == ScriptRunMode.Change; }
        }
        
        /// <summary>
        /// Static, and raises the static LastScriptPathChanged on every set.
        /// </summary>
        public static string LastScriptPath
        {
            get { return _lastScriptPath; }
            set
            {
                _lastScriptPath = value;
                OnLastScriptPathChanged();
            }
        }

        /// <summary>
        /// Returns a new array each time, so callers cannot change _runModes.
        /// </summary>
        public ScriptRunMode[] RunModes
        {
            get { return _runModes.ToArray(); }
        }

        public String ScriptNameValidationMessage
        {
            get { return _scriptNameValidationMessage; }
            private set
            {
                _scriptNameValidationMessage = value;
                this.OnPropertyChanged("ScriptNameValidationMessage");
                this.OnScriptNameValidationMessageChanged();
            }
        }

        /// <summary>
        /// Keeps a reference to the caller's event and edits a clone, so Cancel leaves the original
        /// unchanged. Null clears both radio buttons. Afterwards the one-time state, the
        /// notifications and the button states are refreshed in that order.
        /// </summary>
        public ScriptEvent ScriptTask
        {
            get { return _scriptTask; }
            set
            {
                _scriptTaskOriginal = value;
                if (value == null)
                {
                    _scriptTask = null;
                    _AllDayRadioButton.IsChecked = null;
                    _BetweenRadioButton.IsChecked = null;
                }
                else
                {
                    _scriptTask = (ScriptEvent)value.Clone();
                    _AllDayRadioButton.IsChecked = value.TimedSettings.AllDay;
                    _BetweenRadioButton.IsChecked = !value.TimedSettings.AllDay;
                }
                ComputeOneTimeRadioButtonState();
                this.OnPropertyChanged("ScriptTask");
                this.OnScriptTaskChanged();
                this.CheckSaveAndSaveAsButtons();
            }
        }

        public ErrorInfo<ScriptEvent> ScriptTaskErrorInfo { get; set; }

        /// <summary>
        /// Must be set before saving, because UpdateTaskModifications reads its UserName.
        /// </summary>
        public LocalBackboneServer Server
        {
            get { return _localServer; }
            set
            {
                _localServer = value;
                this.OnPropertyChanged("Server");
                this.OnServerChanged();
            }
        }

        /// <summary>
        /// Maps straight to TaskId on the working clone, so it needs a non-null ScriptTask.
        /// </summary>
        public String TaskName
        {
            get { return this._scriptTask.TaskId; }
            set
            {
                this._scriptTask.TaskId = value;
                this.OnPropertyChanged("TaskName");
                this.OnTaskNameChanged();
            }
        }

        /// <summary>
        /// Optional validator returning the task name's error messages; SaveScriptEngineTask uses
        /// it as its last check.
        /// </summary>
        public ErrorInfo<String> TaskNameErrorInfo { get; set; }
        #endregion

        #region Data Fields
        public delegate String[] TaskErrorInfoDelegate(ScriptEvent task);
        #endregion

        #region Private Data Fields
        /// <summary>
        /// Static default for the last script path, shared by every instance.
        /// </summary>
        private static string _lastScriptPath = @"||Data|Workspaces|Workspace 1|Draft|Scripting|Scripts";
        /// <summary>
        /// The constructor always overwrites this with its filename argument.
        /// </summary>
        private string _fileName = "Task";
        private Boolean _isScriptNameValid = true;
        private Boolean _isTaskNameValid = true;
        /// <summary>
        /// Default start folder for the first watched-locator pick.
        /// </summary>
        private String _lastWatchedLocatorPath = @"||Data|Sources|DataPipe";
        /// <summary>
        /// The order sets the combo box indices: Manual 0, Time 1, Change 2. The constructor
        /// removes Reporting (index 3) for engine tasks.
        /// </summary>
        private List<ScriptRunMode> _runModes = new List<ScriptRunMode>() { ScriptRunMode.Manual, ScriptRunMode.Time, ScriptRunMode.Change, ScriptRunMode.Reporting, ScriptRunMode.FileImport };
        private String _scriptNameValidationMessage = String.Empty;        
        #endregion
    }
}
