/*
 * Shows a window for editing one metadata field: its name, its type and, for choice-type fields,
 * an ordered list of choice strings, using a CustomMetadataViewModel as the DataContext. The
 * constructor copies the view model's name, type and choices into a FieldData and an
 * ObservableCollection<ChoiceItem> shown by the list view, and the user edits those copies. OK,
 * Add, Delete, Up and Down are routed commands bound in code. The choice commands are enabled only
 * when the type combo holds "Choice" or "SingleChoice". OK writes the trimmed, de-duplicated
 * choices, the name and the type back to the view model, asks it to add or modify the field, and
 * exposes the result through EditedItem. Cancel restores the name and type captured when the
 * dialog opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

namespace Daltemex.Controls
{
    /// <summary>
    /// Interaction logic for MetadataFieldView.xaml
    /// </summary>
    public partial class MetadataFieldDialog : Window
    {

        /// <summary>
        /// Each choice string is wrapped in a ChoiceItem so every row carries its own edit text,
        /// highlight flag (IsSelected as a Visibility) and focus request; ChoiceListLoad replaces
        /// the whole collection.
        /// </summary>
        public ObservableCollection<ChoiceItem> ChoiceList { get; set; }
        /// <summary>
        /// Set by OK to the added or modified field element and by Cancel to null, so callers read
        /// it after the dialog closes.
        /// </summary>
        public XElement EditedItem
        {
            get;
            private set;
        }
      

        public FieldData Field { get; set; }

        /// <summary>
        /// Last item added to the list view selection, recorded by the grid selection handler.
        /// </summary>
        ChoiceItem _selectedChoice;

        /// <summary>
        /// Reads and writes the name text box directly and trims in both directions; the setter
        /// also moves keyboard focus to the box.
        /// </summary>
        public string FieldName
        {
            get { return _FieldName.Text.Trim(); }
            set
            {
                _FieldName.Text = value.Trim();
                _FieldName.Focus();
            }
        }

        /// <summary>
        /// Snapshots taken in the constructor; OK_CanExecute uses the old name to let a field keep
        /// its current name, and Cancel writes both back to the view model.
        /// </summary>
        public string OldFieldName { get; set; }
        public string OldFieldType { get; set; }

        /// <summary>
        /// Command bindings are installed before DataContext is set; the CanExecute handlers cast
        /// DataContext, so it must hold a CustomMetadataViewModel before any of them runs.
        /// </summary>
        public MetadataFieldDialog(Window owner, CustomMetadataViewModel metadataViewModel)
        {
            Owner = owner;
            InitializeComponent();
            SetupCommandBindings();
            DataContext = metadataViewModel;

            //EDIT TITLE DEPENDING OF ADDING MODE
            if (metadataViewModel.AddingField == true)
            {
                Title = Daltemex.Controls.Properties.Resources.NewMetadataField;
            }
            else
            {
                // Edit mode titles the window with the first attribute of the selected field
                // element, so SelectedField must be non-null and have at least one attribute.
                Title = metadataViewModel.SelectedField.FirstAttribute.Value.ToString();
            }

            // ADD NEW FIELD
            if (metadataViewModel.AddingField == true)
            {
                // Adding mode empties the view model's choices, name and type, so every value
                // loaded below starts blank.
                _FieldName.Clear();
                _cmbFieldType.Text = string.Empty;
                ((CustomMetadataViewModel)this.DataContext).Choices.Clear();
                ((CustomMetadataViewModel)this.DataContext).FieldName = string.Empty;
                ((CustomMetadataViewModel)this.DataContext).FieldType = string.Empty;
                _FieldName.Focus();

            }

            //INITIALIZE FIELD DETAILS
            Field = new FieldData();

            // Taken after the adding-mode reset, so in adding mode Cancel restores empty strings.
            OldFieldName = ((CustomMetadataViewModel)this.DataContext).FieldName;
            OldFieldType = ((CustomMetadataViewModel)this.DataContext).FieldType;

            FieldNameLoad(((CustomMetadataViewModel)this.DataContext).FieldName);
            FieldTypeLoad(((CustomMetadataViewModel)this.DataContext).FieldType);

            // True when adding, or when editing a field that is in NewFields.
            Field.Modify = metadataViewModel.AddingField || (!metadataViewModel.AddingField && metadataViewModel.NewFields.Contains(metadataViewModel.SelectedField));
            ChoiceListLoad(((CustomMetadataViewModel)this.DataContext).Choices);
            _NameWarning.Visibility = Visibility.Hidden;
        }

        #region Command handelers

        /// <summary>
        /// Add, like Up, Down and Delete, is available only while the chosen type is a choice type.
        /// </summary>
        private void Add_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (_ChoicesListView != null) && ChoiceTypeSelected();
        }

        private void Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (_ChoicesListView != null) && (_ChoicesListView.SelectedItem != null) && ChoiceTypeSelected() && _ChoicesListView.SelectedIndex >= 0;
        }

        private void Up_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Up needs a row above the selection; with 3 items Up is enabled for indexes 1 and 2
            // and disabled for 0.
            e.CanExecute = (_ChoicesListView != null) && (_ChoicesListView.SelectedIndex > 0) && ChoiceTypeSelected();
        }

        private void Down_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Down needs a row below; with 3 items it is enabled for indexes 0 and 1 and disabled
            // for the last row, index 2.
            e.CanExecute = (_ChoicesListView != null) && (ChoiceList != null) && ChoiceTypeSelected()
                    && _ChoicesListView.SelectedIndex >= 0 && _ChoicesListView.SelectedIndex < (ChoiceList.Count - 1);
        }

      

        private void Add_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AddANewChoice();
        }

        private void Up_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Swapping replaces both collection slots, which drops the list view selection, so the
            // moved object is selected again afterwards.
            int selectedItemIndex = _ChoicesListView.SelectedIndex;
            ChoiceItem selectedItem = ChoiceList[selectedItemIndex];
            selectedItem.IsFocused = false;
            SwapItems(selectedItemIndex, selectedItemIndex - 1);

            _ChoicesListView.SelectedItem = selectedItem;
            _ChoicesListView.ScrollIntoView(selectedItem);
            _ChoicesListView.Focus();

        }

        private void Down_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            // Finds the row by its IsSelected flag, set in the grid selection handler, rather than
            // by SelectedIndex as Up does.
            int selectedItemIndex = GetSelectedItemIndex();
            ChoiceItem selectedItem = GetSelectedItem();
            ChoiceList.RemoveAt(selectedItemIndex);
            // Traced with 3 items and index 1: after RemoveAt the count is 2 and 1 == 1, so Add
            // puts the item at index 2; with index 0 it is inserted at 1.
            if (selectedItemIndex == ChoiceList.Count - 1)
            {
                ChoiceList.Add(selectedItem);
            }
            else
            {
                ChoiceList.Insert(selectedItemIndex + 1, selectedItem);
            }
           
            _ChoicesListView.SelectedItem = selectedItem; 
            _ChoicesListView.ScrollIntoView(selectedItem);
            _ChoicesListView.Focus();
        }

        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // After the removal the same index now holds the next row and is selected; if the last
            // row was deleted, the new last row is selected instead. Example: with 3 items,
            // deleting index 2 leaves a count of 2 and 2 > 1, so index 1 is selected.
            int deletedIndex = _ChoicesListView.SelectedIndex;
            ChoiceItem deletedItem = ChoiceList[deletedIndex];
            ChoiceList.Remove(deletedItem);

            if (ChoiceList.Count > 0)
            {
                if (deletedIndex > ChoiceList.Count - 1)
                {
                    SelectChoiceEditor(ChoiceList.Count - 1);
                }
                else
                {
                    SelectChoiceEditor(deletedIndex);
                }
            }
            _ChoicesListView.Focus();
        }

        #endregion

        /// <summary>
        /// Returns the first item whose IsSelected flag is Visible, or null when none is flagged.
        /// </summary>
        private ChoiceItem GetSelectedItem()
        {
            foreach (ChoiceItem choice in ChoiceList)
            {
                if (choice.IsSelected == Visibility.Visible)
                {
                    return choice;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as GetSelectedItem, returning its position, or -1 when no item is flagged.
        /// </summary>
        private int GetSelectedItemIndex()
        {
            int index = 0;
            foreach (ChoiceItem choice in ChoiceList)
            {
                if (choice.IsSelected == Visibility.Visible)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        private void SwapItems(ChoiceItem selectedItem, ChoiceItem nextItem)
        {
            selectedItem = nextItem;
            nextItem = selectedItem;
        }

        /// <summary>
        /// Swaps through the collection indexer, which raises replace notifications for both slots;
        /// A and B must both be in range.
        /// </summary>
        private void SwapItems(int A, int B)
        {
            ChoiceItem itemA = ChoiceList[A];
            ChoiceItem itemB = ChoiceList[B];
            ChoiceItem tmpItem = itemB;
            
            ChoiceList[B] = itemA;
            ChoiceList[A] = tmpItem;
        }

        /// <summary>
        /// Returns the first item whose Data equals text exactly, in list order; with duplicate
        /// texts only the first can be found.
        /// </summary>
        private ChoiceItem GetChoiceWithData(string text)
        {
            foreach (ChoiceItem choice in ChoiceList)
            {
                if (choice.Data.Equals(text))
                {
                    return choice;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the item after the first flagged one, or null when nothing is flagged or the
        /// flagged item is last.
        /// </summary>
        private ChoiceItem GetItemAfterSelected()
        {
            bool itemFound = false;
            foreach (ChoiceItem choice in ChoiceList)
            {
                if (itemFound == true)
                {
                    return choice;
                }
                if (choice.IsSelected == Visibility.Visible)
                {
                    itemFound = true;
                }
            }
            return null;
        }
         
        private void SelectChoiceEditor(int index)
        {
            _ChoicesListView.SelectedIndex = index;
            _ChoicesListView.Focus();
            
        }

        /// <summary>
        /// Enter on the last row goes to AddANewChoice and otherwise advances one row; clearing
        /// keyboard focus then lets the newly selected row take focus.
        /// </summary>
        private void MoveNext()
        {
            if (_ChoicesListView.SelectedIndex == ChoiceList.Count - 1)
            {
                AddANewChoice();
            }
            else
            {
                _ChoicesListView.SelectedIndex = _ChoicesListView.SelectedIndex + 1;
                _ChoicesListView.ScrollIntoView(ChoiceList[_ChoicesListView.SelectedIndex]);
            }
            Keyboard.ClearFocus();
        }

        private void AddANewChoice()
        {
            // An existing blank row is reused, so repeated Add or Enter does not stack blank
            // choices.
            ChoiceItem emptyChoice = GetChoiceWithData(string.Empty);
            if (emptyChoice != null)
            {
                _ChoicesListView.SelectedItem = emptyChoice;
                emptyChoice.IsFocused = true;
                _ChoicesListView.ScrollIntoView(emptyChoice);
                return;
            }

            ChoiceList.Add(new ChoiceItem());
            // A 50 ms one-shot timer defers selecting and focusing the new row, giving the list
            // view time to create a row for the item just added.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
            timer.Tick += FocusTimer_Tick;
            timer.Start();
        }

        private void FocusTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            if (timer != null)
            {
                timer.Stop();
                // Stopping and unhooking the timer makes the handler run once per added row.
                timer.Tick -= FocusTimer_Tick;
                timer = null;
            }
                       
            // Selects the last row, which is the item AddANewChoice appended.
            SelectChoiceEditor(ChoiceList.Count - 1);

            ChoiceItem item = ChoiceList[ChoiceList.Count - 1];
            item.IsFocused = true;
            _ChoicesListView.ScrollIntoView(ChoiceList[ChoiceList.Count - 1]);
        }



        #region Field data Backbutton retain
        private void ChoiceListLoad(ObservableCollection<string> choices)
        {
            ChoiceList = new ObservableCollection<ChoiceItem>();
            foreach (string item in choices)
            {
                ChoiceList.Add(new ChoiceItem() { Data = item });
            }
            // Rebinding ItemsSource is needed because a new collection object replaces the old
            // one.
            _ChoicesListView.ItemsSource = ChoiceList;
        }
        /// <summary>
        /// Trims every item in place, then keeps the first occurrence of each non-empty value in
        /// list order. Example: " a", "b", "a ", "" becomes "a", "b".
        /// </summary>
        private void ChoiceListSave()
        {
            ((CustomMetadataViewModel)this.DataContext).Choices.Clear();
            List<string> storedData = new List<string>();
            foreach (ChoiceItem item in ChoiceList)
            {
                item.Data = item.Data.Trim();
                if (!string.IsNullOrEmpty(item.Data) && !storedData.Contains(item.Data))
                {
                    storedData.Add(item.Data);
                }
            }

            foreach (string item in storedData)
            {
                ((CustomMetadataViewModel)this.DataContext).Choices.Add(item);
            }
        }

        private void FieldNameLoad(string name)
        {
            Field.Name = name;
            // The text box gets Field as its context; FieldNameSave later reads Field.Name, not
            // the text box.
            _FieldName.DataContext = Field;
        }

        private void FieldNameSave()
        {
            ((CustomMetadataViewModel)this.DataContext).FieldName = Field.Name;
        }


        private void FieldTypeLoad(string type)
        {
           Field.Type = type;
            // The combo box gets Field as its context, and FieldTypeSave later reads Field.Type.
            _cmbFieldType.DataContext = Field;
        }

        private void FieldTypeSave()
        {
            ((CustomMetadataViewModel)this.DataContext).FieldType = Field.Type;
        }
        #endregion

        #region Event handlers
        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox t = sender as TextBox;
            if (t != null)
            {
                // Selects the row whose text matches the focused box so that TextBox_TextChanged
                // writes into that row; with duplicate texts the first match is selected.
                ChoiceItem item = GetChoiceWithData(t.Text); 
                if (item != null)
                {
                    _ChoicesListView.SelectedItem = item;
                }
            }
        }

        void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                TextBox t = sender as TextBox;
                // Enter in an empty choice box is consumed without moving on, so a blank row
                // cannot be left by Enter.
                if (t != null && String.IsNullOrEmpty(t.Text))
                {
                    e.Handled = true;
                    return;
                }
                MoveNext();
                e.Handled = true;   
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Copies the typed text into the item at SelectedIndex, so the selection must already
            // be on the row being edited, which the focus handler above arranges.
            if (_ChoicesListView != null && _ChoicesListView.SelectedIndex >= 0)
            {
                int selectedIndex = _ChoicesListView.SelectedIndex;
                ChoiceItem selectedItem = ChoiceList[selectedIndex];
                TextBox t = sender as TextBox;
                if (t != null)
                {
                    selectedItem.Data = t.Text;
                }
            }
        }
       
        private void _ChoicesListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {


            if (_ChoicesListView.SelectedItem != null)
            {
                ((CustomMetadataViewModel)DataContext).SelectedChoice = (string)_ChoicesListView.SelectedItem;
            }
            else
            {
                // When the selection is cleared, it is put back from the view model's
                // SelectedChoice.
                _ChoicesListView.SelectedItem = ((CustomMetadataViewModel)DataContext).SelectedChoice;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            EditedItem = null;
            // Setting DialogResult closes the window; the name and type are then restored from the
            // snapshots.
            DialogResult = false;
            ((CustomMetadataViewModel)DataContext).FieldName = OldFieldName;
            ((CustomMetadataViewModel)DataContext).FieldType = OldFieldType;
        }

        void SetupCommandBindings()
        {
            CommandBindings.Add(new CommandBinding(CustomMetadataCommands.OK, OK_Executed, OK_CanExecute));
            CommandBindings.Add(new CommandBinding(CustomMetadataCommands.Delete, Delete_Executed, Delete_CanExecute));
            CommandBindings.Add(new CommandBinding(CustomMetadataCommands.Add, Add_Executed, Add_CanExecute));
            CommandBindings.Add(new CommandBinding(CustomMetadataCommands.Up, Up_Executed, Up_CanExecute));
            CommandBindings.Add(new CommandBinding(CustomMetadataCommands.Down, Down_Executed, Down_CanExecute));

        }

        /// <summary>
        /// Checks run in order: a name already used by another field, then characters from the
        /// resource list plus space, then a non-blank name and a chosen type. The tests use the
        /// untrimmed text, so "a b" fails on the space.
        /// </summary>
        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            _NameWarning.Visibility = Visibility.Hidden;

            // The current name is allowed even though ExistField reports it, because it equals
            // OldFieldName.
            if (!string.IsNullOrEmpty(_FieldName.Text) && ((CustomMetadataViewModel)DataContext).ExistField(_FieldName.Text) == true && !_FieldName.Text.Equals(OldFieldName))
            {
                _NameWarning.Visibility = Visibility.Visible;
                _TextWarning.Text = Daltemex.Controls.Properties.Resources.FieldDuplicate;
                e.CanExecute = false;
            }
            else
            {
                string invalidChars = Daltemex.Controls.Properties.Resources.InvalidChars;
                invalidChars += " ";
                bool containsInvalidChars = false;

                foreach (char c in _FieldName.Text)
                {
                    if (invalidChars.Contains(c) == true)
                    {
                        containsInvalidChars = true;
                        break;
                    }
                }

                if (containsInvalidChars == true)
                {
                    _NameWarning.Visibility = Visibility.Visible;
                    _TextWarning.Text = Daltemex.Controls.Properties.Resources.InvalidWarningField;
                    e.CanExecute = false;
                }
                else

                e.CanExecute = (!string.IsNullOrWhiteSpace(_FieldName.Text)) && (_cmbFieldType.SelectedValue != null);
            }
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //save the choice items
            ChoiceListSave();
            FieldNameSave();
            FieldTypeSave();

            if (((CustomMetadataViewModel)this.DataContext).AddingField == true) //ADD FIELD
            {
                // The group is identified by the first attribute of SelectedGroup.
                EditedItem = ((CustomMetadataViewModel)this.DataContext).AddMetadataField(((CustomMetadataViewModel)this.DataContext).SelectedGroup.FirstAttribute.Value.ToString(), Field.Name, Field.Type);
            }
            else     //EDIT FIELD
            {
                ((CustomMetadataViewModel)this.DataContext).ModifyMetadataField(((CustomMetadataViewModel)this.DataContext).SelectedGroup.FirstAttribute.Value.ToString());
                EditedItem = ((CustomMetadataViewModel)this.DataContext).SelectedField;
            }

          

            DialogResult = true;
            Close();
        }

       

        private void _cmbFieldType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateFieldTypeSelection();
        }

        /// <summary>
        /// Called both on selection change and when the drop-down closes, so the choice editor and
        /// the view model's ChoiceEnabled follow the combo.
        /// </summary>
        private void UpdateFieldTypeSelection()
        {
            //Enable the ChoicesEditor for Choice fields
            bool enabled = ChoiceTypeSelected();
            ((CustomMetadataViewModel)this.DataContext).ChoiceEnabled = enabled;
            _ChoicesListView.IsEnabled = enabled;    
        }


        private void _cmbFieldType_DropDownClosed(object sender, EventArgs e)
        {
            UpdateFieldTypeSelection();
        }


        private bool ChoiceTypeSelected()
        {
            // An exact, case-sensitive comparison of SelectedValue with the two choice type names.
            return ((_cmbFieldType.SelectedValue != null) && (_cmbFieldType.SelectedValue.Equals("Choice") || _cmbFieldType.SelectedValue.Equals("SingleChoice")));
        }


    

        private void _ChoicesListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Unlike the text box handler, Enter on the list view itself always moves on, even
                // from a blank row.
                MoveNext();
                _ChoicesListView.Focus();
                e.Handled = true;
            }
        }

     
        

        private void _ChoicesListView_GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every highlight flag is cleared before one is set, so at most one item shows as
            // selected.
            foreach (ChoiceItem item in ChoiceList)
            {
                item.IsSelected = Visibility.Hidden;
            }

            // When a selection is removed without a replacement, the first item with the same text
            // is selected again, which runs this handler once more with one added item.
            if (e.AddedItems.Count == 0 && e.RemovedItems.Count == 1)
            {

                ChoiceItem i = e.RemovedItems[0] as ChoiceItem;
                   
                foreach (var item in _ChoicesListView.Items)
                {

                    if ((item as ChoiceItem).Data.Equals(i.Data))
                    {
                        _ChoicesListView.SelectedItem = item;
                        break;
                    }
                }
            }
            else if (e.AddedItems.Count == 1)
            {
                _selectedChoice = e.AddedItems[0] as ChoiceItem;
                _selectedChoice.IsSelected = Visibility.Visible;
            }
        }
        #endregion
    }
}
