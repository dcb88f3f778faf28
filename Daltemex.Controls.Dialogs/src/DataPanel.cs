using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Infralution.Localization.Wpf;
using Daltemex.Data;
using System.Xml.Linq;
using System.ComponentModel;
using Syncfusion.Windows.Controls.Grid;
using System.Collections;
using Daltemex.Controls;
using Daltemex.BackboneShared;
using System.Windows.Input;
using System.Threading;
using System.Diagnostics;
using Daltemex.PlayerView.Common;
namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for DataPanel.xaml
    /// </summary>
    public partial class DataPanel : System.Windows.Controls.UserControl
    {
        #region Members

        /// <summary>
        /// These four path fragments mark data-pipe and workspace-sheet locations;
        /// UserIsSelectingDataPipeCells treats a path as a cell selection only when it contains at
        /// least one of them.
        /// </summary>
        private const string GlobalDataPipe = "|Sources|DataPipe|";
        private const string LocalDataPipe = "|Sources|Local|";
        private const string DraftWorkspaceSheet = "|Draft|Sheets|";
        private const string ReleaseWorkspaceSheet = "|Release|Sheets|";
        /// <summary>
        /// Backing delegates for the explicit event accessors below; OnOffsetOptionsChanged and
        /// OnSelectionChanged copy them to a local before invoking.
        /// </summary>
        private EventHandler _offsetSettingsChanged;
        private EventHandler _selectionChanged;
        /// <summary>
        /// Created once in the constructor over _TreeView; it expands the tree along _pathItems and
        /// reports the end of each expansion through ExpandTreeCompleted.
        /// </summary>
        private readonly TreeNavigator _treeNavigator;
        private BackboneConnection _connection;
        /// <summary>
        /// Raised while the panel itself changes tree or grid selection, so
        /// _TreeView_SelectedItemChanged and DataGrid_SelectionChanged ignore those changes instead
        /// of overwriting SelectedPointer with them.
        /// </summary>
        private bool _dataSelectionActive;
        /// <summary>
        /// Assigned in _DataSheetGrid_Loaded to the grid that loaded most recently; several methods
        /// dereference it without a null check and so depend on that load having happened first.
        /// </summary>
        private MoxieDataSheetGrid _dataSheetGrid;
        /// <summary>
        /// Chain of items from the connection root down to the last resolved path, built in
        /// UpdateSelectedString; its last entry is the content item that TryToSelectItem tries to
        /// select in the grid or metadata list.
        /// </summary>
        private IList _pathItems;
        /// <summary>
        /// Stays true until the first _DataSheetGrid_Loaded finishes, which keeps
        /// ClearSelectedDataPipeItem from wiping lookup values while the first sheet is being
        /// loaded.
        /// </summary>
        private bool _isLoading = true;
        #endregion

        #region Dependency Properties

        /// <summary>
        /// Defaults to Content; the change callback switches between the content presenter and the
        /// metadata list.
        /// </summary>
        public static readonly DependencyProperty ContentDisplayTypeProperty = DependencyProperty.Register("ContentDisplayType", typeof(ContentType), typeof(DataPanel), new UIPropertyMetadata(ContentType.Content, ContentDisplayTypePropertyChanged));

        /// <summary>
        /// Null by default; every change writes SelectedString and then raises SelectionChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedPointerProperty = DependencyProperty.Register("SelectedPointer", typeof(BackboneDataPointer), typeof(DataPanel), new UIPropertyMetadata(null, SelectedPointerPropertyChanged));

        /// <summary>
        /// Coerced so that null becomes the empty string; a non-empty new value is resolved back
        /// into a pointer by UpdateSelectedString.
        /// </summary>
        public static readonly DependencyProperty SelectedStringProperty = DependencyProperty.Register("SelectedString", typeof(string), typeof(DataPanel), new UIPropertyMetadata(string.Empty, SelectedStringPropertyChanged, CoerceSelectedStringProperty));

        #endregion

        #region Events

        public event EventHandler OffsetSettingsChanged
        {
            add { _offsetSettingsChanged += value; }
            remove { _offsetSettingsChanged -= value; }
        }

        public event EventHandler SelectionChanged
        {
            add { _selectionChanged += value; }
            remove { _selectionChanged -= value; }
        }

        /// <summary>
        /// Raised after each TreeNavigator expansion ends, once the last expanded item has been
        /// selected and focused.
        /// </summary>
        private EventHandler _treeExpandComplete;
        public event EventHandler TreeExpandComplete
        {
            add { _treeExpandComplete += value; }
            remove { _treeExpandComplete -= value; }
        }

        #endregion

        #region Properties

        public bool AllowDataPipeOffsets
        {
            get;
            set;
        }
        /// <summary>
        /// Copied to the sheet grid each time it loads, so a change made after that load only takes
        /// effect on the next grid load.
        /// </summary>
        public bool AllowMultiselect
        {
            get;
            set;
        }

        /// <summary>
        /// SetupAllowLookup reads this only once, in the constructor, while the copy and paste
        /// command handlers check it on every query.
        /// </summary>
        public bool AllowLookupRange
        {
            get;
            set;
        }
        /// <summary>
        /// Replacing the connection clears the tree before storing the new value and then adds the
        /// new connection's Root as the single top-level item; a null value is not accepted because
        /// OnConnectionChanged reads its Root.
        /// </summary>
        public BackboneConnection Connection
        {
            get { return _connection; }
            set
            {
                OnConnectionChanging(value);
                _connection = value;
                OnConnectionChanged(value);
            }
        }

        public ContentType ContentDisplayType
        {
            get { return (ContentType)GetValue(ContentDisplayTypeProperty); }
            set { SetValue(ContentDisplayTypeProperty, value); }
        }
        /// <summary>
        /// Text placed on the clipboard by the Copy command; OffsetOptionsChanged builds it in
        /// lookup mode and Paste replaces it with the pasted Pointer attribute.
        /// </summary>
        public string LookupRangePointerValue
        {
            get;
            set;
        }

        /// <summary>
        /// Offset code written by OffsetOptionsChanged: a combination of "S", "C" and "R" in that
        /// order, "L" for a lookup, or empty.
        /// </summary>
        public string OffsetSettings
        {
            get;
            set;
        }

        public BackboneDataPointer SelectedPointer
        {
            get { return (BackboneDataPointer)GetValue(SelectedPointerProperty); }
            set { SetValue(SelectedPointerProperty, value); }
        }

        public string SelectedString
        {
            get { return (string)GetValue(SelectedStringProperty); }
            set { SetValue(SelectedStringProperty, value); }
        }

        #endregion

        #region Dependency Property Callbacks

        /// <summary>
        /// Keeps SelectedString non-null, so readers can call string methods on it without
        /// checking.
        /// </summary>
        private static object CoerceSelectedStringProperty(DependencyObject d, object value)
        {
            return (value as string) ?? string.Empty;
        }


        /// <summary>
        /// ContentType values other than Content and Metadata leave both visibilities as they were.
        /// </summary>
        private static void ContentDisplayTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ttlVideoDialog = d as DataPanel;

            if (ttlVideoDialog == null)
            {
                return;
            }

            var newType = (ContentType)e.NewValue;

            if (newType == ContentType.Content)
            {
                ttlVideoDialog.MetaDataListView.Visibility = System.Windows.Visibility.Collapsed;
                ttlVideoDialog.ContentPresenter.Visibility = System.Windows.Visibility.Visible;
            }
            else if (newType == ContentType.Metadata)
            {
                ttlVideoDialog.MetaDataListView.Visibility = Visibility.Visible;
                ttlVideoDialog.ContentPresenter.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Clears earlier grid selections, moves the current cell to the range's start and then
        /// selects the rectangle from Start to End; returns false and does nothing when either
        /// argument is null.
        /// </summary>
        private static bool SelectRange(MoxieDataSheetGrid shGrid, BackboneDataSheetRange range)
        {
            if (shGrid != null && range != null)
            {
                shGrid.Model.SelectedRanges.Clear();

                shGrid.CurrentCell.MoveTo(range.Start.Row, range.Start.Column);

                GridRangeInfo ri = GridRangeInfo.Cells(range.Start.Row, range.Start.Column, range.End.Row, range.End.Column);
                shGrid.Model.SelectedCells = ri;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Setting SelectedString reaches SelectedStringPropertyChanged only when the text actually
        /// differs. SelectionChanged is raised after that round trip. A null pointer just empties
        /// the string, and because the string callback ignores empty values, the tree selection
        /// stays as it was.
        /// </summary>
        private static void SelectedPointerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ttlVideoDialog = d as DataPanel;

            if (ttlVideoDialog == null)
            {
                return;
            }

            var newPointer = e.NewValue as BackboneDataPointer;

            if (newPointer == null)
            {
                ttlVideoDialog.SelectedString = string.Empty;
            }
            else
            {
                ttlVideoDialog.SelectedString = newPointer.FullPath;
            }

            ttlVideoDialog.OnSelectionChanged();
        }

        /// <summary>
        /// Empty or null text is ignored here, so clearing SelectedString leaves SelectedPointer
        /// and the tree untouched.
        /// </summary>
        private static void SelectedStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ttlVideoDialog = d as DataPanel;

            var newPath = e.NewValue as string;

            if (ttlVideoDialog == null || string.IsNullOrEmpty(newPath))
            {
                return;
            }

            ttlVideoDialog.UpdateSelectedString(newPath);
        }
        #endregion

        /// <summary>
        /// AllowLookupRange must be stored before SetupAllowLookup runs, and that runs only after
        /// InitializeComponent has created the check boxes. _chBoxNone is checked before its
        /// handler is attached here, so that first check triggers no offset rebuild through this
        /// subscription. Copy and Paste are routed to the lookup-range clipboard handlers.
        /// </summary>
        public DataPanel(bool allowLookupRange)
        {
            AllowLookupRange = allowLookupRange;
            AllowMultiselect = true;

            InitializeComponent();

            _chBoxNone.IsChecked = true;

            SetupAllowLookup();

            _treeNavigator = new TreeNavigator(_TreeView);
            _treeNavigator.ExpandTreeCompleted += _TreeNavigator_ExpandTreeCompleted;

            InitializeLookupColumnControl();
            _chBoxNone.Checked += _chBoxNone_Checked;

            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, ExecuteCopyLookupCommand,CanExecuteCopyLookupCommand));

            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, ExecutePasteLookupCommand,CanExecutePasteLookupCommand));
        }

        #region Public Methods

        /// <summary>
        /// Returns the tree column's star factor, or -1 for a pixel or Auto width. Factors up to 1
        /// are returned as they are, while larger ones are divided by the rest of the panel width.
        /// For example, a 100* column in a panel 504 pixels wide gives 100 / (504 - 100 - 4) =
        /// 0.25. UpdateTreeColumnWidth accepts such a factor back as a star width.
        /// </summary>
        public double ComputeTreeColumnWidth()
        {
            GridLength currentWidth = _treeColumn.Width;

            if (currentWidth.GridUnitType == GridUnitType.Star)
            {
                if (currentWidth.Value > 1)
                {
                    // Since a width of 100* nearly means 100%
                    // let's get a little more precise
                    double width = ActualWidth - currentWidth.Value - 4;
                    return currentWidth.Value / width;
                } 
                return currentWidth.Value;
            }

            return -1;
        }
        
        /// <summary>
        /// A null element is ignored. Each call adds one more child to extraContentHost in row 1,
        /// column 0, and earlier children are not removed.
        /// </summary>
        public void SetCustomUI(Control element)
        {
            if (element == null)
            {
                return;
            }

            Grid.SetColumn(element, 0);
            Grid.SetRow(element, 1);

            // Make sure it fills the container fully
            element.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            element.HorizontalAlignment = HorizontalAlignment.Stretch;
            element.VerticalAlignment = VerticalAlignment.Stretch;
            element.VerticalContentAlignment = VerticalAlignment.Stretch;

            extraContentHost.Children.Add(element);
        }

        /// <summary>
        /// This is the view model that the command, check-box and lookup handlers cast
        /// _offsetsExpander.DataContext to; most of them use it without a null check.
        /// </summary>
        public void SetDataPipeOffsetViewModel(DataPipeOffsetExpanderViewModel dataContext)
        {
            _offsetsExpander.DataContext = dataContext;
        }

        public void UpdateTreeColumnWidth(double factor)
        {
            _treeColumn.Width = new GridLength(factor, GridUnitType.Star);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Copy is enabled only when a view model is present, lookup ranges are allowed and the
        /// model reports a valid lookup range.
        /// </summary>
        private void CanExecuteCopyLookupCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            var dataContext = (DataPipeOffsetExpanderViewModel)_offsetsExpander.DataContext;
            e.CanExecute = dataContext != null && AllowLookupRange && dataContext.LookupRangeIsValid;
        }
        /// <summary>
        /// When lookups are not allowed the handler returns without touching CanExecute, which
        /// stays at its default of false. A clipboard error is swallowed and leaves the text empty,
        /// so the prefix test below then fails.
        /// </summary>
        private void CanExecutePasteLookupCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!AllowLookupRange)
            {
                return;      
            }
            var clipboardData = String.Empty;
            try
            {
                clipboardData = Clipboard.GetText();

                if (string.IsNullOrEmpty(clipboardData))
                {
                    e.CanExecute = false;
                    return;
                }

            }
            catch (Exception)
            {
                //Ignored for now
            }
            
            e.CanExecute = clipboardData.StartsWith("<LookupRange ");
        }

        /// <summary>
        /// Needs both _dataSheetGrid and the view model. Removes the grid's lookup marking and
        /// selections, and empties the model's lookup range and lookup column.
        /// </summary>
        private void ClearAnyLookupSheetValues()
        {
            _dataSheetGrid.ClearSelectedLookup();
            
            _dataSheetGrid.Model.SelectedRanges.Clear();

            var dataContext = (DataPipeOffsetExpanderViewModel)_offsetsExpander.DataContext;
            dataContext.LookupRange = string.Empty;
            dataContext.LookupColumn = string.Empty;
        }

        /// <summary>
        /// Runs when the selection moves to a non-cell item or a sheet is loaded, so lookup values
        /// from the previous selection do not carry over. It is skipped before any grid exists and
        /// during the first load.
        /// </summary>
        private void ClearSelectedDataPipeItem()
        {
            if (_dataSheetGrid != null && !_isLoading)
            {
                ClearAnyLookupSheetValues();
            }
        }

        /// <summary>
        /// Only containers that have already been generated are visited, so items in collapsed
        /// branches, and their children, are skipped.
        /// </summary>
        private static void ClearSelection(ItemsControl itemsControl)
        {
            foreach (object value in itemsControl.Items)
            {
                var node = itemsControl.ItemContainerGenerator.ContainerFromItem(value) as TreeViewItem;
                
                if (node != null)
                {
                    node.IsSelected = false;
                    ClearSelection(node);
                }
            }
        }

        private void DataGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var tbc = sender as Control;
            if (tbc != null)
            {
                var sheet = tbc.DataContext as BackboneDataSheet;
            }
        }

        /// <summary>
        /// Once a DataGrid has initialized, it gets a chance to show the last item of the pending
        /// path.
        /// </summary>
        private void DataGrid_Initialized(object sender, EventArgs e)
        {
            var grid = sender as DataGrid;

            if (grid != null)
            {
                TryToSelectItem();
            }
        }

        /// <summary>
        /// Turns the grid's selected cells into SelectedPointer: with no selection it falls back to
        /// the tree item, and with one cell it uses that cell's pointer. With several cells, tuplet
        /// moves to any cell that is not below or right of it and first to any cell that is not
        /// above or left of it. For example, cells (2,3), (1,1), (4,5) give a range from (1,1) to
        /// (4,5), built on the sheet of the selected tree item.
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var grid = sender as DataGrid;
            if (grid != null)
            {
                if (_dataSelectionActive)
                {
                    return;
                }

                if (grid.SelectedItems.Count == 0)
                {
                    SetSelectedFromTreeView();
                    return;
                }

                if (grid.SelectedItems.Count > 1)
                {
                    var tuplet = grid.SelectedItems[0] as BackboneDataCell;
                    var first = tuplet;

                    for (int i = 1; i < grid.SelectedItems.Count; i++)
                    {
                        var current = grid.SelectedItems[i] as BackboneDataCell;

                        if (current != null)
                        {
                            if (tuplet != null &&
                                current.Location.Row <= tuplet.Location.Row &&
                                current.Location.Column <= tuplet.Location.Column)
                            {
                                tuplet = current;
                            }

                            if (first != null &&
                                current.Location.Row >= first.Location.Row &&
                                current.Location.Column >= first.Location.Column)
                            {
                                first = current;
                            }
                        }
                    }

                    var datasheet = _TreeView.SelectedItem as BackboneData;

                    if (datasheet != null)
                    {
                        var sheet = datasheet.Value as BackboneDataSheet;
                        if (sheet != null && tuplet != null)
                        {
                            var newRange = sheet.CreateRange(tuplet.Location, first.Location);
                            SelectedPointer = newRange.Pointer;
                        }
                    }
                }
                else
                {
                    var cell = grid.SelectedItems[0] as BackboneDataCell;
                    if (cell != null)
                    {
                        SelectedPointer = cell.Pointer;
                    }
                } 
            }
        }
        
        /// <summary>
        /// The cast assumes the default view is a ListCollectionView. The list is given a natural
        /// ascending sort and the permission filter, the same pair TreeViewItemExpanded applies to
        /// tree children.
        /// </summary>
        private void DataListBox_Loaded(object sender, RoutedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox != null && listBox.ItemsSource != null)
            {
                var view = (ListCollectionView)CollectionViewSource.GetDefaultView(listBox.ItemsSource);
                if (view != null)
                {
                    view.CustomSort = new NaturalSortComparer(ListSortDirection.Ascending);
                    view.Filter = BackboneDataPermissions.IsItemVisible;
                }
            }
        }
        /// <summary>
        /// A list selection is never a cell, so after the pointer is set any lookup values from a
        /// sheet are cleared.
        /// </summary>
        private void DataListBox_Selected(object sender, RoutedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox != null)
            {
                var data = listBox.SelectedItem as BackboneData;
                if (data != null)
                {
                    SelectedPointer = data.Pointer;
                }
            }

            ClearSelectedDataPipeItem();
        }

        /// <summary>
        /// Writes a single LookupRange XML element whose Pointer attribute holds
        /// LookupRangePointerValue; clipboard failures are ignored.
        /// </summary>
        private void ExecuteCopyLookupCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var xElement = new XElement("LookupRange",new XAttribute("Pointer", LookupRangePointerValue));

            try
            {
                Clipboard.SetText(xElement.ToString());
            }
            catch (Exception)
            {
                //Ignored for now
            }
        }
        /// <summary>
        /// Accepts a LookupRange element and restores the pointer, the sheet path and the grid
        /// selection from it. For "X!B2:B10!&lt;Lookup!C1:Name&gt;", the text before "&lt;Lookup"
        /// loses its trailing "!" to give "X!B2:B10", which becomes SelectedString. The rows
        /// DialogHelpers reads from "B2" and "B10" are then selected in the column it reads from
        /// "B2". Any parse or lookup failure is swallowed.
        /// </summary>
        private void ExecutePasteLookupCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var clipboardData = String.Empty;

            try
            {
                clipboardData = Clipboard.GetText();

                if (string.IsNullOrEmpty(clipboardData))
                {
                    return;
                }

            }
            catch (Exception)
            {
                //Ignored for now
            }

            if (clipboardData.StartsWith("<LookupRange"))
            {
                try
                {
                    // Parse runs inside the try, so text that starts with "<LookupRange" but is
                    // not well-formed XML is ignored.
                    var xEle = XElement.Parse(clipboardData);
                    // A missing Pointer attribute throws here, and the catch below absorbs it.
                    var pointervalue = xEle.Attribute("Pointer").Value;

                    if (!string.IsNullOrEmpty(pointervalue))
                    {
                        LookupRangePointerValue = pointervalue;

                        var dataPipeModel = (DataPipeOffsetExpanderViewModel)_offsetsExpander.DataContext;

                        // When the pointer lacks "<Lookup", Substring throws and the catch ends
                        // the paste, by which point LookupRangePointerValue has already been
                        // replaced.
                        var selectedItem = pointervalue.Substring(0, pointervalue.IndexOf("<Lookup", StringComparison.OrdinalIgnoreCase));

                        // Trailing "!" and "|" separators are stripped repeatedly, so "X!B2:B10!|"
                        // also becomes "X!B2:B10".
                        while (selectedItem.EndsWith("!") || selectedItem.EndsWith("|"))
                        {
                            selectedItem = selectedItem.Substring(0, selectedItem.Length-1);
                        }

                        SelectedString = selectedItem;
                        Thread.Sleep(250);

                        _dataSheetGrid.Model.SelectedRanges.Clear();
                        
                        var cellstring = selectedItem.Substring(selectedItem.LastIndexOf("!") + 1);
                        
                        cellstring = cellstring.Substring(0, cellstring.IndexOf(":"));

                        var topRowPointer = selectedItem.Substring(selectedItem.LastIndexOf(':') + 1);

                        var leftLookupColumnCelllong = DialogHelpers.GetRowValue(cellstring);
                        var leftLookupColumnCelllColumn = DialogHelpers.GetColumnValue(cellstring);
                        var rightLookupColumnCelllong = DialogHelpers.GetRowValue(topRowPointer);

                        GridRangeInfo ri = GridRangeInfo.Cells(leftLookupColumnCelllong, leftLookupColumnCelllColumn, rightLookupColumnCelllong, leftLookupColumnCelllColumn);
                        
                        _dataSheetGrid.Model.SelectedRanges.Add(ri);
                        _dataSheetGrid.Model.SelectedCells = ri;

                        // Listeners are told about the offsets before the view model is updated
                        // from the pasted pointer.
                        OnOffsetOptionsChanged();

                        DataPipeOffsetExpanderViewModel.UpdateViewModelBasedOnSelection(dataPipeModel,pointervalue);
                    }
                }
                catch (Exception)
                {
                    //ignored
                }
            }
        }

        /// <summary>
        /// Only data-sheet items are loaded into the sheet grid; other data contexts are ignored.
        /// </summary>
        private void grid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var di = e.NewValue as BackboneDataItem;

            if (di != null && di.DataType == BackboneDataType.DataSheetDataType)
            {
                SetSourceToGrid(di);
            }
        }
        private void grid_Unloaded(object sender, RoutedEventArgs e)
        {
            Trace.TraceInformation("grid_Unloaded;HashCode:" + sender.GetHashCode());

            // _dataSheetGrid still points to the last loaded grid, which may differ from the one
            // unloading, so the handler is removed from the sender.
            var unloadingGrid = sender as MoxieDataSheetGrid ?? _dataSheetGrid;
            // The handler is removed here and added again in _DataSheetGrid_Loaded, so a grid that
            // loads again does not receive it twice.
            unloadingGrid.Model.SelectionChanged -= OnSheetGridCellSelectionChanged;

            // The lookup column and range described a grid that is going away, so they are emptied
            // in the view model.
            var dataContext = (DataPipeOffsetExpanderViewModel)_offsetsExpander.DataContext;
            dataContext.LookupColumn = string.Empty;
            dataContext.LookupRange = string.Empty;
        }



        /// <summary>
        /// Fills the lookup-column combo with the column names CellLocation gives for indexes 1
        /// through 199.
        /// </summary>
        private void InitializeLookupColumnControl()
        {
            var list = new List<string>();
            for (int i = 1; i < 200; i++)
            {
                list.Add(CellLocation.GetColumnString(i));    
            }

            LookupColumn.ItemsSource = list;
        }
        
        /// <summary>
        /// Folders are tested before plain data items; either way SelectedPointer becomes the
        /// pointer of the double-clicked item.
        /// </summary>
        private void ListBoxItem_DoubleClicked(object sender, MouseButtonEventArgs e)
        {
            var listBoxItem = sender as ListBoxItem;
            if (listBoxItem != null)
            {
                var folder = listBoxItem.DataContext as BackboneDataFolder;
                if (folder != null)
                {
                    SelectedPointer = folder.Pointer;
                    return;
                }

                var data = listBoxItem.DataContext as BackboneData;
                if (data != null)
                {
                    SelectedPointer = data.Pointer;
                }
            }
        }

        /// <summary>
        /// A chosen column becomes a lookup column range covering the same rows as the grid's
        /// selected range. For example, a selection on rows 2 to 10 plus column "C" gives rows 2 to
        /// 10 of column C. UpdateLookupColumn then stores it and rebuilds the offsets. Clearing the
        /// combo removes the lookup column range only while a range is selected.
        /// </summary>
        private void LookupColumn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;

            if (!string.IsNullOrEmpty((string)comboBox.SelectedValue))
            {
                var lookupColumn = CellLocation.GetColumnFromString((string)comboBox.SelectedValue);
                
                if (_dataSheetGrid != null)
                {

                    if (_dataSheetGrid.SelectedRange != null)
                    {
                        var gridRange = GridRangeInfo.Cells(_dataSheetGrid.SelectedRange.Top, lookupColumn,
                            _dataSheetGrid.SelectedRange.Bottom, lookupColumn);

                        _dataSheetGrid.LookupColumnRange = gridRange;
                    }

                    UpdateLookupColumn();
                    return;
                }

            }
            else
            {
                if (_dataSheetGrid != null && _dataSheetGrid.SelectedRange != null)
                {
                    _dataSheetGrid.LookupColumnRange = null;
                }
            }
            
           
        }

        /// <summary>
        /// Items are KeyValuePair&lt;string, MetaDataField&gt;; a cleared selection (index -1) is
        /// ignored.
        /// </summary>
        private void MetaDataListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var metaDataListView = sender as ListView;

            if (metaDataListView != null && metaDataListView.SelectedIndex != -1)
            {
                var metaDataField = (KeyValuePair<string, MetaDataField>)metaDataListView.SelectedItem;

                SelectedPointer = metaDataField.Value.Pointer;
            }
        }
        /// <summary>
        /// Rebuilds OffsetSettings from the check boxes and raises OffsetSettingsChanged, doing
        /// nothing at all without a view model. The data-offset box wins over the lookup box, and
        /// with neither checked the code is empty.
        /// </summary>
        private void OffsetOptionsChanged(object sender, RoutedEventArgs e)
        {
            var dataContext = _offsetsExpander.DataContext as DataPipeOffsetExpanderViewModel;
            if (dataContext == null)
            {
                return;
            }

            var newValue = string.Empty;

            // Combine the states of the checkboxes into a string to be used as the offset string

            if (_chBoxDataOffset.IsChecked.HasValue && _chBoxDataOffset.IsChecked.Value)
            {
                
               
                // The individual offset choices live in the view model; with sheet and row checked
                // the code is "SR".
                if (dataContext.SheetOffsetIsChecked)
                {
                    newValue += "S";
                }

                if (dataContext.ColumnOffsetIsChecked)
                {
                    newValue += "C";
                }

                if (dataContext.RowOffsetIsChecked)
                {
                    newValue += "R";
                }

            }
            else
            {
                if (_chBoxLookup.IsChecked.HasValue && _chBoxLookup.IsChecked.Value)
                {
                    // With a pointer whose FullPath is "P", lookup column "C" and field "Name",
                    // the lookup pointer becomes "P!<Lookup!C1:Name>", the format the paste
                    // handler takes apart.
                    newValue = "L";

                    if (SelectedPointer != null)
                    {
                        LookupRangePointerValue = SelectedPointer.FullPath + "!<Lookup!"+LookupColumn.Text+"1:"+LookupMetadataField.Text+">";
                    }
                }
            }

            OffsetSettings = newValue;

            OnOffsetOptionsChanged();
        }

        /// <summary>
        /// The tree's only top-level item is the new connection's root; OnConnectionChanging
        /// cleared the old one first.
        /// </summary>
        private void OnConnectionChanged(BackboneConnection connection)
        {
            _TreeView.Items.Add(connection.Root);
        }

        private void OnConnectionChanging(BackboneConnection connection)
        {
            _TreeView.Items.Clear();
        }

        /// <summary>
        /// The delegate is copied to a local so it cannot become null between the check and the
        /// call.
        /// </summary>
        private void OnOffsetOptionsChanged()
        {
            var de = _offsetSettingsChanged;
            if (de != null)
            {
                de(this, EventArgs.Empty);
            }
        }

        private void OnSelectionChanged()
        {
            var de = _selectionChanged;
            if (de != null)
            {
                de(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Keeps the grid's lookup mode in step with the lookup box, then appends the grid's
        /// CurrentSelectionString to the tree item's path. That makes the change go through
        /// UpdateSelectedString, where data-pipe cell paths are recognized and only the lookup
        /// state is updated.
        /// </summary>
        private void OnSheetGridCellSelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            var path = _TreeView.SelectedItem as BackboneDataItem;
            if (path != null)
            {
                _dataSheetGrid.LookupRangeMode = _chBoxLookup.IsChecked.HasValue && _chBoxLookup.IsChecked.Value;
                _dataSelectionActive = false;
                SelectedString = path.Pointer.FullPath + _dataSheetGrid.CurrentSelectionString;
            }
        }

        /// <summary>
        /// Only moves the current cell, without selecting a range; the cell itself is dereferenced
        /// without a null check.
        /// </summary>
        private static bool SelectCell(MoxieDataSheetGrid shGrid, BackboneDataCell cell)
        {
            if (shGrid != null)
            {
                shGrid.CurrentCell.MoveTo(cell.Location.Row, cell.Location.Column);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows the last path item: a metadata field switches to the metadata view and selects it
        /// there. A cell is made current with _dataSelectionActive raised so
        /// DataGrid_SelectionChanged ignores the move. A range is applied only while the grid lacks
        /// keyboard focus, so a selection the user is making inside the grid is not overwritten.
        /// </summary>
        private void SelectContent(object lastItem)
        {
            var field = lastItem as MetaDataField;
            if (field != null)
            {
                ContentDisplayType = ContentType.Metadata;
                MetaDataListView.SelectedItem = new KeyValuePair<string, MetaDataField>(field.Name, field);
            }
            else
            {
                var cell = lastItem as BackboneDataCell;

                if (cell != null)
                {
                    _dataSelectionActive = true;
                    SelectCell(_dataSheetGrid, cell);
                    _dataSelectionActive = false;
                }
                else
                {
                    var range = lastItem as BackboneDataSheetRange;

                    if (range != null)
                    {
                        if (_dataSheetGrid != null && _dataSheetGrid.IsKeyboardFocused == false)
                        {
                            SelectRange(_dataSheetGrid, range);
                            _dataSelectionActive = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Folders are tested before plain data items; afterwards lookup values are cleared because
        /// a tree node is not a cell selection.
        /// </summary>
        private void SetSelectedFromTreeView()
        {
            var folder = _TreeView.SelectedItem as BackboneDataFolder;
            if (folder != null)
            {
                SelectedPointer = folder.Pointer;
            }
            else
            {
                var data = _TreeView.SelectedItem as BackboneData;
                if (data != null)
                {
                    SelectedPointer = data.Pointer;
                }
            }

            ClearSelectedDataPipeItem();

        }

        /// <summary>
        /// A data-sheet item without a value gets a new empty BackboneDataSheet, so the grid always
        /// receives a sheet. Lookup values from the previous sheet are cleared before the sheet is
        /// assigned to _dataSheetGrid.
        /// </summary>
        private void SetSourceToGrid(BackboneDataItem di)
        {
            if (di != null && di.DataType == BackboneDataType.DataSheetDataType && di.Value == null)
            {
                var dataSheet = new BackboneDataSheet();
                di.Value = dataSheet;
            }

            ClearSelectedDataPipeItem();

            if (di != null && di.Value != null && (di.Value is BackboneDataSheet))
            {
                _dataSheetGrid.DataSheet = di.Value as BackboneDataSheet;
            }
            
        }

        /// <summary>
        /// When lookups are allowed nothing is changed; otherwise the lookup box is disabled and
        /// dimmed, and its labels are dimmed further.
        /// </summary>
        private void SetupAllowLookup()
        {
            _chBoxLookup.IsEnabled = AllowLookupRange;

            if (!AllowLookupRange)
            {
                _chBoxLookup.Opacity = 0.75;
                _lookupRangeLabel.Opacity = _lookupColumnLabel.Opacity = _lookupMetadataLabel.Opacity = 0.5;
            }
        }

        /// <summary>
        /// In lookup mode with a column chosen, rows 1 to 2 of that column are marked as the lookup
        /// column range before UpdateLookupColumn stores it.
        /// </summary>
        private void SetupLookupColumn()
        {           
            if (_dataSheetGrid.LookupRangeMode && !string.IsNullOrEmpty((string)LookupColumn.SelectedValue))
            {
                var lookupColumn = CellLocation.GetColumnFromString((string)LookupColumn.SelectedValue);
                var gridRange = GridRangeInfo.Cells(1, lookupColumn, 2, lookupColumn);
                
                _dataSheetGrid.LookupColumnRange = gridRange;
                UpdateLookupColumn();
            }
        }
        private void TreeViewItemExpanded(object sender, RoutedEventArgs e)
        {
            var item = sender as TreeViewItem;

            if (item != null)
            {
                var data = item.DataContext;

                if (item.ItemsSource != null)
                {

                    var view = (ListCollectionView)CollectionViewSource.GetDefaultView(item.ItemsSource);

                    if (view != null)
                    {
                        // Sort and filter are set again only when either one is missing, so later
                        // expansions leave an already prepared view alone.
                        if (view.CustomSort == null || view.Filter == null)
                        {
                            view.CustomSort = new NaturalSortComparer(ListSortDirection.Ascending);
                            view.Filter = BackboneDataPermissions.IsItemVisible;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs at least two path items, the root plus a target. The last item is shown in the
        /// content area unless it is the tree's own selected item, compared by reference, meaning
        /// the path ends at a tree node.
        /// </summary>
        private void TryToSelectItem()
        {
            if (_pathItems != null && _pathItems.Count > 1)
            {
                var lastItem = _pathItems[_pathItems.Count - 1];
                if (_TreeView.SelectedItem != lastItem)
                {
                    SelectContent(lastItem);
                }
            }
        }

        /// <summary>
        /// Writes the lookup column letters to the view model and then rebuilds the offsets. From a
        /// lookup column range, the text CellLocation gives for row 1 of its left column is cut
        /// before the "1", so "C1" would give "C". Without a range, the leading non-digit
        /// characters of the grid's LookupRange name a column. For "B2:B9" that is B, and the
        /// column one to the right of B is stored.
        /// </summary>
        private void UpdateLookupColumn()
        {
            if (_dataSheetGrid.LookupColumnRange != null)
            {
                var col = CellLocation.ToCellString(1, _dataSheetGrid.LookupColumnRange.Left);
                var dataContext = (DataPipeOffsetExpanderViewModel)_offsetsExpander.DataContext;
                dataContext.LookupColumn = col.Substring(0, col.IndexOf("1"));
            }
            else
            {
                if (!string.IsNullOrEmpty(_dataSheetGrid.LookupRange))
                {
                    string cell = string.Empty;

                    int remainderposition = 0 ;
                    while (!Char.IsDigit(_dataSheetGrid.LookupRange[remainderposition]))
                    {
                        cell += _dataSheetGrid.LookupRange[remainderposition++];
                    }
                    
                    var nextcol = CellLocation.GetColumnFromString(cell);
                    nextcol++;// Move to the right one column
                    var ds = (DataPipeOffsetExpanderViewModel)_offsetsExpander.DataContext;
                    ds.LookupColumn = CellLocation.GetColumnString(nextcol); ;
                }
            }

            OffsetOptionsChanged(this, new RoutedEventArgs());
        }
        /// <summary>
        /// Resolves the text to SelectedPointer and rebuilds _pathItems. Data-pipe cell selections
        /// only refresh lookup range, lookup column and offsets; every other path is expanded in
        /// the tree. Empty text or no connection clears the pointer and the tree selection instead.
        /// </summary>
        private void UpdateSelectedString(string newPath)
        {
            if (string.IsNullOrEmpty(newPath) || Connection == null)
            {
                SelectedPointer = null;
                _dataSelectionActive = true;
                ClearSelection(_TreeView);
                _dataSelectionActive = false;
            }
            else
            {
                SelectedPointer = Connection.ResolvePointer(newPath);

                var folders = DataPathHelper.FindPathItems(_connection, newPath);
                // The path chain always starts at the connection root, even when FindPathItems
                // leaves it out.
                if (!folders.Contains(Connection.Root))
                {
                    folders.Insert(0, Connection.Root);
                }

                _pathItems = folders;

                if (UserIsSelectingDataPipeCells(newPath, folders))
                {
                    if (!string.IsNullOrEmpty(_dataSheetGrid.LookupRange))
                    {
                        var dataContext = (DataPipeOffsetExpanderViewModel)_offsetsExpander.DataContext;
                        dataContext.LookupRange = _dataSheetGrid.LookupRange;
                    }
                    
                    UpdateLookupColumn();

                    OffsetOptionsChanged(this, new RoutedEventArgs());

                    
                    return;
                }

                // The flag covers only starting the expansion; the selection it produces is
                // handled in _TreeNavigator_ExpandTreeCompleted.
                _dataSelectionActive = true;
                _treeNavigator.ExpandTree(_pathItems);
                _dataSelectionActive = false;
            }
        }
        /// <summary>
        /// True only for a non-empty path with at least three path items, a "!", and one of the
        /// four data-pipe or workspace fragments. In addition, the second-to-last path item must be
        /// BackboneData whose pointer FullPath matches the tree's selected item text, ignoring
        /// case. In that case the tree already shows the owning sheet and only the cell part of the
        /// path changed.
        /// </summary>
        private bool UserIsSelectingDataPipeCells(string newPath, IList folders)
        {
            if (!string.IsNullOrEmpty(newPath))
            {

                if (folders!=null && folders.Count >= 3 && newPath.Contains("!"))
                {
                    if (newPath.Contains(GlobalDataPipe) || newPath.Contains(LocalDataPipe) ||
                                       newPath.Contains(DraftWorkspaceSheet) || newPath.Contains(ReleaseWorkspaceSheet))
                    {
                        string fullpath = null;


                        if (_treeNavigator != null && _treeNavigator.TreeView != null &&
                            _treeNavigator.TreeView.SelectedItem != null)
                        {
                            fullpath = _treeNavigator.TreeView.SelectedItem.ToString();
                        }

                        BackboneData currentNodeCheck = null;
                        if (folders.Count > 2)
                        {

                            currentNodeCheck = folders[folders.Count - 2] as BackboneData;

                        }

                        if (currentNodeCheck != null)
                        {
                            string checkPath = null;
                            if (currentNodeCheck.Pointer != null)
                            {
                                checkPath = currentNodeCheck.Pointer.FullPath;
                            }
                            if (!string.IsNullOrEmpty(fullpath) && !string.IsNullOrEmpty(checkPath) &&
                                string.Compare(checkPath, fullpath, StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    return true;
                                }


                        }
                    }
                }
            }

            return false;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Opens the metadata field selector as a modal dialog owned by this panel's window. On OK,
        /// the first selected field's name becomes the view model's FieldName and the offsets are
        /// rebuilt.
        /// </summary>
        private void _BtnAddMetadataField_Click(object sender, RoutedEventArgs e)
        {
            var window = FieldChooser.GetMetadataSelectorWindow(Connection.LocalServer.MetaDataStorage, false);
            window.Owner = Window.GetWindow(this);

            bool? result = window.ShowDialog();
            if (result != null &&
                result.Value)
            {
                var dataContext = (DataPipeOffsetExpanderViewModel)_offsetsExpander.DataContext;
                dataContext.FieldName = (window.SelectedItems[0] as SelectorFieldWrapper).Field.Name.ToString();

                OffsetOptionsChanged(sender, e);
            }
        }

        /// <summary>
        /// Switching to data offsets removes any lookup marking from the grid, mirrors the box into
        /// the view model and rebuilds the offset code.
        /// </summary>
        private void _chBoxDataOffset_Checked(object sender, RoutedEventArgs e)
        {
            if (_dataSheetGrid != null)
            {
                _dataSheetGrid.ClearSelectedLookup();
                
            }

            var ds = (DataPipeOffsetExpanderViewModel)_offsetsExpander.DataContext;
            ds.DataOffsetsAreEnabled = _chBoxDataOffset.IsChecked.Value;
            OffsetOptionsChanged(sender, e);
        }

        /// <summary>
        /// The view model and the grid's lookup mode both follow the lookup box. Turning it on also
        /// sets up the lookup column, rebuilds the offsets and paints the lookup column; turning it
        /// off does nothing more.
        /// </summary>
        private void _chBoxLookup_Checked(object sender, RoutedEventArgs e)
        {
            var ds = (DataPipeOffsetExpanderViewModel)_offsetsExpander.DataContext;

            ds.LookupAreEnabled = _chBoxLookup.IsChecked.Value;

            if (_dataSheetGrid != null)
            {

                _dataSheetGrid.LookupRangeMode = _chBoxLookup.IsChecked.Value;

                if (_dataSheetGrid.LookupRangeMode)
                {
                    SetupLookupColumn();
                    OffsetOptionsChanged(sender, e);
                    _dataSheetGrid.PaintLookupColumn(true);
                }
            }

        }

        /// <summary>
        /// Choosing no offset removes any lookup marking from the grid and rebuilds the offset
        /// code, which ends up empty unless the other boxes are still checked.
        /// </summary>
        private void _chBoxNone_Checked(object sender, RoutedEventArgs e)
        {
            if (_dataSheetGrid != null)
            {
                _dataSheetGrid.ClearSelectedLookup();
            }

            OffsetOptionsChanged(sender, e);
        }

        /// <summary>
        /// Records the loaded grid and copies the multiselect and lookup settings into it as
        /// read-only. It subscribes to its selection changes, which grid_Unloaded removes again.
        /// Then it loads the selected tree item's sheet, shows any pending path item and ends the
        /// first-load phase.
        /// </summary>
        private void _DataSheetGrid_Loaded(object sender, RoutedEventArgs e)
        {
            Trace.TraceInformation("_DataSheetGrid_Loaded;HashCode:" + sender.GetHashCode());
            
            _dataSheetGrid = sender as MoxieDataSheetGrid;
            if (_dataSheetGrid != null)
            {
                _dataSheetGrid.AllowMultiselect = AllowMultiselect;
                _dataSheetGrid.LookupRangeMode = _chBoxLookup.IsChecked.HasValue && _chBoxLookup.IsChecked.Value;
                _dataSheetGrid.ReadOnly = true;

                SetupLookupColumn();

                _dataSheetGrid.Model.SelectionChanged += OnSheetGridCellSelectionChanged;
            }
            var di = _TreeView.SelectedItem as BackboneDataItem;

            if (di != null && di.DataType == BackboneDataType.DataSheetDataType)
            {
                SetSourceToGrid(di);
            }

            TryToSelectItem();

            _isLoading = false;
        }

        /// <summary>
        /// Selects and focuses the last expanded item with _dataSelectionActive raised, then shows
        /// the path's content item. After that it raises TreeExpandComplete. Removing the
        /// SelectedItemChanged handler before adding it keeps this method from ever subscribing it
        /// twice.
        /// </summary>
        private void _TreeNavigator_ExpandTreeCompleted(object sender, EventArgs e)
        {
            if (_pathItems.Count > 1)
            {
                _dataSelectionActive = true;
                var treeViewItem = _treeNavigator.LastItem;
                if (treeViewItem != null)
                {
                    treeViewItem.IsSelected = true;
                    Keyboard.Focus(treeViewItem);
                }
                _dataSelectionActive = false;

                TryToSelectItem();
            }

            if (_treeExpandComplete != null)
            {
                _treeExpandComplete(this, new EventArgs());
            }

            _TreeView.SelectedItemChanged -= _TreeView_SelectedItemChanged;
            _TreeView.SelectedItemChanged += _TreeView_SelectedItemChanged;
        }

        /// <summary>
        /// A path set before the tree existed is expanded once the tree has loaded.
        /// </summary>
        private void _TreeView_Loaded(object sender, RoutedEventArgs e)
        {
            if (_pathItems != null && _pathItems.Count > 0)
            {
                _dataSelectionActive = true;
                _treeNavigator.ExpandTree(_pathItems);
                _dataSelectionActive = false;
            }
        }

        /// <summary>
        /// Only user-driven changes update SelectedPointer; changes the panel makes itself are
        /// skipped, and both kinds are traced.
        /// </summary>
        private void _TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!_dataSelectionActive)
            {
                SetSelectedFromTreeView();
            }

            Trace.TraceInformation("_TreeView_SelectedItemChanged;" + SelectedPointer);
        }
        #endregion
    }
}
