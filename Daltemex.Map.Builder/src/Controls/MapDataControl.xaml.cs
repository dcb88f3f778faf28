/*
 * Wraps a StandardGridControl of map points and keeps its selection in step with an
 * INotifyCollectionChanged collection taken from Tag. Changes to that collection are mirrored into
 * the grid. Selection changes made by the user in the grid are passed on through SelectionChanged.
 * _SuspendNotifications marks changes made by code, so they are not sent back to the owner. The
 * grid reference is set only when the grid has loaded; until then, selecting, syncing and copying
 * do nothing.
 */
namespace Daltemex.MapBuilder.Controls
{
    using System.Collections;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Daltemex.Controls.Commands;
    using Properties = MapBuilder.Properties;

    /// <summary>
    /// Wrapper control for a StandardGrid presenting map points
    /// </summary>
    public partial class MapDataControl : UserControl
    {
        #region Fields
        private Daltemex.Controls.StandardGrid.StandardGridControl _MapDataGridControl; 
        /// <summary>
        /// While this is true, grid selection changes are taken as made by code and are not raised
        /// through SelectionChanged.
        /// </summary>
        private bool _SuspendNotifications = false;
        private DelegateCommand<object> _CopyDataCommand;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MapDataControl"/> class.
        /// </summary>
        public MapDataControl()
        {
            // The execute delegate ignores its parameter and calls the routed-event overload with
            // nulls. CanExecute needs a loaded grid with at least one selected item.
            _CopyDataCommand = new DelegateCommand<object>(s => OnExecutedCopyGridData(null, null), s => OnCanExecuteCopyGridData());
            InitializeComponent();
            // Clearing FocusVisualStyle removes the keyboard focus rectangle from this control.
            FocusVisualStyle = null;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Select the item in the grid.
        /// </summary>
        /// <param name="p">Point to be selected</param>
        public void Select(object p)
        {
            if (_MapDataGridControl != null)
            {
                // The flag stops this change from being echoed back to the owner as a user
                // SelectionChanged. Afterward the copy command's enabled state is refreshed.
                _SuspendNotifications = true;
                _MapDataGridControl.SelectedItems.Add(p);
                _SuspendNotifications = false;
            }
            InvalidateCommands();
        }
        /// <summary>
        /// Unselect the item in the grid.
        /// </summary>
        /// <param name="p">Point to Unselected</param>
        public void Unselect(object p)
        {
            if (_MapDataGridControl != null)
            {
                _SuspendNotifications = true;
                _MapDataGridControl.SelectedItems.Remove(p);
                _SuspendNotifications = false;
            }
            InvalidateCommands();
        }
        #endregion

        #region Events
        /// <summary>
        /// This private delegate backs the public event through explicit add and remove accessors.
        /// </summary>
        private event System.EventHandler<SelectionChangedEventArgs> _SelectionChanged;
        /// <summary>
        /// Selection has changed in this control and should be up
        /// rippled to the owner.
        /// </summary>
        public event System.EventHandler<SelectionChangedEventArgs> SelectionChanged
        {
            add { _SelectionChanged += value; }
            remove { _SelectionChanged -= value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Makes menu items bound to the copy command check CanExecute again after the selection
        /// changes.
        /// </summary>
        void InvalidateCommands()
        {
            if (_CopyDataCommand != null)
                _CopyDataCommand.RaiseCanExecuteChanged();
        }

        void IntializeCommandBindings(UIElement element)
        {
            // Builds a context menu with a single Copy item bound to _CopyDataCommand. It is
            // attached only once the grid exists.
            var contextMenu = new ContextMenu();

            var copyMenuItem = new MenuItem();
            {
                copyMenuItem.Header = Properties.Resources.CopyData;
                copyMenuItem.Command = _CopyDataCommand;

                contextMenu.Items.Add(copyMenuItem);
            }

            if (_MapDataGridControl != null)
                _MapDataGridControl.ContextMenu = contextMenu;
        }
        bool OnCanExecuteCopyGridData()
        {
            if (_MapDataGridControl == null || _MapDataGridControl.SelectedItems.Count == 0)
                return false;

            return true;
        }
        void OnCanExecuteCopyGridData(object sender, CanExecuteRoutedEventArgs e)
        {
            // The routed-command form returns the same result as the parameterless check.
            e.CanExecute = OnCanExecuteCopyGridData();
        }

        void OnExecutedCopyGridData(object sender, ExecutedRoutedEventArgs e)
        {
            if (_MapDataGridControl != null)
            {
                // Any exception from the clipboard copy is caught and dropped, so the menu action
                // never throws to the caller.
                try
                {
                    _MapDataGridControl.CopySelectionToClipboard();
                }
                catch (System.Exception)
                {
                }
            }
        }

        void EnsureCurrentSelectionSource()
        {
            if (_SelectionSource != null)
            {
                // Detaching from the old collection first prevents a second subscription and stops
                // updates from a collection that is no longer current.
                _SelectionSource.CollectionChanged -= new NotifyCollectionChangedEventHandler(_SelectionSource_CollectionChanged);
            }

            // If Tag is not an INotifyCollectionChanged, the source becomes null and syncing stops
            // until Tag changes.
            _SelectionSource = Tag as INotifyCollectionChanged;

            if (_SelectionSource != null)
            {
                _SelectionSource.CollectionChanged += new NotifyCollectionChangedEventHandler(_SelectionSource_CollectionChanged);
            }

        }
        private INotifyCollectionChanged _SelectionSource;

        private void _MapDataGrid_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            EnsureCurrentSelectionSource();
        }

        private void _MapDataGrid_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            EnsureCurrentSelectionSource();
        }

        private void _SelectionSource_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            InvalidateCommands();

            // While the control is hidden, changes are skipped; the resync that runs when it
            // becomes visible brings the grid up to date.
            if (_MapDataGridControl == null || !IsVisible)
                return;

            _SuspendNotifications = true;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        foreach (var item in e.NewItems)
                        {
                            _MapDataGridControl.SelectedItems.Add(item);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    {
                        foreach (var item in e.OldItems)
                        {
                            _MapDataGridControl.SelectedItems.Remove(item);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    {
                        _MapDataGridControl.SelectedItems.Clear();
                    }
                    break;

                // Replace and Move actions are not mirrored.
                default:
                    break;
            }

            _SuspendNotifications = false;

            // After any change, the first selected item is scrolled into view.
            if (_MapDataGridControl.SelectedItems.Count > 0)
                _MapDataGridControl.InternalDataGrid.ScrollIntoView(_MapDataGridControl.SelectedItems[0]);
        }

        private void _MapDataGrid_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible triggers a resync, which catches up on changes skipped
            // while hidden.
            if ((bool)e.NewValue)
                DoSilentSelectionSync();
        }

        private void _MapDataGridControl_GridLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The grid reference is captured here. After it is set, the menu is built, the grid's
            // selection is set from the source, and the command state is refreshed.
            _MapDataGridControl = sender as Daltemex.Controls.StandardGrid.StandardGridControl;
            IntializeCommandBindings(null);
            DoSilentSelectionSync();
            InvalidateCommands();
        }

