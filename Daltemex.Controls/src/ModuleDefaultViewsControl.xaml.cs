/*
 * Keeps the selection in the default-views grid and in a ModuleDefaultViewsModel in step in both
 * directions. When the data context changes, the control detaches from the old model, binds the
 * grid to the new model's item list and listens for its property changes. Selection changes in the
 * grid are copied into the model's SelectedItem and SelectedItems. When the model raises
 * "SelectedItems", the grid's selection is rebuilt from the model's list, and
 * _UpdateSelectionFromModel stops that rebuild from writing back into the model.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Controls
{
    /// <summary>
    /// View for managing the default module views.
    /// </summary>
    public partial class ModuleDefaultViewsControl : UserControl
    {
        private ModuleDefaultViewsModel _Model;

        /// <summary>
        /// True only while the grid selection is being rebuilt from the model, so the grid's own
        /// selection events during that time are ignored.
        /// </summary>
        private bool _UpdateSelectionFromModel;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ModuleDefaultViewsControl()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(DefaultModuleViewsControl_Loaded);

            _DefaultViewItemsGrid.GridSelectionChanged += new SelectionChangedEventHandler(_DefaultViewItemsGrid_GridSelectionChanged);
        }

        /// <summary>
        /// Grid selection changed.
        /// </summary>
        /// <param name="sender">The grid.</param>
        /// <param name="e">Event parameters.</param>
        private void _DefaultViewItemsGrid_GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_Model != null &&
                _UpdateSelectionFromModel == false)
            {
                _Model.SelectedItem = _DefaultViewItemsGrid.SelectedItem as ModuleDefaultViewItem;
                // A new list is built on each change because the model's SelectedItems setter
                // compares references and only then refreshes the move and remove commands'
                // can-execute state.
                _Model.SelectedItems = _DefaultViewItemsGrid.SelectedItems.Cast<ModuleDefaultViewItem>().ToList();
            }
        }

        /// <summary>
        /// Handles data context changed event.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event parameters.</param>
        private void _DefaultViewItemsGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_Model != null)
            {
                // Unsubscribe from the previous model so its selection changes no longer drive
                // this grid.
                _Model.PropertyChanged -= new PropertyChangedEventHandler(_Model_PropertyChanged);
            }

            _Model = this.DataContext as ModuleDefaultViewsModel;
            if (_Model != null)
            {
                _DefaultViewItemsGrid.Binding = _Model.ItemList;
                _Model.PropertyChanged += new PropertyChangedEventHandler(_Model_PropertyChanged);
            }
            else
            {
                // Without a model, the grid is unbound and shows no items.
                _DefaultViewItemsGrid.Binding = null;
            }
        }

        /// <summary>
        /// Control loaded event.
        /// </summary>
        /// <param name="sender">The control.</param>
        /// <param name="e">Event arguments.</param>
        private void DefaultModuleViewsControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Sorting by Rank makes the displayed order follow the ranks that the model's move,
            // add and remove methods maintain.
            _DefaultViewItemsGrid.SortDescriptions.Add(new SortDescription("Rank", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Model property changed event.
        /// </summary>
        /// <param name="sender">The model.</param>
        /// <param name="e">Event arguments.</param>
        private void _Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedItems" &&
                _Model != null)
            {
                // Set before Clear and Add, which raise grid selection events that would otherwise
                // push a partial selection back into the model.
                _UpdateSelectionFromModel = true;

                _DefaultViewItemsGrid.SelectedItems.Clear();

                // A null list leaves the grid with nothing selected.
                if (_Model.SelectedItems != null)
                {
                    foreach (ModuleDefaultViewItem item in _Model.SelectedItems)
                    {
                        _DefaultViewItemsGrid.SelectedItems.Add(item);
                    }

                    _DefaultViewItemsGrid.Focus(0, 0);
                }

                _UpdateSelectionFromModel = false;
            }
        }
    }
}
