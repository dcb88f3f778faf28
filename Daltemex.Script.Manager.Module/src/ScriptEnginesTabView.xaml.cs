using Daltemex.Controls;
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Moxie.ImageResources;
using Daltemex.PlayerView.Common;
using Daltemex.Script.Manager.Module.Properties;
using Daltemex.Tasks.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using DataGrid = System.Windows.Controls.DataGrid;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using DevComponents.WpfDock;
using Daltemex.Presentation;

namespace Daltemex.Script.Manager.Module
{
    /// <summary>
    /// This is the ScriptEngine tab view. Includes both the ScriptEngine and ScriptEngineTask grids. Also includes copy of the debug logging
    /// view for Script Engines
    /// </summary>
    public partial class ScriptEnginesTabView : UserControl
    {
        /// <summary>
        /// This delegate is used to raise an event that indicates a request to edit one or more task.
        /// This is typically needed when a Test capable task is selected, and they request to edit the
        /// task.
        /// </summary>
        public delegate void EditTaskEventHandler(object sender, LocatorsEventArgs args);

        /// <summary>
        /// This event is raised when a request to edit one or more tasks needs to be raised
        /// </summary>
        public event EditTaskEventHandler EditTaskRequest;

        /// <summary>
        /// For synchronizing access on filter timer
        /// </summary>
        private readonly object _sortTimerLock = new object();
        
        private int _appCount = 0;

