/*
 * Shows a backbone tree and a permission grid for one connection. Selecting a tree node converts
 * it through GetPermissionsConverter into a DataItemPermissions, binds its PermissionList to the
 * grid and asks the connection for all permissions of the node's pointer. The grid is only known
 * once its GridLoaded event hands it over; until then the selection properties return false or
 * null and the selection and culture handlers skip it. Delete and Ctrl+C on a focused grid or cell
 * become ApplicationCommands.Delete and ModuleCommands.Copy, a double-click becomes
 * ModuleCommands.Properties, and CopySelectedItemsToCliboard writes the selected rows as
 * tab-separated text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infralution.Localization.Wpf;
using Daltemex.Controls;
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;

namespace Daltemex.Permission.Manager
{
  /// <summary>
  /// Interaction logic for PermissionPanelDataItems.xaml
  /// </summary>
  public partial class PermissionPanelDataItems : UserControl
  {
    #region Private Data Members

    /// <summary>
    /// Used here only to request permissions for the selected folder or item.
    /// </summary>
    private BackboneConnection _Connection;

    private StandardGridControl _StandardGrid;

    /// <summary>
    /// Guards the tree's Loaded handler, since WPF can raise Loaded more than once, so
    /// SelectedItemChanged is subscribed only once.
    /// </summary>
    private Boolean loaded = false;

    /// <summary>
    /// Called directly from code rather than from a binding, with null for parameter and culture.
    /// </summary>
    private GetPermissionsConverter permConverter;

    #endregion Private Data Members

    #region Public Data Members

    public bool IsGridSelectionActive {
      get {
          if (_StandardGrid != null && _StandardGrid.SelectedItems.Count > 0) {
            return true;
          }
        return false;
      }
    }

    public bool IsReadyForTransactions {
      get;
      private set;
    }

    /// <summary>
    /// Returns the grid's live SelectedItems, or null rather than an empty list when nothing is
    /// selected, so callers must check for null.
    /// </summary>
    public IList SelectedGridItems {
      get {
        if (_StandardGrid != null && _StandardGrid.SelectedItems.Count > 0) {
          return _StandardGrid.SelectedItems;
        }

        return null;
      }
    }

    // Using a DependencyProperty as the backing store for SelectedTreeViewItem.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty SelectedTreeViewItemProperty =
      DependencyProperty.Register("SelectedTreeViewItem", typeof(TreeViewItem), typeof(PermissionPanelDataItems),
                                  new FrameworkPropertyMetadata(null,
                                    new PropertyChangedCallback(OnSelectedTreeViewItemPropertyChanged)));


    
    /// <summary>
    /// Set from each tree selection change; its change callback does nothing.
    /// </summary>
    public TreeViewItem SelectedTreeViewItem {
      get { return (TreeViewItem)GetValue(SelectedTreeViewItemProperty); }
      set { SetValue(SelectedTreeViewItemProperty, value); }
    }

    #endregion Public Data Members

    #region Constructor(s)

    public PermissionPanelDataItems(BackboneConnection conn)
      : base() {
        // The converter is created before InitializeComponent.
        permConverter = new GetPermissionsConverter();

      InitializeComponent();

      _Connection = conn;
      // The tree starts disabled.
      _BackboneTree.IsEnabled = false;

      Infralution.Localization.Wpf.CultureManager.UICultureChanged += new EventHandler(CultureManager_UICultureChanged);

    }

    #endregion Constructor(s)

    #region Helper Functions

    private static void OnSelectedTreeViewItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
    }

    private void CultureManager_UICultureChanged(object sender, EventArgs e) {
      // Each column whose HeaderStringFormat equals a PermissionType member's name gets that
      // member's localized text as its header; the first match ends the inner loop, and unmatched
      // columns keep their header.
      List<KeyValuePair<Enum, String>> values = ResourceEnumConverter.GetValues(typeof(PermissionType));

      if (values != null && _StandardGrid != null) {
        foreach (DataGridColumn column in _StandardGrid.Columns) {
          foreach (KeyValuePair<Enum, String> kvp in values) {
            if (kvp.Key.ToString().Equals(column.HeaderStringFormat)) {
              column.Header = kvp.Value;
              break;
            }
          }
        }
      }
    }

    private void InternalTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
      // The grid is rebound only when the converter yields permissions; otherwise it keeps the
      // rows of the previously selected node.
      DataItemPermissions permObject = permConverter.Convert(_BackboneTree.InternalTree.SelectedItem,
        typeof(DataItemPermissions), null, null) as DataItemPermissions;

      // update the data grid manually
      if (_StandardGrid != null && permObject != null) {
        _StandardGrid.Binding = permObject.PermissionList;
        _StandardGrid.DataContext = permObject;
      }

      // Null when the event's original source is not a TreeViewItem.
      var item = e.OriginalSource as TreeViewItem;
      SelectedTreeViewItem = item;

      // if the selected treeview item is a folder, notify data request
      var selectedFolder = _BackboneTree.InternalTree.SelectedItem as BackboneDataFolder;
      // Folders are tested before data items; any other node type sends no permission request.
      if (selectedFolder != null) {
        _Connection.RequestAllPermissions(selectedFolder.Pointer, selectedFolder.Pointer.Guid);
      } else if (_BackboneTree.InternalTree.SelectedItem is BackboneDataItem) {
        // if the selected treeview item is an object, notify the permission hosts
        var selectedObject = _BackboneTree.InternalTree.SelectedItem as BackboneDataItem;
        _Connection.RequestAllPermissions(selectedObject.Pointer, selectedObject.Pointer.Guid);
      }
    }

    private void PermisionGridControl_GridLoaded(object sender, RoutedEventArgs e) {
      // Binds whatever the tree already has selected, so a selection made before the grid loaded
      // still shows.
      _StandardGrid = sender as StandardGridControl;

      DataItemPermissions permObject = permConverter.Convert(_BackboneTree.InternalTree.SelectedItem,
        typeof(DataItemPermissions), null, null) as DataItemPermissions;

      // update the data grid manually
      if (permObject != null) {
        _StandardGrid.Binding = permObject.PermissionList;
        _StandardGrid.DataContext = permObject;
      }
    }

    private void PermisionGridControl_GridMouseDoubleClick(object sender, MouseButtonEventArgs e) {
      var gridPanel = sender as StandardGridControl;

      // With no selection the click is marked handled and Properties is not raised.
      if (gridPanel.SelectedItems == null || gridPanel.SelectedItems.Count == 0) {
        e.Handled = true;
        return;
      }
      // With no target given, the routed command goes to the element that has keyboard focus.
      ModuleCommands.Properties.Execute(null, null);
    }

    private void PermisionGridControl_GridPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
      var gridPanel = sender as StandardGridControl;
      // A new context menu is built on every right-button press, before the grid handles the
      // click.
      gridPanel.ContextMenu = PermissionCommon.CreateRightClickContentMenu();
    }

    private void PermisionGridControl_PreviewKeyDown(object sender, KeyEventArgs e) {
      if (e.Key == Key.Delete || (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C)) {
        // Acts only when focus is on a DataGrid or one of its cells, so these keys in other
        // controls are left alone.
        if (((Keyboard.FocusedElement is DataGridCell) ||
           (Keyboard.FocusedElement is System.Windows.Controls.DataGrid))) {
          if (e.Key == Key.Delete) {
            ApplicationCommands.Delete.Execute(null, null);
            // Delete is marked handled; Ctrl+C is not, so that key keeps routing after Copy runs.
            e.Handled = true;
          }

          if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C) {
            ModuleCommands.Copy.Execute(null, sender as Control);
          }
        }
      }
    }
    #endregion Helper Functions

    private void _BackboneTree_Loaded(object sender, RoutedEventArgs e) {
      if (!loaded) {
        _BackboneTree.InternalTree.SelectedItemChanged += InternalTree_SelectedItemChanged;
        loaded = true;
      }
    }

    public void CopySelectedItemsToCliboard() {
      // Sorts a copy of the columns with SortDataGridColumnClass, so the text follows that order
      // rather than the grid's collection order; hidden columns add neither header nor cell.
      SortableObservableCollection<DataGridColumn> columns = new SortableObservableCollection<DataGridColumn>(this._StandardGrid.Columns);
      IComparer<DataGridColumn> compareRule = new SortDataGridColumnClass<DataGridColumn>();
      columns.Sort(compareRule);

      StringBuilder stringBuilder = new StringBuilder();

      // Build header information based on columns visible, the new order
      String colHeader;
      foreach (var column in columns) {
        if (column.Visibility == Visibility.Visible) {
          colHeader = column.Header.ToString();

          // Tabs go only between headers, so the line has no leading tab.
          if (stringBuilder.Length == 0) {
            stringBuilder.Append(colHeader);
          } else {
            stringBuilder.Append("\t" + colHeader);
          }
        }
      }

      stringBuilder.AppendLine();

      var items = this.SelectedGridItems;

      bool firstTime;
      IdentityAccessHolder itemHolder;
      // In each row the first visible column writes the holder's Name and later ones write
      // GetColumnData by invariant header; with three visible columns a row reads Name, tab,
      // second value, tab, third value.
      foreach (var item in items) {
        firstTime = true;

        itemHolder = item as IdentityAccessHolder;

        foreach (var column in columns) {
          if (column.Visibility == Visibility.Visible) {
            var data = GetColumnData(itemHolder, PermissionPanelModules.GetInvariantHeaderName(column));

            if (firstTime) {
              stringBuilder.Append(itemHolder.Name);
              firstTime = false;
            } else {
              stringBuilder.Append("\t" + data);
            }
          }
        }
        stringBuilder.AppendLine();
      }

      // Clipboard.SetText can throw when another process holds the clipboard; the exception is
      // swallowed and the clipboard is left unchanged.
      try {
        Clipboard.SetText(stringBuilder.ToString());
      } catch (Exception) {
      }
    }

    /// <summary>
    /// Looks up values by the culture-invariant header text, so any other header gives an empty
    /// string; "None" is converted directly, not through Value.
    /// </summary>
    private object GetColumnData(IdentityAccessHolder _item, String _column) {
      // Matching is exact and case-sensitive, so a header of "read" gives an empty string.
      if (_column.Equals("Read")) {
        return _item.Permission.Read.Value.ToString();
      } else if (_column.Equals("Access")) {
        return _item.Permission.AppAccess.Value.ToString();
      } else if (_column.Equals("Manage Metadata")) {
        return _item.Permission.ChangeMetadata.Value.ToString();
      } else if (_column.Equals("Change Permissions")) {
        return _item.Permission.ChangePermission.Value.ToString();
      } else if (_column.Equals("Delete")) {
        return _item.Permission.Delete.Value.ToString();
      } else if (_column.Equals("None")) {
        return _item.Permission.None.ToString();
      } else if (_column.Equals("Player Access")) {
        return _item.Permission.PlayerAccess.Value.ToString();
      } else if (_column.Equals("View Permissions")) {
        return _item.Permission.ViewPermission.Value.ToString();
      } else if (_column.Equals("Write")) {
        return _item.Permission.Write.Value.ToString();
      }

      return string.Empty;
    }
  }
}
