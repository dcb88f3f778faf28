/*
 * Shows the current connection's tree of folders and data, and turns what the user selects in the
 * tree, list boxes, data grids, metadata list or sheet grid into a SelectedPointer and a
 * SelectedString path. A change to SelectedPointer writes the pointer's full path into
 * SelectedString and raises SelectionChanged. A change to SelectedString resolves the path against
 * the Connection, builds the list of items from the root down to the leaf, and has the
 * TreeNavigator expand the tree along it. When the expansion completes, the last tree item is
 * selected and TryToSelectItem selects the leaf in the metadata list or sheet grid. While code
 * moves a selection itself, _dataSelectionActive is set so that the tree view and data grid
 * handlers do not write that change back into SelectedPointer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Daltemex.BackboneShared;
using Daltemex.Data;
using Syncfusion.Windows.Controls.Grid;

namespace Daltemex.Controls
{
  /// <summary>
  /// Interaction logic for DataPanel.xaml
  /// </summary>
  public partial class DataPanel : UserControl
  {
    /// <summary>
    /// Backing delegates for the three public events below. The accessors only forward add and
    /// remove, and the events are raised from inside this class.
    /// </summary>
    private event EventHandler _selectionChanged;
    private event EventHandler _treeExpandComplete;
    private event EventHandler _offsetSettingsChanged;

    public event EventHandler SelectionChanged
    {
      add
      {
        _selectionChanged += value;        
      }
      remove
      {
        _selectionChanged -= value;
      }
    }

    public event EventHandler TreeExpandComplete
    {
      add
      {
        _treeExpandComplete += value;
      }
      remove
      {
        _treeExpandComplete -= value;
      }
    }

    public event EventHandler OffsetSettingsChanged
    {
      add
      {
        _offsetSettingsChanged += value;
      }
      remove
      {
        _offsetSettingsChanged -= value;
      }
    }

    /// <summary>
    /// Copied onto the sheet grid when it loads, so a change made after that does not reach the
    /// grid. The constructor sets it to true.
    /// </summary>
    public bool AllowMultiselect { get; set; }

    /// <summary>
    /// Path fragments tested by UserIsSelectingDataPipeCells. A path must hold one of these two
    /// fragments and a '!' to count as a cell selection inside a data pipe sheet.
    /// </summary>
    private const String GlobalDataPipe = "|Sources|DataPipe|";

    private const String LocalDataPipe = "|Sources|Local|";

    /// <summary>
    /// Expands _TreeView along _pathItems and reports through ExpandTreeCompleted when it is done.
    /// </summary>
    readonly TreeNavigator _treeNavigator;

    private Daltemex.Data.BackboneConnection _connection;
    /// <summary>
    /// The tree holds only the current connection's root. The old items are cleared before the
    /// field changes, and the new root is added after it.
    /// </summary>
    public Daltemex.Data.BackboneConnection Connection
    {
      get { return _connection; }
      set
      {
        OnConnectionChanging(value);

        _connection = value;

        OnConnectionChanged(value);
      }
    }

    /// <summary>
    /// True while the panel changes a selection itself. DataGrid_SelectionChanged and
    /// _TreeView_SelectedItemChanged skip their work while it is set, which stops a programmatic
    /// selection from being fed back into SelectedPointer.
    /// </summary>
    private bool _dataSelectionActive = false;
    /// <summary>
    /// Stays null until _DataSheetGrid_Loaded captures the grid, which is why
    /// ClearSelectedDataPipeItem and SelectRange test it first.
    /// </summary>
    private MoxieDataSheetGrid _dataSheetGrid;
    

    /// <summary>
    /// Switches which of MetaDataListView and ContentPresenter is visible. The default is Content.
    /// </summary>
    public static readonly DependencyProperty ContentDisplayTypeProperty = DependencyProperty.Register("ContentDisplayType", typeof(ContentType),
      typeof(DataPanel), new UIPropertyMetadata(ContentType.Content, ContentDisplayTypePropertyChanged));

    public ContentType ContentDisplayType
    {
      get { return (ContentType)GetValue(ContentDisplayTypeProperty); }
      set { SetValue(ContentDisplayTypeProperty, value); }
    }

    /// <summary>
    /// Its change callback sets SelectedString to the pointer's full path, or to an empty string
    /// for null, and then raises SelectionChanged.
    /// </summary>
    public static readonly DependencyProperty SelectedPointerProperty = DependencyProperty.Register("SelectedPointer", typeof(Daltemex.Data.BackboneDataPointer),
      typeof(DataPanel), new UIPropertyMetadata(null, SelectedPointerPropertyChanged));

    public Daltemex.Data.BackboneDataPointer SelectedPointer
    {
      get { return (Daltemex.Data.BackboneDataPointer)GetValue(SelectedPointerProperty); }
      set { SetValue(SelectedPointerProperty, value); }
    }

    /// <summary>
    /// Coercion turns null into an empty string. The change callback resolves the path back into
    /// SelectedPointer. The dependency property system calls a change callback only when the value
    /// actually differs, and that is what ends the round trip between the two properties.
    /// </summary>
    public static readonly DependencyProperty SelectedStringProperty = DependencyProperty.Register("SelectedString", typeof(string),
      typeof(DataPanel), new UIPropertyMetadata(string.Empty, SelectedStringPropertyChanged, CoerceSelectedStringProperty));

    public string SelectedString
    {
      get { return (string)GetValue(SelectedStringProperty); }
      set { SetValue(SelectedStringProperty, value); }
    }

    /// <summary>
    /// Holds the letters S, C and R that OffsetOptionsChanged builds from the offset check boxes.
    /// </summary>
    public string OffsetSettings { get; set; }
    public bool AllowDataPipeOffsets { get; set; }

    public void UpdateTreeColumnWidth(double factor)
    {
      _treeColumn.Width = new GridLength(factor, GridUnitType.Star);
    }

    /// <summary>
    /// Returns the tree column's star factor, or -1 if the column is not star-sized. A value above
    /// 1 is scaled against the remaining width minus 4. For example, with ActualWidth 804 and a
    /// value of 200, the result is 200 / (804 - 200 - 4) = 200 / 600 ≈ 0.33. A value of 1 or less
    /// is returned unchanged.
    /// </summary>
    public double ComputeTreeColumnWidth()
    {
      GridLength width = _treeColumn.Width;

      if(width.GridUnitType == GridUnitType.Star)
      {
        if(width.Value > 1)
        {
          double totalStar = ActualWidth - width.Value - 4;

          double starWidth = width.Value / totalStar;

          return starWidth;
        }
        return width.Value;
      }
      return -1;
    }

    public DataPanel()
    {
      InitializeComponent();

      AllowMultiselect = true;

      _treeNavigator = new TreeNavigator(_TreeView);
      // Selecting the leaf has to wait until the navigator has finished expanding, so that work is
      // driven from this completion handler.
      _treeNavigator.ExpandTreeCompleted += _TreeNavigator_ExpandTreeCompleted;
    }

    /// <summary>
    /// OffsetOptionsChanged reads this view model back and does nothing until one has been set.
    /// </summary>
    public void SetDataPipeOffsetViewModel(DataPipeOffsetExpanderViewModel dataContext)
    {
      _offsetsExpander.DataContext = dataContext;
    }

    /// <summary>
    /// A null element is ignored. Each call adds one more stretched child in column 0, row 1 of
    /// extraContentHost, so earlier elements stay in place.
    /// </summary>
    public void SetCustomUI(Control element)
    {
      if (element == null)
      {
        return;
      }

      Grid.SetColumn(element, 0);
      Grid.SetRow(element, 1);

      element.HorizontalContentAlignment = HorizontalAlignment.Stretch;
      element.HorizontalAlignment = HorizontalAlignment.Stretch;
      element.VerticalAlignment = VerticalAlignment.Stretch;
      element.VerticalContentAlignment = VerticalAlignment.Stretch;

      extraContentHost.Children.Add(element);
    }

    /// <summary>
    /// Does nothing until the sheet grid has loaded. Callers use it so that a new tree or list
    /// selection does not leave an old cell range highlighted.
    /// </summary>
    private void ClearSelectedDataPipeItem()
    {
      if (_dataSheetGrid != null)
      {
        _dataSheetGrid.Model.SelectedRanges.Clear();
      }
    }  

    private void OnSelectionChanged()
    {
      EventHandler selectionChanged = _selectionChanged;

      if (selectionChanged != null)
      {
        selectionChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Chooses what to show from the type of the leaf path item. A metadata field switches to the
    /// metadata view and selects an equal pair keyed by the field's Name. A cell moves the grid's
    /// current cell with the flag set. A range is applied only when the grid is not
    /// keyboard-focused, so a selection the user is making inside the grid is not overwritten.
    /// </summary>
    private void SelectContent(object lastItem)
    {
      MetaDataField field = lastItem as MetaDataField;
      if (field != null)
      {
        ContentDisplayType = ContentType.Metadata;

        MetaDataListView.SelectedItem = new KeyValuePair<string, MetaDataField>(field.Name, field);
        return;
      }

      var dataCell = lastItem as BackboneDataCell;

      if (dataCell != null)
      {
        _dataSelectionActive = true;

        SelectCell(_dataSheetGrid, dataCell);

        _dataSelectionActive = false;
        return;
      }

      var dataRange = lastItem as BackboneDataSheetRange;

      if (dataRange != null && _dataSheetGrid != null && _dataSheetGrid.IsKeyboardFocused != true)
      {
        SelectRange(_dataSheetGrid, dataRange);

        _dataSelectionActive = false;
      }
    }

    /// <summary>
    /// Returns false and does nothing when no grid is loaded. Otherwise it moves the current cell
    /// to the cell's row and column.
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
    /// Clears the old ranges, puts the current cell on the range's start, and then selects the
    /// whole rectangle. For example, Start (2,3) and End (5,4) select rows 2 to 5 in columns 3 and
    /// 4.
    /// </summary>
    private static bool SelectRange(MoxieDataSheetGrid shGrid, BackboneDataSheetRange range)
    {
      if (shGrid != null && range != null)
      {
        //Clears Previously Selected
        shGrid.Model.SelectedRanges.Clear();
        shGrid.CurrentCell.MoveTo(range.Start.Row, range.Start.Column);
        GridRangeInfo gr = GridRangeInfo.Cells(range.Start.Row, range.Start.Column, range.End.Row, range.End.Column);
        //Set New Selection
        shGrid.Model.SelectedCells = gr;

        return true;
      }
      return false;
    }

    private void OnConnectionChanged(Daltemex.Data.BackboneConnection connection)
    {
      _TreeView.Items.Add(connection.Root);
    }

    private void OnConnectionChanging(Daltemex.Data.BackboneConnection connection)
    {
      _TreeView.Items.Clear();
    }

    private void DataGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      
    }

    /// <summary>
    /// Gives a DataGrid that is created later another chance to show the pending leaf from
    /// _pathItems.
    /// </summary>
    private void DataGrid_Initialized(object sender, EventArgs e)
    {
      DataGrid grid = sender as DataGrid;

      if(grid != null)
      {
        TryToSelectItem();
      }
    }

    private void DataListBox_Loaded(object sender, RoutedEventArgs e)
    {
      ListBox listBox = sender as ListBox;

      if ((listBox != null) && (listBox.ItemsSource != null))
      {
        // The default view is shared by every control bound to the same source, so they all see
        // this natural ascending sort and the permission filter.
        ListCollectionView listCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(listBox.ItemsSource);
        if (listCollectionView != null)
        {
          listCollectionView.CustomSort = new NaturalSortComparer(ListSortDirection.Ascending);

          listCollectionView.Filter = new Predicate<object>(BackboneDataPermissions.IsItemVisible);
        }
      }
    }

    /// <summary>
    /// Only a BackboneData item changes the pointer, and other item types leave it unchanged. The
    /// sheet grid's ranges are cleared in either case.
    /// </summary>
    private void DataListBox_Selected(object sender, RoutedEventArgs e)
    {
      ListBox listBox = sender as ListBox;

      if(listBox != null)
      {
        Daltemex.Data.BackboneData data = listBox.SelectedItem as Daltemex.Data.BackboneData;

        if(data != null)
        {
          SelectedPointer = data.Pointer;
        }
      }

      ClearSelectedDataPipeItem();
    }    

    private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      DataGrid dgrid = sender as DataGrid;

      if ((dgrid != null) && (_dataSelectionActive == false))
      {
        // When the selection is empty, the selection falls back to whatever item is selected in
        // the tree.
        if(dgrid.SelectedItems.Count == 0)
        {
          SetSelectedFromTreeView();

          return;
        }

        // Finds the corner cells of a multi-cell selection. A cell replaces the minimum only if it
        // is at or above and at or left of the current minimum, and the maximum is found the same
        // way in reverse. For example, cells (1,1), (1,2), (2,1) and (2,2) give a minimum of (1,1)
        // and a maximum of (2,2). If the first item is not a cell, no range is built.
        if(dgrid.SelectedItems.Count > 1)
        {
          var minDataItem = dgrid.SelectedItems[0] as BackboneDataCell;
          var maxDataItem = minDataItem;

          for (int i = 1; i < dgrid.SelectedItems.Count; ++i)
          {
            Object tmpSelected = dgrid.SelectedItems[i];

            var dataItem = tmpSelected as BackboneDataCell;

            if (dataItem == null)
            {
              continue;
            }

            if(minDataItem != null)
            {
              if(dataItem.Location.Row <= minDataItem.Location.Row && dataItem.Location.Column <= minDataItem.Location.Column)
              {
                minDataItem = dataItem;
              }
            }

            if(maxDataItem != null)
            {
              if (dataItem.Location.Row >= maxDataItem.Location.Row && dataItem.Location.Column >= maxDataItem.Location.Column)
              {
                maxDataItem = dataItem;
              }              
            }            
          }

          // The range is created on the sheet held by the tree's selected item. If that item is
          // not a sheet, the pointer stays as it was.
          Daltemex.Data.BackboneData selectedData = _TreeView.SelectedItem as Daltemex.Data.BackboneData;

          if(selectedData != null)
          {
            var sheetData = selectedData.Value as BackboneDataSheet;

            if(sheetData != null && minDataItem != null)
            {
              var dataSheetRange = sheetData.CreateRange(minDataItem.Location, maxDataItem.Location);

              SelectedPointer = dataSheetRange.Pointer;              
            }            
          }
        }
        else
        {            
          var dataItem = dgrid.SelectedItems[0] as BackboneDataCell;

          if (dataItem != null)
          {
            SelectedPointer = dataItem.Pointer;
          }
        }
      }      
    }

    /// <summary>
    /// Builds the path from the tree item's full path plus the grid's selection text and sets it
    /// through SelectedString. UpdateSelectedString then uses UserIsSelectingDataPipeCells to avoid
    /// expanding the tree again.
    /// </summary>
    private void OnSheetGridCellSelectionChanged(object sender, GridSelectionChangedEventArgs e)
    {
      BackboneDataItem data = _TreeView.SelectedItem as BackboneDataItem;

      if(data != null)
      {
        _dataSelectionActive = false;
        SelectedString = data.Pointer.FullPath + _dataSheetGrid.CurrentSelectionString;
      }
    }

    private void _DataSheetGrid_Loaded(object sender, RoutedEventArgs e)
    {
      // The hash code tells grid instances apart in the trace when a template creates and unloads
      // grids.
      Trace.TraceInformation(String.Format("_DataSheetGrid_Loaded;HashCode:{0}", sender.GetHashCode()));
      _dataSheetGrid = sender as MoxieDataSheetGrid;

      if(_dataSheetGrid != null)
      {
        _dataSheetGrid.AllowMultiselect = AllowMultiselect;
        _dataSheetGrid.ReadOnly = true;
        _dataSheetGrid.Model.SelectionChanged += OnSheetGridCellSelectionChanged;
      }      

      BackboneDataItem data = _TreeView.SelectedItem as BackboneDataItem;

      // A sheet already selected in the tree is pushed into the newly loaded grid. After that,
      // TryToSelectItem selects any pending leaf.
      if((data != null) && (data.DataType == BackboneDataType.DataSheetDataType))
      {
        SetSourceToGrid(data);
      }

      TryToSelectItem();
    }

    private void _TreeNavigator_ExpandTreeCompleted(object sender, EventArgs e)
    {
      // A count of 1 means the path holds only the root, so there is nothing to select. The flag
      // is set around the selection so that the tree handler does not overwrite SelectedPointer.
      if(_pathItems.Count > 1)
      {        
        _dataSelectionActive = true;

        TreeViewItem lastItem = _treeNavigator.LastItem;

        if (lastItem != null)
        {
          lastItem.IsSelected = true;
          Keyboard.Focus(lastItem);
        }

        _dataSelectionActive = false;

        TryToSelectItem();
      }

      if(_treeExpandComplete != null)
      {
        _treeExpandComplete(this, new EventArgs());
      }

      // Removing the handler before adding it keeps exactly one subscription, however many
      // expansions complete.
      _TreeView.SelectedItemChanged -= _TreeView_SelectedItemChanged;
      _TreeView.SelectedItemChanged += _TreeView_SelectedItemChanged;
    }

    /// <summary>
    /// Items from the connection root down to the leaf for the last SelectedString. The leaf is the
    /// last element, and the list stays null until a non-empty path is resolved.
    /// </summary>
    IList _pathItems;

    /// <summary>
    /// Replays the pending expansion if SelectedString was set before the tree had loaded.
    /// </summary>
    private void _TreeView_Loaded(object sender, RoutedEventArgs e)
    {
      if(_pathItems != null)
      {
        if (_pathItems.Count > 0)
        {
          _dataSelectionActive = true;

          _treeNavigator.ExpandTree(_pathItems);

          _dataSelectionActive = false;
        }
      }
    }


    void _TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      if (_dataSelectionActive == false)
      {
        SetSelectedFromTreeView();
      }

      Trace.TraceInformation(String.Format("_TreeView_SelectedItemChanged;{0}", SelectedPointer));
    }

    /// <summary>
    /// A folder is checked before plain data. Any other item type leaves SelectedPointer unchanged.
    /// </summary>
    private void SetSelectedFromTreeView()
    {
      BackboneDataFolder folder = _TreeView.SelectedItem as BackboneDataFolder;

      if (folder != null)
      {
        SelectedPointer = folder.Pointer;
      }
      else
      {
        BackboneData data = _TreeView.SelectedItem as BackboneData;

        if (data != null)
        {
          SelectedPointer = data.Pointer;
        }
      }

      ClearSelectedDataPipeItem();
    }

    /// <summary>
    /// Any value that is not a string, including null, becomes an empty string, so SelectedString
    /// never reads as null.
    /// </summary>
    private static object CoerceSelectedStringProperty(DependencyObject d, object value)
    {
      String path = value as String;

      if(path != null)
      {
        return path;
      }

      return String.Empty;
    }    

    /// <summary>
    /// Loads the sheet when the grid's data context becomes a data-sheet item.
    /// </summary>
    private void grid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      BackboneDataItem newSelection = e.NewValue as BackboneDataItem;

      if (newSelection != null && newSelection.DataType == BackboneDataType.DataSheetDataType)
      {
        SetSourceToGrid(newSelection);
      }
    }

    private void grid_Unloaded(object sender, RoutedEventArgs e)
    {
      Trace.TraceInformation(String.Format("grid_Unloaded;HashCode:{0}", sender.GetHashCode()));
      // If the sender is not a sheet grid, the stored grid is used instead.
      var unloadingGrid = sender as MoxieDataSheetGrid ?? _dataSheetGrid;
      unloadingGrid.Model.SelectionChanged -= OnSheetGridCellSelectionChanged;
    }

    private void SetSourceToGrid(BackboneDataItem di)
    {
      
      // A sheet item with no value gets an empty sheet, so the grid still receives a sheet to
      // show.
      if (di != null && di.DataType == BackboneDataType.DataSheetDataType && di.Value == null)
      {
        var backboneDataSheet = new BackboneDataSheet();

        di.Value = backboneDataSheet;
      }

      ClearSelectedDataPipeItem();      

      if((di != null) && (di.Value != null) && (di.Value is Daltemex.Data.BackboneDataSheet))
      {
        _dataSheetGrid.DataSheet = di.Value as Daltemex.Data.BackboneDataSheet;
      }
    }

    /// <summary>
    /// Shows exactly one of the two views for Content or Metadata. Any other value leaves
    /// visibility as it is.
    /// </summary>
    private static void ContentDisplayTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      DataPanel dataPanel = d as DataPanel;

      if(dataPanel != null)
      {
        ContentType contentType = (ContentType)e.NewValue;
        switch (contentType)
        {
          case ContentType.Content:
            dataPanel.MetaDataListView.Visibility = Visibility.Collapsed;
            dataPanel.ContentPresenter.Visibility = Visibility.Visible;
            break;
          case ContentType.Metadata:
            dataPanel.MetaDataListView.Visibility = Visibility.Visible;
            dataPanel.ContentPresenter.Visibility = Visibility.Collapsed;
            break;
        }
      }
    }

    

    private static void SelectedPointerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var panel = d as DataPanel;

        if (panel != null)
        {
            var pointer = e.NewValue as BackboneDataPointer;

            if (pointer == null)
            {
                panel.SelectedString = String.Empty;
            }
            else
            {
                panel.SelectedString = pointer.FullPath;
            }


            panel.OnSelectionChanged();
        }
    }

    private static void SelectedStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      DataPanel panel = d as DataPanel;

      string path = e.NewValue as string;

      if (panel != null)
      {
        panel.UpdateSelectedString(path);
      }
    }

    /// <summary>
    /// When the path is non-empty and a connection exists, it resolves the pointer, builds
    /// _pathItems and expands the tree to it, unless the user is selecting cells in the
    /// already-selected data pipe sheet. Otherwise it clears the pointer and deselects every
    /// realized tree item, with the flag set throughout.
    /// </summary>
    private void UpdateSelectedString(string newPath)
    {
      if (String.IsNullOrEmpty(newPath) == false && this.Connection != null)
      {
        //DO NOT SET SELECTEDSTRING HERE Causes infinite loop
        SelectedPointer = Connection.ResolvePointer(newPath);

        IList folders = DataPathHelper.FindPathItems(_connection, newPath);

        // The root is placed at index 0 so that the navigator starts from the tree's only
        // top-level item.
        if (folders.Contains(Connection.Root) == false)
        {
          folders.Insert(0, Connection.Root);
        }

        _pathItems = folders;

        if (UserIsSelectingDataPipeCells(newPath, folders))
        {
          return;
        }

        _dataSelectionActive = true;

        _treeNavigator.ExpandTree(_pathItems);

        _dataSelectionActive = false;
      }
      else
      {
        SelectedPointer = null;

        _dataSelectionActive = true;
        ClearSelection(_TreeView);
        _dataSelectionActive = false;
      }
    }

    /// <summary>
    /// Returns true only when the path has a '!' and a data pipe fragment, has at least three path
    /// items, and the second-to-last item's full path matches the tree's selected item text
    /// regardless of case. In that case the cell pick belongs to the sheet already shown.
    /// </summary>
    private bool UserIsSelectingDataPipeCells(string newPath, IList folders)
    {
      if(String.IsNullOrEmpty(newPath) == true)
      {
        return false;
      }

      if(folders == null)
      {
        return false;
      }

      if(folders.Count < 3)
      {
        return false;
      }

      bool ok = newPath.Contains("!");

      if(ok == true)
      {
        ok = (newPath.Contains(GlobalDataPipe) || newPath.Contains(LocalDataPipe));

        if (ok)
        {
          String selecteds = null;

          if (_treeNavigator != null && _treeNavigator.TreeView != null && _treeNavigator.TreeView.SelectedItem != null)
            selecteds = _treeNavigator.TreeView.SelectedItem.ToString();

          Daltemex.Data.BackboneData data = null;

          if (folders.Count > 2)
            data = folders[folders.Count - 2] as Daltemex.Data.BackboneData;

          if (data != null)
          {
            String path = null;

            if (data.Pointer != null)
              path = data.Pointer.FullPath;

            if (!String.IsNullOrEmpty(selecteds) && !String.IsNullOrEmpty(path))
              return string.Compare(path, selecteds, StringComparison.OrdinalIgnoreCase) == 0;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Recursive, but it reaches only containers that have been generated. Items under nodes that
    /// were never expanded are skipped.
    /// </summary>
    private static void ClearSelection(ItemsControl itemsControl)
    {
      foreach (object item in itemsControl.Items)
      {
        TreeViewItem treeViewItem = itemsControl.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
        if (treeViewItem != null)
        {
          treeViewItem.IsSelected = false;
          ClearSelection(treeViewItem);
        }
      }
    }

    /// <summary>
    /// Needs a path longer than the root alone. The leaf is passed to SelectContent only when it is
    /// not the tree's selected item, so a leaf that is itself a selected tree node causes no
    /// further work.
    /// </summary>
    private void TryToSelectItem()
    {
      if (_pathItems == null)
      {
        return;
      }

      int count = _pathItems.Count;

      if (count > 1)
      {
        var leafNode = _pathItems[count - 1];

        var treeSelItem = _TreeView.SelectedItem;

        if (treeSelItem != leafNode)
        {
          SelectContent(leafNode);
        }
      }
    }

    private void MetaDataListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      ListView metaView = sender as ListView;
      if (metaView != null)
      {
        // An index of -1 means the list was cleared, and the current pointer is kept.
        if (metaView.SelectedIndex != -1)
        {
          KeyValuePair<string, MetaDataField> field = (KeyValuePair<string, MetaDataField>)metaView.SelectedItem;
          SelectedPointer = field.Value.Pointer;
        }
      }
    }

    private void TreeViewItemExpanded(object sender, RoutedEventArgs e)
    {
      TreeViewItem item = sender as TreeViewItem;

      if(item != null)
      {
        BackboneDataFolder folder = item.DataContext as BackboneDataFolder;
      }
    }

    /// <summary>
    /// Uses the same order as SetSelectedFromTreeView: a folder first, then plain data.
    /// </summary>
    private void ListBoxItem_DoubleClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      ListBoxItem item = sender as ListBoxItem;

      if(item != null)
      {
        BackboneDataFolder folder = item.DataContext as BackboneDataFolder;

        if(folder != null)
        {
          SelectedPointer = folder.Pointer;
        }
        else
        {
          BackboneData data = item.DataContext as BackboneData;

          if(data != null)
          {
            SelectedPointer = data.Pointer;
          }
        }
      }
    }

    #region offsetting

    /// <summary>
    /// Appends letters in the fixed order S, C, R. For example, sheet and row checked give "SR",
    /// and nothing checked gives an empty string. OffsetSettingsChanged is then raised.
    /// </summary>
    private void OffsetOptionsChanged(object sender, RoutedEventArgs e)
    {
      var vm = _offsetsExpander.DataContext as DataPipeOffsetExpanderViewModel;

      if (vm == null)
      {
        return;
      }

      string offsetSettings = string.Empty;

      if (vm.SheetOffsetIsChecked)
      {
        offsetSettings += "S";
      }

      if (vm.ColumnOffsetIsChecked)
      {
        offsetSettings += "C";
      }

      if (vm.RowOffsetIsChecked)
      {
        offsetSettings += "R";
      }

      OffsetSettings = offsetSettings;

      OnOffsetOptionsChanged();
    }

    private void OnOffsetOptionsChanged()
    {
      EventHandler handler = _offsetSettingsChanged;

      if (handler != null)
      {
        handler(this, EventArgs.Empty);
      }
    }

    #endregion
  }
}
