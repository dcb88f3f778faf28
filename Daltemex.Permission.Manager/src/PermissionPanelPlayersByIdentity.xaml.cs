/*
 * Code-behind for a panel that pairs a list of identities with a grid of permission rows supplied
 * by a PlayersPermissionsDataModel. The grid control reference is captured when the grid loads or
 * its data context changes. The read-only properties expose the current identity and grid
 * selections to callers. Choosing an identity assigns it to every row of the model's permission
 * collection, and double-click and Delete in the grid are passed on as routed commands.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using Daltemex.Data;
using Daltemex.BackboneShared;
using Infralution.Localization.Wpf;
using System.Reactive.Concurrency;

namespace Daltemex.Permission.Manager
{
    /// <summary>
    /// Interaction logic for PermissionPanelPlayersByIdentity.xaml
    /// </summary>

    public partial class PermissionPanelPlayersByIdentity : UserControl
    {
        private Controls.StandardGrid.StandardGridControl _standardGrid;
        public ObservableCollection<BackboneDataFolder> PlayerList
        {
            get { return _PlayerList; }
        }

        ObservableCollection<BackboneDataFolder> _PlayerList = new ObservableCollection<BackboneDataFolder>();
        /// <summary>
        /// Connection and the two permission collections read straight through to the model given
        /// to the second constructor; the parameterless constructor leaves that model unset.
        /// </summary>
        public BackboneConnection Connection{get { return _PlayersPermissionModel.Connection; }}
        public ObservableCollection<DataItemPermissions> PlayersCachedPermissions { get { return _PlayersPermissionModel.PlayersCachedPermissions; } }
        public ObservableCollection<ItemPermissionByGroup> AllPlayersPermissions { get { return _PlayersPermissionModel.AllPlayersPermissions; } }
        public ListBox ListBoxIdentities { get { return _ListBoxIdentities; } }
        
        public Identity SelectedIdentity
        {
            get
            {
                if (_ListBoxIdentities != null)
                {
                  return  _ListBoxIdentities.SelectedItem as Identity;
                }
                else { return null; }
            }
        }
        /// <summary>
        /// True only when all three hold: the grid has been captured, it has at least one selected
        /// row, and an identity is selected in the list.
        /// </summary>
        public bool IsGridSelectionActive
        {
            get
            {
                if (_standardGrid != null && _standardGrid.SelectedItems.Count > 0 && SelectedIdentity != null)
                {
                    return true;
                }
                else { return false; }
            }
        }
        /// <summary>
        /// Returns null rather than an empty list when nothing is selected, so callers must check
        /// for null; otherwise it returns the list box's own SelectedItems collection.
        /// </summary>
        public IList SelectedPlayers
        {
            get
            {
                if (_ListBoxIdentities != null && _ListBoxIdentities.SelectedItems.Count > 0)
                {
                    return _ListBoxIdentities.SelectedItems;
                }
                else { return null; }
            }
        }
        /// <summary>
        /// Follows the same null-when-empty rule as SelectedPlayers, applied to the grid's selected
        /// rows.
        /// </summary>
        public IList SelectedGridItems
        {
            get
            {
                if (_standardGrid != null && _standardGrid.SelectedItems.Count > 0)
                {
                    return _standardGrid.SelectedItems;
                }
                else { return null; }
            }
        }

        GetPermissionsConverter permConverter;
        public PermissionPanelPlayersByIdentity()
        {
            permConverter = new GetPermissionsConverter();
            InitializeComponent();
        }


        PlayersPermissionsDataModel _PlayersPermissionModel;
        public PermissionPanelPlayersByIdentity(PlayersPermissionsDataModel model)
        {
            permConverter = new GetPermissionsConverter();
            _PlayersPermissionModel = model;
            InitializeComponent();
        }

        private void PermisionGridControl_GridLoaded(object sender, RoutedEventArgs e)
        {
            _standardGrid = sender as Controls.StandardGrid.StandardGridControl;
        }

        /// <summary>
        /// When the selection is cleared or the selected item is not an Identity, every row keeps
        /// the CurentId it was last given.
        /// </summary>
        private void _ListBoxIdentities_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var newIdentity = _ListBoxIdentities.SelectedItem as Identity;
            if (newIdentity != null)
            {
                foreach (  var item in _PlayersPermissionModel.AllPlayersPermissions)
                {
                    item.CurentId = newIdentity;
                }
            }
        }

        /// <summary>
        /// With no selected rows the double-click is marked handled and ignored; otherwise the
        /// Properties command runs with a null target, so WPF routes it from the element that has
        /// keyboard focus.
        /// </summary>
        private void PermisionGridControl_GridMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var standardGrid = sender as Controls.StandardGrid.StandardGridControl;
            if (standardGrid.SelectedItems == null || standardGrid.SelectedItems.Count == 0)
            {
                e.Handled = true;
                return;
            }
            ModuleCommands.Properties.Execute(null, null);
        }

        private void PermisionGridControl_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Delete is acted on only when focus is on a DataGridCell or the DataGrid itself, so a
            // Delete pressed inside a cell's editing TextBox is left to that editor.
            if (e.Key == Key.Delete)
            {
                if (Keyboard.FocusedElement is System.Windows.Controls.DataGridCell || Keyboard.FocusedElement is System.Windows.Controls.DataGrid)
                {
                    if (e.Key == System.Windows.Input.Key.Delete)
                    {
                        ApplicationCommands.Delete.Execute(null, null);
                        // Marking the key handled in the preview phase keeps it from reaching the
                        // DataGrid's own Delete handling.
                        e.Handled = true;
                    }
                }
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Each data context change recaptures the grid. Only an
        /// ObservableCollection&lt;ItemPermissionByGroup&gt; is pushed into its Binding property,
        /// and any other context leaves the previous binding in place.
        /// </summary>
        private void PermisionGridControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _standardGrid = sender as Controls.StandardGrid.StandardGridControl;
            if (_standardGrid.DataContext is ObservableCollection<ItemPermissionByGroup>)
            {
                _standardGrid.Binding = (_standardGrid.DataContext as ObservableCollection<ItemPermissionByGroup>);
            }
        }
    }
}
