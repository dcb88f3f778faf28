/*
 * Shows a list box of sync services beside a permission grid and keeps the grid bound to
 * permission rows for the current list selection. Whenever the grid loads or the list selection
 * changes, UpdatateStandardGridBindingProp binds the grid in one of three ways. If more than one
 * item is selected, it shows a "not available" placeholder row. If nothing is selected, it shows a
 * "no item selected" placeholder row. If exactly one item is selected, it shows that item's
 * converted permissions and asks the model's connection for all of its permissions. The control
 * also copies selected rows to the clipboard as tab-separated text, and relabels grid columns when
 * the UI culture changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Daltemex.Controls.StandardGrid;
using System.Text;
using System.Windows.Input;
using Daltemex.Controls;
using System.Reactive.Linq;
using Infralution.Localization.Wpf;
using System.Collections.Generic;
using System.Reflection;
using Daltemex.Data.Object;

namespace Daltemex.Permission.Manager
{
  /// <summary>
  /// Each getter calls PermissionCommon.GetStringFromEnum on every read and caches nothing.
  /// </summary>
  public class PermissionValueText
  {
    public string Allowed {
      get {
        return PermissionCommon.GetStringFromEnum<PermissionValueEnum>(PermissionValueEnum.Allowed);
      }
    }

    public string Disallowed {
      get {
        return PermissionCommon.GetStringFromEnum<PermissionValueEnum>(PermissionValueEnum.Disallowed);
      }
    }

    public string MultipleValuesSelected {
      get {
        return PermissionCommon.GetStringFromEnum<PermissionValueEnum>( PermissionValueEnum.MultipleValuesSelected );
      }
    }
  }

  /// <summary>
  /// Interaction logic for PermissionPanelSyncServices.xaml
  /// </summary>
  public partial class PermissionPanelSyncServices : UserControl
  {
    /// <summary>
    /// Used only in the single-selection case of UpdatateStandardGridBindingProp to turn the
    /// selected application into a DataItemPermissions.
    /// </summary>
    GetPermissionsConverter permConverter;

    /// <summary>
    /// Assigned from DataContext in the DataContextChanged handler, so it is null until the
    /// DataContext is a SyncManagerServicePermissionsDataModel; it is used only to send the
    /// permission request.
    /// </summary>
    private SyncManagerServicePermissionsDataModel _Model;

    /// <value><c>true</c> if this instance is grid selection active; otherwise, <c>false</c>.</value>
    public bool IsGridSelectionActive
    {
      get
      {
        if ( _StandardGrid != null && _StandardGrid.SelectedItems.Count > 0 )
          return true;
        return false;
      }
    }

    /// <summary>
    /// Returns null rather than an empty list when nothing is selected or the list box is not yet
    /// created, so callers must check for null.
    /// </summary>
    public System.Collections.IList SelectedAppFolders
    {
      get
      {
        if ( _ListBoxSyncServices != null && _ListBoxSyncServices.SelectedItems.Count > 0 )
          return _ListBoxSyncServices.SelectedItems;
        return null;
      }
    }

    public System.Collections.IList SelectedGridItems
    {
      get
      {
        if ( _StandardGrid != null && _StandardGrid.SelectedItems.Count > 0 )
          return _StandardGrid.SelectedItems;
        return null;
      }
    }

    /// <summary>
    /// Set only in the grid's Loaded handler; until then IsGridSelectionActive is false,
    /// SelectedGridItems is null and rebinding is skipped.
    /// </summary>
    StandardGridControl _StandardGrid;

    /// <summary>
    /// Each placeholder row is one instance reused on every rebind, and each rebind sets its Read,
    /// ViewPermission and ChangeMetadata back to false.
    /// </summary>
    private IdentityAccessHolder IDHNotAvailable = new IdentityAccessHolder( PermissionManager.PlaceHolderNotAvailable );
    private IdentityAccessHolder IDHNotSelected = new IdentityAccessHolder( PermissionManager.PlaceHolderNoItemSelected );

    public PermissionPanelSyncServices()
    {
      permConverter = new GetPermissionsConverter();
      InitializeComponent();
      CultureManager.UICultureChanged += new System.EventHandler( CultureManager_UICultureChanged );
    }

    /// <summary>
    /// Writes a header line of visible column headers, then one line per selected grid item, all
    /// tab-separated and in the same sorted column order so cells line up with headers. The first
    /// visible column always gets item.Name; the others get GetColumnData looked up by invariant
    /// header. For example, visible columns Name, Read, Write give "Name\tRead\tWrite", then
    /// "item1\tTrue\tFalse".
    /// </summary>
    public void CopySelectedItemsToCliboard()
    {
      SortableObservableCollection<DataGridColumn> colls = new SortableObservableCollection<DataGridColumn>( _StandardGrid.Columns ) ;
      IComparer<DataGridColumn> comparer = new SortDataGridColumnClass<DataGridColumn>();
      colls.Sort( comparer );

      StringBuilder sb = new StringBuilder();
      string header;
      foreach ( DataGridColumn column in colls )
      {
        if ( column.Visibility == Visibility.Visible )
        {
          header = column.Header.ToString();
          // Only the first header is written without a leading tab, so the line does not start
          // with a separator.
          if ( sb.Length == 0 )
          {
            sb.Append( header );
          }
          else
          {
            sb.Append( "\t" + header );
          }
        } 
      }

      sb.AppendLine();

      bool firstColumn;
      IdentityAccessHolder item;
      foreach ( var obj in SelectedGridItems )
      {
        firstColumn = true;
        item = obj as IdentityAccessHolder;
        foreach ( DataGridColumn column in colls )
        {
          if ( column.Visibility == Visibility.Visible )
          {
            // Computed for the first column as well, but that value is not written there because
            // item.Name takes its place.
            object data = GetColumnData( item, PermissionPanelModules.GetInvariantHeaderName( column ) );
            if ( firstColumn )
            {
              sb.Append( item.Name );
              firstColumn = false;
            }
            else
            {
              sb.Append( "\t" + data );
            }
          }
        }
        sb.AppendLine();
      }

      // Any exception from Clipboard.SetText is caught and ignored, so a failed copy gives the
      // user no message.
      try
      {
        Clipboard.SetText( sb.ToString() );
      }
      catch ( Exception )
      {
      }
    }

    /// <summary>
    /// A column is relabelled when its HeaderStringFormat equals an enum key's string; its Header
    /// then becomes the localized value, and the break stops at the first match. Columns with no
    /// matching key keep their current header.
    /// </summary>
    void CultureManager_UICultureChanged( object sender, EventArgs e )
    {
      var items = Infralution.Localization.Wpf.ResourceEnumConverter.GetValues( typeof( PermissionType ) );
      if ( items != null && _StandardGrid != null )
      {
        foreach ( DataGridColumn col in _StandardGrid.Columns )
        {
          foreach ( var item in items )
          {
            if ( item.Key.ToString().Equals( col.HeaderStringFormat ) )
            {
              col.Header = item.Value;
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Matches the culture-invariant header text, so this returns values only for these strings;
    /// any other header gives an empty string.
    /// </summary>
    private object GetColumnData( IdentityAccessHolder _item, string _column )
    {
      // Comparisons are exact and case-sensitive, so the header must match the invariant text
      // character for character. "None" is read without .Value, unlike the other flags.
      if ( _column.Equals( "Read" ) )
        return _item.Permission.Read.Value.ToString();
      else if ( _column.Equals( "Access" ) )
        return _item.Permission.AppAccess.Value.ToString();
      else if ( _column.Equals( "Manage Metadata" ) )
        return _item.Permission.ChangeMetadata.Value.ToString();
      else if ( _column.Equals( "Change Permissions" ) )
        return _item.Permission.ChangePermission.Value.ToString();
      else if ( _column.Equals( "Delete" ) )
        return _item.Permission.Delete.Value.ToString();
      else if ( _column.Equals( "None" ) )
        return _item.Permission.None.ToString();
      else if ( _column.Equals( "Player Access" ) )
        return _item.Permission.PlayerAccess.Value.ToString();
      else if ( _column.Equals( "View Permissions" ) )
        return _item.Permission.ViewPermission.Value.ToString();
      else if ( _column.Equals( "Write" ) )
        return _item.Permission.Write.Value.ToString();
      return String.Empty;
    }

    #region Events

    /// <summary>
    /// The grid becomes usable only here, so binding happens immediately instead of waiting for a
    /// list selection change.
    /// </summary>
    private void PermisionGridControl_GridLoaded( object sender, RoutedEventArgs e )
    {
      _StandardGrid = sender as StandardGridControl;
      UpdatateStandardGridBindingProp();
    }

    /// <summary>
    /// With no selection, the double-click is marked handled and the Properties command is not run.
    /// </summary>
    private void PermisionGridControl_GridMouseDoubleClick( object sender, MouseButtonEventArgs e )
    {
      var grid = sender as StandardGridControl;
      if ( grid.SelectedItems == null || grid.SelectedItems.Count == 0 )
      {
        e.Handled = true;
        return;
      }

      //fire the properties
      ModuleCommands.Properties.Execute( null, null );
    }

    /// <summary>
    /// The context menu is rebuilt on every right-button press instead of being created once.
    /// </summary>
    private void PermisionGridControl_GridPreviewMouseRightButtonDown( object sender, MouseButtonEventArgs e )
    {
      var gridControl = sender as StandardGridControl;
      gridControl.ContextMenu = PermissionCommon.CreateRightClickContentMenu();
    }

    /// <summary>
    /// Acts only when focus is on a grid cell or the grid itself. Modifiers must equal Control
    /// exactly, so Ctrl+Shift+C does not copy. Delete is marked handled, but Ctrl+C is not.
    /// </summary>
    private void PermisionGridControl_PreviewKeyDown( object sender, KeyEventArgs e )
    {
      if ( e.Key == Key.Delete || ( Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C ) )
      {
        if ( Keyboard.FocusedElement is DataGridCell ||
          Keyboard.FocusedElement is System.Windows.Controls.DataGrid )
        {
          if ( e.Key == Key.Delete )
          {
            ApplicationCommands.Delete.Execute( null, null );
            e.Handled = true;
          }

          if ( Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C )
          {
            ModuleCommands.Copy.Execute( null, sender as Control );
          }
        }
      }
    }

    #endregion    

    /// <summary>
    /// The three cases run one after another, so a later case replaces data set by an earlier one.
    /// If SelectedItem is not a MoxieApplication, case 2 applies even when several items are
    /// selected. If data is still null at the end, the grid keeps its previous binding.
    /// </summary>
    private void UpdatateStandardGridBindingProp()
    {
      if ( _StandardGrid == null )
        return;

      DataItemPermissions data = null;

      var newFolders = _ListBoxSyncServices.SelectedItem as MoxieApplication;
      var cnt = _ListBoxSyncServices.SelectedItems.Count;

      //1. multi-selection
      if ( cnt > 1 )
      {
        data = new DataItemPermissions();
        IDHNotAvailable.Permission.Read = false;
        IDHNotAvailable.Permission.ViewPermission = false;
        IDHNotAvailable.Permission.ChangeMetadata = false;
        data.PermissionList.Add( IDHNotAvailable );
      }

      //2. does not select any folder.
      if ( newFolders == null )
      {
        data = new DataItemPermissions();
        IDHNotSelected.Permission.Read = false;
        IDHNotSelected.Permission.ViewPermission = false;
        IDHNotSelected.Permission.ChangeMetadata = false;
        data.PermissionList.Add( IDHNotSelected );
      }

      //3. single- selected one folder.
      if ( newFolders != null && cnt == 1 )
      {
        data = permConverter.Convert( newFolders, typeof( DataItemPermissions ), null, null ) as DataItemPermissions;

        if ( _Model != null && _Model.Connection != null )
        {
          // The request is sent only when a model with a connection is present; without one, the
          // grid still shows the converted data.
          _Model.Connection.RequestAllPermissions( newFolders.Folder.Pointer , newFolders.Folder.Pointer.Guid );
        }
      }

      if ( data != null )
        _StandardGrid.Binding = data.PermissionList;

      return;
    }

    private void _ListBoxSyncServices_SelectionChanged( object sender, SelectionChangedEventArgs e )
    {
      UpdatateStandardGridBindingProp();
    }

    /// <summary>
    /// Any DataContext that is not a SyncManagerServicePermissionsDataModel sets _Model to null,
    /// which stops permission requests.
    /// </summary>
    private void _UserControlPermissionSyncServices_DataContextChanged( object sender, DependencyPropertyChangedEventArgs e )
    {
      PermissionPanelSyncServices thisControl = sender as PermissionPanelSyncServices;
      if ( thisControl != null )
      {
        _Model = thisControl.DataContext as SyncManagerServicePermissionsDataModel;
      }
    }
  }
}
