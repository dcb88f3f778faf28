/*
 * Shows a grid of application items for one system tab inside a dock window, narrows it with an
 * XML filter definition and orders it with a custom comparer built from a dictionary of column
 * sort directions. The constructor wires the grid events and the column controller. The first
 * Loaded event binds the shared app collection, applies the filter and installs the context menu.
 * Filter changes from the dialog, the XMLFilter setter or a delayed timer all go through
 * RefreshFilterView, which reloads the parser so FilterPlayersPredicate runs once per item. The
 * layout (filter, visible columns, order, sort, width) round-trips through ViewToXmlString and
 * LoadViewFromXml, and the modified flag shows as an asterisk on the dock window header.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;
using Daltemex.LogViewer.FilterParser;
using Daltemex.Moxie.ImageResources;
using Daltemex.PlayerView.Common;
using DevComponents.WpfDock;
using DataGrid = System.Windows.Controls.DataGrid;

namespace Daltemex.SystemManager
{
    public partial class SystemTabView : UserControl, ITabView
    {
        #region Fields

        /// <summary>
        /// Parser for the filter set currently in force. RefreshFilterView reloads it from
        /// _xmlFilter, and the predicate reads its filters and item limit on every call, so this
        /// one instance is shared by both.
        /// </summary>
        private readonly FilterXMLParser _Filters = new FilterXMLParser();
        /// <summary>
        /// Fields offered in the filter dialog. LoadDefaultFields clears and rebuilds this list
        /// each time, so entries do not pile up across dialog openings. The list is only created at
        /// the end of the constructor, so nothing may fill it before then.
        /// </summary>
        private readonly List<FilterField> _fieldList;

        /// <summary>
        /// Module handed to every TableColumnFieldsComparer this view builds, both in the sort
        /// handlers and in the Loaded handler.
        /// </summary>
        private readonly SystemModule _moduleRef;
        /// <summary>
        /// Backing value for AppCount, written only through its setter by UpdatePlayerCount after a
        /// filter refresh.
        /// </summary>
        private int _appCount;
        private int _connectedCount;
        /// <summary>
        /// Metadata column names stored without any prefix up to the last colon. The constructor
        /// replaces the null start value with an empty list, so add and remove calls work straight
        /// after construction.
        /// </summary>
        private List<string> _definedMetadataFields = null;
        private bool _modified;

        /// <summary>
        /// Sort keys mapped to directions, compared case-insensitively. Metadata columns are keyed
        /// as the Application resource text, a colon and the column name. The dictionary stays null
        /// until the first sort or layout load, and both sort paths create it on demand.
        /// </summary>
        private Dictionary<string, ListSortDirection?> _sortDescriptions;
        /// <summary>
        /// The ApplicationId field, rebuilt in LoadDefaultFields and passed to the filter dialog as
        /// its default field.
        /// </summary>
        private FilterField _defFilterField;

        /// <summary>
        /// Guards creating and clearing _filterTimer. A non-null timer means a delayed filter
        /// refresh is still pending.
        /// </summary>
        private readonly object _filterTimerLock = new object();
        private DispatcherTimer _filterTimer;

        /// <summary>
        /// Makes the Loaded work run only once. WPF can raise Loaded again when a control is put
        /// back into the visual tree, and binding or adding the menu twice would repeat that work.
        /// </summary>
        private bool _viewInitialized;
        /// <summary>
        /// Default filter text, with no filter elements. Filtered and ViewToXmlString compare
        /// against this exact literal, and RefreshFilterView restores it when parsing fails, so all
        /// of these copies must stay identical.
        /// </summary>
        private string _xmlFilter = "<Filters Limit='5000'></Filters>";

        #endregion

        #region Event Handlers

        /// <summary>
        /// Raised by the AppCount setter only when the stored count really changes, with this view
        /// as the sender.
        /// </summary>
        public EventHandler AppCountChanged;

        #endregion

        #region Properties

        public int AppCount
        {
            // Reports 0 until the grid has a collection view, even if an earlier count is still
            // stored.
            get
            {
                if (_StandardGrid != null && _StandardGrid.View != null)
                {
                    return _appCount;
                }

                return 0;
            }

            set
            {
                if (_appCount != value)
                {
                    _appCount = value;
                    if (AppCountChanged != null) AppCountChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// The module's own collection, the same reference as moduleRef.MoxieApps. It is bound to
        /// the grid in UserControl_Loaded. CloseTabView sets it to null, which turns
        /// RefreshFilterView into a no-op from then on.
        /// </summary>
        public ObservableCollection<MoxieFolderItem> Apps;

        /// <summary>
        /// Set once in SetupColumns during construction. Layout loading and culture updates go
        /// through this controller to enable, order, sort and size columns.
        /// </summary>
        public IColumnController Columns { get; private set; }

        public int ConnectedCount
        {
            // Counts afresh on every read by walking the grid's view, so only items passing the
            // current filter are counted. Connected is compared with "true" ignoring case, so
            // items showing "True", "false" and "TRUE" give 2.
            get
            {
                _connectedCount = 0;
                if (_StandardGrid != null && _StandardGrid.View != null)
                {
                    foreach (MoxieFolderItem item in _StandardGrid.View)
                    {
                        if (string.Compare(item.Connected, "true", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            _connectedCount++;
                        }
                    }
                    return _connectedCount;
                }

                return 0;
            }
        }

        public string DataServerItem { get; set; }

        public List<string> DefinedMetadataFields
        {
            get { return _definedMetadataFields; }

            set { _definedMetadataFields = value; }
        }

        /// <summary>
        /// Assigned first in the constructor because SetupColumns passes it to the column
        /// controller.
        /// </summary>
        public LocalBackboneServer LocalServer { get; set; }

        public bool Modified
        {
            get
            {
                return _modified;
            }

            // Goes through SetViewModified so the asterisk on the dock window header always
            // follows the flag.
            set
            {
                SetViewModified(value);
            }
        }

        public DockWindow ParentDockWindow { get; set; }

        public IList SelectedItems
        {
            // Returns the grid's live selection list, not a copy. CopySelectedItemsToClipboard
            // walks it directly.
            get
            {
                return _StandardGrid.SelectedItems;
            }
        }

        public string XMLFilter
        {
            get
            {
                return _xmlFilter;
            }

            // The new text is not checked here. RefreshFilterView applies it at once, and if it
            // does not parse, RefreshFilterView puts back the default filter and shows an error
            // box.
            set
            {
                _xmlFilter = value;
                RefreshFilterView();
            }
        }

        #endregion
        /// <summary>
        /// Number of items the predicate has accepted during the current refresh. The predicate
        /// compares it with the parser's limit.
        /// </summary>
        private int         _currentItemsCounter = 0;
        /// <summary>
        /// View item count seen on the predicate's previous call. When the count changes, the
        /// predicate resets _currentItemsCounter.
        /// </summary>
        private int         _previousItemCounter = 0;

        public SystemTabView(DockWindow parent, SystemModule moduleRef)
        {
            // Must come before SetupColumns, because the column controller is built from
            // LocalServer.
            LocalServer = moduleRef.LocalServer;
            InitializeComponent();

            // Runs after InitializeComponent because the controller needs the _StandardGrid
            // instance that the markup creates.
            SetupColumns();

            // To Remove Manager 'NaN' Buganese Bug
            Width = double.NaN;
            Height = double.NaN;

            _moduleRef = moduleRef;

            Apps = moduleRef.MoxieApps;
            ParentDockWindow = parent;

            // assign content after other functions have run as add control does not support 'NaN', causing the 'NaN' on Dialog Bug
            parent.Content = this;

            // The sorting handler replaces the grid's own sort with the custom comparer, and
            // header changes mark the tab as modified.
            _StandardGrid.GridColumHeadersModified += StandardGrid_GridColumHeadersModified;
            _StandardGrid.GridSorting += StandardGrid_GridSortCllick;
            _StandardGrid.GridMouseDoubleClick += StandardGrid_MouseDoubleClick;

            _fieldList = new List<FilterField>();
            _definedMetadataFields = new List<string>();
            _modified = false;
        }

        /// <summary>
        /// Adds the column to the grid and records the header's string form in the defined metadata
        /// list, with any prefix up to the last colon removed.
        /// </summary>
        public void AddMetaDataColumn(DataGridTextColumn col)
        {
            _StandardGrid.Columns.Add(col);
            UpdateDefinedMetadataColumns(col.Header.ToString(), true);
        }

        /// <summary>
        /// Removes the header-modified and sorting handlers, drops the filter predicate and the
        /// binding, and releases Apps. After this, RefreshFilterView does nothing.
        /// </summary>
        public void CloseTabView()
        {
            if (_StandardGrid != null)
            {
                _StandardGrid.GridColumHeadersModified -= StandardGrid_GridColumHeadersModified;
                _StandardGrid.GridSorting -= StandardGrid_GridSortCllick;
                _StandardGrid.MouseDoubleClick -= StandardGrid_MouseDoubleClick;
                _StandardGrid.Filter = null;
                _StandardGrid.Binding = null;
                Apps = null;
            }
        }

        /// <summary>
        /// Copies the visible columns of each selected row, with a header line.
        /// </summary>
        public void CopySelectedItemsToClipboard()
        {
            CopySelectedItemsToClipboard(false);
        }

        /// <summary>
        /// Copies only each selected item's locator, one per line, with no header.
        /// </summary>
        public void CopySelectedLocatorsToClipboard()
        {
            CopySelectedItemsToClipboard(true);
        }

        public void DeselectAllRows()
        {
            // When the grid has a current item, the selection is cleared at once.
            if (_StandardGrid.Items.CurrentItem != null)
            {
                _StandardGrid.Items.MoveCurrentTo(null);
                _StandardGrid.SelectedItems.Clear();
                return;
            }

            // When there is no current item, clearing is deferred. The handler removes itself
            // after one call, so the next selection change is undone once, for example one made
            // while data is bound.
            _StandardGrid.GridSelectionChanged += StandardGrid_GridSelectionChanged;
        }

        /// <summary>
        /// Re-applies the sort that the loaded columns already show. It takes the first visible
        /// column with a sort direction, in the grid's column order, records that direction under
        /// the column's sort key, and installs a comparer over the whole dictionary.
        /// LoadViewFromXml calls this after the columns have their saved directions.
        /// </summary>
        public void DoManualGridSort()
        {
            var cols = new SortableObservableCollection<DataGridColumn>(_StandardGrid.Columns);
            string sortMember = "";
            DataGridColumn sortColumn = null;
            foreach (var dataGridColumn in cols)
            {
                if (dataGridColumn.Visibility == Visibility.Visible)
                {
                    if (dataGridColumn.SortDirection != null)
                    {
                        sortMember = dataGridColumn.SortMemberPath;
                        sortColumn = dataGridColumn;
                        break;
                    }
                }
            }
            // If no visible column is sorted, the current CustomSort and dictionary stay as they
            // are.
            if (sortColumn == null)
            {
                return;
            }

            if (_sortDescriptions == null)
            {
                _sortDescriptions = new Dictionary<string, ListSortDirection?>(StringComparer.OrdinalIgnoreCase);
            }

            // Metadata columns sort through Folder.UserMetadata paths. They are keyed like
            // StandardGrid_GridSortCllick keys them, the Application resource text, a colon and
            // the header, so both paths share dictionary entries.
            if (sortMember.StartsWith("Folder.User"))
            {
                sortMember = string.Format("{0}:{1}", Properties.Resources.Application, sortColumn.Header.ToString());
            }

            // Without Shift the dictionary is cleared, so this column becomes the only sort key.
            // With Shift held, earlier keys stay and this one is added after them.
            if (((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift)
                && _sortDescriptions != null
                && _sortDescriptions.Count > 0)
            {
                _sortDescriptions.Clear();
            }

            if (sortColumn.SortDirection == null)
            {
                _sortDescriptions[sortMember] = ListSortDirection.Ascending;
                sortColumn.SortDirection = ListSortDirection.Ascending;
            }
            else if (sortColumn.SortDirection == ListSortDirection.Ascending)
            {
                _sortDescriptions[sortMember] = ListSortDirection.Ascending;
            }
            else
            {
                _sortDescriptions[sortMember] = ListSortDirection.Descending;
            }

            // Copies the stored direction back to the column so its header arrow matches what the
            // comparer will use.
            sortColumn.SortDirection = _sortDescriptions[sortMember];

            if (_StandardGrid.View != null)
            {
                try
                {
                    // The comparer reads the shared dictionary. Any exception thrown while setting
                    // it is swallowed, and the view keeps its previous order.
                    _StandardGrid.View.CustomSort = new TableColumnFieldsComparer(_sortDescriptions, _moduleRef);
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Reacts only if an active filter names the changed field, matched case-sensitively. With
        /// no pending timer it refreshes at once and then starts the five-second timer. Later
        /// changes find the timer running and just wait for its tick. Changes at 0s, 1s and 2s give
        /// one refresh at 0s and one more at 5s, since the interval counts from when the timer was
        /// created.
        /// </summary>
        public void FieldValueChanged(string fieldName)
        {
            foreach (var f in _Filters.GetFilters())
            {
                if (f.Field.Equals(fieldName))
                {
                    if(_filterTimer == null)
                        RefreshFilterView();
                    FilterTimerStart();
                    break;
                }
            }
        }

        public void FilterDialog()
        {
            // Rebuilds the field list first, so metadata fields and localized display names are
            // current before the dialog opens.
            LoadDefaultFields();

            var dlg = new FilterDialog(_fieldList, _defFilterField);
            dlg.FilterXML = _xmlFilter;
            dlg.Owner = System.Windows.Application.Current.MainWindow;
            dlg.ShowDialog();

            if (dlg.DialogResult == true)
            {
                // Spaces, carriage returns and line feeds are removed everywhere, not only at the
                // ends, before comparing. Texts that differ only in layout count as the same
                // filter, and so do texts that differ only by a space inside a value.
                var vs = new[] { ' ', '\r', '\n' };
                var thisNoWs = TrimAll(XMLFilter, vs);
                var otherNoWs = TrimAll(dlg.FilterXML, vs);
                // A changed filter that IsBlankFilter reports as blank, or that does not parse, is
                // not stored, so the previous filter stays. Setting XMLFilter refreshes on its
                // own, and the refresh that follows runs even when nothing changed.
                if (thisNoWs != otherNoWs && !IsBlankFilter(dlg.FilterXML))
                {
                    SetViewModified(true);
                    XMLFilter = dlg.FilterXML;
                }
                RefreshFilterView();
            }
        }

        public bool Filtered()
        {
            if(XMLFilter == null)
            {
                return false;
            }
            else
            {
                // Only the exact default literal counts as unfiltered. Any other text, even an
                // empty filter written with different spacing or quotes, returns true.
                return !XMLFilter.Equals("<Filters Limit='5000'></Filters>");
            }
        }

        public void LoadViewFromXml(string xmlData)
        {
            try
            {
                // Parses the saved layout, upgrades it in place, then reads its filter and
                // columns.
                XElement root = XElement.Parse(xmlData);
                SystemViewUpgradeHelper.TryUpgrade(root);
                ReadXmlPlayerView(root);
                // Cleared after reading, so any header-modified notifications raised while columns
                // are applied do not leave the tab marked modified.
                SetViewModified(false);
                // Arms the one-shot handler so the first selection change after loading is
                // cleared.
                _StandardGrid.GridSelectionChanged += StandardGrid_GridSelectionChanged;
                // Restores the saved sort. The filter text was stored straight into _xmlFilter
                // without a refresh, so it takes effect on the next RefreshFilterView, such as the
                // one in UserControl_Loaded. Any exception stops the remaining steps without a
                // message.
                DoManualGridSort();
            }
            catch (Exception)
            {
                // ignore
            }
        }

        /// <summary>
        /// Reloads the parser from _xmlFilter and refreshes the view so the predicate runs again,
        /// then updates AppCount. The selected items are saved first and added back afterwards,
        /// because refreshing the view can drop them.
        /// </summary>
        public void RefreshFilterView()
        {
            // With Apps null, after CloseTabView or before the module supplies it, the method does
            // nothing.
            if (_Filters != null && Apps != null)
            {
                var items = new List<object>();
                foreach (var item in _StandardGrid.SelectedItems)
                {
                    items.Add(item);
                }

                if (_Filters.TryLoad(_xmlFilter))
                {
                    // The predicate is attached only once. Later refreshes reuse it, and it reads
                    // the reloaded _Filters each time.
                    if (_StandardGrid.Filter == null)
                    {
                        _StandardGrid.Filter = FilterPlayersPredicate;
                    }
                    var view = _StandardGrid.View;
                    // Resets the accepted-item count before the refresh, so the limit applies from
                    // the first item of this pass.
                    _currentItemsCounter = 0;
                    if (view != null)
                    {
                        view.Refresh();
                    }
                    UpdatePlayerCount();
                }
                else
                {
                    // On a parse failure the default filter is put back and an error box is shown.
                    // The view is not refreshed in this branch.
                    _xmlFilter = "<Filters Limit='5000'></Filters>";
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.FilterFailed, Properties.Resources.FilterError, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }

                foreach (var item in items)
                {
                    if (!_StandardGrid.SelectedItems.Contains(item))
                    {
                        _StandardGrid.SelectedItems.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Re-runs the existing predicate with the same filter set, after resetting the accepted
        /// count. The parser, AppCount and the selection are left alone.
        /// </summary>
        public void RefreshView()
        {
            var view = _StandardGrid.View;
            _currentItemsCounter = 0;
            if (view != null)
            {
                view.Refresh();
            }
        }

        public void UpdateDefinedMetadataColumns(string fieldname, bool addIt)
        {
            // Keeps only the text after the last colon, so "Player:Region" becomes "Region" and
            // "A:B:C" becomes "C".
            if (fieldname.Contains(":"))
            {
                fieldname = fieldname.Substring(fieldname.LastIndexOf(":") + 1);
            }

            // The list holds no duplicates and is matched case-sensitively. Adding a name already
            // present, or removing one that is absent, does nothing.
            if (addIt && !_definedMetadataFields.Contains(fieldname))
            {
                _definedMetadataFields.Add(fieldname);
            }
            else if (!addIt && _definedMetadataFields.Contains(fieldname))
            {
                _definedMetadataFields.Remove(fieldname);
            }
        }

        public void UpdatePlayerCount()
        {
            if (_StandardGrid != null && _StandardGrid.View != null)
            {
                var view = _StandardGrid.View;
                if (view != null)
                {
                    // view.Count is the number of items left after filtering. The AppCount setter
                    // raises AppCountChanged only when this differs from the stored value.
                    AppCount = view.Count;
                }
            }
        }
        /// <summary>
        /// Re-localizes the columns and the filter fields and replaces the context menu with a
        /// newly built one, then tells each app item the language changed. Apps must not be null,
        /// so this cannot follow CloseTabView.
        /// </summary>
        public void UpdateUiCulture()
        {
            Columns.UpdateColumnCulture(LocalServer.MetaDataStorage);
            LoadDefaultFields();
            _StandardGrid.AddContextMenu(CreateContentMenu());
            foreach (var folder in Apps)
            {
                folder.DoLanguageChanged();
            }
        }

        public string ViewToXmlString()
        {
            // The root carries the executing assembly's version, which SystemViewUpgradeHelper can
            // compare when the layout is loaded again.
            var xmlRoot = new XElement("MoxieSystemView", new XAttribute("Version", Assembly.GetExecutingAssembly().GetName().Version.ToString()));

            // The default filter is left out. On load, _xmlFilter then keeps whatever it held
            // before.
            if(!_xmlFilter.Equals("<Filters Limit='5000'></Filters>"))
            {
                XElement filter = XElement.Parse(_xmlFilter);
                xmlRoot.Add(filter);
            }

            var columns = new XElement("Columns");
            var dataGridColumns = new SortableObservableCollection<DataGridColumn>(_StandardGrid.Columns);
            IComparer<DataGridColumn> sorter = new SortDataGridColumnClass<DataGridColumn>();
            // Columns are written in the order SortDataGridColumnClass gives, which is also the
            // order CopySelectedItemsToClipboard uses.
            dataGridColumns.Sort(sorter);

            // Counts only the columns that are written. Hidden or skipped columns leave no gaps,
            // so the indexes run 0, 1, 2 and so on.
            int columnIndex = 0;
            foreach (var dataGridColumn in dataGridColumns)
            {
                if (dataGridColumn.Visibility == Visibility.Visible)
                {
                    object colName;

                    var tbl = dataGridColumn.Header as LocalizedItem;
                    if (tbl != null)
                    {
                        // The "Player:" prefix lets GetColumn split the name at the colon on load
                        // and look it up as a metadata field. Headers that are neither this type
                        // nor the column enum are not saved.
                        colName = "Player:" + tbl.Name;
                    }
                    else
                    {
                        if (!(dataGridColumn.Header is SystemViewColumnsEnum)) continue;

                        var col = (SystemViewColumnsEnum)dataGridColumn.Header;
                        // Enum headers are stored as their integer value, which GetColumn casts
                        // back on load.
                        colName = (int)col;
                    }

                    // An unsorted column has a null SortDirection, which writes an empty string.
                    // GetListSortDirection turns that back into null. Widths go through
                    // GetColumnWidth, for example "Auto" or "120".
                    var xmlCol = new XElement("column", new XAttribute("name", colName),
                                                       new XAttribute("columnIndex", columnIndex),
                                                       new XAttribute("sort", dataGridColumn.SortDirection.ToString()),
                                                       new XAttribute("width", GetColumnWidth(dataGridColumn.Width)));

                    columns.Add(xmlCol);
                    columnIndex++;
                }
            }
            xmlRoot.Add(columns);
            return xmlRoot.ToString();
        }
        /// <summary>
        /// Copies each field outside the Application group, which here means the metadata fields,
        /// into a read-only entry in the "All" group. Duplicates are removed and the rest sorted
        /// before appending, so each metadata field appears both in its own group and once under
        /// "All". It must run after the ParseMetaDataXml calls.
        /// </summary>
        private void BuildAllMenu()
        {
            var menuList = new List<FilterField>();

            foreach (var fld in _fieldList)
            {
                if (!fld.Group.Equals(Properties.Resources.Application))
                {
                    FilterField newField = new FilterField(fld.FieldName, fld.DisplayString, fld.FullName, fld.Type, fld.Table, fld.Format, "All", fld.Default, fld.XMLStorage);
                    newField.ReadOnly = true;
                    menuList.Add(newField);
                }
            }

            menuList = SortHelpers.FilterFieldRemoveDuplicatesAndSort(menuList);
            foreach (var fld in menuList)
            {
                _fieldList.Add(fld);
            }
        }

        private void CopySelectedItemsToClipboard(bool locators)
        {
            // Sorted the same way as ViewToXmlString, so copied columns follow the saved column
            // order.
            var dataGridColumns = new SortableObservableCollection<DataGridColumn>(_StandardGrid.Columns);
            IComparer<DataGridColumn> sorter = new SortDataGridColumnClass<DataGridColumn>();
            dataGridColumns.Sort(sorter);

            var sb = new StringBuilder();

            // The header line is written only in row mode and includes only visible columns whose
            // header is a LocalizedItem, separated by tabs.
            if (locators == false)
            {
                foreach (var dataGridColumn in dataGridColumns)
                {
                    if (dataGridColumn.Visibility == Visibility.Visible)
                    {
                        var localizedItem = dataGridColumn.Header as LocalizedItem;
                        if (localizedItem != null)
                        {
                            var name = localizedItem.ToString();
                            
                            if (sb.Length == 0)
                            {
                                sb.Append(name);
                            }
                            else
                            {
                                sb.Append("\t" + name);
                            }
                        }
                    }
                }
                sb.AppendLine();
            }

            // One line per selected item, ended with Environment.NewLine. Two selected items with
            // Name and Version columns give a header line followed by lines such as "A", a tab,
            // then "1.0".
            foreach (var item in SelectedItems)
            {
                if (locators == false)
                {
                    bool first = true;
                    foreach (var dataGridColumn in dataGridColumns)
                    {
                        if (dataGridColumn.Visibility == Visibility.Visible)
                        {
                            // The cast is direct in row mode, so every selected item must be an
                            // app item. Locator mode skips other items with an as-cast.
                            var columnData = GetColumnData((MoxieFolderItem)item, dataGridColumn.Header);
                            if (first)
                            {
                                sb.Append(columnData);
                                first = false;
                            }
                            else
                            {
                                sb.Append("\t" + columnData);
                            }
                        }
                    }
                }
                else
                {
                    var selectedPlayer = item as MoxieFolderItem;
                    if (selectedPlayer != null) sb.Append(selectedPlayer.Locator);
                }

                sb.AppendLine();
            }

            try
            {
                // Clipboard.SetText can throw when another process holds the clipboard. The
                // failure is reported in a message box and nothing is copied.
                Clipboard.SetText(sb.ToString());
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.ClipboardFailed, Properties.Resources.ClipboardError, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Builds a new menu on each call so the headers use the current culture's resource
        /// strings, which is why UpdateUiCulture calls it again. Every item only sets a header, an
        /// icon and a routed command. The Copy and Screen entries carry no command and act only as
        /// parents for their submenus.
        /// </summary>
        private ContextMenu CreateContentMenu()
        {
            var ctmenu = new ContextMenu();

            // Filter
            var menuFilter = new MenuItem();
            menuFilter.Header = Properties.Resources.Filter;
            menuFilter.Command = SystemManagerCommands.EditFilter;
            var img = new Image { Height = 16, SnapsToDevicePixels = true, Source = ImageDpiHelper.GetImageResourse("Common/View/Filter_Small")};
            menuFilter.Icon = img;
            ctmenu.Items.Add(menuFilter);

            // Columns
            var menuColumns = new MenuItem();
            menuColumns.Header = Properties.Resources.Columns;
            menuColumns.Command = SystemManagerCommands.AddRemoveColumns;
            img = new Image { Height = 16, SnapsToDevicePixels = true, Source = ImageDpiHelper.GetImageResourse("Common/View/Columns_Small") };
            menuColumns.Icon = img;
            ctmenu.Items.Add(menuColumns);

            ctmenu.Items.Add(new Separator());

            // Copy
            var menuCopy = new MenuItem();
            menuCopy.Header = Properties.Resources.Copy;
            img = new Image { Height = 16, SnapsToDevicePixels = true, Source = ImageDpiConverter.GetImageResourse("Common/Edit/Copy_Small") };
            menuCopy.Icon = img;
            ctmenu.Items.Add(menuCopy);

            var mCopy = new MenuItem() { Header = Properties.Resources.Row, Command = SystemManagerCommands.Copy};
            var mAltCopy = new MenuItem() { Header = Properties.Resources.Locator, Command = SystemManagerCommands.CopyAlternative };
            menuCopy.Items.Add(mCopy);
            menuCopy.Items.Add(mAltCopy);

            var menuDelete = new MenuItem();
            menuDelete.Header = Properties.Resources.Delete;
            menuDelete.InputGestureText = Properties.Resources.DeleteShortCut;
            menuDelete.Command = SystemManagerCommands.Delete;
            img = new Image { Height = 16, SnapsToDevicePixels = true, Source = ImageDpiConverter.GetImageResourse("Common/Edit/Delete_Small") };
            menuDelete.Icon = img;
            ctmenu.Items.Add(menuDelete);

            ctmenu.Items.Add(new Separator());

            var menuRestart = new MenuItem();
            menuRestart.Header = Properties.Resources.RestartMultiplePlayers;
            menuRestart.Command = SystemManagerCommands.Restart;
            img = new Image { Height = 16, SnapsToDevicePixels = true, Source = ImageDpiConverter.GetImageResourse("Modules/SystemManager/Player/Restart_Small") };
            menuRestart.Icon = img;
            ctmenu.Items.Add(menuRestart);

            var menuPurge = new MenuItem();
            menuPurge.Header = Properties.Resources.PurgeCache;
            menuPurge.Command = SystemManagerCommands.PurgeCache;
            img = new Image { Height = 16, SnapsToDevicePixels = true, Source = ImageDpiConverter.GetImageResourse("Modules/SystemManager/Player/PurgeContent_Small") };
            menuPurge.Icon = img;
            ctmenu.Items.Add(menuPurge);

            var menuTransmitNow = new MenuItem();
            menuTransmitNow.Header = Properties.Resources.TransmitNow;
            menuTransmitNow.Command = SystemManagerCommands.TransmissionScheduleTransmitNow;
            img = new Image { Height = 16, SnapsToDevicePixels = true, Source = ImageDpiConverter.GetImageResourse("Modules/PlayerManager/Statistics/Transmission_Small") };
            menuTransmitNow.Icon = img;
            ctmenu.Items.Add(menuTransmitNow);

            var menuUpgrade = new MenuItem();
            menuUpgrade.Header = Properties.Resources.DeployMenu;
            menuUpgrade.Command = SystemManagerCommands.Upgrade;
            img = new Image { Height = 16, SnapsToDevicePixels = true, Source = ImageDpiConverter.GetImageResourse("Modules/SystemManager/Software/Upgrade_Small") };
            menuUpgrade.Icon = img;
            ctmenu.Items.Add(menuUpgrade);

            var menuScreen = new MenuItem();
            menuScreen.Header = Properties.Resources.Screen;
            img = new Image { Height = 16, SnapsToDevicePixels = true, Source = ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/Thumbnails/ThumbnailZone_Small") };
            menuScreen.Icon = img;
            ctmenu.Items.Add(menuScreen);

            var mOn = new MenuItem();
            mOn.Header = Properties.Resources.On;
            mOn.Command = SystemManagerCommands.ScreenOn;
            menuScreen.Items.Add(mOn);

            var mOff = new MenuItem();
            mOff.Header = Properties.Resources.Off;
            mOff.Command = SystemManagerCommands.ScreenOff;
            menuScreen.Items.Add(mOff);

            var menuRestartComputer = new MenuItem();
            menuRestartComputer.Header = Properties.Resources.RestartPlayerComputer;
            menuRestartComputer.Command = SystemManagerCommands.RestartPlayerComputer;
            img = new Image { Height = 16, SnapsToDevicePixels = true, Source = ImageDpiConverter.GetImageResourse("Common/Tree/Computer_Small") };
            menuRestartComputer.Icon = img;
            ctmenu.Items.Add(menuRestartComputer);

            ctmenu.Items.Add(new Separator());

            var menuProp = new MenuItem();
            menuProp.Header = Properties.Resources.Properties;
            menuProp.Command = SystemManagerCommands.Properties;
            menuProp.InputGestureText = Properties.Resources.PropertyShortCut;
            img = new Image { Height = 16, SnapsToDevicePixels = true, Source = ImageDpiConverter.GetImageResourse("Common/Edit/Properties_Small") };
            menuProp.Icon = img;
            ctmenu.Items.Add(menuProp);

            return ctmenu;
        }

        /// <summary>
        /// Built-in columns are enabled by enum name. Any other name is treated as a metadata
        /// column and enabled against the metadata storage. A name GetColumn cannot resolve gives
        /// null here, which throws and ends the whole load in LoadViewFromXml's catch.
        /// </summary>
        private void EnableDataGridColumnFromLoad(LocalizedItem columnId)
        {
            SystemViewColumnsEnum colName;
            if (Enum.TryParse(columnId.Name.ToString(), out colName))
            {
                Columns.EnableColumn(colName.ToString());
            }
            else
            {
                var tbl = columnId;
                Columns.EnableColumn(tbl, LocalServer.MetaDataStorage);
            }
        }

        #region Event Handlers

        /// <summary>
        /// The view calls this once per item during a refresh. The item must pass every filter,
        /// since the first one that fails rejects it. Items that are not app items are always
        /// rejected, and with no filters every app item passes until the limit is reached.
        /// </summary>
        private bool FilterPlayersPredicate(object o)
        {
            var view = _StandardGrid.View;
            if (view != null)
            {
                // A change in the view's item count starts a new count of accepted items.
                // RefreshFilterView also resets the count before each refresh.
                int currentItemsCount = view.Count;
                if (_previousItemCounter != currentItemsCount)
                {
                    _currentItemsCounter = 0;
                }
                _previousItemCounter = currentItemsCount;

                // Once the number of accepted items reaches the parser's limit, every later item
                // in this pass is rejected, so at most that many rows are shown.
                if (_currentItemsCounter >= _Filters.GetLimit())
                    return false;
            }
            if (o is MoxieFolderItem)
            {
                var player = o as MoxieFolderItem;
                var filters = _Filters.GetFilters();

                foreach (var filter in filters)
                {
                    string filterField = filter.Field;
                    bool fitsFilter = true;

                    // Filter fields that contain a colon are metadata fields. They are matched by
                    // the name after the last colon, so "Player:Region" is looked up as "Region".
                    if (filterField.Contains(":"))
                    {
                        /* custom fields */
                        fitsFilter = ProcessMetadataFilter(player, filterField.Substring(filterField.LastIndexOf(":", StringComparison.Ordinal) + 1), filter);
                    }
                    else
                    {
                        // Case labels are the lower-cased field names built in LoadDefaultFields,
                        // such as "HostName" becoming "hostname". An unknown field name falls to
                        // default and rejects the item.
                        switch (filter.Field.ToLower())
                        {
                            case "scripttaskexecutionenabled":
                                // Fields that exist only for the player-module application type
                                // reject every other item outright. That rejection also skips the
                                // remaining filters and the accepted-item count.
                                if (player.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.Moxie50PlayerModule)
                                    fitsFilter = filter.FitsFilter(player.ScriptTaskExecutionEnabled.ToString());
                                else
                                    return false;
                                break;

                            case "name":
                                fitsFilter = filter.FitsFilter(player.Name);
                                break;

                            case "applicationid":
                                {
                                    var appType = player.ApplicationId.ToString();
                                    fitsFilter = filter.FitsFilter(appType);
                                    break;
                                }

                            case "connected":
                                fitsFilter = filter.FitsFilter(player.Connected);
                                break;

                            case "currentstatus":
                                fitsFilter = filter.FitsFilter(player.CurrentStatus);
                                break;

                            case "currentprogress":
                                fitsFilter = filter.FitsFilter(player.CurrentProgress);
                                break;

                            case "installpath":
                                fitsFilter = filter.FitsFilter(player.InstallPath);
                                break;

                            case "locator":
                                fitsFilter = filter.FitsFilter(player.Locator);
                                break;

                            case "logserver":
                                fitsFilter = filter.FitsFilter(player.LogServer);
                                break;

                            case "harddrivefreespace":
                                {
                                    ulong freeSpace = 0;
                                    // Commas, "MB" and spaces are removed before parsing, so
                                    // "12,345 MB" becomes 12345. Text that still does not parse
                                    // counts as 0, and the number is compared as its decimal
                                    // string.
                                    ulong.TryParse(RemoveCommasAndJunk(player.HardDriveFreeSpace), out freeSpace);
                                    fitsFilter = filter.FitsFilter(freeSpace.ToString());
                                    break;
                                }

                            case "harddrivetotalsize":
                                {
                                    ulong totalSize = 0;
                                    ulong.TryParse(RemoveCommasAndJunk(player.HardDriveTotalSize), out totalSize);
                                    fitsFilter = filter.FitsFilter(totalSize.ToString());
                                    break;
                                }

                            case "version":
                                fitsFilter = filter.FitsFilter(player.Version);
                                break;

                            case "hostname":
                                string hostname = player.Computer;
                                if (hostname.Contains("("))
                                {
                                    hostname = hostname.Substring(0, hostname.IndexOf("(") - 1);
                                }

                                fitsFilter = filter.FitsFilter(hostname);
                                break;

                            case "localdataconnectedstatus":
                                if (player.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.Moxie50PlayerModule)
                                    fitsFilter = filter.FitsFilter(player.LocalDataConnectedStatus);
                                else
                                    return false;
                                break;

                            case "localdatastatus":
                                if (player.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.Moxie50PlayerModule)
                                    fitsFilter = filter.FitsFilter(player.LocalDataStatus);
                                else
                                    return false;
                                break;

                            case "clientidentifier":
                                if (player.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.Moxie50PlayerModule)
                                    fitsFilter = filter.FitsFilter(player.ClientIdentifier);
                                else
                                    return false;
                                break;

                            case "usedatapipelocaldata":
                                if (player.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.Moxie50PlayerModule)
                                    fitsFilter = filter.FitsFilter(player.UseDataPipeLocalData ? PlayerViewResources.PrimaryDPServerYesTable : PlayerViewResources.PrimaryDPServerNo);
                                else
                                    return false;
                                break;

                            case "primarydatapipeserverip":
                                if (player.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.Moxie50PlayerModule)
                                    fitsFilter = filter.FitsFilter(player.PrimaryDataPipeServerIp);
                                else
                                    return false;
                                break;

                            case "primarydatapipeport":
                                if (player.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.Moxie50PlayerModule)
                                    fitsFilter = filter.FitsFilter(player.PrimaryDataPipePort.ToString());
                                else
                                    return false;
                                break;

                            case "usesecondarydatapipeserver":
                                if (player.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.Moxie50PlayerModule)
                                    fitsFilter = filter.FitsFilter(player.UseSecondaryDataPipeServer.ToString());
                                else
                                    return false;
                                break;

                            case "secondarydatapipeserverip":
                                if (player.ApplicationId == KnownMoxieFullTrustApps.KnownMoxieApp.Moxie50PlayerModule)
                                    fitsFilter = filter.FitsFilter(player.SecondaryDataPipeServerIp);
                                else
                                    return false;
                                break;

                            case "secondarydatapipeport":
                                fitsFilter = filter.FitsFilter(player.SecondaryDataPipePort.ToString());
                                break;

                            case "dedicateddatapipeconnection":
                                {

                                    // "1" is compared as "True" and any other value as "False".
                                    // Items of types other than the three listed are then rejected
                                    // whatever the filter said.
                                    var dedDatapipeConnection = player.DedicatedDatapipeConnection.Equals("1") ? "True" : "False";

                                    fitsFilter = filter.FitsFilter(dedDatapipeConnection);

                                    if (player.ApplicationId != KnownMoxieFullTrustApps.KnownMoxieApp.Moxie50PlayerModule && player.ApplicationId != KnownMoxieFullTrustApps.KnownMoxieApp.Moxie50Server
                                        && player.ApplicationId != KnownMoxieFullTrustApps.KnownMoxieApp.HyperTextMarkupLanguage)
                                    {
                                        fitsFilter = false;
                                    }

                                    break;
                                }

                            case "transmissionschedule":
                                fitsFilter = filter.FitsFilter(player.TransmissionSchedule);
                                break;

                            default:
                                fitsFilter = false;
                                break;
                        }
                    }

                    if (!fitsFilter)
                    {
                        return false;
                    }
                }
                // Only items that pass every filter count toward the limit.
                _currentItemsCounter++;
                return true;
            }

            return false;
        }

        #endregion Event Handlers
        /// <summary>
        /// Creates a one-shot DispatcherTimer on the calling thread's dispatcher, so its tick and
        /// the refresh run on that thread. A call made while a timer is pending does nothing and
        /// does not restart the interval.
        /// </summary>
        private void FilterTimerStart()
        {
            lock (_filterTimerLock)
            {
                if (_filterTimer != null)
                {
                    // Timer already started - Ignore Call
                    return;
                }

                _filterTimer = new DispatcherTimer(DispatcherPriority.Normal);
                _filterTimer.Interval = new TimeSpan(0, 0, 5); // Five seconds from last updated!
                _filterTimer.Tick += FilterTimer_Tick;

                _filterTimer.Start();
            }
        }

        /// <summary>
        /// Removes the Tick handler and clears the reference. A null timer tells FieldValueChanged
        /// to refresh immediately the next time.
        /// </summary>
        private void FilterTimerStop()
        {
            lock (_filterTimerLock)
            {
                if (_filterTimer != null)
                {
                    _filterTimer.Stop();
                    _filterTimer.IsEnabled = false;
                    _filterTimer.Tick -= FilterTimer_Tick;
                    _filterTimer = null;
                }
            }
        }

        /// <summary>
        /// Stops the timer before refreshing, so a FieldValueChanged raised during the refresh
        /// refreshes at once instead of being dropped.
        /// </summary>
        private void FilterTimer_Tick(object sender, EventArgs e)
        {
            FilterTimerStop();
            RefreshFilterView();
        }

        /// <summary>
        /// Turns a saved column name back into a header item. "Player:Region" looks up the
        /// localized metadata item for "Region". An integer is cast to the column enum and its name
        /// used as both key and display text, and an undefined value such as 99 simply gives "99".
        /// Anything else returns null.
        /// </summary>
        private LocalizedItem GetColumn(string colName)
        {
            if (colName.IndexOf(':') >= 0)
            {
                int index = colName.IndexOf(':');
                string metaDataColumn = colName.Substring(index + 1);
                return Daltemex.Controls.Localization.LocalizedMetadata.GetLocalizedMetadataFieldItem(metaDataColumn);
            }

            int integerColumn = 0;

            if (int.TryParse(colName, out integerColumn))
            {
                var col = (SystemViewColumnsEnum)integerColumn;

                return new LocalizedItem(col.ToString(), col.ToString());
            }

            return null;
        }

        /// <summary>
        /// Gives the text for one cell when copying. Header names containing a colon are looked up
        /// first in the item's user metadata under the full name. If that fails, or the name has no
        /// colon, the item's own value is formatted by MoxieColumnValueConverter. Anything else
        /// gives an empty string.
        /// </summary>
        private object GetColumnData(MoxieFolderItem player, object key)
        {
            var tbl = key as LocalizedItem;
            if (tbl != null)
            {
                var tblName = tbl.Name as string;
                if (tblName != null && tblName.Contains(":"))
                {
                    MetaDataField value;
                    if (player.Folder.UserMetadata.TryGetValue(tblName, out value))
                    {
                        return value.Value;
                    }
                }

                string data;
                if (player.TryGetValue(tbl.Name.ToString(), out data))
                {
                    return MoxieColumnValueConverter.ToString(data, tbl.Name.ToString());
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes the width in a form GetColumnWidth(string) reads back. The three sizing modes
        /// become their names, and pixel widths use the current culture's number format in both
        /// directions.
        /// </summary>
        private string GetColumnWidth(DataGridLength dataGridLength)
        {
            if (dataGridLength.IsAuto)
            {
                return "Auto";
            }
            if (dataGridLength.IsSizeToHeader)
            {
                return "SizeToHeader";
            }
            if (dataGridLength.IsSizeToCells)
            {
                return "SizeToCells";
            }

            return dataGridLength.Value.ToString();
        }

        /// <summary>
        /// Names are matched ignoring case. A number becomes a pixel width through DataGridLength's
        /// implicit conversion from double, and text that parses as nothing falls back to
        /// SizeToCells.
        /// </summary>
        private DataGridLength GetColumnWidth(string value)
        {
            if (string.Compare(value, "Auto", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return DataGridLength.Auto;
            }
            if (string.Compare(value, "SizeToHeader", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return DataGridLength.SizeToHeader;
            }
            if (string.Compare(value, "SizeToCells", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return DataGridLength.SizeToCells;
            }

            double width;
            if (double.TryParse(value, out width))
            {
                return width;
            }

            return DataGridLength.SizeToCells;
        }

        /// <summary>
        /// Returns null for empty or unknown text, which is what ViewToXmlString writes for
        /// unsorted columns.
        /// </summary>
        private ListSortDirection? GetListSortDirection(string value)
        {
            if (string.Compare(value, "Ascending", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ListSortDirection.Ascending;
            }
            if (string.Compare(value, "Descending", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return ListSortDirection.Descending;
            }

            return null;
        }

        /// <summary>
        /// Acts only while the grid or one of its cells has keyboard focus, so other controls keep
        /// these keys. Ctrl must be the only modifier, so Ctrl+Shift+C does not copy. Only F4 is
        /// marked handled. Delete and the copy keys keep routing after their commands run.
        /// </summary>
        private void GridControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete || e.Key == Key.F4 || (Keyboard.Modifiers == ModifierKeys.Control && (e.Key == Key.C || e.Key == Key.L)))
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
                        SystemManagerCommands.Copy.Execute(null, sender as UIElement);
                    }
                    if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.L)
                    {
                        SystemManagerCommands.CopyAlternative.Execute(null, sender as UIElement);
                    }

                }
            }
        }

        /// <summary>
        /// Uses a separate parser so the applied _Filters is not changed. A filter counts as blank
        /// when it holds exactly one Name filter whose first bound is empty. Text that fails to
        /// parse shows an error and also counts as blank, so FilterDialog keeps the old filter.
        /// </summary>
        private bool IsBlankFilter(string filter)
        {
            var parser = new FilterXMLParser();
            try
            {
                parser.Load(filter);
                var fltrs = parser.GetFilters();
                if (fltrs.Count == 1 && fltrs[0].Field == "Name" && String.IsNullOrEmpty(fltrs[0].Bounds[0]))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.FilterFailed, Properties.Resources.FilterError, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return true;
            }

            return false;
        }

        private void LoadDefaultFields()
        {
            // Cleared first, so the list always holds one fresh set of fields in the current
            // culture.
            _fieldList.Clear();         
            // ApplicationId is an enum field whose values are the currently known application
            // types, with a converter for them. It also becomes the dialog's default field.
            _defFilterField = new FilterField("ApplicationId", Properties.Resources.ApplicationId, "Application Type",
                                                                    "enum",
                                                                    "Information",
                                                                    KnownMoxieFullTrustApps.GetCurrentApplicationTypesList(),
                                                                    Properties.Resources.Application,
                                                                    false,
                                                                    false,
                                                                    new ApplicationTypeConverter());

            _fieldList.Add(new FilterField("ScriptTaskExecutionEnabled", Properties.Resources.ScriptTaskExecutionEnabled, "ScriptTaskExecutionEnabled",
                                                "Bool",
                                                "Information",
                                                "",
                                                Properties.Resources.Application, false, false));

            _fieldList.Add(_defFilterField);

            _fieldList.Add(new FilterField("ClientIdentifier", Properties.Resources.ClientIdentifier, "ClientIdentifier",
                                                                "Text",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));

            _fieldList.Add(new FilterField("HostName", Properties.Resources.Computer, "HostName",
                                                                "Text",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));

            _fieldList.Add(new FilterField("Connected", Properties.Resources.Connected, "Connected",
                                                                "Bool",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));



            _fieldList.Add(new FilterField("CurrentProgress", Properties.Resources.CurrentProgress, "Progress",
                                                                "Text",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));

            _fieldList.Add(new FilterField("CurrentStatus", Properties.Resources.CurrentStatus, "Status",
                                                                "Text",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));

            _fieldList.Add(new FilterField("DedicatedDatapipeConnection", Properties.Resources.DedicatedDatapipeConnection, "DedicatedDatapipeConnection",
                                                                "Boolean",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));

            _fieldList.Add(new FilterField("InstallPath", Properties.Resources.InstallPath, "InstallPath",
                                                                "Text",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));

            _fieldList.Add(new FilterField("LocalDataConnectedStatus", Properties.Resources.LocalDataConnectedStatus, "LocalDataConnectedStatus",
                                                                "Boolean",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));

            _fieldList.Add(new FilterField("UseDataPipeLocalData", Properties.Resources.UseDataPipeLocalData, "UseDataPipeLocalData",
                                                                "Enum",
                                                                "Information",
                                                                PlayerViewResources.PrimaryDPServerNo + ',' + PlayerViewResources.PrimaryDPServerYesTable,
                                                                Properties.Resources.Application, false, false));

            _fieldList.Add(new FilterField("PrimaryDataPipeServerIp", Properties.Resources.PrimaryDataPipeServerIp, "PrimaryDataPipeServerIp",
                                                                "Text",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));

            _fieldList.Add(new FilterField("PrimaryDataPipePort", Properties.Resources.PrimaryDataPipePort, "Port",
                                                                "Integer",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));

            _fieldList.Add(new FilterField("LocalDataStatus", Properties.Resources.LocalDataStatus, "LocalDataStatus",
                                                                "Text",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));

            _fieldList.Add(new FilterField("SecondaryDataPipeServerIp", Properties.Resources.SecondaryDataPipeServerIp, "SecondaryDataPipeServerIp",
                                                                "Text",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));

            _fieldList.Add(new FilterField("UseSecondaryDataPipeServer", Properties.Resources.UseSecondaryDataPipeServer, "UseSecondaryDataPipeServer",
                                                                "Bool",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));

            _fieldList.Add(new FilterField("SecondaryDataPipePort", Properties.Resources.SecondaryDataPipePort, "Port",
                                                                "Integer",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));

            _fieldList.Add(new FilterField("Locator", Properties.Resources.Locator, "Locator",
                                                                "Text",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));

            _fieldList.Add(new FilterField("LogServer", Properties.Resources.LogServer, "Log Server",
                                                                "Text",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));

            _fieldList.Add(new FilterField("Name", Properties.Resources.Name, "Name",
                                                                "Text",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));

            _fieldList.Add(new FilterField("TransmissionSchedule", Properties.Resources.TransmissionSchedule, "TransmissionSchedule",
                                                                "Text",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));

            _fieldList.Add(new FilterField("Version", Properties.Resources.Version, "Version",
                                                                "Text",
                                                                "Information",
                                                                "",
                                                                Properties.Resources.Application, false, false));

            // Metadata fields come from three storage sections, in this order. Duplicates are
            // removed inside each section only, and BuildAllMenu, which must run last, removes
            // them again for its "All" copies.
            ParseMetaDataXml(LocalServer.MetaDataStorage.FavoriteFieldsMetaData);
            ParseMetaDataXml(LocalServer.MetaDataStorage.DefaultFieldsMetaData);
            ParseMetaDataXml(LocalServer.MetaDataStorage.AdditionalFieldsMetaData);

            BuildAllMenu();
        }

        /// <summary>
        /// Reads GROUP elements, matched ignoring case, and turns each child into a
        /// "Player:"-prefixed filter field in that group's name. A field missing its type or format
        /// attribute throws and is skipped by the catch. The section's fields are de-duplicated and
        /// sorted before being appended.
        /// </summary>
        private void ParseMetaDataXml(XElement xmlData)
        {
            if (xmlData == null)
            {
                return;
            }

            var myList = new List<FilterField>();
            foreach (XElement element in xmlData.Elements())
            {
                if (element.Name.ToString().ToUpper().Equals("GROUP"))
                {
                    string groupName = element.Attribute("name").Value;
                    foreach (XElement elementField in element.Elements())
                    {
                        string field = "Player:" + elementField.Attribute("name").Value;
                        try
                        {
                            var metadataField = new FilterField(field,
                                                              elementField.Attribute("name").Value,
                                                              field,
                                                              elementField.Attribute("type").Value,
                                                              "AppMetaData",
                                                              elementField.Attribute("format").Value,
                                                              groupName,
                                                              false,
                                                              false);
                            myList.Add(metadataField);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            myList = SortHelpers.FilterFieldRemoveDuplicatesAndSort(myList);
            foreach (var fld in myList)
            {
                _fieldList.Add(fld);
            }
        }

        /// <summary>
        /// Matches one item's user metadata value against the filter. A missing field is tested as
        /// an empty string, so a filter that accepts empty values also accepts items without the
        /// field. Dates are compared as year-month-day with dashes, so filter bounds must use that
        /// form. A null value is replaced by an empty string inside the field itself before
        /// testing.
        /// </summary>
        private bool ProcessMetadataFilter(MoxieFolderItem player, string fieldName, Filter filter)
        {
            if (player == null || string.IsNullOrEmpty(fieldName) || filter == null)
            {
                return false;
            }

            MetaDataField field = SystemManagerCommon.GetMetadataField(player.Folder.UserMetadata, fieldName);

            player.Folder.UserMetadata.TryGetValue(fieldName, out field);
            if (field == null)
            {
                return filter.FitsFilter(string.Empty);
            }
            else if (field.DataType == BackboneDataType.DateTimeDataType)
            {
                var date = (DateTime)field.Value;
                return filter.FitsFilter(date.ToString("yyyy-MM-dd"));
            }
            else
            {
                if (field.Value == null)
                {
                    field.Value = string.Empty;
                }

                return filter.FitsFilter(field.Value.ToString());
            }
        }

        private void ReadXmlPlayerView(XElement root)
        {
            // Any other root element name is ignored, and the view stays as it was.
            if (root.Name == "MoxieSystemView")
            {
                ReadXmlPlayerViewValues(root);
            }
        }

        private void ReadXmlPlayerViewValues(XElement xmlNode)
        {
            try
            {
                foreach (var outerXml in xmlNode.Elements())
                {
                    if (string.Compare(outerXml.Name.ToString(), "filters", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // XElement.ToString writes attributes in double quotes. Apostrophes are
                        // escaped first, then double quotes become single quotes, so the text has
                        // the same quoting as the default literal. A value It's becomes It&apos;s.
                        _xmlFilter = SwitchQuotes(outerXml.ToString());
                    }

                    if (string.Compare(outerXml.Name.ToString(), "columns", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Batches the column changes. DisableAllColumns runs first, so only the
                        // listed columns end up visible, each with its index, sort and width
                        // applied in turn.
                        _StandardGrid.BeginInit();
                        Columns.DisableAllColumns();
                        foreach (var column in outerXml.Elements().Where(x => string.Compare(x.Name.ToString(), "column", StringComparison.OrdinalIgnoreCase) == 0))
                        {
                            var name = column.Attribute("name");
                            if (name != null)
                            {
                                var colName = GetColumn(name.Value);
                                EnableDataGridColumnFromLoad(colName);
                                var columnIndexAttr = column.Attributes().FirstOrDefault(x => string.Compare(x.Name.ToString(), "columnIndex", StringComparison.OrdinalIgnoreCase) == 0);
                                if (columnIndexAttr != null)
                                {
                                    var columnIndex = 0;
                                    if (int.TryParse(columnIndexAttr.Value, out columnIndex))
                                    {
                                        Columns.SetColumnIndex(colName, columnIndex);
                                    }
                                }

                                var sortAttr = column.Attributes().FirstOrDefault(x => string.Compare(x.Name.ToString(), "sort", StringComparison.OrdinalIgnoreCase) == 0);
                                if (sortAttr != null)
                                {
                                    var sortDir = GetListSortDirection(sortAttr.Value);
                                    Columns.SetSortDirection(colName, sortDir);
                                }

                                var widthAttr = column.Attributes().FirstOrDefault(x => string.Compare(x.Name.ToString(), "width", StringComparison.OrdinalIgnoreCase) == 0);
                                if (widthAttr != null && !string.IsNullOrEmpty(widthAttr.Value))
                                {
                                    var width = GetColumnWidth(widthAttr.Value);
                                    Columns.SetColumnWidth(colName, width);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // EndInit runs even when a column entry throws, so the grid is not left in its
                // initializing state.
                _StandardGrid.EndInit();
            }
        }

        /// <summary>
        /// Removes every comma, "MB" and space anywhere in the text, in that order. "1,024 MB"
        /// becomes "1024".
        /// </summary>
        private string RemoveCommasAndJunk(string value)
        {
            while (value.Contains(","))
            {
                value = value.Remove(value.IndexOf(",", StringComparison.Ordinal), 1);
            }

            while (value.Contains("MB"))
            {
                value = value.Remove(value.IndexOf("MB", StringComparison.Ordinal), 2);
            }

            while (value.Contains(" "))
            {
                value = value.Remove(value.IndexOf(" ", StringComparison.Ordinal), 1);
            }

            return value;
        }

        private void SetColumnVisibility(DataGridColumn col, Visibility visibility)
        {
            if (col != null)
            {
                col.Visibility = visibility;
            }
        }

        private void SetupColumns()
        {
            // The controller sets up the grid's default columns before the tab is shown.
            var columnController = new SystemViewColumnController(_StandardGrid, LocalServer);
            columnController.SetupDefaultProperties();
            Columns = columnController;
        }

        private void SetViewModified(bool modified)
        {
            _modified = modified;
            if (ParentDockWindow != null && ParentDockWindow.Header != null)
            {
                if (modified)
                {
                    // The asterisk is added only once, however many times the view is marked
                    // modified.
                    if (!ParentDockWindow.Header.ToString().Contains("*"))
                    {
                        ParentDockWindow.Header = string.Format("{0}*", ParentDockWindow.Header);
                    }
                }
                else
                {
                    // Removes every asterisk in the header, including any that belong to the title
                    // itself. The header is written back as a plain string.
                    ParentDockWindow.Header = ParentDockWindow.Header.ToString().Replace("*", "");
                }
            }
        }

        private void StandardGrid_GridColumHeadersModified(object sender, EventArgs e)
        {
            Modified = true;
        }

        private void StandardGrid_GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Removes itself first, so this handler clears the current item and the selection only
            // once per subscription.
            _StandardGrid.GridSelectionChanged -= StandardGrid_GridSelectionChanged;
            _StandardGrid.Items.MoveCurrentTo(null);
            _StandardGrid.SelectedItems.Clear();
        }

        /// <summary>
        /// Replaces the grid's own sort. A Descending column turns Ascending, and a null or
        /// Ascending column turns Descending, so the first click on an unsorted column sorts
        /// descending. The dictionary is cleared while at most one column has a direction, which
        /// leaves the clicked column as the only key. With more sorted columns, an existing key
        /// flips its stored direction and a new key is added with the column's direction.
        /// </summary>
        private void StandardGrid_GridSortCllick(object sender, DataGridSortingEventArgs e)
        {
            var grid = sender as StandardGridControl;
            var columnName = e.Column.Header as LocalizedItem;
            if (columnName != null)
            {
                string name = columnName.Name.ToString();
                var memberPath = e.Column.SortMemberPath;
                if (memberPath != null && memberPath.StartsWith("Folder.UserMetadata[", StringComparison.OrdinalIgnoreCase))
                {
                    name = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", Properties.Resources.Application, name);
                }

                if (e.Column.SortDirection != null && e.Column.SortDirection != ListSortDirection.Ascending)
                {
                    e.Column.SortDirection = ListSortDirection.Ascending;
                }
                else
                {
                    e.Column.SortDirection = ListSortDirection.Descending;
                }

                // Counts columns that have a direction, including the one just set, and stops once
                // it passes one.
                int sortCount = 0;
                if (grid != null)
                {
                    foreach (var dataGridColumn in grid.Columns)
                    {
                        if (dataGridColumn.SortDirection != null)
                        {
                            sortCount++;
                        }

                        if (sortCount > 1)
                        {
                            break;
                        }
                    }
                }

                if (_sortDescriptions == null)
                {
                    _sortDescriptions = new Dictionary<string, ListSortDirection?>(StringComparer.OrdinalIgnoreCase);
                }

                if (sortCount <= 1)
                {
                    _sortDescriptions.Clear();
                }

                bool found = false;
                foreach (string key in _sortDescriptions.Keys)
                {
                    if (String.Equals(key, name))
                    {
                        found = true;
                        if (_sortDescriptions[name] != null && _sortDescriptions[name] == System.ComponentModel.ListSortDirection.Ascending)
                        {
                            _sortDescriptions[name] = ListSortDirection.Descending;
                        }
                        else
                        {
                            _sortDescriptions[name] = ListSortDirection.Ascending;
                        }
                        break;
                    }
                }
                if (!found)
                {
                    // First click on Version with nothing sorted: the column becomes Descending,
                    // the count is 1, the dictionary is cleared, and Version is added as
                    // Descending. A second click makes it Ascending and stores it again the same
                    // way.
                    _sortDescriptions.Add(name, e.Column.SortDirection);
                }
            }

            try
            {
                if (grid != null) grid.View.CustomSort = new TableColumnFieldsComparer(_sortDescriptions, _moduleRef);
            }
            catch (NullReferenceException)
            {
                // Ignore Errors: For reasons unknown, sorting errors are being generated, this does not appear to effect the functionality adversely as the sorting is still working
            }
            // Marking the event handled stops the DataGrid from also applying its own sort.
            e.Handled = true;
        }

        /// <summary>
        /// Opens the properties command with this view as the target.
        /// </summary>
        private void StandardGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SystemManagerCommands.Properties.Execute(null, this);
        }

        private static string SwitchQuotes(string value)
        {
            return value.Replace("'", "&apos;").Replace('"', '\'');
        }

        /// <summary>
        /// Removes every occurrence of each character, not just those at the ends. Removing space,
        /// CR and LF from "&lt;a b='1'&gt;", a line break, then "&lt;/a&gt;" gives
        /// "&lt;ab='1'&gt;&lt;/a&gt;".
        /// </summary>
        private static string TrimAll(string str, char[] chars)
        {
            foreach (char c in chars)
            {
                while (str.Contains(c))
                {
                    str = str.Remove(str.IndexOf(c), 1);
                }
            }

            return str;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_viewInitialized)
            {
                _viewInitialized = true;

                // Binding happens here, not in the constructor, so the grid's view exists before
                // the filter is applied and before the saved sort is installed.
                _StandardGrid.BindData(Apps);
                RefreshFilterView();

                // Applies a sort dictionary that LoadViewFromXml may have filled before the view
                // existed.
                if (_StandardGrid.View != null && _sortDescriptions != null)
                    _StandardGrid.View.CustomSort = new TableColumnFieldsComparer(_sortDescriptions, _moduleRef);

                _StandardGrid.AddContextMenu(CreateContentMenu());
                // Uses the localized Name text, so it matches the Name header in the current
                // culture.
                _StandardGrid.NonRemovableColumns = new List<string> { Properties.Resources.Name };
            }
        }
    }
}
