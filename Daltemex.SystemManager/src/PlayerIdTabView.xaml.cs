/*
 * Shows player ID records from the data server in a sortable, filterable grid, and lets the user
 * copy and paste records through the clipboard and save or restore the grid layout as XML. The
 * constructor builds the columns through a column controller and hooks grid events. The first
 * Loaded event binds the data and subscribes to collection changes, and each change starts a
 * one-second DispatcherTimer that refreshes the filtered view once. The filter lives as an XML
 * string in _xmlFilter; RefreshFilterView parses it into _filters, and FilterPlayersPredicate
 * checks every row against it. Header clicks and DoManualGridSort share _sortDescriptions, which
 * becomes the view's TableColumnFieldsComparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text;
using System.Windows.Data;
using System.Globalization;
using DevComponents.WpfDock;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Controls.Localization;
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;
using Daltemex.LogViewer.FilterParser;
using Forms = System.Windows.Forms;
using DataGrid = System.Windows.Controls.DataGrid;
using XmlLinq = System.Xml.Linq;
using System.Reflection;
using Daltemex.PlayerView.Common;

namespace Daltemex.SystemManager
{
    /// <summary>
    /// Interaction logic for PlayerIdTabView.xaml
    /// </summary>
    public partial class PlayerIdTabView : ITabView
    {
        #region Fields

        /// <summary>
        /// Root element name written by ViewToXmlString; ReadXmlPlayerView compares against it
        /// ignoring case and ignores any other root.
        /// </summary>
        private const string RootName = "MoxiePlayerIdView";
        /// <summary>
        /// Filter fields offered by FilterDialog; LoadDefaultFields clears and rebuilds this list,
        /// so it reflects the current UI culture.
        /// </summary>
        private readonly List<FilterField> _fieldList;
        private readonly SystemModule _moduleRef;
        /// <summary>
        /// Holds the parsed form of _xmlFilter; RefreshFilterView loads it and
        /// FilterPlayersPredicate reads its filters for every row.
        /// </summary>
        private readonly FilterXMLParser _filters = new FilterXMLParser();
        /// <summary>
        /// Guards creating and tearing down _filterTimer, so a check-then-create in
        /// FilterTimerStart cannot interleave with FilterTimerStop.
        /// </summary>
        private readonly object _filterTimerLock = new object();
        private FilterField _defaultFilterField;
        /// <summary>
        /// Non-null only while a refresh is pending; FilterTimerStart treats a non-null timer as
        /// "already scheduled" and does nothing.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _filterTimer;
        /// <summary>
        /// Mirrored in the dock window header by a trailing asterisk through SetViewModified.
        /// </summary>
        private bool _modified;
        /// <summary>
        /// Maps a sort key to a direction and is handed to TableColumnFieldsComparer; keys are
        /// header names, or "Application:name" for user metadata columns, compared ignoring case;
        /// created lazily by the sort paths.
        /// </summary>
        private Dictionary<string, ListSortDirection?> _sortDescriptions;
        /// <summary>
        /// Set once by InitializePlayerIdView so the grid is bound and events are hooked only on
        /// the first Loaded.
        /// </summary>
        private bool _viewInitialized;
        /// <summary>
        /// This exact string stands for "no filter"; the XMLFilter setter, Filtered,
        /// ViewToXmlString and the load paths all compare against or fall back to it, so any change
        /// here must be made to those copies too.
        /// </summary>
        private string _xmlFilter = "<Filters Limit='5000'></Filters>";

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Wires the view into its dock window and prepares the grid, but binds no data; binding
        /// waits for the Loaded event.
        /// </summary>
        public PlayerIdTabView(DockWindow parent, SystemModule moduleRef)
        {
            _moduleRef = moduleRef;
            // LocalServer must be set before SetupColumns, because the column controller is built
            // from it.
            LocalServer = moduleRef.LocalServer;
            InitializeComponent();
            // Must follow InitializeComponent, which creates _PlayerIDGrid that the column
            // controller wraps.
            SetupColumns();

            // NaN width and height make WPF size the control automatically, so it fills the dock
            // window it becomes content of.
            Width = double.NaN;
            Height = double.NaN;

            ParentDockWindow = parent;
            parent.Content = this;

            _PlayerIDGrid.GridColumHeadersModified += _PlayerIDGrid_GridColumHeadersModified;
            _PlayerIDGrid.GridSorting += _PlayerIDGrid_GridSortClick;
            _PlayerIDGrid.GridMouseDoubleClick += _PlayerIDGrid_MouseDoubleClick;
            _PlayerIDGrid.GridSelectionChanged += _PlayerIDGrid_GridSelectionChanged;

            _fieldList = new List<FilterField>();
            // Created here because the field has no initializer and AddMetaDataColumn and
            // UpdateDefinedMetadataColumns use it without a null check.
            _definedMetadataFields = new List<string>();

            // Applies any sort direction that column setup left on a visible column; the grid has
            // no view yet, so only _sortDescriptions and the column are updated and the comparer
            // is attached later in InitializePlayerIdView.
            DoManualGridSort();
            // Assigned through the field rather than Modified, so the header is left untouched
            // while the view starts out unmodified.
            _modified = false;
        }

        #endregion Constructor

        #region Event Handlers

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF can raise Loaded more than once, for example when the tab is re-docked;
            // InitializePlayerIdView ignores every call after the first.
            InitializePlayerIdView();
        }

        private void _PlayerIDGrid_GridColumHeadersModified(object sender, EventArgs e)
        {
            Modified = true;
        }

        private void _PlayerIDGrid_GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler detaches itself on its first call, so the clearing below runs only for
            // the first selection change after construction.
            _PlayerIDGrid.GridSelectionChanged -= _PlayerIDGrid_GridSelectionChanged;

            // Remove the current item
            _PlayerIDGrid.Items.MoveCurrentTo(null);

            // Clear out the selected items.
            // There are unknown issues when the user clicks on "blue space".
            // On Control key up, the view becomes confused and reselects all items.
            // Until these issues are resolved, we will need to clear the selection.
            _PlayerIDGrid.SelectedItems.Clear();
        }

        /// <summary>
        /// Handles a header click by setting the column's sort indicator and updating
        /// _sortDescriptions, then installs a fresh comparer on the view. The indicator flips from
        /// none or Ascending to Descending, and from Descending to Ascending, so the first click on
        /// an unsorted column sorts descending. If at most one column shows a direction after the
        /// flip, the stored sorts are cleared and only the clicked column is kept. If two or more
        /// show one, existing keys stay and the clicked key is toggled or added, which builds a
        /// multi-column sort.
        /// </summary>
        private void _PlayerIDGrid_GridSortClick(object sender, DataGridSortingEventArgs e)
        {
            var callingGrid = sender as StandardGridControl;
            var header = e.Column.Header as LocalizedItem;

            if (header != null)
            {
                // Get the user-friendly name for the header 
                string columnForSorting = header.Name.ToString();

                // Folder - User metadata requires directory drill down path format for sorting.
                string sortPath = e.Column.SortMemberPath;
                // User metadata columns bind through Folder.UserMetadata[...]; their key gets the
                // Application resource text as a prefix so it matches the form DoManualGridSort
                // builds.
                if (sortPath != null && sortPath.StartsWith("Folder.UserMetadata[", StringComparison.OrdinalIgnoreCase))
                {
                    string nonUniqueHeader = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", Properties.Resources.Application, header.Name);
                    columnForSorting = nonUniqueHeader;
                }


                // Store the current value
                if (e.Column.SortDirection == null || e.Column.SortDirection == ListSortDirection.Ascending)
                {
                    // Set direction indicator
                    e.Column.SortDirection = ListSortDirection.Descending;
                }
                else
                {
                    // Set direction indicator
                    e.Column.SortDirection = ListSortDirection.Ascending;
                }

                // Track current sort state
                int sortColumnsOn = 0;

                // Count the columns that are already sorted
                foreach (var col in callingGrid.Columns)
                {
                    // The clicked column's direction was set just above, so it is always counted
                    // here.
                    if (col.SortDirection != null)
                    {
                        sortColumnsOn++;
                    }

                    // No need to count past two
                    if (sortColumnsOn > 1)
                    {
                        break;
                    }
                }

                if (_sortDescriptions == null)
                {
                    _sortDescriptions = new Dictionary<string, ListSortDirection?>(StringComparer.OrdinalIgnoreCase); // reset the sort descriptions.
                }

                // Example: sorting by one column and then clicking another unsorted column gives
                // two directed columns, so the dictionary is kept and the new key is added next to
                // the old one.
                if (sortColumnsOn <= 1)
                {
                    //  reset the sort descriptions. Adding a new sort to a existing LostCollectionView results in a multi-column sorts (i.e orders) 
                    _sortDescriptions.Clear(); 
                }

                bool foundColumn = false; // Track the existing sort state
                // A key already present is toggled from its stored direction and not from
                // e.Column, so both track the same two-state cycle.
                foreach (string key in _sortDescriptions.Keys)
                {
                    // Clicked a column already sorted
                    if (key == columnForSorting)
                    {
                        foundColumn = true;

                        // Previously tracked Nullable state
                        ListSortDirection? colSortDesc = _sortDescriptions[columnForSorting];

                        // Toggle the sort on the column. No value to be nullable here. It must be clicked twice to nullify.
                        if (colSortDesc != null)
                        {
                            if (colSortDesc == ListSortDirection.Ascending)
                                _sortDescriptions[columnForSorting] = ListSortDirection.Descending;
                            else
                                _sortDescriptions[columnForSorting] = ListSortDirection.Ascending;
                        }
                        // Leaving the loop at once also means Keys is not enumerated any further
                        // after the dictionary was written through its indexer.
                        break;
                    }
                }

                // Add a new column sort to our sort state
                if (!foundColumn)
                {
                    // The new entry takes the direction just set on the column, which is
                    // Descending for a column clicked for the first time.
                    _sortDescriptions.Add(columnForSorting, e.Column.SortDirection);
                }

            }

            // Apply the sort to the grid
            try
            {
                // Setting CustomSort on the ListCollectionView replaces its SortDescriptions, so
                // only this comparer decides the row order.
                callingGrid.View.CustomSort = new TableColumnFieldsComparer(_sortDescriptions, _moduleRef);
            }
            catch (NullReferenceException)
            {
                // The comparer cannot be created for some culture-dependent column names.
                // Ignore it; the column won't be sortable, but that is better
                // than crashing and an empty list.
            }

            // Marking the Sorting event handled stops the DataGrid from running its own sort over
            // the custom one.
            e.Handled = true;
        }

        private void _PlayerIDGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Opens properties for the current selection by executing the routed command with this
            // view as target.
            SystemManagerCommands.Properties.Execute(null, this);
        }
        #endregion Event Handlers

        #region Public Members

        /// <summary>
        /// Assigned once in SetupColumns and used by load, culture and column operations.
        /// </summary>
        public IColumnController Columns
        {
            get;
            private set;
        }

        public LocalBackboneServer LocalServer { get; set; }

        /// <summary>
        /// The grid's live selection, not a copy; it changes as the user selects rows.
        /// </summary>
        public IList SelectedItems
        {
            get { return _PlayerIDGrid.SelectedItems; }
        }

        public string XMLFilter
        {
            get { return _xmlFilter; }
            // Refreshes at once with the new filter; a non-empty filter also schedules a second
            // refresh through the timer, while the empty filter cancels any pending one.
            set
            {
                _xmlFilter = value;
                RefreshFilterView();

                // Matched ignoring case here, while Filtered and ViewToXmlString match the same
                // text exactly.
                if (String.Compare(_xmlFilter, "<Filters Limit='5000'></Filters>", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    FilterTimerStop();
                    return;
                }

                FilterTimerStart();
            }
        }

        /// <summary>
        /// Re-applies the current filter and the column sort when the tab comes to the front.
        /// </summary>
        public void Activate()
        {
            RefreshFilterView();
            DoManualGridSort();
        }

        public void Deactivate()
        {
        }

        /// <summary>
        /// The header text is recorded in DefinedMetadataFields after stripping any prefix up to
        /// the last colon.
        /// </summary>
        public void AddMetaDataColumn(DataGridTextColumn col)
        {
            _PlayerIDGrid.Columns.Add(col);
            UpdateDefinedMetadataColumns(col.Header.ToString(), true);
        }

        /// <summary>
        /// Detaches the grid handlers and drops the filter and binding, so the grid no longer calls
        /// back into this view.
        /// </summary>
        public void CloseTabView()
        {
            if (_PlayerIDGrid != null)
            {
                _PlayerIDGrid.GridColumHeadersModified -= _PlayerIDGrid_GridColumHeadersModified;
                _PlayerIDGrid.GridSorting -= _PlayerIDGrid_GridSortClick;
                _PlayerIDGrid.MouseDoubleClick -= _PlayerIDGrid_MouseDoubleClick;
                _PlayerIDGrid.Filter = null;
                _PlayerIDGrid.Binding = null;
            }
        }

        /// <summary>
        /// Builds tab-separated text: one header line of the visible localized column headers, then
        /// one line per selected record, columns ordered by SortDataGridColumnClass. Example:
        /// visible columns A and B and one selected record give "A\tB", a newline, "valueA\tvalueB"
        /// and a newline.
        /// </summary>
        public void CopySelectedItemsToClipboard()
        {
            // Sorting a copy leaves the grid's own Columns collection in its order.
            var columns = new SortableObservableCollection<DataGridColumn>(_PlayerIDGrid.Columns);

            // create and initialize (explicitly) our comparer with the index column as the target
            IComparer<DataGridColumn> comparer = new SortDataGridColumnClass<DataGridColumn>();
            columns.Sort(comparer);

            var sb = new StringBuilder();
            foreach (var column in columns)
            {
                if (column.Visibility == Visibility.Visible)
                {
                    var col = column.Header as LocalizedItem;

                    if (col != null)
                    {
                        var colName = col.ToString();

                        if (sb.Length == 0)
                        {
                            sb.Append(colName);
                        }
                        else
                        {
                            sb.Append("\t" + colName);
                        }
                    }
                }
            }

            // end of header line
            sb.AppendLine();

            // ToList takes a snapshot, so the loop does not enumerate the live selection.
            foreach (var playerId in SelectedItems.Cast<PlayerIDRecord>().ToList())
            {
                bool first = true;
                foreach (var column in columns)
                {
                    if (column.Visibility == Visibility.Visible)
                    {
                        // Each cell comes from GetColumnData, which gives an empty string when a
                        // column has no value for the record.
                        var colData = GetColumnData(playerId, column.Header);
                        if (first)
                        {
                            sb.Append(colData);
                            first = false;
                        }
                        else
                        {
                            sb.Append("\t" + colData);
                        }
                    }
                }

                // end of the playerId line
                sb.AppendLine();
            }

            try
            {
                // Clipboard.SetText throws when another process holds the clipboard; the user gets
                // a message box and the copy is dropped.
                Clipboard.SetText(sb.ToString());
            }
            catch (Exception)
            {
                Forms.MessageBox.Show(Properties.Resources.ClipboardFailed, Properties.Resources.ClipboardError, Forms.MessageBoxButtons.OK, Forms.MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Only the first selected record is copied; the loop leaves after one pass, and an empty
        /// selection copies nothing.
        /// </summary>
        public void CopyPlayerIdToClipboard()
        {
            foreach (var playerId in SelectedItems.Cast<PlayerIDRecord>().ToList())
            {
                playerId.ToClipboard();
                break;
            }
        }

        public DockWindow ParentDockWindow { get; set; }

        /// <summary>
        /// Each selected record loads its settings from the clipboard, then every selected record
        /// is sent to the data server in one UpdatePlayerIDs call.
        /// </summary>
        public void LoadFromClipboard()
        {
            foreach (var playerId in SelectedItems.Cast<PlayerIDRecord>().ToList())
            {
                playerId.LoadFromClipboard();
            }

            var pidList = SelectedItems.Cast<PlayerIDRecord>().ToList();
            _moduleRef.DataServer.UpdatePlayerIDs(pidList);
        }

        /// <summary>
        /// Rebuilds _sortDescriptions from the first visible column that shows a sort direction and
        /// re-applies the comparer. It returns without change when no visible column has a
        /// direction. Without Shift held, earlier entries are cleared so only this column sorts;
        /// with Shift they are kept. The view is null until the grid is bound, so before that only
        /// the dictionary and the column change.
        /// </summary>
        public void DoManualGridSort()
        {
            var columns = new SortableObservableCollection<DataGridColumn>(_PlayerIDGrid.Columns);
            var propName = "";
            DataGridColumn column = null;

            foreach (var col in columns)
            {
                if (col.Visibility == Visibility.Visible)
                {
                    if (col.SortDirection != null)
                    {
                        propName = col.SortMemberPath;
                        column = col;
                        break;
                    }
                }
            }

            if (column == null)
            {
                return;
            }

            // create the sort descriptions
            if (_sortDescriptions == null)
            {
                _sortDescriptions = new Dictionary<string, ListSortDirection?>(StringComparer.OrdinalIgnoreCase);
            }
            // User metadata columns are keyed by the Application resource text and the header, in
            // the same form the header click handler uses.
            if (propName.StartsWith("Folder.User"))
            {
                propName = string.Format("{0}:{1}", Properties.Resources.Application, column.Header.ToString());
            }

            // clear the sort descriptions if not using multi-column sort
            if (((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift) && _sortDescriptions != null && _sortDescriptions.Count > 0)
            {
                _sortDescriptions.Clear();
            }

            // set the target property for the sort, and also track the desc state
            if (!column.SortDirection.HasValue)
            {
                _sortDescriptions[propName] = ListSortDirection.Ascending;
                column.SortDirection = ListSortDirection.Ascending;
            }
            else
            {
                // Copies the column's current direction into the dictionary, so the grid indicator
                // and the comparer agree.
                if (column.SortDirection == ListSortDirection.Ascending)
                {
                    _sortDescriptions[propName] = ListSortDirection.Ascending;
                }
                else
                {
                    _sortDescriptions[propName] = ListSortDirection.Descending;
                }
            }
            column.SortDirection = _sortDescriptions[propName];

            // now apply the sort to the grid
            if (_PlayerIDGrid.View != null)
            {
                try
                {
                    // Any failure to build the comparer is swallowed, leaving the view's previous
                    // sort in place.
                    _PlayerIDGrid.View.CustomSort = new TableColumnFieldsComparer(_sortDescriptions, _moduleRef);
                }
                catch (Exception)
                {

                }
            }

        }

        /// <summary>
        /// Shows the modal filter dialog seeded with the current filter and applies its result only
        /// when the user accepts and the filter really changed.
        /// </summary>
        public void FilterDialog()
        {
            // reset the fields in case the culture changes
            LoadDefaultFields();

            var formDialog = new FilterDialog(_fieldList, _defaultFilterField);

            // If there is no XML in the file, send a blank filter
            formDialog.FilterXML = _xmlFilter;

            formDialog.Owner = Application.Current.MainWindow;
            formDialog.ShowDialog();

            if (formDialog.DialogResult == true)
            {
                // Spaces, carriage returns and line feeds are removed everywhere, not just at the
                // ends, so layout-only differences do not count as a change.
                char[] charsToTrim = { ' ', '\r', '\n' };
                string current = TrimAll(XMLFilter, charsToTrim);
                string result = TrimAll(formDialog.FilterXML, charsToTrim);

                // If Dialog result does not match, fire a change
                // unless it is a blank filter
                if (current != result && !IsBlankFilter(formDialog.FilterXML))
                {
                    SetViewModified(true);
                    // Assigning the property refreshes the view and starts the filter timer.
                    XMLFilter = formDialog.FilterXML;
                }

                RefreshFilterView();
            }
        }

        /// <summary>
        /// True when a filter other than the "no filter" text is set; a null filter counts as
        /// unfiltered.
        /// </summary>
        public bool Filtered()
        {
            if (XMLFilter == null)
            {
                return false;
            }

            return !XMLFilter.Equals("<Filters Limit='5000'></Filters>");
        }

        /// <summary>
        /// Runs its body once and only when the module has a data server. Binding must come first:
        /// the view it creates is needed by RefreshFilterView and by the comparer.
        /// </summary>
        public void InitializePlayerIdView()
        {
            if (!_viewInitialized && _moduleRef != null && _moduleRef.DataServer != null)
            {
                _viewInitialized = true;

                // Records already in the collection at this point get no Item_PropertyChanged
                // handler; only those added later do, through
                // PlayerIDCollection_CollectionChanged.
                _PlayerIDGrid.BindData(_moduleRef.DataServer.PlayerIDCollection);

                // This event fires when records are added or removed from the Player ID collection
                _moduleRef.DataServer.PlayerIDCollection.CollectionChanged += PlayerIDCollection_CollectionChanged;

                // initialize the grid display
                RefreshFilterView();

                // Complete the custom comparer (needs a view) for sorting the grid header columns
                if (_PlayerIDGrid.View != null && _sortDescriptions != null)
                {
                    // The constructor's DoManualGridSort ran before a view existed, so the
                    // comparer it prepared is attached here.
                    _PlayerIDGrid.View.CustomSort = new TableColumnFieldsComparer(_sortDescriptions, _moduleRef);
                }

                // Add context menu items
                _PlayerIDGrid.AddContextMenu(CreateContentMenu());

                // Matched by localized display text, so these two columns cannot be removed in the
                // current culture.
                _PlayerIDGrid.NonRemovableColumns = new List<string>() { Properties.Resources.IsUsed, Properties.Resources.PlayerID };
            }
        }

        /// <summary>
        /// Attaches item handlers to added records and detaches them from removed ones; every
        /// action, including ones that touch no handlers, schedules a refresh.
        /// </summary>
        void PlayerIDCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (PlayerIDRecord p in e.NewItems)
                {
                    //Add listener for each item on PropertyChanged event
                    p.PropertyChanged += Item_PropertyChanged;
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (PlayerIDRecord p in e.OldItems)
                {
                    //Remove listener for each item on PropertyChanged event
                    p.PropertyChanged -= Item_PropertyChanged;
                }
            }

            // refresh the grid
            FilterTimerStart();
        }

        /// <summary>
        /// Any property change on a tracked record schedules a refresh; changes within the timer
        /// interval share one refresh.
        /// </summary>
        void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            FilterTimerStart();
        }

        /// <summary>
        /// Restores filter and column layout from XML written by ViewToXmlString, then marks the
        /// view unmodified and re-applies the sort. Any exception, from parsing or from reading, is
        /// swallowed; a failure during reading can leave only part of the layout applied.
        /// </summary>
        public void LoadViewFromXml(string xmlData)
        {
            try
            {
                XmlLinq.XElement tabView = XmlLinq.XElement.Parse(xmlData);
                ReadXmlPlayerView(tabView);
                Modified = false;
                DoManualGridSort();
            }
            catch (Exception)
            {
                // suppress error and continue. Parsing may fail if new columns are added
            }
        }

        /// <summary>
        /// Parses _xmlFilter into _filters and, on success, installs the row predicate once and
        /// refreshes the view.
        /// </summary>
        public void RefreshFilterView()
        {
            if (_filters != null && _moduleRef.DataServer.PlayerIDCollection != null)
            {
                if (_filters.TryLoad(_xmlFilter))
                {
                    if (_PlayerIDGrid.Filter == null)
                    {
                        // Add the delegate if not created already.
                        _PlayerIDGrid.Filter = FilterPlayersPredicate;
                    }

                    RefreshView();
                }
                else
                {
                    // Couldn't parse the Filter, send an empty one
                    _xmlFilter = "<Filters Limit='5000'></Filters>";
                    Forms.MessageBox.Show(Properties.Resources.FilterFailed, Properties.Resources.FilterError, Forms.MessageBoxButtons.OK, Forms.MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Refresh re-runs the filter predicate and the custom sort, and the existing comments give
        /// why selection is restored around it.
        /// </summary>
        public void RefreshView()
        {
            //this has to refresh the selected items after the refresh
            //because it looses those objects
            ListCollectionView dataView = _PlayerIDGrid.View;

            if (dataView != null)
            {
                var selected = new List<object>();

                foreach (var selection in _PlayerIDGrid.SelectedItems)
                {
                    selected.Add(selection);
                }

                // Until InitializePlayerIdView has bound the grid the view is null and this whole
                // method does nothing.
                dataView.Refresh();

                _PlayerIDGrid.SelectedItems.Clear();

                foreach (var selection in selected)
                {
                    _PlayerIDGrid.SelectedItems.Add(selection);
                }

                _PlayerIDGrid.Focus();
            }
        }

        public string DataServerItem { get; set; }
        private List<string> _definedMetadataFields;
        public List<string> DefinedMetadataFields
        {
            get { return _definedMetadataFields; }
            set { _definedMetadataFields = value; }
        }

        /// <summary>
        /// Adds or removes a metadata field name after stripping everything up to its last colon.
        /// Example: "PlayerID:Region" becomes "Region". Adding an existing name or removing a
        /// missing one does nothing, and names are compared case-sensitively.
        /// </summary>
        public void UpdateDefinedMetadataColumns(string fieldname, bool addIt)
        {
            //Check for MetaData definitions within script field names
            if (fieldname.Contains(":"))
            {
                fieldname = fieldname.Substring(fieldname.LastIndexOf(":", StringComparison.OrdinalIgnoreCase) + 1);
            }

            //Update or add to the collection
            if (addIt && !_definedMetadataFields.Contains(fieldname))
            {
                _definedMetadataFields.Add(fieldname);
            }
            else if (!addIt && _definedMetadataFields.Contains(fieldname))
            {
                _definedMetadataFields.Remove(fieldname);
            }
        }

        public bool Modified
        {
            get { return _modified; }
            // Goes through SetViewModified so the header asterisk follows the flag.
            set { SetViewModified(value); }
        }

        /// <summary>
        /// Re-localizes columns first, then rebuilds the filter fields, then replaces the context
        /// menu, whose item headers are read from resources when it is built.
        /// </summary>
        public void UpdateUiCulture()
        {
            Columns.UpdateColumnCulture(LocalServer.MetaDataStorage);
            LoadDefaultFields();
            _PlayerIDGrid.AddContextMenu(CreateContentMenu());
        }

        /// <summary>
        /// Serializes the view under RootName with the executing assembly's version as an
        /// attribute. The current filter is embedded unless it is the "no filter" text. Then one
        /// column element follows per visible column in SortDataGridColumnClass order.
        /// ReadXmlPlayerViewValues reads the same attributes back.
        /// </summary>
        public string ViewToXmlString()
        {
            XmlLinq.XElement PlayerIDView = new XmlLinq.XElement(RootName,
            new XmlLinq.XAttribute("Version",
            Assembly.GetExecutingAssembly().GetName().Version.ToString()));

            if (!_xmlFilter.Equals("<Filters Limit='5000'></Filters>"))
            {
                // A filter string that is not well-formed XML makes XElement.Parse throw out of
                // this method.
                var filters = XmlLinq.XElement.Parse(_xmlFilter);
                PlayerIDView.Add(filters);
            }

            var columns = new XmlLinq.XElement("Columns");

            // To better respect the selected column order, sort the current columns before getting the index.
            var dataGridColumns = new SortableObservableCollection<DataGridColumn>(_PlayerIDGrid.Columns);

            // create and initialize (explicitly) our comparer and sort columns accordingly
            IComparer<DataGridColumn> comparer = new SortDataGridColumnClass<DataGridColumn>();
            dataGridColumns.Sort(comparer);

            // Use the current column sort order as columnIndex.
            int columnIndex = 0;
            foreach (var column in dataGridColumns)
            {
                if (column.Visibility == Visibility.Visible)
                {
                    // A localized header is saved as "PlayerID:" plus its name, and an enum header
                    // as its integer value. GetColumn on load treats text with a colon as metadata
                    // and an integer as PlayerIdColumnsEnum.
                    object columnHeader; 
                    var localHeader = column.Header as LocalizedItem;

                    if (localHeader != null)
                    {
                        columnHeader = "PlayerID:" + localHeader.Name.ToString();
                    }
                    else if (column.Header is PlayerIdColumnsEnum)
                    {
                        columnHeader = (int)(PlayerIdColumnsEnum)column.Header;
                    }
                    else
                    {
                        // Columns with any other header are skipped without using up an index, so
                        // saved indexes stay consecutive.
                        continue;
                    }

                    var col = new XmlLinq.XElement("column",
                        new XmlLinq.XAttribute("name", columnHeader),
                        new XmlLinq.XAttribute("columnIndex", columnIndex),
                        new XmlLinq.XAttribute("sort", column.SortDirection.ToString()),
                        new XmlLinq.XAttribute("width", GetColumnWidth(column.Width)));
                    columns.Add(col);
                    // Example: visible columns X and Y, X first in order, are saved with
                    // columnIndex 0 and 1.
                    columnIndex++;
                }
            }

            PlayerIDView.Add(columns);

            return PlayerIDView.ToString();
        }

        #endregion Public Members

        #region Private Members

        /// <summary>
        /// Adds a read-only copy, grouped under "All", of every field outside the Application
        /// group, deduplicated and sorted, to the end of _fieldList. Copies are gathered in a
        /// separate list first, because adding to _fieldList while enumerating it would throw.
        /// </summary>
        private void BuildAllMenu()
        {
            var menuList = new List<FilterField>();

            foreach (var field in _fieldList)
            {
                // don't add the APP metadata
                if (!field.Group.Equals(Properties.Resources.Application))
                {
                    FilterField ff = new FilterField(field.FieldName, field.DisplayString, field.FullName, field.Type, field.Table, field.Format, "All", field.Default, field.XMLStorage);
                    ff.ReadOnly = true;
                    menuList.Add(ff);
                }
            }

            menuList = SortHelpers.FilterFieldRemoveDuplicatesAndSort(menuList);

            //Sort removes readonly, transfer over to a new collection without the 'All' values
            foreach (FilterField field in menuList)
            {
                _fieldList.Add(field);
            }
        }

        /// <summary>
        /// Builds a new menu on each call, so a culture change needs another call to show new
        /// headers. Every item is bound to a routed command, and its enabled state comes from that
        /// command's bindings.
        /// </summary>
        private ContextMenu CreateContentMenu()
        {
            ContextMenu ctxMenu = new ContextMenu();

            //Filter
            MenuItem filter = new MenuItem();
            filter.Header = Properties.Resources.Filter;
            filter.Command = SystemManagerCommands.EditFilter;

            // All menu icons are 16 pixels high and loaded from the module's local image
            // resources.
            Image img = new Image();
            img.Height = 16;
            img.Source = SystemManagerCommon.GetImageFromLocalResource("images/Filter16.png");
            filter.Icon = img;

            ctxMenu.Items.Add(filter);

            MenuItem columns = new MenuItem();
            columns.Header = Properties.Resources.Columns;
            columns.Command = SystemManagerCommands.AddRemoveColumns;

            Image imgColumns = new Image();
            imgColumns.Height = 16;
            imgColumns.Source = SystemManagerCommon.GetImageFromLocalResource("images/SelectColumns16.png");
            columns.Icon = imgColumns;

            ctxMenu.Items.Add(columns);
            ctxMenu.Items.Add(new Separator());

            MenuItem getSettings = new MenuItem()
            {
                Header = Properties.Resources.GetSettings,
                Command = SystemManagerCommands.GetSettings
            };

            Image imgGetSettings = new Image()
            {
                Height = 16,
                Source = SystemManagerCommon.GetImageFromLocalResource("images/Copy16.png")
            };

            getSettings.Icon = imgGetSettings;

            ctxMenu.Items.Add(getSettings);

            MenuItem pidInfoCopy = new MenuItem()
            {
                Header = Properties.Resources.PlayerIDCopy,
                Command = SystemManagerCommands.CopyAlternative
            };
            ctxMenu.Items.Add(pidInfoCopy);

            MenuItem pidInfoPaste = new MenuItem()
            {
                Header = Properties.Resources.PlayerIDPaste,
                Command = ApplicationCommands.Paste
            };
            ctxMenu.Items.Add(pidInfoPaste);

            MenuItem rowsCopy = new MenuItem()
            {
                Header = Properties.Resources.CopyRows,
                Command = SystemManagerCommands.Copy
            };
            ctxMenu.Items.Add(rowsCopy);

            ctxMenu.Items.Add(new Separator());

            MenuItem delete = new MenuItem()
            {
                Header = Properties.Resources.Delete,
                InputGestureText = Properties.Resources.DeleteShortCut,
                Command = SystemManagerCommands.Delete
            };

            Image imgDelete = new Image()
            {
                Height = 16,
                Source = SystemManagerCommon.GetImageFromLocalResource("images/Delete.png")
            };

            delete.Icon = imgDelete;
            ctxMenu.Items.Add(delete);

            ctxMenu.Items.Add(new Separator());

            MenuItem properties = new MenuItem();
            properties.Header = Properties.Resources.Properties;
            properties.Command = SystemManagerCommands.Properties;
            properties.InputGestureText = Properties.Resources.PropertyShortCut;

            Image imgProp = new Image()
            {
                Height = 16,
                Source = SystemManagerCommon.GetImageFromLocalResource("images/Properties16.png")
            };

            properties.Icon = imgProp;

            ctxMenu.Items.Add(properties);

            return ctxMenu;
        }

        /// <summary>
        /// A name that parses as PlayerIdColumnsEnum enables the built-in column by enum name; any
        /// other name enables a metadata column through the metadata storage.
        /// </summary>
        private void EnableDataGridColumnFromLoad(LocalizedItem columnId)
        {
            PlayerIdColumnsEnum columnEnum;
            //  the translated columns usually fail to parse; however, stringid url columns only work with translated columns!!!
            if (Enum.TryParse(columnId.Name.ToString(), out columnEnum))
            {
                Columns.EnableColumn(columnEnum.ToString());
            }
            else
            {
                var item = (LocalizedItem)columnId;
                Columns.EnableColumn(item, LocalServer.MetaDataStorage);
            }
        }

        /// <summary>
        /// Used as the grid's row filter; a row is shown only when every parsed filter accepts it,
        /// and a filter set with no entries shows every record. Field names containing a colon are
        /// metadata tests on the part after the last colon. Others are matched case-insensitively
        /// against the fixed list below, and an unlisted name rejects every record. Example:
        /// filters on "PlayerID" and "PlayerID:Region" must both pass.
        /// </summary>
        private bool FilterPlayersPredicate(object o)
        {
            if (!(o is PlayerIDRecord))
            {
                return false;
            }

            PlayerIDRecord playerId = o as PlayerIDRecord;            

            foreach (Filter filter in _filters.GetFilters())
            {
                var field = filter.Field;
                bool returnVal = true;

                // Metadata Filter
                if (field.Contains(":"))
                {
                    returnVal = ProcessMetadataFilter(playerId, field.Substring(field.LastIndexOf(":", StringComparison.OrdinalIgnoreCase) + 1), filter);
                }
                else
                {

                    // Numeric values are formatted with the invariant culture so filter text
                    // compares the same way in every UI culture.
                    switch (filter.Field.ToLower())
                    {
                        case "playerid":
                            returnVal = filter.FitsFilter(playerId.PlayerID);
                            break;
                        case "assignment":
                            returnVal = filter.FitsFilter(playerId.Assignment);
                            break;
                        case "isused":
                            returnVal = filter.FitsFilter(playerId.IsUsed.ToString());
                            break;
                        case "metadatadefinitions":
                            returnVal = filter.FitsFilter(playerId.MetadataDefinitions);
                            break;
                        case "columnoffset":
                            returnVal = filter.FitsFilter(playerId.ColumnOffset.ToString(CultureInfo.InvariantCulture));
                            break;
                        case "computer":
                            // Lookup columns get their display text from
                            // PlayerIdLookupColumnConverter, so filters match what the grid shows
                            // rather than raw stored values.
                            returnVal = filter.FitsFilter(PlayerIdLookupColumnConverter.ToString(playerId, "computer"));
                            break;
                        case "domain":
                            returnVal = filter.FitsFilter(PlayerIdLookupColumnConverter.ToString(playerId, "Domain"));
                            break;
                        case "forest":
                            returnVal = filter.FitsFilter(PlayerIdLookupColumnConverter.ToString(playerId, "Forest"));
                            break;
                        case "assignedplayername":
                            returnVal = filter.FitsFilter(PlayerIdLookupColumnConverter.ToString(playerId, "AssignedPlayerName"));
                            break;
                        case "installpath":
                            returnVal = filter.FitsFilter(PlayerIdLookupColumnConverter.ToString(playerId, "InstallPath"));
                            break;
                        case "height":
                            returnVal = filter.FitsFilter(playerId.Height.ToString(CultureInfo.InvariantCulture));
                            break;
                        case "left":
                            returnVal = filter.FitsFilter(playerId.Left.ToString(CultureInfo.InvariantCulture));
                            break;
                        case "logging":
                            returnVal = filter.FitsFilter(playerId.Logging.ToString());
                            break;
                        case "usemonitor":
                            returnVal = filter.FitsFilter(playerId.UseMonitor.ToString());
                            break;
                        case "disconnectedindicator":
                            returnVal = filter.FitsFilter(playerId.DisconnectedIndicator.ToString());
                            break;
                        case "mousecursor":
                            returnVal = filter.FitsFilter(playerId.MouseCursor.ToString(CultureInfo.InvariantCulture));
                            break;
                        case "playername":
                            returnVal = filter.FitsFilter(playerId.PlayerName);
                            break;
                        case "rowoffset":
                            returnVal = filter.FitsFilter(playerId.RowOffset.ToString(CultureInfo.InvariantCulture));
                            break;
                        case "top":
                            returnVal = filter.FitsFilter(playerId.Top.ToString(CultureInfo.InvariantCulture));
                            break;
                        case "transmissionschedule":
                            returnVal = filter.FitsFilter(playerId.TransmissionSchedule);
                            break;
                        case "width":
                            returnVal = filter.FitsFilter(playerId.Width.ToString(CultureInfo.InvariantCulture));
                            break;
                        case "windowlock":
                            returnVal = filter.FitsFilter(playerId.WindowLock.ToString(CultureInfo.InvariantCulture));
                            break;
                        case "windowstate":
                            // Window state and style are compared by their converted names,
                            // matching the enum choices "Normal,Minimized,Maximized" and
                            // "None,SingleBorderWindow" offered in LoadDefaultFields.
                            returnVal = filter.FitsFilter(WindowStateConverter.FromInt(playerId.WindowState));
                            break;
                        case "windowstyle":
                            returnVal = filter.FitsFilter(WindowStyleConverter.FromInt(playerId.WindowStyle));
                            break;
                        case "scripttaskexecutionenabled":
                            returnVal = filter.FitsFilter(playerId.ScriptTaskExecutionEnabled.ToString());
                            break;
                        case "scripttasks":
                            returnVal = filter.FitsFilter(playerId.ScriptTasks);
                            break;
                        case "spotcontentschedulepath":
                            returnVal = filter.FitsFilter(playerId.SpotContentSchedulePath);
                            break;
                        case "spotcontentinterrupt":
                            returnVal = filter.FitsFilter(playerId.SpotContentInterrupt.ToString());
                            break;
                        default:
                            returnVal = false;
                            break;
                    }
                }

                // The first failing filter ends the check, so later filters are not evaluated.
                if (!returnVal)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Schedules one refresh about one second later unless one is already pending. Example:
        /// fifty record changes inside that second create a single timer and cause one refresh.
        /// </summary>
        private void FilterTimerStart()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_filterTimerLock, ref lockTaken);
                if (_filterTimer != null)
                {
                    return;
                }

                // A DispatcherTimer ticks on the dispatcher thread, so FilterTimer_Tick can touch
                // the grid directly.
                _filterTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal)
                               {
                                   Interval = new TimeSpan(0, 0, 1)
                               };
                _filterTimer.Tick += FilterTimer_Tick;
                _filterTimer.Start();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_filterTimerLock);
                }
            }
        }

        /// <summary>
        /// Cancels a pending refresh, unhooks the tick and clears the field so the next
        /// FilterTimerStart creates a new timer.
        /// </summary>
        private void FilterTimerStop()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_filterTimerLock, ref lockTaken);
                if (_filterTimer != null)
                {
                    _filterTimer.Stop();
                    _filterTimer.IsEnabled = false;
                    _filterTimer.Tick -= FilterTimer_Tick;
                    _filterTimer = null;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_filterTimerLock);
                }
            }
        }

        /// <summary>
        /// The timer is one-shot: it is stopped before refreshing, so changes raised during the
        /// refresh can schedule a new one.
        /// </summary>
        private void FilterTimer_Tick(object sender, EventArgs e)
        {
            FilterTimerStop();
            RefreshFilterView();
        }

        /// <summary>
        /// Turns a saved column name back into a header item. Text with a colon is metadata, looked
        /// up by the part after the first colon. An integer is cast to PlayerIdColumnsEnum and used
        /// as both name and display text. Anything else gives null. Example: "PlayerID:Region"
        /// looks up "Region", and "3" yields the enum member with value 3; casting an undefined
        /// value yields an enum whose name is the number itself.
        /// </summary>
        private LocalizedItem GetColumn(string colName)
        {
            int mdatindex = colName.IndexOf(':');

            // Metadata column
            if (mdatindex >= 0)
            {
                var colmd = colName.Substring(mdatindex + 1);
                return LocalizedMetadata.GetLocalizedMetadataFieldItem(colmd);
            }

            // default PlayerId column
            var index = 0;
            // Parse read from XML file into a type-safe enumeration
            if (Int32.TryParse(colName, out index))
            {
                var eCol = (PlayerIdColumnsEnum)index;

                return new LocalizedItem(eCol.ToString(), eCol.ToString());
            }
            else
            {
                return null;  // some column * we didn't expect  - return null
            }
        }

        /// <summary>
        /// Returns the text copied for one cell. Colon names are looked up first as metadata by the
        /// full header name. MetadataDefinitions columns are then expanded through
        /// MetaDataDictionary, and other values go through MoxieColumnValueConverter. A header that
        /// is not a LocalizedItem, or has no value, gives an empty string.
        /// </summary>
        private object GetColumnData(PlayerIDRecord playerId, object key)
        {
            var col = key as LocalizedItem;
            if (col != null)
            {
                var colName = col.Name as string;
                if (colName != null)
                {
                    if (colName.Contains(":"))
                    {
                        MetaDataField md;
                        if (playerId.Metadata.TryGetValue(colName, out md))
                        {
                            return md.Value;
                        }
                    }
                }
            }

            if (col != null)
            {
                string value = string.Empty;

                //Metadata Definitions are a special case
                if (col.Name.ToString().StartsWith("MetadataDe", StringComparison.OrdinalIgnoreCase) && playerId.TryGetValue(col.Name.ToString(), out value))
                {
                    var mdDict = MetaDataDictionary.FromString(value);
                    return mdDict.ToFriendlyString();
                }
                if (playerId.TryGetValue(col.Name.ToString(), out value))
                {
                    return MoxieColumnValueConverter.ToString(value, col.Name.ToString());
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Writes the three automatic sizes by name and any other length as its bare number. The
        /// number uses the current culture, which is also what Double.TryParse in the reading
        /// overload expects. Example: 120.5 pixels becomes "120.5".
        /// </summary>
        private string GetColumnWidth(DataGridLength dataGridLength)
        {
            if (dataGridLength.IsAuto)
            {
                return "Auto";
            }
            else if (dataGridLength.IsSizeToHeader)
            {
                return "SizeToHeader";
            }
            else if (dataGridLength.IsSizeToCells)
            {
                return "SizeToCells";
            }

            return dataGridLength.Value.ToString();
        }

        /// <summary>
        /// Reverses the writer above, matching the size names ignoring case; text that is neither a
        /// name nor a number falls back to SizeToCells.
        /// </summary>
        private DataGridLength GetColumnWidth(string value)
        {
            if (String.Compare(value, "Auto", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return DataGridLength.Auto;
            }
            else if (String.Compare(value, "SizeToHeader", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return DataGridLength.SizeToHeader;
            }
            else if (String.Compare(value, "SizeToCells", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return DataGridLength.SizeToCells;
            }

            // Constructor throws exception on value that cannot default to 0
            double width = 100.0;
            if (Double.TryParse(value, out width))
            {
                return new DataGridLength(width);
            }
            else
            {
                return DataGridLength.SizeToCells;
            }
        }

        /// <summary>
        /// Parses a saved sort attribute ignoring case; anything but the two direction names,
        /// including the empty text saved for no sort, means no sort.
        /// </summary>
        private ListSortDirection? GetListSortDirection(string value)
        {
            if (String.Compare(value, "Ascending", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ListSortDirection.Ascending;
            }
            // ToString of "null" is an empty string
            if (String.Compare(value, "Descending", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ListSortDirection.Descending;
            }

            // Treat value as null or any other value that cannot be parsed.
            return null;
        }

        /// <summary>
        /// Acts on Delete, F4 and Ctrl+C only while keyboard focus is on a grid cell or the grid
        /// itself. F4 opens properties and is marked handled. Delete and Ctrl+C run their commands
        /// but let the key keep routing. The modifier test is an exact match, so Ctrl+Shift+C is
        /// ignored.
        /// </summary>
        private void GridControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete || e.Key == Key.F4
                || (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C))
            {
                if (Keyboard.FocusedElement is DataGridCell || Keyboard.FocusedElement is DataGrid)
                {
                    if (e.Key == Key.F4)
                    {
                        SystemManagerCommands.Properties.Execute(null, null);
                        e.Handled = true;
                    }

                    if (e.Key == Key.Delete)
                    {
                        SystemManagerCommands.Delete.Execute(null, null);
                    }

                    if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C)
                    {
                        SystemManagerCommands.Copy.Execute(null, sender as Control);
                    }
                }
            }
        }

        /// <summary>
        /// Uses its own parser so _filters, which drives the grid, is not touched. "Blank" means
        /// exactly one filter, on field "Name", with an empty first bound. A filter that cannot be
        /// loaded shows an error and also counts as blank, so FilterDialog will not apply it.
        /// </summary>
        private bool IsBlankFilter(string filter)
        {
            FilterXMLParser parser = new FilterXMLParser();
            try
            {
                parser.Load(filter);
                List<Filter> filters = parser.GetFilters();
                if (filters.Count == 1 && filters[0].Field == "Name" && String.IsNullOrEmpty(filters[0].Bounds[0]))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                Forms.MessageBox.Show(Properties.Resources.FilterFailed, Properties.Resources.FilterError, Forms.MessageBoxButtons.OK, Forms.MessageBoxIcon.Hand);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the filter field list from scratch with current-culture display strings. The
        /// fixed player fields come first, then metadata fields from the favorite, default and
        /// additional storage in that order, then the "All" copies from BuildAllMenu. The
        /// constructor arguments are field name, display text, full name, type, table, format and
        /// group, and the enum fields list their allowed values in the format argument.
        /// </summary>
        private void LoadDefaultFields()
        {
            _fieldList.Clear();

            _fieldList.Add(new FilterField("ScriptTaskExecutionEnabled", Properties.Resources.ScriptTaskExecutionEnabled, "ScriptTaskExecutionEnabled", "Boolean", "Information", "", Properties.Resources.PlayerIDView, false));
            _fieldList.Add(new FilterField("ClientIdentifier", Properties.Resources.ClientIdentifier, "ClientIdentifier", "Text", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("ColumnOffset", Properties.Resources.ColumnOffset, "ColumnOffset", "Integer", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("Computer", Properties.Resources.Computer, "Computer", "Text", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("Logging", Properties.Resources.Logging, "Logging", "Bool", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("DisconnectedIndicator", Properties.Resources.DisconnectedIndicator, "DiconnectedInidicator", "Bool", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("Domain", Properties.Resources.Domain, "Domain", "Text", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("Forest", Properties.Resources.Forest, "Forest", "Text", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("Height", Properties.Resources.Height, "Height", "Integer", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("Assignment", Properties.Resources.Assignment, "Assignment", "Text", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("InstallPath", Properties.Resources.InstallPath, "Computer", "Text", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("Left", Properties.Resources.Left, "Left", "Integer", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("UseDataPipeLocalData", Properties.Resources.UseDataPipeLocalData, "UseDataPipeLocalData", "Bool", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("PrimaryDataPipeServerIp", Properties.Resources.PrimaryDataPipeServerIp, "PrimaryDataPipeServerIp", "Text", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("PrimaryDataPipePort", Properties.Resources.PrimaryDataPipePort, "Port", "Integer", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("SecondaryDataPipeServerIp", Properties.Resources.SecondaryDataPipeServerIp, "SecondaryDataPipeServerIp", "Text", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("UseSecondaryDataPipeServer", Properties.Resources.UseSecondaryDataPipeServer, "UseSecondaryDataPipeServer", "Bool", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("SecondaryDataPipePort", Properties.Resources.SecondaryDataPipePort, "Port", "Integer", "Information", "", Properties.Resources.PlayerIDView));

            _fieldList.Add(new FilterField("Log Server", Properties.Resources.LogServer, "Log Server", "Text", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("MetadataDefinitions", Properties.Resources.Metadata, "MetadataDefinitions", "metadatastring", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("MouseCursor", Properties.Resources.MouseCursor, "Mouse Cursor", "enum", "Information", "0,1,2", Properties.Resources.PlayerIDView, false, false, new PlayerMouseCursorConverter()));
            _fieldList.Add(new FilterField("PlayerName", Properties.Resources.Name, "PlayerName", "Text", "Information", "", Properties.Resources.PlayerIDView));
            // Kept separately so FilterDialog can preselect the PlayerID field.
            _defaultFilterField = new FilterField("PlayerID", Properties.Resources.PlayerID, "PlayerID", "Text", "Information", "", Properties.Resources.PlayerIDView);
            _fieldList.Add(_defaultFilterField);
            _fieldList.Add(new FilterField("AssignedPlayerName", Properties.Resources.AssignedPlayerName, "AssignedPlayerName", "Text", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("RowOffset", Properties.Resources.RowOffset, "RowOffset", "Integer", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("ScriptTasks", Properties.Resources.ScriptTasks, "ScriptTasks", "Text", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("SpotContentSchedulePath", Properties.Resources.SpotContentSchedulePath, "SpotContentSchedulePath", "Text", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("SpotContentInterrupt", Properties.Resources.SpotContentInterrupt, "SpotContentInterrupt", "enum", "Information", "0,1", Properties.Resources.PlayerIDView, false, false, new SpotContentInterruptConverter()));
            _fieldList.Add(new FilterField("Top", Properties.Resources.Top, "Top", "Integer", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("TransmissionSchedule", Properties.Resources.TransmissionSchedule, "TransmissionSchedule", "Text", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("IsUsed", Properties.Resources.IsUsed, "IsUsed", "Bool", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("UseMonitor", Properties.Resources.UseMonitor, "UseMonitor", "Bool", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("Width", Properties.Resources.Width, "Width", "Integer", "Information", "", Properties.Resources.PlayerIDView));
            _fieldList.Add(new FilterField("WindowLock", Properties.Resources.WindowLock, "Window Lock", "enum", "Information", "0,1", Properties.Resources.PlayerIDView, false, false, new PlayerWindowLockConverter()));
            _fieldList.Add(new FilterField("WindowState", Properties.Resources.WindowState, "WindowState", "enum", "Information", "Normal,Minimized,Maximized", Properties.Resources.PlayerIDView, false, false, new WindowStateConverter()));
            _fieldList.Add(new FilterField("WindowStyle", Properties.Resources.WindowStyle, "WindowStyle", "enum", "Information", "None,SingleBorderWindow", Properties.Resources.PlayerIDView, false, false, new WindowStyleConverter()));

            ParseMetaDataXml(LocalServer.MetaDataStorage.FavoriteFieldsMetaData);
            ParseMetaDataXml(LocalServer.MetaDataStorage.DefaultFieldsMetaData);
            ParseMetaDataXml(LocalServer.MetaDataStorage.AdditionalFieldsMetaData);

            BuildAllMenu();
        }

        /// <summary>
        /// Reads each GROUP element, matched ignoring case, and turns each child into a filter
        /// field named "PlayerID:" plus its name attribute in the AppMetaData table, under the
        /// group's name. Every child must carry name, type and format attributes, because each
        /// Value is read without a null check. Duplicates are removed within one call only, so the
        /// same field from two storage sources is added twice.
        /// </summary>
        private void ParseMetaDataXml(XmlLinq.XElement xmlData)
        {
            List<FilterField> fieldList = new List<FilterField>();

            foreach (XmlLinq.XElement element in xmlData.Elements())
            {
                if (element.Name.ToString().ToUpper().Equals("GROUP"))
                {
                    string group = element.Attribute("name").Value;

                    foreach (XmlLinq.XElement field in element.Elements())
                    {
                        string fullName = "PlayerID" + ":" + field.Attribute("name").Value;
                        FilterField f = new FilterField(fullName, field.Attribute("name").Value, fullName, field.Attribute("type").Value, "AppMetaData", field.Attribute("format").Value, group);
                        fieldList.Add(f);
                    }
                }
            }

            fieldList = SortHelpers.FilterFieldRemoveDuplicatesAndSort(fieldList);
            foreach (var field in fieldList)
            {
                _fieldList.Add(field);
            }
        }

        /// <summary>
        /// Tests one metadata value of a record against a filter; null arguments reject the record.
        /// A record without the field is tested as an empty string, so it passes only filters that
        /// accept empty text. Dates are compared on the date part alone, written as year-month-day
        /// with dashes. A null value is replaced by an empty string on the record's own metadata
        /// field before testing.
        /// </summary>
        private bool ProcessMetadataFilter(PlayerIDRecord playerId, string fieldName, Filter filter)
        {
            if (playerId == null || String.IsNullOrEmpty(fieldName) || filter == null)
            {
                return false;
            }

            MetaDataField md;
            playerId.Metadata.TryGetValue(fieldName, out md);
            //if metadata field doesn't exist - accept it only as a blank filter
            if (md == null)
            {
                return filter.FitsFilter(string.Empty);
            }
            
            if (md.DataType == BackboneDataType.DateTimeDataType)
            {
                DateTime date = (DateTime)md.Value;
                return filter.FitsFilter(date.ToString("yyyy-MM-dd"));
            }
            
            if (md.Value == null)
            {
                md.Value = string.Empty;
            }

            return filter.FitsFilter(md.Value.ToString());
        }

        private void ReadXmlPlayerView(XmlLinq.XElement root)
        {
            // XML with any other root name is ignored without error.
            if (String.Compare(root.Name.ToString(), RootName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                ReadXmlPlayerViewValues(root);
            }
        }

        /// <summary>
        /// Applies a saved filters element and a columns element to the grid. Every column is first
        /// disabled, then each listed column is re-enabled with its saved index, sort and width,
        /// and unlisted columns stay hidden. The finally block always assigns the filter, falling
        /// back to "no filter" when none was found, so a failed column read still resets the
        /// filter.
        /// </summary>
        private void ReadXmlPlayerViewValues(XmlLinq.XElement xmlNode)
        {
            string tempFilters = "<Filters Limit='5000'></Filters>";

            try
            {
                foreach (XmlLinq.XElement element in xmlNode.Elements())
                {
                    if (String.Compare(element.Name.ToString(), "filters", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // XElement.ToString writes attributes in double quotes; SwitchQuotes turns
                        // them into single quotes, matching the form of the "no filter" text.
                        tempFilters = SwitchQuotes(element.ToString());
                    }

                    if (String.Compare(element.Name.ToString(), "columns", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // BeginInit defers grid layout updates while many column properties
                        // change; EndInit in the finally block applies them together.
                        _PlayerIDGrid.BeginInit();

                        //This disables the checkbox in the dialog and exposes the column as dirty
                        Columns.DisableAllColumns();
                        
                        foreach (XmlLinq.XElement column in element.Elements().Where(x => String.Compare(x.Name.ToString(), "column", StringComparison.OrdinalIgnoreCase) == 0))
                        {
                            var columnId = column.Attribute("name");

                            if (columnId != null)
                            {
                                //This enables the the column and makes it visible
                                var colName = GetColumn(columnId.Value);
                                EnableDataGridColumnFromLoad(colName);

                                // no index if not included, 
                                // then will be placed at end of list
                                var index = column.Attributes().FirstOrDefault(x => String.Compare(x.Name.ToString(), "columnIndex", StringComparison.OrdinalIgnoreCase) == 0);
                                if (index != null)
                                {
                                    int columnIndex = 0;
                                    if (Int32.TryParse(index.Value, out columnIndex))
                                    {
                                        Columns.SetColumnIndex(colName, columnIndex);
                                    }
                                }

                                // default is no sort, which is null
                                var sortDirection = column.Attributes().FirstOrDefault(x => String.Compare(x.Name.ToString(), "sort", StringComparison.OrdinalIgnoreCase) == 0);
                                if (sortDirection != null)
                                {
                                    ListSortDirection? sort = GetListSortDirection(sortDirection.Value);
                                    Columns.SetSortDirection(colName, sort);
                                }

                                // default is a star size
                                var widthAttr = column.Attributes().FirstOrDefault(x => String.Compare(x.Name.ToString(), "width", StringComparison.OrdinalIgnoreCase) == 0);
                                if (widthAttr != null && !String.IsNullOrEmpty(widthAttr.Value))
                                {
                                    var dataGridLength = GetColumnWidth(widthAttr.Value);
                                    Columns.SetColumnWidth(colName, dataGridLength);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                XMLFilter = tempFilters;
                _PlayerIDGrid.EndInit();
            }
        }

        /// <summary>
        /// Sets a column's visibility, ignoring a null column.
        /// </summary>
        private void SetColumnVisibility(DataGridColumn col, Visibility visibility)
        {
            if (col != null)
            {
                col.Visibility = visibility;
            }
        }

        /// <summary>
        /// Wraps the grid in a PlayerIdColumnController, applies its default column properties and
        /// exposes it as Columns.
        /// </summary>
        private void SetupColumns()
        {
            PlayerIdColumnController grid = new PlayerIdColumnController(_PlayerIDGrid, LocalServer, _moduleRef);
            grid.SetupDefaultProperties();

            Columns = grid;
        }

        /// <summary>
        /// Updates the flag and the dock header: modified adds one trailing asterisk, and
        /// unmodified removes every asterisk. Example: "Players" becomes "Players*", stays so when
        /// marked again, and returns to "Players" when cleared. The header is replaced by its
        /// string form either way.
        /// </summary>
        private void SetViewModified(bool modified)
        {

            _modified = modified;

            if (ParentDockWindow != null && ParentDockWindow.Header != null)
            {
                if (modified)
                {
                    if (!ParentDockWindow.Header.ToString().Contains("*"))
                        ParentDockWindow.Header = string.Format("{0}*", ParentDockWindow.Header.ToString());
                }
                else
                {
                    ParentDockWindow.Header = ParentDockWindow.Header.ToString().Replace("*", "");
                }
            }

        }

        /// <summary>
        /// Escapes existing apostrophes before turning double quotes into single ones, so text
        /// inside values cannot be mistaken for the new delimiters. Example: value="it's" becomes
        /// value='it&amp;apos;s'.
        /// </summary>
        private static string SwitchQuotes(string value)
        {
            return value.Replace("'", "&apos;").Replace('"', '\'');
        }

        /// <summary>
        /// Unlike String.Trim, this removes every occurrence of the given characters, including
        /// those inside the string. Example: " &lt;A&gt;" followed by a line break becomes
        /// "&lt;A&gt;".
        /// </summary>
        private static string TrimAll(string str, char[] chars)
        {
            foreach (char ch in chars)
            {
                while (str.Contains(ch))
                    str = str.Remove(str.IndexOf(ch), 1);
            }
            return str;
        }

        #endregion Private Members
    }
}
