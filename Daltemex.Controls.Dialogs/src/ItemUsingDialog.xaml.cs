/*
 * Shows, in a grid, what references an item, using an ItemReferenceViewModel that takes this
 * window as its owner. Construction builds three columns (type thumbnail, name and location),
 * binds ReferencedBy and then sets the data context. As ReferencedBy changes, the grid shows a
 * waiting or no-references message and the cursor returns to an arrow. A 100 ms timer batches
 * re-sorting, so a burst of arriving rows leads to one sort per interval. Column header clicks are
 * intercepted to toggle the sort direction and sort manually.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;

namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for ItemUsingDialog.xaml
    /// </summary>
    public partial class ItemUsingDialog : Window
    {
        private readonly object _sortTimerLock = new object();
        private ItemReferenceViewModel _viewModel;
        private DispatcherTimer _sortTimer;
        private DataGridColumn _referencedByTypeColumn;

        #region ctor
        public ItemUsingDialog(ItemReferenceViewModel viewModel)
        {
            _viewModel = viewModel;
            _viewModel.Owner = this;

            // InitializeComponent must run before BuildReferencedByGrid, which uses the
            // _referencedByGrid field that it creates.
            InitializeComponent();
            GridControlHelper.InitializeGridControlHelper();
            BuildReferencedByGrid(viewModel);
            this.DataContext = viewModel;
        }
        #endregion

        //Setting initial view data
        private void BuildReferencedByGrid(ItemReferenceViewModel viewModel)
        {
            SetupGridInitializingText(_referencedByGrid, Properties.Resources.ReferencedByInitialMessage);
            _referencedByTypeColumn = GridControlHelper.CreateColumn(ReferenceColumnsEnum.ThumbnailImagePath);

            // The thumbnail column starts marked as ascending before the first manual sort at the
            // end of this method.
            _referencedByTypeColumn.SortDirection = ListSortDirection.Ascending;
            _referencedByGrid.Columns.Add(_referencedByTypeColumn);

            DataGridColumn nameColumn = GridControlHelper.CreateColumn(ReferenceColumnsEnum.Name);
            nameColumn.Width = DataGridLength.Auto;
            _referencedByGrid.Columns.Add(nameColumn);

            _referencedByGrid.Columns.Add(GridControlHelper.CreateColumn(ReferenceColumnsEnum.Location));

            _referencedByGrid.BindData(viewModel.ReferencedBy);
            viewModel.ReferencedBy.CollectionChanged += ReferencedBy_CollectionChanged;
            _referencedByGrid.GridSorting += _referencedByGrid_GridSorting;
            GridControlHelper.DoManualSort(_referencedByGrid);
        }

        /// <summary>
        /// A count of 0 means the lookup has not returned yet, so the waiting message is shown.
        /// When the first row arrives the cursor is reset. A single row with an empty Locator
        /// counts as the no-references marker and switches the message. Every change schedules a
        /// sort, whatever the count.
        /// </summary>
        private void ReferencedBy_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_viewModel.ReferencedBy.Count == 0)
            {
                //Show that we are waiting for the lookup to come back in
                SetupGridInitializingText(_referencedByGrid, Properties.Resources.ReferencedByInitialMessage);
            }
            else if (_viewModel.ReferencedBy.Count == 1)
            {
                ReferenceLookupComplete();

                if (string.IsNullOrEmpty(_viewModel.ReferencedBy[0].Locator))
                {
                    SetupGridInitializingText(_referencedByGrid, Properties.Resources.ReferencedByNoReferencesMessage);
                }
            }
            SortTimerStart();
        }

        /// <summary>
        /// Replaces the grid's default sorting. A column with no direction or a descending one
        /// becomes ascending, and an ascending one becomes descending. The helper then sorts, and
        /// setting Handled stops the default sort.
        /// </summary>
        private void _referencedByGrid_GridSorting(object sender, DataGridSortingEventArgs e)
        {
            StandardGridControl grid = sender as StandardGridControl;

            if (e.Column.SortDirection == null || e.Column.SortDirection == ListSortDirection.Descending)
            {
                e.Column.SortDirection = ListSortDirection.Ascending;
            }
            else
            {
                e.Column.SortDirection = ListSortDirection.Descending;
            }

            GridControlHelper.DoManualSort(grid);
            e.Handled = true;
        }

        private void ReferenceLookupComplete()
        {
            this.Cursor = Cursors.Arrow;
        }

        //set grid initialize settings to set up initial text that shows in the middle of the grid
        //as opposed to having empty data in the grid
        private void SetupGridInitializingText(StandardGridControl grid, string msg)
        {
            grid.InitialTextModeHandling = StandardGridControl.InitialTextMode.DataCount;
            grid.InitializeText = msg;
        }

        /// <summary>
        /// Starts a one-shot delay only if none is pending, so changes arriving before it ticks
        /// share a single sort. The lock guards the check and the creation together.
        /// </summary>
        private void SortTimerStart()
        {
            lock (_sortTimerLock)
            {
                if (_sortTimer != null)
                {
                    return;
                }

                _sortTimer = new DispatcherTimer(DispatcherPriority.Normal);
                _sortTimer.Interval = TimeSpan.FromMilliseconds(100); //give the stream a chance to return rows quickly, sort more accurately
                _sortTimer.Tick += SortTimer_Tick;
                _sortTimer.Start();
            }
        }

        /// <summary>
        /// Stops and clears the timer before sorting, so the next collection change starts a fresh
        /// delay.
        /// </summary>
        private void SortTimer_Tick(object sender, EventArgs e)
        {
            SortTimerStop();
            GridControlHelper.DoManualSort(_referencedByGrid);
        }

        /// <summary>
        /// Detaches Tick and clears the field so that SortTimerStart can create a new timer.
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
    }
}
