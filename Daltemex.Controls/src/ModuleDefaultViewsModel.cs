using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Daltemex.Controls.Commands;
using System.Diagnostics.CodeAnalysis;
using Daltemex.Controls.Views;
namespace Daltemex.Controls
{
    /// <summary>
    /// MVVM ViewModel for default module views.
    /// </summary>
    public class ModuleDefaultViewsModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Never null after the public constructor, which throws on a null provider; LoadViewModel
        /// reads from it without checking.
        /// </summary>
        private IModuleDefaultViewsSettingsProvider _DataProvider;                  // Pointer to data provider used to load/save default views settings.
        private DelegateCommand<object> _RemoveSelectedItemsCommand;               // Remove selected items command.
        private DelegateCommand<object> _MoveUpSelectedItemsCommand;               // Move up selected items command.
        private DelegateCommand<object> _MoveDownSelectedItemsCommand;             // Move down selected items command.
        private DelegateCommand<object> _CancelCommand;                             // Cancel command.
        private DelegateCommand<object> _SaveCommand;                               // Save command.
        private ObservableCollection<ModuleDefaultViewItem> _ItemList = new ObservableCollection<ModuleDefaultViewItem>(); // List of default view items.
        private ModuleDefaultViewItem _SelectedItem;                                // Selected default view item.
        private List<ModuleDefaultViewItem> _SelectedItems;                         // Selected Items.

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Private constructor to prevent creation of unused constructor.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "dataProvider", Justification = "Review unused parameter.")]
        private ModuleDefaultViewsModel()
        {
        }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dataProvider">Pointer to a data provider instance.</param>
        public ModuleDefaultViewsModel(IModuleDefaultViewsSettingsProvider dataProvider)
        {
            if (dataProvider == null)
            {
                throw new ArgumentNullException("dataProvider");
            }

            _DataProvider = dataProvider;

            SetupCommands();

            // Load default views settings.
            LoadViewModel();
        }

        /// <summary>
        /// Test constructor.
        /// </summary>
        /// <param name="itemList">Observable collection with default view items.</param>
        private ModuleDefaultViewsModel(ObservableCollection<ModuleDefaultViewItem> itemList)
        {
            if (itemList == null)
            {
                throw new ArgumentNullException("itemList");
            }

            _ItemList = itemList;

            SetupCommands();

            // Load default views settings.
            LoadViewModel();
        }

        /// <summary>
        /// Browse to select default views command.
        /// </summary>
        public ICommand BrowseToSelectDefaultViewsCommand
        {
            get;
            set;
        }
        
        /// <summary>
        /// Add new view command.
        /// </summary>
        public ICommand AddNewViewsCommand
        {
            get;
            set;
        }
        
        /// <summary>
        /// Remove selected items command.
        /// </summary>
        public ICommand RemoveSelectedItemsCommand
        {
            get
            {
                return _RemoveSelectedItemsCommand;
            }
        }
        
        /// <summary>
        /// Move up the selected items.
        /// </summary>
        public ICommand MoveUpSelectedItemsCommand
        {
            get
            {
                return _MoveUpSelectedItemsCommand;
            }
        }
        
        /// <summary>
        /// Move down the selected items.
        /// </summary>
        public ICommand MoveDownSelectedItemsCommand
        {
            get
            {
                return _MoveDownSelectedItemsCommand;
            }
        }
        
        /// <summary>
        /// Cancel changes and reload the viewmodel.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return _CancelCommand;
            }
        }

        /// <summary>
        /// Save command, used by Ok/Apply and Save/Apply button.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return _SaveCommand;
            }
        }
        
        /// <summary>
        /// Observable collection of default view items.
        /// </summary>
        public ObservableCollection<ModuleDefaultViewItem> ItemList
        {
            get
            {
                return _ItemList;
            }
        }

        /// <summary>
        /// Selected item.
        /// </summary>
        public ModuleDefaultViewItem SelectedItem
        {
            get
            {
                return _SelectedItem;
            }

            set
            {
                if (_SelectedItem != value)
                {
                    _SelectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// Selected items.
        /// </summary>
        public List<ModuleDefaultViewItem> SelectedItems
        {
            get
            {
                return _SelectedItems;
            }

            set
            {
                if (_SelectedItems != value)
                {
                    _SelectedItems = value;
                    RefreshCommands();
                }
            }
        }

        /// <summary>
        /// Get the first default view path.
        /// </summary>
        /// <returns>File path to be set as the default view path.</returns>
        public string GetFirstDefaultViewPath()
        {
            return GetFirstDefaultViewPathInternal();
        }

        /// <summary>
        /// Check if a specified path is a default path.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>True if the specified path is one of the default views.</returns>
        public bool IsADefaultPath(string path)
        {
            return IsADefaultPathInternal(path);
        }

        /// <summary>
        /// Save settings.
        /// </summary>
        public void Save()
        {
            if (ItemList != null &&
                _DataProvider != null)
            {
                // Paths are written in ascending Rank order, not collection order, so Rank alone
                // decides the saved sequence and must be kept in step with list moves.
                _DataProvider.SaveDefaultViewsSettings(ItemList.OrderBy(d => d.Rank).Select(d => d.ViewFullPath));
            }
        }

        /// <summary>
        /// Adds a new default view item.
        /// </summary>
        /// <param name="path">The full path of the item.</param>
        public void AddNewItem(string path)
        {
            AddNewItemInternal(path);
        }

        /// <summary>
        /// Adds a new default view item.
        /// </summary>
        /// <param name="item">The item to be added.</param>
        public void AddNewItem(ModuleDefaultViewItem item)
        {
            AddNewItemInternal(item);
        }

        /// <summary>
        /// Removes the selected items.
        /// </summary>
        public void RemoveSelectedItems()
        {
            if (SelectedItems != null)
            {
                // Iterates over a snapshot because RemoveItem changes SelectedItem and the list,
                // and the grid may replace SelectedItems while the loop runs.
                ModuleDefaultViewItem[] itemsCopy = SelectedItems.ToArray();

                foreach (ModuleDefaultViewItem item in itemsCopy)
                {
                    RemoveItem(item);
                }
            }
        }

        /// <summary>
        /// Removes an item from the list of default views.
        /// </summary>
        /// <param name="path">The path to the default view item.</param>
        public void RemoveItem(string path)
        {
            RemoveItemInternal(path);
        }

        /// <summary>
        /// Removes a default view item.
        /// </summary>
        /// <param name="item">The view item.</param>
        public void RemoveItem(ModuleDefaultViewItem item)
        {
            RemoveItemInternal(item);
        }

        /// <summary>
        /// Move up the selected items.
        /// </summary>
        public void MoveUpSelectedItems()
        {
            MoveUpSelectedItemsInternal();
        }

        /// <summary>
        /// Move down the selected items.
        /// </summary>
        public void MoveDownSelectedItems()
        {
            MoveDownSelectedItemsInternal();
        }

        /// <summary>
        /// Load view model (via data provider) and update internal collection.
        /// </summary>
        private void LoadViewModel()
        {
            // Both constructors call this, so the test constructor also reads _DataProvider, which
            // is still unset at that point.
            string text = _DataProvider.GetDefaultViewsSettings();
            if (_ItemList != null)
            {
                // Clears first so that Cancel, which reloads through here, throws away every
                // unsaved add, remove and move.
                _ItemList.Clear();

                // Load and parse settings.
                var itemCollection = ModuleDefaultViewsAdapter.GetCollection(text);
                foreach (ModuleDefaultViewItem textItem in itemCollection)
                {
                    _ItemList.Add(textItem);
                }
            }
        }

        /// <summary>
        /// Moves the selected items down in the list.
        /// </summary>
        private void MoveDownSelectedItemsInternal()
        {
            if (ItemList == null)
            {
                return;
            }

            IEnumerable<ModuleDefaultViewItem> selectedItems = null;

            if (SelectedItems != null)
            {
                selectedItems = SelectedItems.ToArray();
            }
            else
            {
                return;
            }

            // Get all items.
            List<ModuleDefaultViewItem> items = selectedItems.Where(item => ItemList.Contains(item)).OrderBy(s => s.Rank).ToList();

            // Reverse to ensure it will swap the boxes in the correct manner.
            items.Reverse();

            // Handles the lowest item first. With ranks 2 and 3 selected, 3 moves to 4 before 2
            // moves to 3; in the other order 2 would swap with 3 and 3 would be moved twice.
            foreach (ModuleDefaultViewItem item in items)
            {
                for (int i = ItemList.Count - 1; i >= 0; i--)
                {
                    ModuleDefaultViewItem dragItem = ItemList[i];

                    // The item already in the last slot stays put because the i + 1 bound fails.
                    if (dragItem.Equals(item) &&
                        i + 1 < ItemList.Count)
                    {
                        // Swaps ranks together with positions, so the grid's sort on Rank and the
                        // saved order stay the same as the list order.
                        ItemList[i + 1].Rank--;
                        ItemList.Remove(dragItem);
                        dragItem.Rank++;
                        ItemList.Insert(i + 1, dragItem);
                        break;
                    }
                }
            }

            // Reassigns the moved items so the command CanExecute states are refreshed, then
            // raises the event that makes the view reselect them in their new rows.
            SelectedItems = items;

            OnPropertyChanged("SelectedItems");
        }

        /// <summary>
        /// Move the selected items up in the list.
        /// </summary>
        private void MoveUpSelectedItemsInternal()
        {
            IEnumerable<ModuleDefaultViewItem> selectedItems = null;

            if (SelectedItems != null)
            {
                selectedItems = SelectedItems.ToArray();
            }
            else
            {
                return;
            }

            // Get valid items.
            List<ModuleDefaultViewItem> items = selectedItems.Where(item => ItemList.Contains(item)).OrderBy(s => s.Rank).ToList();

            // Handles the highest item first, in ascending rank, so items that are next to each
            // other move up together without passing one another.
            foreach (ModuleDefaultViewItem item in items)
            {
                // Starts at 1 because the top item has nowhere to go. CanMoveItemsUp also disables
                // the command while any selected item has rank 0.
                for (int i = 1; i < ItemList.Count; i++)
                {
                    ModuleDefaultViewItem dragItem = ItemList[i];

                    if (dragItem.Equals(item))
                    {
                        ItemList[i - 1].Rank++;
                        ItemList.Remove(dragItem);
                        dragItem.Rank--;
                        ItemList.Insert(i - 1, dragItem);
                        break;
                    }
                }
            }

            SelectedItems = items;

            OnPropertyChanged("SelectedItems");
        }

        /// <summary>
        /// Removes an item from the list of default views.
        /// </summary>
        /// <param name="path">The path to the default view item.</param>
        private void RemoveItemInternal(string path)
        {
            // Matches the path without regard to case, the same rule that add and lookup use, so
            // each path appears at most once whatever its case.
            ModuleDefaultViewItem view = _ItemList.FirstOrDefault(s => s != null &&
                                                                        string.Compare(s.ViewFullPath, path, StringComparison.OrdinalIgnoreCase) == 0);

            if (view != null)
            {
                int index = _ItemList.IndexOf(view);
                _ItemList.Remove(view);

                // Selects the row that takes the removed row's place. When the last row was
                // removed, index equals Count and the selection is left as it was.
                if (index < _ItemList.Count && index > -1)
                {
                    SelectedItem = _ItemList[index];
                }

                // Update Rank.
                for (int i = 0; i < _ItemList.Count; i++)
                {
                    _ItemList[i].Rank = i;
                }
            }
        }

        /// <summary>
        /// Removes a default view item.
        /// </summary>
        /// <param name="item">The view item.</param>
        private void RemoveItemInternal(ModuleDefaultViewItem item)
        {
            if (item == null)
            {
                return;
            }

            ModuleDefaultViewItem view = _ItemList.FirstOrDefault(s => s != null &&
                                                                        string.Compare(s.ViewFullPath, item.ViewFullPath, StringComparison.OrdinalIgnoreCase) == 0);

            if (view != null)
            {
                int index = _ItemList.IndexOf(view);
                _ItemList.Remove(view);

                if (index < _ItemList.Count && index > -1)
                {
                    SelectedItem = _ItemList[index];
                }

                // Update Rank.
                for (int i = 0; i < _ItemList.Count; i++)
                {
                    _ItemList[i].Rank = i;
                }
            }
        }

        /// <summary>
        /// Adds a new default view item.
        /// </summary>
        /// <param name="path">The full path of the item.</param>
        private void AddNewItemInternal(string path)
        {
            if (string.IsNullOrEmpty(path) ||
                _ItemList == null)
            {
                return;
            }

            ModuleDefaultViewItem view = _ItemList.FirstOrDefault(s => s != null &&
                                                                        string.Compare(s.ViewFullPath, path, StringComparison.OrdinalIgnoreCase) == 0);

            // A duplicate path, even one that differs only in case, is ignored without any signal
            // to the caller.
            if (view == null)
            {
                ModuleDefaultViewItem item = new ModuleDefaultViewItem(path);
                // Appends at the end; because ranks run 0 through Count - 1, the new rank is
                // Count, for example 3 when there are three items.
                item.Rank = _ItemList.Count;
                _ItemList.Add(item);
            }
        }

        /// <summary>
        /// Adds a new default view item.
        /// </summary>
        /// <param name="item">The item to be added.</param>
        private void AddNewItemInternal(ModuleDefaultViewItem item)
        {
            if (item == null ||
                _ItemList == null)
            {
                return;
            }

            ModuleDefaultViewItem view = _ItemList.FirstOrDefault(s => s != null &&
                                                                        string.Compare(s.ViewFullPath, item.ViewFullPath, StringComparison.OrdinalIgnoreCase) == 0);

            if (view == null)
            {
                // Overwrites any Rank the caller set on the item, so an added item always goes to
                // the bottom.
                item.Rank = _ItemList.Count;
                _ItemList.Add(item);
            }
        }

        /// <summary>
        /// Setup the view model commands.
        /// </summary>
        private void SetupCommands()
        {
            _SaveCommand = new DelegateCommand<object>(p => Save(), p => CanSave());
            _CancelCommand = new DelegateCommand<object>(p => ReloadModel(), p => CanCancel());

            //
            // Grid commands.
            //
            _RemoveSelectedItemsCommand = new DelegateCommand<object>(p => RemoveSelectedItems(), p => CanRemoveItems());
            _MoveDownSelectedItemsCommand = new DelegateCommand<object>(p => MoveDownSelectedItems(), p => CanMoveItemsDown());
            _MoveUpSelectedItemsCommand = new DelegateCommand<object>(p => MoveUpSelectedItems(), p => CanMoveItemsUp());
        }

        /// <summary>
        /// Check if a specified path is a default path.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>True if the specified path is one of the default views.</returns>
        private bool IsADefaultPathInternal(string path)
        {
            bool rc = false;

            if (_ItemList != null)
            {
                ModuleDefaultViewItem view = _ItemList.FirstOrDefault(s => s != null &&
                                                                            string.Compare(s.ViewFullPath, path, StringComparison.OrdinalIgnoreCase) == 0);

                rc = view != null;
            }

            return rc;
        }

        /// <summary>
        /// Get the first default view path.
        /// </summary>
        /// <returns>File path to be set as the default view path.</returns>
        private string GetFirstDefaultViewPathInternal()
        {
            if (ItemList != null)
            {
                // Looks for rank 0 rather than the item at index 0, so this returns null when the
                // list is empty.
                string path = ItemList.Where(s => s.Rank == 0)
                                      .Select(s => s.ViewFullPath)
                                      .FirstOrDefault();

                return path;
            }

            return null;
        }

        /// <summary>
        /// Reload the view model.
        /// </summary>
        private void ReloadModel()
        {
            LoadViewModel();
        }

        /// <summary>
        /// Checks if the remove command can execute.
        /// </summary>
        /// <returns>True if it can execute and False if it cannot.</returns>
        private bool CanRemoveItems()
        {
            bool rc = true;

            rc = SelectedItems != null && SelectedItems.Count > 0;

            return rc;
        }

        /// <summary>
        /// Checks if the move items up command can execute.
        /// </summary>
        /// <returns>True if it can execute and False if it cannot.</returns>
        private bool CanMoveItemsUp()
        {
            bool rc = true;
            rc = SelectedItems != null && SelectedItems.Count > 0;

            if (rc)
            {
                ModuleDefaultViewItem item = SelectedItems.FirstOrDefault(s => s.Rank == 0);

                if (item != null)
                {
                    rc = false;
                }
            }

            return rc;
        }

        /// <summary>
        /// Checks if the move items down command can execute.
        /// </summary>
        /// <returns>True if it can execute and False if it cannot.</returns>
        private bool CanMoveItemsDown()
        {
            bool rc = true;
            rc = SelectedItems != null && SelectedItems.Count > 0;

            if (rc)
            {
                // Disables the command when any selected item is already at the bottom rank of
                // Count - 1, so no part of the selection moves.
                ModuleDefaultViewItem item = SelectedItems.FirstOrDefault(s => s.Rank == ItemList.Count - 1);

                if (item != null)
                {
                    rc = false;
                }
            }

            return rc;
        }
        
        /// <summary>
        /// Checks if the save command can execute.
        /// </summary>
        /// <returns>True if it can execute and False if it cannot.</returns>
        private bool CanSave()
        {
            bool rc = true;

            return rc;
        }
        
        /// <summary>
        /// Checks if the cancel command can execute.
        /// </summary>
        /// <returns>True if it can execute and False if it cannot.</returns>
        private bool CanCancel()
        {
            bool rc = true;

            return rc;
        }

        /// <summary>
        /// Refresh the commands on the commands view.
        /// </summary>
        private void RefreshCommands()
        {
            // The commands are created in SetupCommands, and both constructors call it before any
            // selection can be set, so they are not null here.
            _MoveDownSelectedItemsCommand.RaiseCanExecuteChanged();
            _MoveUpSelectedItemsCommand.RaiseCanExecuteChanged();
            _RemoveSelectedItemsCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Fires the property changed event.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
