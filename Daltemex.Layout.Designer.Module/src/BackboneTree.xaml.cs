/*
 * User control that browses a BackboneConnection as a folder tree beside a list of the selected
 * folder's items, and exposes the chosen item's pointer. Setting Connection roots the tree at the
 * connection's Root folder, or clears the tree on null. Expanding a folder refreshes it and each
 * direct child. Selecting a folder refills the list with its items and clears any current pointer,
 * and selecting a list item sets the pointer. ItemPointerChanged fires when the pointer is cleared
 * by a folder selection or set from the list, but not when ItemPointer is assigned directly.
 */
namespace Daltemex.Presentation.Design
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using Daltemex.Data;

    /// <summary>
    /// Backbone Tree User Control
    /// </summary>
    public partial class BackboneTree : UserControl
    {
        #region Private Members

        private BackboneConnection _Connection;
        private BackboneDataPointer _ItemPointer;

        #endregion

        #region ItemPointer Changed Event

        public event EventHandler ItemPointerChanged;

        #endregion

        #region Construction

        /// <summary>
        /// Default constructor
        /// </summary>
        public BackboneTree()
        {
            InitializeComponent();
        }

        #endregion

        #region Private Methods

        private void BackboneItemExpanded(object sender, RoutedEventArgs e)
        {
            var treeViewItem = sender as TreeViewItem;

            // The data context is cast with as and used unchecked, so this handler expects every
            // tree item to hold a BackboneDataFolder.
            var dataFolder = treeViewItem.DataContext as BackboneDataFolder;

            dataFolder.Refresh();

            // Each direct child is refreshed too, but only one level deep; grandchildren wait
            // until their own parent is expanded.
            foreach (BackboneDataFolder data in dataFolder.Children)
            {
                data.Refresh();
            }
            
            // Marking the event handled stops it bubbling to ancestor tree items, which would
            // otherwise handle the same event for themselves.
            e.Handled = true;
        }

        private void BackboneItemSelected(object sender, RoutedEventArgs e)
        {
            var treeViewItem = sender as TreeViewItem;

            var dataFolder = treeViewItem.DataContext as BackboneDataFolder;

            // The pointer is cleared and the event is raised only if a pointer was set, so
            // selecting folders with no item chosen raises nothing.
            if (this._ItemPointer != null)
            {
                this._ItemPointer = null;

                if (this.ItemPointerChanged != null)
                {
                    this.ItemPointerChanged(this, EventArgs.Empty);
                }
            }

            this.BackboneList.Items.Clear();

            foreach (BackboneDataItem data in dataFolder.Items)
            {
                var listViewItem = new ListViewItem();
                listViewItem.Content = data;
                this.BackboneList.Items.Add(listViewItem);
            }

            e.Handled = true;
        }

		private void BackboneList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectedIndex is -1 when nothing is selected, for example after a folder selection
			// clears the list. In that case the pointer is left as it is.
			if (this.BackboneList.SelectedIndex >= 0)
			{
                var listViewItem = this.BackboneList.Items[this.BackboneList.SelectedIndex] as ListViewItem;
                var dataItem = listViewItem.Content as BackboneDataItem;
                
                this._ItemPointer = dataItem.Pointer;

                if (this.ItemPointerChanged != null)
                {
                    this.ItemPointerChanged(this, EventArgs.Empty);
                }
            }

            e.Handled = true;
		}

        #endregion

        #region Public Properties

        public BackboneDataPointer ItemPointer 
        {
            get
            {
                return this._ItemPointer;
            }
            set
            {
                // Assigning through this setter only stores the value and does not raise
                // ItemPointerChanged.
                if (this._ItemPointer != value)
                {
                    this._ItemPointer = value;
                }
            }
        }

        public BackboneConnection Connection
        {
            get
            {
                return this._Connection;
            }
            set
            {
                if (this._Connection != value)
                {
                    this._Connection = value;

                    if (this._Connection == null)
                    {
                        this.BackboneTreeView.ItemsSource = null;
                    }
                    else
                    {
                        // The tree's source is a one-element array holding the root folder, so the
                        // root appears as the single top-level node.
                        this.BackboneTreeView.ItemsSource = new BackboneDataFolder[] { this._Connection.Root };
                    }
                }
            }
        }

        #endregion // Public Properties
    }
}
