/*
 * A WPF control that lists sync tasks in a grid and shows the action history of the selected task
 * in a list beside it. Setting Model sets DataContext, and the grid's data-context handler binds
 * the grid to the model's task collection. Selection changes swap the history list's source and
 * subscribe to the chosen task's history, so the newest entry stays selected and scrolled into
 * view. A culture change relabels the grid columns by matching enum names to each column's
 * HeaderStringFormat, then resets DataContext to refresh the bindings. Clicking a column header
 * toggles the sort direction and applies the sort to the history list's default view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;



using Daltemex.Controls.ActionButtons;
using Daltemex.Controls.CustomControls;
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;
using Daltemex.Data.Forms;
using Daltemex.Preferences;
using Daltemex.Utilities;
using Daltemex.UI;
using Infralution.Localization.Wpf;
using Daltemex.Sync.Manager.Shared;
using System.Windows.Markup;

namespace Daltemex.SyncManager
{
    /// <summary>
    /// Interaction logic for SyncManagerView.xaml
    /// </summary>
    public partial class SyncManagerView : UserControl
    {
        #region Localization

        // must match Properties.Resources string named {ColumnsEnum name}ColumnHeaderText {string}
        [TypeConverter(typeof(LocalizedEnumConverter))]
        public enum ColumnsEnum
        {
            Status,
            TaskType,
            Name,
            Source,
            Target,
            LastAction,
            ItemsQueued,
        }

        // Must match ColumnsEnum
        public class LocalizedEnumConverter : ResourceEnumConverter
        {

            /// <summary>
            /// Passes the module's resource manager, so each ColumnsEnum value resolves to the
            /// resource text named after it.
            /// </summary>
            public LocalizedEnumConverter(Type type)
                : base(type, Daltemex.SyncManager.Properties.Resources.ResourceManager)
            {
            }
        }


        /// <summary>
        /// For each column, finds the enum entry whose name equals the column's HeaderStringFormat
        /// and copies its localized text into Header. For example, a column whose format is
        /// "Source" gets the localized Source text. Columns with no match keep their current
        /// header.
        /// </summary>
        private void CultureManager_UICultureChanged(object sender, EventArgs e)
        {

            List<KeyValuePair<Enum, string>> values =
                        ResourceEnumConverter.GetValues(typeof(ColumnsEnum));

            if (values != null && _StdGridControl != null)
            {
                foreach (var column in _StdGridControl.Columns)
                {
                    foreach (var col in values)
                    {
                        if (col.Key.ToString().Equals(column.HeaderStringFormat))
                        {
                            column.Header = col.Value;
                            break;
                        }
                    }
                }
            }

            // Going through null makes DataContext actually change even when Model is the same
            // object. That fires the data-context handler again and rebinds everything to the new
            // culture.
            DataContext = null;
            DataContext = Model;
        }


        #endregion

        /// <summary>
        /// The history collection currently subscribed to for change notifications. It stays null
        /// until a single task is selected.
        /// </summary>
        private ObservableCollection<string> _ActionHistory;
        private SyncServiceInstanceClientDataModel _Model;

        public SyncManagerView()
        {

            InitializeComponent();

            this.FocusVisualStyle = null; // Remove focus visual for controls in control

            // _ActionHistory is still null at this point, so the history list starts empty.
            ActionHistoryList.ItemsSource = _ActionHistory;

            // Set up localization
            CultureManager.UICultureChanged += CultureManager_UICultureChanged;

        }

        public SyncServiceInstanceClientDataModel Model
        {
            get
            {
                return _Model;
            }
            set
            {
                _Model = value;

                DataContext = Model;
            }
        }

        public List<SyncTaskItem> SelectedItems
        {
            get 
            {
                if (_StdGridControl != null)
                {
                    // Builds a new list on every access, so callers that read this property
                    // several times get separate copies. Cast throws if any selected item is not a
                    // SyncTaskItem.
                    return _StdGridControl.SelectedItems.Cast<SyncTaskItem>().ToList(); 
                }
                // Null means the grid does not exist yet, which is distinct from an empty
                // selection.
                return null;
            }
        }

        public void TrySelectItem(Guid id)
        {
            // TrySelectItem is used to select a new or edited item and is
            // expected to not force selects for every status update.

            if (Model == null)
            {
                return;
            }

            // Tasks with no DataStore are skipped. The first task whose pointer Guid equals id
            // wins.
            SyncTaskItem newItem = 
                Model.SyncTasks.Where(task => task.DataStore != null && 
                                      task.DataStore.Pointer.Guid == id)
                                      .Select(task => task)
                                      .FirstOrDefault();

            if (newItem != null && _StdGridControl.View != null)
            {
                // Moving the view's current item selects the task in the grid. If no task matches,
                // the selection is left as it was.
                _StdGridControl.View.MoveCurrentTo(newItem);
            }
        }

        #region Standard Grid
        private void BindDataToStandardGrid(SyncServiceInstanceClientDataModel model)
        {
            if (_StdGridControl != null && model != null)
            {
                _StdGridControl.Binding = model.SyncTasks;

            }
        }

        private void StdGridControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
			// Any other new context, including null, is ignored, so the grid keeps its previous
			// binding.
			if(e.NewValue is SyncServiceInstanceClientDataModel)
			{
                SyncServiceInstanceClientDataModel model = e.NewValue as SyncServiceInstanceClientDataModel;
                BindDataToStandardGrid(model);
            }
        }

        private void StdGridControl_GridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
           // With a null target, the command routes from the element that has keyboard focus and
           // is handled by whichever command binding it reaches.
           SyncManagerCommands.Properties.Execute(null, null);
        }

        private void _StdGridControl_GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectedItems == null || SelectedItems.Count == 0)
            {
                ActionHistoryList.ItemsSource = null;
            }
            else
            {
                if (SelectedItems.Count == 1)
                {
                    // Remove current event handler
                    if (_ActionHistory != null)
                    {
                        // Unsubscribes the previous task's history first, so its later changes
                        // cannot move the selection in the newly shown list.
                        _ActionHistory.CollectionChanged -= ActionHistory_CollectionChanged;
                    }
                    ActionHistoryList.ItemsSource = SelectedItems[0].ActionHistory;
                    _ActionHistory = SelectedItems[0].ActionHistory;
                    if (_ActionHistory != null)
                    {
                        _ActionHistory.CollectionChanged += ActionHistory_CollectionChanged;
                        // When data switches, need to show latest info
                        SelectMostRecentItem();
                    }
                }
                else if (SelectedItems.Count > 1) // more than one selected
                {
                    // With several tasks selected, the list shows a single localized message
                    // instead of any task's history.
                    var op = new List<string>();
                    op.Add(Daltemex.SyncManager.Properties.Resources.LocalLogNotAvailable);
                    ActionHistoryList.ItemsSource = op;
                }
            }
        }

        private void SelectMostRecentItem()
        {
            // Callers make sure _ActionHistory is non-null. The last entry is treated as the
            // newest, so with 3 entries index 2 is selected and scrolled into view.
            if (ActionHistoryList != null && _ActionHistory.Count > 0)
            {
                string latestItem = _ActionHistory[_ActionHistory.Count-1];
                ActionHistoryList.SelectedItem = latestItem;
                ActionHistoryList.ScrollIntoView(latestItem);
            }
        }

        /// <summary>
        /// Handle updates to collection by selecting most recent item.  IMPORTANT: This makes it important
        /// %not% to select a new collection in the grid because otherwise we would need to remove and add
        /// the event handler each time just for resyncing the collection.
        /// </summary>
        void ActionHistory_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SelectMostRecentItem();
        }

        #region Sorting

        /// <summary>
        /// Basic idea for this sorting comes from 
        /// http://www.codeproject.com/KB/WPF/DataGridHelper.aspx
        /// 
        /// Please review that help page for a better understanding 
        /// of the concepts and code behind this method as well as 
        /// Sort(string, ListSortDirection).
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked = null;
        private ListSortDirection _lastDirection = ListSortDirection.Ascending;

        /// <summary>
        /// Clicking the same header again flips the direction; clicking a different header always
        /// starts ascending and removes the arrow from the old one. Padding headers, the filler
        /// area past the last column, are ignored.
        /// </summary>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked =
              e.OriginalSource as GridViewColumnHeader;

            if (headerClicked != null &&
              headerClicked.Role != GridViewColumnHeaderRole.Padding)
            {
                ListSortDirection direction;
            
                if (headerClicked != _lastHeaderClicked)
                {
                    direction = ListSortDirection.Ascending;
                }
                else
                {
                    if (_lastDirection == ListSortDirection.Ascending)
                    {
                        direction = ListSortDirection.Descending;
                    }
                    else
                    {
                        direction = ListSortDirection.Ascending;
                    }
                }

                // The header's text is used as the sort property name. A header that is not a
                // string yields null here.
                string header = headerClicked.Column.Header as string;
                Sort(header, direction);

                if (direction == ListSortDirection.Ascending)
                {
                    headerClicked.Column.HeaderTemplate =
                      Resources["HeaderTemplateArrowUp"] as DataTemplate;

                }
                else
                {
                    headerClicked.Column.HeaderTemplate =
                      Resources["HeaderTemplateArrowDown"] as DataTemplate;

                }

                // Remove arrow from previously sorted header
                if (_lastHeaderClicked != null && _lastHeaderClicked != headerClicked)
                {
                    _lastHeaderClicked.Column.HeaderTemplate = null;
                }

                _lastHeaderClicked = headerClicked;
                _lastDirection = direction;
            }
        }

        private void Sort(string sortBy, ListSortDirection direction)
        {
			// Sort action history.
			ICollectionView actionDataView =
				CollectionViewSource.GetDefaultView(ActionHistoryList.ItemsSource);
			// There is no default view when the history list has no source, so nothing is sorted
			// then.
			if (actionDataView == null)
			{
				return;
			}

			// Clearing first leaves exactly one sort key, the column clicked most recently.
			actionDataView.SortDescriptions.Clear();
			SortDescription sortDescription = new SortDescription(sortBy, direction);
			actionDataView.SortDescriptions.Add(sortDescription);
			actionDataView.Refresh();

        }
        #endregion
        #endregion
    }
}