        private void _MapDataGridControl_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = sender as Daltemex.Controls.StandardGrid.StandardGridControl;
            if (control != null)
            {
                _SuspendNotifications = true;
                // The grid is rebound to the new DataContext as a list, which is null if the
                // context is not an IList. The old selection is cleared without notifying the
                // owner, then the Tag source is reattached and the selection is resynced.
                control.Binding = control.DataContext as IList;
                control.SelectedItems.Clear();
                _SuspendNotifications = false;

                EnsureCurrentSelectionSource();
                DoSilentSelectionSync();
            }
            InvalidateCommands();
        }

        private void _MapDataGridControl_Sorting(object sender, DataGridSortingEventArgs e)
        {
            var grid = sender as Daltemex.Controls.StandardGrid.StandardGridControl;
            if (grid == null && grid.View == null)
                return;

            var view = CollectionViewSource.GetDefaultView(grid.View) as ListCollectionView;
            if( view == null )
                return;

            // Only a sortable PID column uses MapPointIDComparer. An Ascending column becomes
            // Descending; a column that is Descending or unsorted becomes Ascending, so the first
            // click sorts ascending. Handled stops the default sort.
            if (e.Column != null && e.Column.CanUserSort && e.Column.SortMemberPath == "PID")
            {
                var sd = e.Column.SortDirection;
                if (sd == ListSortDirection.Ascending)
                {
                    view.CustomSort = new MapPointIDComparer(ListSortDirection.Descending);
                    e.Column.SortDirection = ListSortDirection.Descending;
                }
                else
                {
                    view.CustomSort = new MapPointIDComparer(ListSortDirection.Ascending);
                    e.Column.SortDirection = ListSortDirection.Ascending;
                }
                e.Handled = true;
            }
            else
            {
                // Other columns clear CustomSort so the view's default sorting applies.
                view.CustomSort = null;
            }
        }

        void _MapDataGridControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only changes made by the user while the control is visible go to the owner, but the
            // command state is refreshed every time.
            if (!_SuspendNotifications && IsVisible)
                OnSelectionChanged(e);

            InvalidateCommands();
        }

        /// <summary>
        /// Executes the Properties command for the current selection.
        /// </summary>
        void _MapDataGridControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The IInputElement cast selects the Execute overload that takes a null target.
            MapBuilderCommands.Properties.Execute(null, (IInputElement)null);
        }

        private void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Copying the delegate to a local keeps a handler removed at the same moment from
            // causing a null call.
            var handler = _SelectionChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// A full resync: the grid selection is cleared and then rebuilt from each item in the
        /// source, with notifications suspended so the owner sees none of these changes.
        /// </summary>
        void DoSilentSelectionSync()
        {
            if (_MapDataGridControl != null && _SelectionSource != null)
            {
                _SuspendNotifications = true;

                _MapDataGridControl.SelectedItems.Clear();
                foreach (var item in _SelectionSource as IEnumerable)
                {
                    _MapDataGridControl.SelectedItems.Add(item);
                }
                if (_MapDataGridControl.SelectedItems.Count > 0)
                    _MapDataGridControl.InternalDataGrid.ScrollIntoView(_MapDataGridControl.SelectedItems[0]);

                _SuspendNotifications = false;
            }
        }
        #endregion
    }
}