        /// <summary>
        /// The Count of Script Engines shown to the user, regardless of sorting/filtering
        /// </summary>
        public int AppCount
        {
            get
            {
                // Returns 0 whenever the grid or its view is missing, even if a count was stored
                // earlier, so callers never see a stale count before binding or after closing.
                if (_scriptEnginesGrid != null && _scriptEnginesGrid.View != null)
                    return _appCount;
                else
                    return 0;
            }
            set // called from Player selection and control creation functions
            {
                // The event is raised only on a real change, so setting the same count again does
                // not notify listeners.
                if (_appCount != value)
                {
                    _appCount = value;
                    AppCountChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Respond to the trigering of an asynchronous task count change
        /// </summary>
        public EventHandler AppCountChanged;

        private int _connectedCount = 0;
        private int _currentItemsCounter = 0;
        private List<MoxieFolderItem> _lastSelectedItems;
        private int _previousItemCounter = 0;

        /// <summary>
        /// This is the bound data for the grid display.
        /// It is a obsevable array of Script Engine class.
        /// At any time there will be an item in this array for each script engine in the suite
        /// </summary>
        public ObservableCollection<MoxieFolderItem> Apps;

        private readonly List<FilterField> _fieldList;
        private readonly ScriptManagerModule _moduleRef;
        private GridLength _previewHeightR1;
        private GridLength _previewHeightR2;
        private DispatcherTimer _selectTimer;
        private ObservableCollection<ScriptTask> _scriptEnginesAssignedTasks;
        private TaskColumnController _allScriptEngineTasks;
        private ScriptEnginesViewColumnController _columns;
        private string _dataServerItem;
        private Dictionary<string, ListSortDirection?> _sortDescriptions;
        private DispatcherTimer _sortTimer;
        private PreviewState _state;
        private IList _userSelectedItems = new List<object>();
        private bool _viewInitialized = false;

        /// <summary>
        /// Property for the setting or getting the column properities or propetities from the xml or metadata 
        /// </summary>
        public ScriptEnginesViewColumnController Columns
        {
            get => _columns;
            private set => _columns = value;

        }

        /// <summary>
        /// Property used to get/set values from the config xml for the tree handler to use.
        /// </summary>
        public string DataServerItem
        {
            get => _dataServerItem;
            set => _dataServerItem = value;
        }

        /// <summary>
        /// Used to determine if we have any currently selected Tasks in the Task Display
        /// </summary>
        public bool HasSelectedTasks
        {
            get
            {
                // This checks the task view container but then reads the task grid; both are
                // created by InitializeComponent, so after construction the check does not guard
                // the grid itself.
                if (_scriptEngineTaskView == null)
                {
                    return false;
                }

                return (_scriptEnginesTaskGrid.SelectedItems.Count > 0);
            }
        }


        /// <summary>
        /// Local server for data storage and manipulation
        /// </summary>
        public LocalBackboneServer LocalServer { get; set; }
        public DockWindow ParentDockWindow { get; set; }

        /// <summary>
        /// Property to return a property of Selected Script Engines 
        /// </summary>
        public IList<MoxieFolderItem> SelectedScriptEngines
        {
            get
            {
                return _scriptEnginesGrid.SelectedItems.Cast<MoxieFolderItem>().ToList();
            }
        }

        /// <summary>
        /// Property to return the currently selected tasks.
        /// If Task fullscreen is not active, it will return null.
        /// </summary>
        public List<ScriptTask> SelectedTasks
        {
            get
            {
                // Returns null rather than an empty list when nothing is selected, so callers must
                // check for null before using Count or ToArray.
                if (_scriptEngineTaskView != null && _scriptEnginesTaskGrid.SelectedItems.Count > 0)
                {
                    List<ScriptTask> taskList = new List<ScriptTask>();
                    foreach (var item in _scriptEnginesTaskGrid.SelectedItems)
                    {
                        taskList.Add(item as ScriptTask);
                    }
                    return taskList;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Determines the state of the Script Engine tab, Full display normal display or Full Task display
        /// </summary>
        public PreviewState State
        {
            get
            {
                return _state;
            }
            set
            {
                // The field is stored before the view is rebuilt, because UpdatePreviewState and
                // the helpers it calls read _state, for example InitializeSelectionTimer and
                // RebuildFilterDropdown.
                _state = value;
                UpdatePreviewState(value);
            }
        }

        /// <summary>
        /// ScriptEnginetab constructor
        /// </summary>
        /// <param name="parent">HWnd indicating the parent DockWindow</param>
        /// <param name="moduleRef">Reference to the ScriptManagerModule for this window</param>
        public ScriptEnginesTabView(DockWindow parent, ScriptManagerModule moduleRef)
        {
            // LocalServer must be set before SetupColumns, because the column controller is built
            // with it.
            LocalServer = moduleRef.LocalServer;

            // InitializeComponent must run before SetupColumns and before the grid events are
            // wired, because they use the named XAML elements.
            InitializeComponent();

            SetupColumns();

            // A NaN width and height means auto sizing, so the view fills its dock window instead
            // of using a fixed size.
            Width = double.NaN;
            Height = double.NaN;

            _moduleRef = moduleRef;
            Apps = moduleRef.ScriptEngines;

            ParentDockWindow = parent;
            // The tab puts itself into the dock window as its content, so the caller does not
            // assign it.
            parent.Content = this;

            _scriptEnginesGrid.GridSelectionChanged += StandardGrid_GridSelectionChanged;
            _scriptEnginesGrid.GridSorting += StandardGrid_GridSortCllick;
            _scriptEnginesGrid.GridMouseDoubleClick += StandardGrid_MouseDoubleClick;
                      
            _lastSelectedItems = new List<MoxieFolderItem>();
            _fieldList = new List<FilterField>();

            _scriptFilterCombo.SelectionsChanged += DebugLogFilterSelectionsChanged;
        }

        /// <summary>
        /// This function perform the change in active state for the selected tasks to the selected stations.
        /// </summary>
        /// <param name="activate">Boolean value true to activate or false to deactivate task(s)</param>
        public void ActivateDeactivateSelectedTask(bool activate)
        {
            if (HasSelectedTasks)
            {
                // The selection is copied into an array once, so every engine gets the same task
                // list even if the task grid changes while the loop runs.
                ScriptTask[] tasks = SelectedTasks.ToArray();
                foreach (MoxieFolderItem item in SelectedScriptEngines)
                {
                    // Engines without a configuration are skipped; each engine that has one is
                    // signalled once after all its tasks are changed, not once per task.
                    if (item.Config != null)
                    {
                        foreach (ScriptTask TaskItem in tasks)
                            item.Config.AddOrModifyTask(TaskItem.TaskPath, activate);
                        item.SignalClientConfigWasModified();
                    }
                }
            }

        }

        /// <summary>
        /// This function will clear the task view of Aassigned tasks event handlers and seet the view to null.
        /// </summary>
        public void ClearPlayerTaskGridView()
        {
            // Handlers are detached before the collection is dropped; otherwise old tasks would
            // keep calling Task_PropertyChanged and restart the sort timer.
            if ((_scriptEnginesTaskGrid != null) && (_scriptEnginesAssignedTasks != null))
            {
                foreach (ScriptTask t in _scriptEnginesAssignedTasks)
                    t.PropertyChanged -= Task_PropertyChanged;

                _scriptEnginesAssignedTasks = null;
            }
        }

        /// <summary>
        /// This function performs all the real work around closing a tab view.
        /// </summary>
        public void CloseTabView()
        {
            if (_scriptEnginesGrid != null)
            {
                // The splitter position is saved before the binding is cleared, while the row
                // heights still show the user's layout.
                SaveScriptWindowSplitterPosition(LocalServer);
                _scriptEnginesGrid.GridSorting -= StandardGrid_GridSortCllick;
                _scriptEnginesGrid.MouseDoubleClick -= StandardGrid_MouseDoubleClick;
                _scriptEnginesGrid.Binding = null;
                Apps = null;
            }
        }

        /// <summary>
        /// This function will copy the selected items to the clipboard
        /// </summary>
        public void CopySelectedItemsToClipboard()
        {
            CopySelectedItemsToClipboard(false);
        }

        /// <summary>
        /// This function will copy the selected items to the clipboard
        /// </summary>
        public void CopySelectedLocatorsToClipboard()
        {
            CopySelectedItemsToClipboard(true);
        }

        /// <summary>
        /// this method copy the selected items entry in script engine log view
        /// </summary>
        public void CopySelectedLogView()
        {

            try
            {
                // Index 0 throws when no engine is selected; the catch below turns that, and any
                // clipboard failure, into a silent no-op.
                var scriptEngines = SelectedScriptEngines[0];
                if (scriptEngines != null)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (var item in scriptEngines.CurrentLogItems)
                    {
                        // Each log entry becomes one line, written with its ToString form.
                        sb.Append(string.Format("{0}{1}", item, Environment.NewLine));
                    }
                    Clipboard.SetText(sb.ToString());
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// This method is used to deselect all rows in script engines and script engine tasks.
        /// </summary>
        public void DeselectAllRows()
        {
            //we call this method during script engine closing event, and in closing step we deselect all cells to avoid dll crash after closing all opened window and application.
            if (_scriptEnginesGrid.Items.CurrentItem != null)
            {
                // Clearing the current item and the selection during shutdown raises the selection
                // change handler once more while the view still exists.
                _scriptEnginesGrid.Items.MoveCurrentTo(null);
                _scriptEnginesGrid.SelectedItems.Clear();
            }
            else
            {
                _scriptEnginesGrid.GridSelectionChanged += StandardGrid_GridSelectionChanged;
            }
        }

        /// <summary>
        /// This does a Manual sort, no dynamic sorting since the collectionview is updated in the collection event
        /// </summary>
        public void DoManualGridSort()
        {
            // The columns are wrapped in a copy, so the loop reads the grid's columns without
            // changing their order.
            SortableObservableCollection<DataGridColumn> obvervableColumns = new SortableObservableCollection<DataGridColumn>(_scriptEnginesGrid.Columns);

            var colName = string.Empty;
            DataGridColumn column = null;
            var sortDescription = new List<string>();

            // Only the first visible column that has a sort direction is used; hidden columns are
            // ignored even if they are sorted.
            foreach (var col in obvervableColumns)
            {
                if (col.Visibility == Visibility.Visible)
                {
                    if (col.SortDirection != null)
                    {
                        colName = col.SortMemberPath;
                        column = col;
                        break;
                    }
                }
            }

            if (column == null)
                return;

            // We don't currently support SHIFT+sorting
            if (_sortDescriptions == null)
                _sortDescriptions = new Dictionary<string, ListSortDirection?>(StringComparer.OrdinalIgnoreCase);

            // Without Shift held, earlier sort entries are dropped, so only one column is ever
            // recorded.
            if (!((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift))
            {
                // Not sorting, clear existing logs
                if ((_sortDescriptions != null) && (_sortDescriptions.Count > 0))
                    _sortDescriptions.Clear();
            }

            if (column.SortDirection == null)
            {
                _sortDescriptions[colName] = ListSortDirection.Ascending;
                column.SortDirection = ListSortDirection.Ascending;
            }
            else
            {
                // An existing direction is kept as it is, not toggled; this method reapplies the
                // current sort rather than flipping it.
                if (column.SortDirection == ListSortDirection.Ascending)
                    _sortDescriptions[colName] = ListSortDirection.Ascending;
                else
                    _sortDescriptions[colName] = ListSortDirection.Descending;
            }

            column.SortDirection = _sortDescriptions[colName];
        }

        /// <summary>
        /// Function to take care of Field Value change updates.
        /// For ScriptEngine Grid, we don't care, so only exists to keep the interface consistent.
        /// </summary>
        /// <param name="fieldName">Name of field whos value we want to update.</param>
        public void FieldValueChanged(string fieldName)
        {
            // We don't do anything here
        }

        /// <summary>
        /// Returns the currently selected log data path.
        /// If no log path is selected, it will return an empty string.
        /// </summary>
        public string GetSelectedPath()
        {
            // The selected log line is parsed twice, once here and once below, and both calls go
            // through PlayerCommon.ExtractLogPath.
            if (LogPathSelected())
            {
                string currentPath = _debugLog.SelectedItem as string;
                if (!string.IsNullOrEmpty(currentPath))
                {
                    string extractedPath = string.Empty;
                    // An empty string means the selected line has no path that can be extracted.
                    if (PlayerCommon.ExtractLogPath(currentPath, out extractedPath))
                        return extractedPath;
                }
            }
            return string.Empty;
        }

        //Load window splitter position from local server.
        /// <summary>
        /// This function is to load window splitter position.
        /// </summary>
        /// <param name="localServer"></param>
        public void LoadScriptWindowSplitterPosition(LocalBackboneServer localServer)
        {
            // With no server, the current row heights are left unchanged.
            if (localServer == null) return;
            GridLengthConverter gridLengthConverter = new GridLengthConverter();
            //get saved position of script engine view height.
            BackboneDataItem ScriptEngineViewHeight = localServer.Private.FindItem("ScriptEngineViewHeight");
            if (ScriptEngineViewHeight != null)
            {
                // The stored value is a GridLength string such as "50*", written by
                // SaveScriptWindowSplitterPosition, and row 1 gets the converted value.
                object gridLength = gridLengthConverter.ConvertFromString(ScriptEngineViewHeight.Value.ToString());
                if (gridLength != null)
                    _scriptEnginesView.RowDefinitions[1].Height = (GridLength)gridLength;
            }
            else
            {
                // With nothing stored, the rows go back to an even 50/50 star split, the same as
                // in the XAML.
                _scriptEnginesView.RowDefinitions[1].Height = new GridLength(50, GridUnitType.Star);
            }
            //get saved position of Script engine tasks view height.
            BackboneDataItem ScriptEngineTasksViewHeight = localServer.Private.FindItem("ScriptEngineTasksViewHeight");
            if (ScriptEngineTasksViewHeight != null)
            {
                object gridLength = gridLengthConverter.ConvertFromString(ScriptEngineTasksViewHeight.Value.ToString());
                if (gridLength != null)
                    _scriptEnginesView.RowDefinitions[2].Height = (GridLength)gridLength;
            }
            else
            {
                _scriptEnginesView.RowDefinitions[2].Height = new GridLength(50, GridUnitType.Star);
            }
        }

        /// <summary>
        /// Determines whether a log path is currently selected in the debug log.
        /// </summary>
        public bool LogPathSelected()
        {
            if (_debugLog != null && _debugLog.SelectedItem != null)
            {
                string currentPath = _debugLog.SelectedItem as string;
                if (!string.IsNullOrEmpty(currentPath))
                {
                    string extractedPath = string.Empty;
                    return PlayerCommon.ExtractLogPath(currentPath, out extractedPath);
                }
            }
            return false;
        }

        /// <summary>
        /// PlaybackViewer handler used to switch between tasks and task control
        /// </summary>
        /// <param name="visibility">Visibility to set the edit pane</param>
        public void PlaybackViewer(Visibility visibility)
        {
            // The row splitter is shown or hidden together with the playback area, so it cannot
            // resize a row that has been collapsed.
            PlaybackAreaGridSplitter.Visibility = visibility;//to manage the splitter visibility.

            if (visibility == Visibility.Collapsed)
            {
                // The position is saved only when the row is not already zero, so collapsing twice
                // never overwrites the saved layout with a zero height.
                if (_scriptEnginesView.RowDefinitions[2].Height.Value != 0)
                {
                    SaveScriptWindowSplitterPosition(LocalServer);
                    _scriptEnginesView.RowDefinitions[2].Height = new GridLength(0);
                }
            }
            else
            {
                _PreviewSplitter.Visibility = Visibility.Visible;//to manage the splitter visibility.
                // Reopening restores the heights saved when the area was collapsed, or the 50/50
                // default.
                LoadScriptWindowSplitterPosition(LocalServer);
            }
        }

        /// <summary>
        /// forcing a view refresh, call after an update to metadata or instrumentation.
        /// </summary>
        public void RefreshView()
        {
            if (_scriptEnginesGrid != null)
            {
                var view = _scriptEnginesGrid.View;
                // The item counter is reset before Refresh so that counting starts from zero on
                // the new pass.
                _currentItemsCounter = 0;

                if (view != null)
                    view.Refresh();
            }
        }

        /// <summary>
        /// Save window splitter position from Local server.
        /// </summary>
        /// <param name="localServer">current local server.</param>
        public void SaveScriptWindowSplitterPosition(LocalBackboneServer localServer)
        {
            // Nothing is saved while the lower row is collapsed, so a zero height is never stored
            // and later restored as a hidden pane.
            if (localServer == null || _scriptEnginesView.RowDefinitions[2].Height.Value == 0)
                return;

            GridLength scriptEngineView = _scriptEnginesView.RowDefinitions[1].Height;
            // The value is always saved as a star length; for example a pixel height of 300 is
            // stored as "300*", so the two rows keep their ratio when restored.
            scriptEngineView = new GridLength(scriptEngineView.Value, GridUnitType.Star);

            string value = scriptEngineView.ToString();

            // Get the element data
            BackboneDataItem DataScriptEngineViewHeight = localServer.Private.FindItem("ScriptEngineViewHeight");

            if (DataScriptEngineViewHeight == null)
            {
                // The data item is created on the first save and updated in place after that.
                DataScriptEngineViewHeight = new BackboneDataItem("ScriptEngineViewHeight", value, BackboneDataType.StringDataType);
                localServer.AddItem(localServer.Private, DataScriptEngineViewHeight);

            }
            else
            {
                DataScriptEngineViewHeight.Value = value;
            }

            GridLength engineTasksView = _scriptEnginesView.RowDefinitions[2].Height;
            engineTasksView = new GridLength(engineTasksView.Value, GridUnitType.Star);

            string engineValue = engineTasksView.ToString();

            // Get the element data
            BackboneDataItem DataEngineViewHeight = localServer.Private.FindItem("ScriptEngineTasksViewHeight");
            if (DataEngineViewHeight == null)
            {
                DataEngineViewHeight = new BackboneDataItem("ScriptEngineTasksViewHeight", engineValue, BackboneDataType.StringDataType);
                localServer.AddItem(localServer.Private, DataEngineViewHeight);

            }
            else
            {
                DataEngineViewHeight.Value = engineValue;
            }
        }

        /// <summary>
        /// This function is called to manage updating the station count in C&amp;S as a a response to refreshing/show/hide/filtering
        /// </summary>
        public void UpdatePlayerCount()
        {
            if (_scriptEnginesGrid != null)
            {
                if (_scriptEnginesGrid.View != null)
                {
                    var view = _scriptEnginesGrid.View;
                    // AppCount counts the rows in the view, so it follows filtering but not
                    // sorting.
                    if (view != null)
                        AppCount = view.Count;
                }
            }
        }

        /// <summary>
        /// This function will request the Client &amp; server object to notify all the scriptengines objects
        /// that the active state of their tasks has been modified and that the UI should be updated accordingly.
        /// </summary>
        public void UpdateScriptTasksActiveState()
        {
            // Release the old collection, if any exists
            if (_scriptEnginesAssignedTasks != null)
                ClearPlayerTaskGridView();

            _scriptEnginesAssignedTasks = new ObservableCollection<ScriptTask>();

            // The grid is bound to the empty collection first; UpdateSelectedItemsTaskGridView
            // then fills it in place.
            _scriptEnginesTaskGrid.BindData(_scriptEnginesAssignedTasks);

            // Get tasks selected player  assigned
            UpdateSelectedItemsTaskGridView();
        }

        /// <summary>
        /// This function controls the context sensitive menus.
        /// </summary>
        public void UpdateSelectedItemsTaskGridView()
        {
            // The view is updated only when this tab is the active one and a task collection is
            // bound; otherwise the call does nothing.
            if (WeAreCurrentlySelectedTab() && (_scriptEnginesAssignedTasks != null))
            {
                // BeginRefresh moves the configuration-change subscriptions to the current
                // selection before tasks are gathered for it.
                BeginRefresh();
                var lItemsList = new List<ITaskAssignable>();
                foreach (var item in _scriptEnginesGrid.SelectedItems)
                    lItemsList.Add(item as MoxieFolderItem);

                // The task selection is captured before the collection is refilled, because
                // refilling clears the grid's selection.
                var currentlySelectedTasks = SelectedTasks;

                DataServerScriptTasks
                    .UpdateItemsAssignedTasks(this._scriptEnginesAssignedTasks, lItemsList);

                // Tasks that are no longer in the refilled collection may fail to reselect; such
                // errors are ignored so the refresh still finishes.
                try
                {
                    // restore
                    if (currentlySelectedTasks != null && currentlySelectedTasks.Count > 0)
                    {
                        // clear all
                        _scriptEnginesTaskGrid.SelectedItems.Clear();
                        foreach (var item in currentlySelectedTasks)
                        {
                            _scriptEnginesTaskGrid.SelectedItems.Add(item);
                        }
                    }

                }
                catch (Exception)
                {
                }
            }
        }
        
        /// <summary>
        /// Update the UI Locale text bindings
        /// </summary>
        public void UpdateUiCulture()
        {
            // The columns are re-localized first, then the context menu is rebuilt, so the new
            // menu shows the new language's text.
            Columns.UpdateColumnCulture(LocalServer.MetaDataStorage);

            LoadDefaultFields();

            _scriptEnginesGrid.AddContextMenu(CreateSciptEngineContextMenu());

            // Every engine is told about the language change, not only the selected ones.
            foreach(var item in Apps)
            {
                item.DoLanguageChanged();
            }

        }

        /// <summary>
        /// This function raises edit task event
        /// </summary>
        /// <param name="taskLocators">List of task to be edited</param>
        protected virtual void OnEditTask(List<string> taskLocators)
        {
            if (EditTaskRequest != null)
            {
                EditTaskRequest(this, new LocatorsEventArgs(taskLocators));
            }
        }

        /// <summary>
        /// This function unsubscribes from the previously selected script engines and subscribes
        /// to configuration changes of the currently selected ones.
        /// </summary>
        private void BeginRefresh()
        {
            // All old subscriptions are removed before new ones are added, so an engine that stays
            // selected is never subscribed twice.
            foreach (var item in _lastSelectedItems)
            {
                item.ConfigurationChanged -= ConfigDataItem_ValueChanged;
            }
            _lastSelectedItems.Clear();

            foreach (var item in _scriptEnginesGrid.SelectedItems)
            {
                // Rows that are not a MoxieFolderItem would be stored as null here and would throw
                // a NullReferenceException on the next line.
                _lastSelectedItems.Add(item as MoxieFolderItem);
                (item as MoxieFolderItem).ConfigurationChanged += ConfigDataItem_ValueChanged;
            }
        }

        /// <summary>
        /// This function will update the the metadata menu hosted by the caller.
        /// </summary>
        private void BuildAllMenu()
        {
            List<FilterField> newFilterFields = new List<FilterField>();
            foreach (var item in _fieldList)
            {
                // Fields from the Application group are left out; every other field is copied into
                // an "All" group as read-only.
                if (!item.Group.Equals(Properties.Resources.Application))
                {
                    var copyItem = new FilterField(item.FieldName, item.DisplayString, item.FullName, item.Type, item.Table, item.Format, "All", item.Default, item.XMLStorage);
                    copyItem.ReadOnly = true;
                    newFilterFields.Add(copyItem);
                }
            }

            // Duplicates are removed only inside the new list; it is then appended to _fieldList,
            // so entries that already exist there stay.
            newFilterFields = SortHelpers.FilterFieldRemoveDuplicatesAndSort(newFilterFields);

            foreach (var item in newFilterFields)
                _fieldList.Add(item);
        }

        /// <summary>
        /// This event is used to handle updating tasklists again when a selected script engine station has been modified.
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">Event Args; unused</param> 
        private void ConfigDataItem_ValueChanged(object sender, EventArgs e)
        {
            // A change in any watched engine's configuration refreshes the task list for the whole
            // current selection.
            UpdateSelectedItemsTaskGridView();
        }

        /// <summary>
        /// This function will copy the selected items to the clipboard
        /// </summary>
        private void CopySelectedItemsToClipboard(bool locators)
        {
            // The columns are sorted into a copy, so the copied text follows the sort comparer
            // without changing the grid's own column order.
            var lStandardGridColumns = new SortableObservableCollection<DataGridColumn>(_scriptEnginesGrid.Columns);
            IComparer<DataGridColumn> comparer = new SortDataGridColumnClass<DataGridColumn>();
            lStandardGridColumns.Sort(comparer);

            var sb = new StringBuilder();

            // In locator mode no header row is written, and each line holds a single locator.
            if (!locators)
            {
                foreach (var column in lStandardGridColumns)
                {
                    if (column.Visibility == Visibility.Visible)
                    {
                        var header = column.Header.ToString();

                        // Values are tab separated with no tab at the start of a line, so the text
                        // pastes into spreadsheet columns.
                        if (sb.Length == 0)
                            sb.Append(header);
                        else
                            sb.Append("\t" + header);
                    }
                }

                sb.AppendLine();
            }

            foreach (var item in SelectedScriptEngines)
            {
                if (!locators)
                {
                    var firstOne = true;
                    foreach (var column in lStandardGridColumns)
                    {
                        if (column.Visibility == Visibility.Visible)
                        {
                            var valueStr = GetColumnData(item, column.Header);
                            if (firstOne)
                            {
                                sb.Append(valueStr);
                                firstOne = false;
                            }
                            else
                                sb.Append("\t" + valueStr);
                        }
                    }
                }
                else
                {
                    MoxieFolderItem scriptEngine = item;
                    if (scriptEngine != null)
                        sb.Append(scriptEngine.Locator);
                }
                sb.AppendLine();
            }

            try
            {
                // A clipboard failure shows an error box instead of being ignored, unlike
                // CopySelectedLogView.
                Clipboard.SetText(sb.ToString());
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.ClipboardFailed,
                    Properties.Resources.ClipboardError,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// This function create log content context menu for log view window.
        /// This function also attach a event handler for opening, closing context menu which pause or resume player LogUpdates.
        /// </summary>
        /// <param name="parentView"></param>
        private void CreateLogContentMenu(ListView parentView)
        {
            // The menu is built only once for each list view, so opening the log view again does
            // not stack handlers.
            if (parentView.ContextMenu == null)
            {
                var contMenu = new ContextMenu();
                //Copy Contents
                var copyMenuItem = new MenuItem();
                copyMenuItem.Header = PlayerViewResources.Copy;
                copyMenuItem.Command = PlayerCommands.Copy;

                Image copyIcon = new Image();
                copyIcon.Height = 16;
                copyIcon.SnapsToDevicePixels = true;
                copyIcon.Source = ImageDpiHelper.GetImageResourse("common/Edit/Copy_Small");
                copyMenuItem.Icon = copyIcon;

                contMenu.Items.Add(copyMenuItem);

                var goToTopMenuItem = new MenuItem();
                goToTopMenuItem.Header = PlayerViewResources.GoToTop;
                goToTopMenuItem.InputGestureText = "Ctrl+Home";
                goToTopMenuItem.Click += MnuTop_TopClick;

                Image goToTopIcon = new Image();
                goToTopIcon.Height = 16;
                goToTopIcon.SnapsToDevicePixels = true;
                goToTopIcon.Source = ImageDpiHelper.GetImageResourse("Common/Arrange/MoveUp_Small");
                goToTopMenuItem.Icon = goToTopIcon;

                contMenu.Items.Add(goToTopMenuItem);

                var goToBottomMenuItem = new MenuItem();
                goToBottomMenuItem.Header = PlayerViewResources.GoToBottom;
                goToBottomMenuItem.InputGestureText = "Ctrl+End";
                goToBottomMenuItem.Click += MnuTop_BottomClick;

                Image goToBottomIcon = new Image();
                goToBottomIcon.Height = 16;
                goToBottomIcon.SnapsToDevicePixels = true;
                goToBottomIcon.Source = ImageDpiHelper.GetImageResourse("Common/Arrange/MoveDown_Small");
                goToBottomMenuItem.Icon = goToBottomIcon;

                contMenu.Items.Add(goToBottomMenuItem);

                contMenu.Items.Add(new Separator());
                var copyPathMenuItem = new MenuItem();
                copyPathMenuItem.Header = PlayerViewResources.CopyPath;
                copyPathMenuItem.Command = PlayerCommands.CopyPath;

                Image copyPathIcon = new Image();
                copyPathIcon.Height = 16;
                copyPathIcon.SnapsToDevicePixels = true;
                copyPathIcon.Source = ImageDpiHelper.GetImageResourse("common/Edit/Copy_Small");
                copyPathMenuItem.Icon = copyPathIcon;

                contMenu.Items.Add(copyPathMenuItem);

                var relationshipsMenuItem = new MenuItem();
                relationshipsMenuItem.Header = PlayerViewResources.Relationships;
                relationshipsMenuItem.Command = PlayerCommands.Relationships;

                Image relationshipsIcon = new Image();
                relationshipsIcon.Height = 16;
                relationshipsIcon.SnapsToDevicePixels = true;
                relationshipsIcon.Source = ImageDpiHelper.GetImageResourse("Modules/DataManager/Misc/Relationship_Small");
                relationshipsMenuItem.Icon = relationshipsIcon;

                contMenu.Items.Add(relationshipsMenuItem);

                var findMenuItem = new MenuItem();
                findMenuItem.Header = PlayerViewResources.Find;
                findMenuItem.Command = PlayerCommands.Find;

                Image findIcon = new Image();
                findIcon.Height = 16;
                findIcon.SnapsToDevicePixels = true;
                findIcon.Source = ImageDpiHelper.GetImageResourse("Modules/ScriptEditor/Edit/Find_Small");
                findMenuItem.Icon = findIcon;

                contMenu.Items.Add(findMenuItem);

                parentView.ContextMenu = contMenu;

                // pause log view when view open, resume when close
                parentView.ContextMenuOpening += LogMenu_Opening;
                parentView.ContextMenuClosing += LogMenu_Closing;
            }

        }

        /// <summary>
        /// This function create context menu for script engine station grid
        /// </summary>
        /// <returns></returns>
        private ContextMenu CreateSciptEngineContextMenu()
        {
            var siteSubMenu = new ContextMenu();

            var assignTasksMenuItem = new MenuItem();

            assignTasksMenuItem.Header = PlayerViewResources.AssignTasks;
            assignTasksMenuItem.Command = PlayerCommands.AssignTasks;

            Image assignTasksIcon = new Image();
            assignTasksIcon.Height = 16;
            assignTasksIcon.SnapsToDevicePixels = true;
            assignTasksIcon.Source = ImageDpiHelper.GetImageResourse("Modules/ScriptManager/PlayerTasks/AssignTask_Small");
            assignTasksMenuItem.Icon = assignTasksIcon;

            siteSubMenu.Items.Add(assignTasksMenuItem);

            var copyMenuItem = new MenuItem();

            copyMenuItem.Header = PlayerViewResources.Copy;
            copyMenuItem.Command = PlayerCommands.Copy;

            Image copyIcon = new Image();
            copyIcon.Height = 16;
            copyIcon.SnapsToDevicePixels = true;
            copyIcon.Source = ImageDpiHelper.GetImageResourse("Common/Edit/Copy_Small");
            copyMenuItem.Icon = copyIcon;

            siteSubMenu.Items.Add(copyMenuItem);

            var purgeScriptLogsMenuItem = new MenuItem();

            purgeScriptLogsMenuItem.Header = PlayerViewResources.PurgeScriptLogs;
            purgeScriptLogsMenuItem.Command = PlayerCommands.PurgeScriptLogs;

            Image purgeScriptLogsIcon = new Image();
            purgeScriptLogsIcon.Height = 16;
            purgeScriptLogsIcon.SnapsToDevicePixels = true;
            purgeScriptLogsIcon.Source = ImageDpiHelper.GetImageResourse("Modules/ScriptManager/Statistics/ScriptLog_Small");
            purgeScriptLogsMenuItem.Icon = purgeScriptLogsIcon;

            siteSubMenu.Items.Add(purgeScriptLogsMenuItem);
            
            siteSubMenu.Items.Add(new Separator());

            var restartMenuItem = new MenuItem();

            restartMenuItem.Header = Properties.Resources.RestartScriptEngine;
            restartMenuItem.Command = PlayerCommands.Restart;

            Image restartIcon = new Image();
            restartIcon.Height = 16;
            restartIcon.SnapsToDevicePixels = true;
            restartIcon.Source = ImageDpiHelper.GetImageResourse("Common/Sync/Sync_Small");
            restartMenuItem.Icon = restartIcon;

            siteSubMenu.Items.Add(restartMenuItem);

            return siteSubMenu;
        }

        /// <summary>
        /// This function is used to apply resuestd actions to the Debug log view
        /// </summary>
        private void DebugLogBottom()
        {
            // An empty selection list makes the next timer tick scroll to the last log item.
            _userSelectedItems.Clear();
            InitializeSelectionTimer();
        }

        /// <summary>
        /// This event fires whenever the selected field filters are changed.
        /// We have to take care to filter against the script engine TaskPath, not the combined filtered tasks
        /// </summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The event args; unused</param>
        private void DebugLogFilterSelectionsChanged(object sender, EventArgs e)
        {
            // Filter changes made while another tab is active are ignored.
            if ( !WeAreCurrentlySelectedTab() )
                return;

            MoxieFolderItem selectedItem = _scriptEnginesGrid.SelectedItem as MoxieFolderItem;

            if (selectedItem != null)
            {
                selectedItem.RefreshDedugLog();
            }
        }

        /// <summary>
        /// This function is used to apply resuestd actions to the Debug log view
        /// </summary>
        private void DebugLogTop()
        {
            _userSelectedItems.Clear();
            // With an empty log, nothing is stored, and the tick then behaves like going to the
            // bottom.
            if (_debugLog.Items.Count > 0)
                _userSelectedItems.Add(_debugLog.Items[0]);
            InitializeSelectionTimer();
        }

        /// <summary>
        /// For delayed refresh after Task/ScriptEngine mods
        /// </summary>
        private void FilterTimerStart()
        {
            lock (_sortTimerLock)
            {
                // A timer that is already pending absorbs later requests, so a burst of task
                // changes causes a single sort about one second after the first change.
                if (_sortTimer != null)
                    return;

                // A DispatcherTimer ticks on the UI thread, so the sort can touch the grid
                // directly.
                _sortTimer = new DispatcherTimer(DispatcherPriority.Normal);
                _sortTimer.Interval = new TimeSpan(0, 0, 0, 1);
                _sortTimer.Tick += SortTimer_Tick;
                _sortTimer.Start();
            }
        }

        /// <summary>
        /// Converts string value of column name to ColumnsEnum enum based Localized Item object.
        /// </summary>
        /// <param name="colName"></param>
        /// <returns></returns>
        private LocalizedItem GetColumn(string colName)
        {
            int number = 0;
            // Only numeric column names map to the enum; any other text gives null. A number
            // outside the enum yields its numeric text as the name.
            if (Int32.TryParse(colName, out number))
            {
                var columnName = (ScriptEngineColumnsEnum)number;
                return new LocalizedItem(columnName.ToString(), columnName.ToString());
            }

            return null;
        }

        /// <summary>
        /// Gets the value for a column header from the MoxieFolderItem data for the row
        /// </summary>
        /// <param name="scriptEngine">The MoxieFolderItem data</param>
        /// <param name="key">The column name or the LocalizedItem for the column</param>
        /// <returns>The data value for the column.</returns>
        private object GetColumnData(MoxieFolderItem scriptEngine, object key)
        {
            var columnName = string.Empty;
            var colItem = key as LocalizedItem;

            // The key is either a LocalizedItem header, which supplies its Name, or any other
            // object, which is used by its ToString text.
            if (colItem == null)
                columnName = key.ToString();
            else
                columnName = colItem.Name.ToString();

            string keyName;
            // Columns the engine has no value for are copied as an empty string, so the tab
            // positions stay aligned.
            if (scriptEngine.TryGetValue(columnName, out keyName))
                return keyName;

            return string.Empty;
        }

        /// <summary>
        /// Get the column width string for a DataGridLength
        /// </summary>
        /// <param name="dataGridLength">The length to convert</param>
        /// <returns>Name or value as a string</returns>
        private String GetColumnWidth(DataGridLength dataGridLength)
        {
            if (dataGridLength.IsAuto)
                return "Auto";
            else if (dataGridLength.IsSizeToHeader)
                return "SizeToHeader";
            else if (dataGridLength.IsSizeToCells)
                return "SizeToCells";

            // The value is written with the current culture, so a width such as 120.5 may be
            // stored as "120,5".
            return dataGridLength.Value.ToString();
        }


        /// <summary>
        /// Convert a string into a DataGridLength value
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <returns>A data grid length indicating a resolution from the input</returns>
        private DataGridLength GetColumnWidth(string value)
        {
            if (String.Compare(value, "Auto", StringComparison.OrdinalIgnoreCase) == 0)
                return DataGridLength.Auto;
            else if (String.Compare(value, "SizeToHeader", StringComparison.OrdinalIgnoreCase) == 0)
                return DataGridLength.SizeToHeader;
            else if (String.Compare(value, "SizeToCells", StringComparison.OrdinalIgnoreCase) == 0)
                return DataGridLength.SizeToCells;

            double newWidth;
            // Text that is not a recognized keyword or number falls back to SizeToCells.
            if (Double.TryParse(value, out newWidth))
                return new DataGridLength(newWidth);

            return DataGridLength.SizeToCells;
        }


        /// <summary>
        /// Get a DataGrid based ListSortDirection that corresponds to an input string
        /// </summary>
        /// <param name="value">The input string</param>
        /// <returns>The ListSortDirection indicating an equivalent value</returns>
        private ListSortDirection? GetListSortDirection(string value)
        {
            if (String.Compare(value, "Ascending", StringComparison.OrdinalIgnoreCase) == 0)
                return System.ComponentModel.ListSortDirection.Ascending;
            else if (String.Compare(value, "Descending", StringComparison.OrdinalIgnoreCase) == 0)
                return System.ComponentModel.ListSortDirection.Descending;

            // Any other text, including null, means the column is not sorted.
            return null;
        }

        /// <summary>
        /// This function will perform shortcut key operation
        /// </summary>
        /// <param name="e">excape char keypresed</param>
        private void GridControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //We may be able to handle any hotkeys here    
            if ((e.Key == Key.Delete || e.Key == Key.F4 || (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C)) && (Keyboard.FocusedElement is DataGridCell || Keyboard.FocusedElement is DataGrid))
            {

            }

        }

        /// <summary>
        /// This function is used to manage the log selection timer
        /// </summary>
        private void InitializeSelectionTimer()
        {
            // The log selection timer runs only in script-log mode; in other states the call does
            // nothing.
            if (_state == PreviewState.ScriptLog)
            {

                if (_selectTimer == null)
                {
                    _selectTimer = new DispatcherTimer();
                    _selectTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                    _selectTimer.Tick += _selectTimer_Tick;
                }

                // Stopping before starting restarts the 100 ms wait, so a burst of log changes is
                // handled once, 100 ms after the last change.
                _selectTimer.Stop();
                _selectTimer.Start();
            }
        }

        /// <summary>
        /// function to load all the default fields
        /// </summary>
        private void LoadDefaultFields()
        {
        }

        /// <summary>
        /// This event is fired when a user has cancelled a context menu for player log view.
        /// Resumes log updates for the selected script engine.
        /// </summary>
        private void LogMenu_Closing(object sender, ContextMenuEventArgs e)
        {

            // Updates are resumed only when exactly one engine is selected, which is the same
            // condition used to pause them.
            if (_scriptEnginesGrid != null && _scriptEnginesGrid.SelectedItems.Count == 1)
            {
                MoxieFolderItem playerItem = _scriptEnginesGrid.SelectedItems[0] as MoxieFolderItem;
                if (playerItem != null)
                {
                    //Resume statistics
                    playerItem.AllowLogUpdates = true;
                }
            }   
        }

        /// <summary>
        /// This event is fired when a user has triggered a context menu for script engine log view.
        /// Pauses log updates for the selected script engine while the context menu is opened.
        /// </summary>
        private void LogMenu_Opening(object sender, ContextMenuEventArgs e)
        {

            if (_scriptEnginesGrid != null && _scriptEnginesGrid.SelectedItems.Count == 1)
            {
                MoxieFolderItem playerItem = _scriptEnginesGrid.SelectedItems[0] as MoxieFolderItem;
                if (playerItem != null)
                {
                    //Pause statistics
                    playerItem.AllowLogUpdates = false;
                }
            }
        }

        /// <summary>
        /// This function bring log content to bottom
        /// </summary>
        private void MnuTop_BottomClick(object sender, RoutedEventArgs e)
        {
            DebugLogBottom();
        }

        /// <summary>
        /// This function bring log content to top
        /// </summary>
        private void MnuTop_TopClick(object sender, RoutedEventArgs e)
        {
            DebugLogTop();
        }

        /// <summary>
        /// This performs the actual parsing of the metadata values.
        /// It will populate the current filterField list with any new discovered data.
        /// </summary>
        /// <param name="xmlData">The metadata XML data to parse</param>
        private void ParseMetaDataXml(XElement xmlData)
        {
            var newFilterFields = new List<FilterField>();
            foreach (var row in xmlData.Elements())
            {
                if (row.Name.ToString().ToUpper().Equals("GROUP"))
                {
                    // Each group needs a name attribute, and each item needs name, type and format
                    // attributes; if any is missing, .Value throws a NullReferenceException.
                    var groupName = row.Attribute("name").Value;
                    foreach (var item in row.Elements())
                    {
                        // The "Player:" prefix keeps metadata fields apart from built-in fields
                        // with the same name.
                        var fieldName = "Player:" + item.Attribute("name").Value;
                        var field = new FilterField(fieldName, item.Attribute("name").Value, fieldName, item.Attribute("type").Value, "AppMetaData", item.Attribute("format").Value, groupName, false, false);
                        newFilterFields.Add(field);
                    }
                }
            }

            newFilterFields = Daltemex.Controls.SortHelpers.FilterFieldRemoveDuplicatesAndSort(newFilterFields);

            foreach (var item in newFilterFields)
                _fieldList.Add(item);

        }

        /// <summary>
        /// This function is used to Repopulate the Log filter dropdown
        /// </summary>
        /// <param name="scriptEngine">The selected script engine</param>
        private void RebuildFilterDropdown(MoxieFolderItem scriptEngine)
        {

            // DevNotes - Log filter rebuild messes with selections, so do nothing if data was not changed.
            // App change, drop any changes in the fields
            // Add/Remove changes to the TaskPath datagrid, possible field changes.  

            if (!WeAreCurrentlySelectedTab() || (scriptEngine == null) || _state != PreviewState.ScriptLog || _scriptEnginesAssignedTasks == null)
                return;

            // Update tasks:
            DataServerScriptTasks.UpdateItemsAssignedTasks(this._scriptEnginesAssignedTasks, new List<ITaskAssignable>(){ scriptEngine });

            // The assigned tasks are refreshed for this one engine before the filter list is
            // matched against them.
            UpdateFilteredTasks(scriptEngine, _scriptEnginesAssignedTasks);
            scriptEngine.RefreshDedugLog();
        }

        /// <summary>
        /// This unwires the selection timer object
        /// </summary>
        private void RemoveSelectionTimer()
        {
            if (_selectTimer != null)
            {
                _selectTimer.Stop();
                // The handler is removed and the timer dropped, so the next
                // InitializeSelectionTimer creates a new one.
                _selectTimer.Tick -= _selectTimer_Tick;
                _selectTimer = null;
            }
        }

        /// <summary>
        /// This function is used to test our current state in an easier fashion
        /// </summary>
        /// <returns>bool indicating our current window scriptEngines</returns>
        private bool WeAreCurrentlySelectedTab()
        {
            // Component may not be set, have to check for null everywhere once ViewLoaded/Unloaded was connected
            if (_moduleRef.ModuleMainForm != null && _moduleRef.ModuleMainForm.ActiveDockWindow != null)
                return ParentDockWindow != null && ParentDockWindow.IsSelected && _moduleRef.ModuleMainForm.ActiveDockWindow == ParentDockWindow;
            else
                return ParentDockWindow != null && ParentDockWindow.IsSelected;
        }

        /// <summary>
        /// Event fires when debug log contents change
        /// </summary>
        /// <param name="sender">Object performing the event</param>
        /// <param name="e">unused</param>
        private void DebugLog_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only whether the window is selected is checked here, not whether it is the active
            // dock window.
            if ((ParentDockWindow != null) && (ParentDockWindow.IsSelected))
                this.InitializeSelectionTimer();
        }

        /// <summary>
        /// Subcribe or unsubsribe handler for script task engine data item value changes
        /// </summary>
        /// <param name="items">Script engines collection to rebuild</param>
        /// <param name="connect">Subscribe if true, or unsubscribe if false</param>
        private void ScriptTaskDataItemValueChanged(IList items, bool connect)
        {
            if (items == null)
                return;

            foreach (var i in items)
            {
                var item = i as MoxieFolderItem;
                if (item != null)
                {
                    // Engines without a configuration data item are never subscribed or
                    // unsubscribed, so the two calls stay balanced.
                    if (item.ConfigDataItem != null)
                    {
                        if (connect)
                            item.ConfigurationChanged += TaskDataItem_ValueChanged;
                        else
                            item.ConfigurationChanged -= TaskDataItem_ValueChanged;
                    }
                }
            }
        }

        /// <summary>
        /// This function starts or stops the log preview for the given script engine.
        /// </summary>
        /// <param name="preview">bool indicating the preview should be started</param>
        /// <param name="folder">MoxieFolderItem to start or stop the preview for</param>
        /// <param name="mode">The preview mode to apply</param>
        private void SetPreview(bool preview, MoxieFolderItem folder, PreviewState mode)
        {
            if (preview && folder != null)
            {
                // we always want logs update
                folder.AllowLogUpdates = true;
                ScriptEnginePlaybackArea.DataContext = folder;

                switch (mode)
                {
                    case PreviewState.ScriptLog:
                        // The list's data context is set before ShowScriptLogPreview, so the
                        // ItemsSource binding resolves to this engine's log before the handler is
                        // attached below.
                        _debugLog.DataContext = folder;
                        this.ShowScriptLogPreview();
                        folder.EnableScriptLogs();
                        ((INotifyCollectionChanged)_debugLog.ItemsSource).CollectionChanged += DebugLog_CollectionChanged;
                        break;
                }
            }
            else
            {
                if (folder != null)
                {
                    // The log data item is disconnected and updates are stopped before the
                    // collection handler is removed.
                    folder.DisconnectLogDataItem();
                    folder.AllowLogUpdates = false;
                    RemoveSelectionTimer();
                    if (_debugLog.ItemsSource != null)
                        ((INotifyCollectionChanged)_debugLog.ItemsSource).CollectionChanged -= DebugLog_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Function to setup the tasks display
        /// </summary>
        /// <param name="preview">Indicates if we're in Task preview mode; required for us to update the buttons correctly</param>
        /// <param name="scriptEngines">The selected script engines</param>
        /// <param name="state">Current state for the preview, since we use this function to setup many views</param>
        private void SetTasksPreview(bool preview, IEnumerable<MoxieFolderItem> scriptEngines, PreviewState state)
        {
            if (preview)
            {
                //we are using script engine task control in place of log view so we need to hide log view.
                _debugLogView.Visibility = Visibility.Collapsed;

                if ((state == PreviewState.Tasks))
                {
                    // The task view is set up only once; later calls reuse the controller that
                    // already exists.
                    if (_allScriptEngineTasks == null)
                        this.SetupScriptEngineTaskView();

                    _tasksGridTitle.Text = PlayerViewResources.TasksAssigned;

                    this.UpdateScriptTasksActiveState();
                }

                ShowTasksPreview();
            }
        }

        /// <summary>
        /// Set Scriptengine preview columns based on xmlfile information or by defaults, then bind the datagrid to  the ObservableCollection
        /// </summary>
        private void SetupColumns()
        {
            ScriptEnginesViewColumnController column = new ScriptEnginesViewColumnController(_scriptEnginesGrid, LocalServer);

            column.SetupDefaultProperties();

            Columns = column;
        }

        /// <summary>
        /// This function is used to set up the Task view when they swap.
        /// </summary>
        private void SetupScriptEngineTaskView()
        {
            //Load window splitter position from local server.
            LoadScriptWindowSplitterPosition(LocalServer);

            // Pre-populate the static list of internal tasks
            DataServerScriptTasks.InitializeDataServerScriptTaskCollection(_moduleRef.DataServer);

            // The static task list must be initialized before the grid is bound to it.
            this._scriptEnginesTaskGrid.BindData(DataServerScriptTasks.AllScriptTasks());

            this._scriptEnginesTaskGrid.PreviewKeyDown += TasksGrid_PreviewKeyDown;

            // Load the task column controller
            _allScriptEngineTasks = new TaskColumnController("ScriptEngineTasks", _scriptEnginesTaskGrid, _moduleRef.LocalServer);

            _allScriptEngineTasks.SetupDefaultProperties(false);

            _allScriptEngineTasks.LoadTaskViewFromStorage();

            // add context menu, only maintenance tasks need edit menu
            _scriptEnginesTaskGrid.AddContextMenu(Daltemex.PlayerView.Common.PlayerCommon.CreateTaskListWindowContextMenu());

            // We have to listen to all collection events since task initialization occurs at different times on server and client
            DataServerScriptTasks.AllScriptTasks().CollectionChanged += TaskCollection_Changed;
        }

        /// <summary>
        /// Setup the PropertyChanged events on the script tasks
        /// </summary>
        /// <param name="tasks">Task collection to iterate</param>
        private void SetupTaskEvents(IList tasks)
        {
            if (tasks == null)
                return;
            foreach (var item in tasks)
            {
                var task = item as ScriptTask;
                // Items that are not a ScriptTask would throw a NullReferenceException here.
                task.PropertyChanged += Task_PropertyChanged;
            }
        }

        /// <summary>
        /// This function shows Script log view and hides task view.
        /// </summary>
        private void ShowScriptLogPreview()
        {
            _scriptEngineTaskView.Visibility = Visibility.Collapsed;
            _PreviewSplitter.Visibility = Visibility.Collapsed;
            _debugLogView.Visibility = Visibility.Visible;

            MoxieFolderItem selectedItem = _scriptEnginesGrid.SelectedItem as MoxieFolderItem;
            this.RebuildFilterDropdown(selectedItem);

            CreateLogContentMenu(_debugLog);
        }

        /// <summary>
        /// This function shows Task view and hides debug log view
        /// </summary>
        private void ShowTasksPreview()
        {

            _debugLogView.Visibility = Visibility.Collapsed;
            _PreviewSplitter.Visibility = Visibility.Collapsed;
            _scriptEngineTaskView.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Stops and releases the dispatched timer
        /// </summary>
        private void SortTimerStop()
        {
            if (_sortTimer != null)
            {
                _sortTimer.Stop();
                _sortTimer.IsEnabled = false;
                _sortTimer.Tick -= SortTimer_Tick;
                _sortTimer = null;
            }
        }

        /// <summary>
        /// Sort timer delay event for updating the TabView, will be executed on UI thread.
        /// </summary>
        /// <param name="sender">Object performing the event</param>
        /// <param name="e">unused</param>
        private void SortTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first, so the tick runs once and FilterTimerStart can schedule
            // a new one.
            SortTimerStop();
            DoManualGridSort();
            if (this._scriptEnginesTaskGrid.SelectedItem != null)
                this._scriptEnginesTaskGrid.ScrollIntoView(this._scriptEnginesTaskGrid.SelectedItem);
        }

        /// <summary>
        /// This method manage PreviewSplitter and all these managed elements for playback viewer and curresent preview state
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">The selection change details</param>
        private void StandardGrid_GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Removed engines are always unsubscribed, even when the playback area is hidden.
            if ((e.RemovedItems != null) && (e.RemovedItems.Count > 0) && (e.RemovedItems[0] is MoxieFolderItem))
                ScriptTaskDataItemValueChanged(e.RemovedItems, false);

            if (ScriptEnginePlaybackArea.Visibility == Visibility.Visible)
            {
                if ((e.RemovedItems != null) && (e.RemovedItems.Count > 0) && (e.RemovedItems[0] is MoxieFolderItem))
                {
                    var folder = e.RemovedItems[0] as MoxieFolderItem;
                    if (folder != null && State != PreviewState.Clear)
                    {
                        folder.AllowLogUpdates = false;
                        folder.DisableScriptLogPreviewing();
                        SetPreview(false, folder, PreviewState.Clear);
                    }

                    if (folder != null && folder.ConfigDataItem != null)
                        folder.ConfigurationChanged -= TaskDataItem_ValueChanged;
                }

                // A preview is started only for a single added engine; multi-selection shows no
                // log preview.
                if (e.Source != null && e.AddedItems.Count == 1 && e.AddedItems[0] is MoxieFolderItem)
                {
                    var folder = e.AddedItems[0] as MoxieFolderItem;
                    if (folder != null)
                        SetPreview(true, folder, State);
                }

                if (State == PreviewState.Tasks)
                {
                    if (e.Source != null && e.AddedItems.Count > 0)
                        ScriptTaskDataItemValueChanged(e.AddedItems, true);

                    UpdateSelectedItemsTaskGridView();
                }
            }
            // The DataContext is cleared after every change, including one set just above by
            // SetPreview.
            ScriptEnginePlaybackArea.DataContext = null;
        }

        /// <summary>
        /// function to sort collection for engines
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StandardGrid_GridSortCllick(object sender, DataGridSortingEventArgs e)
        {
            StandardGridControl dataGrid = sender as StandardGridControl;
            LocalizedItem column = e.Column.Header as LocalizedItem;
            if (column != null)
            {
                string columnName = column.Name.ToString();
                string sortMemberPath = e.Column.SortMemberPath;
                // for user metadata, we use AppName string as Group name prefix for column name to sourt in filter .xml file as a string
                if (sortMemberPath != null && sortMemberPath.StartsWith("Folder.UserMetadata[", StringComparison.OrdinalIgnoreCase))
                {
                    // User metadata columns get the Application group name as a prefix, for
                    // example "Application:Region", so they do not clash with built-in names.
                    columnName = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", Properties.Resources.Application, columnName); 
                }
                // The first click sorts descending, and later clicks alternate between the two
                // directions.
                if (e.Column.SortDirection == null || e.Column.SortDirection == ListSortDirection.Ascending)
                    e.Column.SortDirection = ListSortDirection.Descending;
                else
                    e.Column.SortDirection = ListSortDirection.Ascending;


                int sortCounter = 0;
                if (dataGrid != null)
                {
                    foreach (var item in dataGrid.Columns)
                    {
                        if (item.SortDirection != null)
                            sortCounter += 1;

                        if (sortCounter > 1)
                        {
                            break;
                        }
                    }
                }
                // We don't currently support SHIFT+sorting
                if (_sortDescriptions == null)
                    _sortDescriptions = new Dictionary<string, ListSortDirection?>(StringComparer.OrdinalIgnoreCase);

                // When at most one column is sorted, earlier entries are dropped and only the
                // clicked column is kept.
                if (sortCounter <= 1)
                    _sortDescriptions.Clear();

                bool isColumnSortDescriptionPresent = false;
                foreach (var sortKey in _sortDescriptions.Keys)
                {
                    if (sortKey == columnName)
                    {
                        isColumnSortDescriptionPresent = true;
                        ListSortDirection? value;
                        value = _sortDescriptions[columnName];
                        if (value != null && (ListSortDirection)value == ListSortDirection.Ascending)
                            _sortDescriptions[columnName] = ListSortDirection.Descending;
                        else
                            _sortDescriptions[columnName] = ListSortDirection.Ascending;
                        break;
                    }
                }
                if (isColumnSortDescriptionPresent == false)
                    _sortDescriptions.Add(columnName, e.Column.SortDirection);
            }

            // The event is always marked handled, so the grid's built-in sorting never runs; only
            // SortDirection and the local record change.
            e.Handled = true;
        }

        /// <summary>
        /// This function is used to perform a standard grid double click
        /// </summary>
        private void StandardGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Event handler to monitor for added tasks
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">Event Args; unused</param>
        private void TaskCollection_Changed(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (ScriptTask t in e.OldItems)
                    t.PropertyChanged -= Task_PropertyChanged;
            }
            if (e.NewItems != null)
            {
                SetupTaskEvents(e.NewItems);
            }
            if (_moduleRef != null && _moduleRef.ModuleMainForm != null && _moduleRef.ModuleMainForm.ActivePlayerView != null)
                _moduleRef.ModuleMainForm.ActivePlayerView.UpdateSelectedPlayerTaskGridView();
        }

        /// <summary>
        /// This function is used to update the filtered Task list, consequently updating the contents
        /// of the selected script engines debug log view.
        /// </summary>
        /// <param name="selectedItem">The currently selected item</param>
        /// <param name="scriptEnginesAssignedTasks">The list of currently assigned tasks</param>
        private void UpdateFilteredTasks(MoxieFolderItem selectedItem, ObservableCollection<ScriptTask> scriptEnginesAssignedTasks)
        {
            if (WeAreCurrentlySelectedTab() && _state == PreviewState.ScriptLog)
            {
                if (_state == PreviewState.ScriptLog)
                {
                    // Backcompat repair? 
                    int i = 0;
                    // Filter entries whose task is no longer assigned are removed; the index moves
                    // on only when nothing was removed.
                    while (i < selectedItem.FilteredTasks.Count)
                    {
                        var task = selectedItem.FilteredTasks[i];

                        // Remove?
                        if (!scriptEnginesAssignedTasks.Any(t => String.Compare(task.Name, t.TaskName, StringComparison.OrdinalIgnoreCase) == 0))
                            selectedItem.FilteredTasks.Remove(task);
                        else
                            i++;
                    }

                    // New tasks copy the "all selected" state, so a filter that showed everything
                    // keeps showing everything.
                    bool allSelected = selectedItem.FilteredTasks.All((f) => { return f.IsSelected; });

                    // Repair?
                    foreach (var task in scriptEnginesAssignedTasks)
                    {
                        if (!selectedItem.FilteredTasks.Any((t) => { return string.Compare(task.TaskName, t.Name, StringComparison.OrdinalIgnoreCase) == 0; }))
                            selectedItem.FilteredTasks.Add(new CheckableItem(task.TaskName, allSelected));
                    }
                    _scriptFilterCombo.EmptyCount = 0;// reset it
                    // Setting the source to null first makes the dropdown rebuild even when the
                    // same collection is assigned again.
                    _scriptFilterCombo.ItemsSource = null; // clear
                    _scriptFilterCombo.ItemsSource = selectedItem.FilteredTasks;
                    selectedItem.RefreshDedugLog();
                }
            }
        }

        /// <summary>
        /// This function does the work of applying the requested preview state to the control.
        /// </summary>
        /// <param name="value">What the action is</param>
        private void UpdatePreviewState(PreviewState value)
        {
            // The task view is hidden first; only the Tasks case shows it again.
            _scriptEngineTaskView.Visibility = Visibility.Collapsed;
            switch (value)
            {
                case PreviewState.Clear:
                    MoxieFolderItem playerItem = _scriptEnginesGrid.ActiveRecord as MoxieFolderItem;
                    if (playerItem != null)
                    {
                        this.SetPreview(false, playerItem, value);

                        playerItem.SetCurrentPlayerStatistics(PreviewState.Clear);
                    }

                    _scriptEnginesGrid.SelectionMode = DataGridSelectionMode.Extended;
                    PlaybackViewer(Visibility.Collapsed);
                    _debugLogView.Visibility = Visibility.Collapsed;
                    break;

                case PreviewState.ScriptLog:
                    PlaybackViewer(Visibility.Visible);

                    playerItem = _scriptEnginesGrid.ActiveRecord as MoxieFolderItem;
                    if (playerItem != null)
                        this.SetPreview(true, playerItem, value);
                    // Script-log mode forces single selection, since the log previews one engine.
                    _scriptEnginesGrid.SelectionMode = DataGridSelectionMode.Single;
                    ScriptTaskDataItemValueChanged(_scriptEnginesGrid.SelectedItems, true);
                    break;

                case PreviewState.Tasks:
                    PlaybackViewer(Visibility.Visible);
                    this.SetTasksPreview(true, null, value);

                    this.UpdateScriptTasksActiveState();

                    ScriptTaskDataItemValueChanged(_scriptEnginesGrid.SelectedItems, true);
                    break;
            }
        }

        /// <summary>
        /// This function is called when the view is loaded to initialize the grids
        /// </summary>
        /// <param name="sender">Unused</param>
        /// <param name="e">Unused</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again whenever the control is put back into the visual tree; the
            // flag makes the grid bind only once.
            if (!_viewInitialized)
            {
                _viewInitialized = true;
                _scriptEnginesGrid.BindData(Apps);
                _scriptEnginesGrid.AddContextMenu(CreateSciptEngineContextMenu());
                State = PreviewState.Tasks;
            }
        }

        private void _debugLog_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                if (e.Key == Key.Next || e.Key == Key.End)
                {
                    DebugLogBottom();
                }
                else if (e.Key == Key.Prior || e.Key == Key.Home)
                {
                    DebugLogTop();
                }
            }
        }

        private void _debugLog_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_debugLog.SelectedItems.Count > 0)
            {
                // Clear whatever we had, as this used to be kept as an ObservableCollection<T>, but an IList
                // cannot be cast into an ObservableCollection<object>
                _userSelectedItems = new List<object>();
                foreach (var item in _debugLog.SelectedItems)
                    _userSelectedItems.Add(item);
            }
        }

        private void _selectTimer_Tick(object sender, EventArgs e)
        {
            _selectTimer.Stop();
            if ((_userSelectedItems == null) || (_userSelectedItems.Count == 0))
            {
                // With no remembered selection, the tick scrolls to the newest log item, which
                // keeps the log following new output.
                if (_debugLog.Items.Count > 0)
                    _debugLog.ScrollIntoView(_debugLog.Items[_debugLog.Items.Count - 1]);
            }
            else
            {
                // The user's selection is restored after log changes, and the view scrolls to the
                // last selected item.
                _debugLog.SelectedItems.Clear();
                foreach (var item in _userSelectedItems)
                    _debugLog.SelectedItems.Add(item);
                if (_userSelectedItems.Count > 0)
                    _debugLog.ScrollIntoView(_userSelectedItems[_userSelectedItems.Count - 1]);
                else
                {
                    if (_debugLog.Items.Count > 0)
                        _debugLog.ScrollIntoView(_debugLog.Items[_debugLog.Items.Count - 1]);
                    _userSelectedItems.Clear();
                }

            }
        }

        private void TaskGrid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only the first selected task is sent for editing, even when more than one is
            // selected.
            if (SelectedTasks != null && SelectedTasks.Count > 0)
                OnEditTask(new List<string>() { SelectedTasks[0].TaskPath });
        }

        private void TasksGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PlayerCommands.Properties.Execute(null, null);                
        }

        /// <summary>
        /// This function will perform shortcut key operation
        /// </summary>
        /// <param name="e">excape char keypresed</param>
        private void TasksGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Catch the keyboard delete key, if active
            if (e.Key == Key.Delete)
                PlayerCommands.DeleteTask.Execute(null, null);
        }

        /// <summary>
        /// Event handler to monitor for assigned task changes
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">Event Args; unused</param>
        private void Task_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (WeAreCurrentlySelectedTab() && _scriptEnginesAssignedTasks != null)
                // Task assignments/activity changed
                FilterTimerStart();
        }

        /// <summary>
        /// This function takes a string and removes all occurances of the specified characters
        /// </summary>
        /// <param name="str">The string to parse</param>
        /// <param name="chars">An array of characters to be removed from the string</param>
        /// <returns>A new string without the specified characters</returns>
        private static string TrimAll(string str, char[] chars)
        {
            foreach (char c in chars)
            {
                // Every occurrence is removed one at a time; for example "a-b-c" with '-' becomes
                // "abc".
                while (str.Contains(c))
                    str = str.Remove(str.IndexOf(c), 1);
            }
            return str;
        }

        /// <summary>
        /// Event handler for configuration changes of the selected script engines.
        /// Refreshes the assigned task view and rebuilds the log filter list of the selected engine.
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">Event Args; unused</param>
        private void TaskDataItem_ValueChanged(object sender, EventArgs e)
        {
            if (WeAreCurrentlySelectedTab() && (_scriptEnginesAssignedTasks != null))
            {
                UpdateSelectedItemsTaskGridView();

                MoxieFolderItem selectedItem = _scriptEnginesGrid.SelectedItem as MoxieFolderItem;
                // Rebuild the select engines filter list from the default list and the selected item....
                if (selectedItem != null)
                {
                    // The filter rebuild after the task refresh does nothing outside script-log
                    // mode.
                    RebuildFilterDropdown(selectedItem);
                }
            }
        }
    }
}
