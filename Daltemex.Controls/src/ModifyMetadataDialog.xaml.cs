/*
 * Runs a window that edits the metadata fields of the view model's selected group. Routed commands
 * and mouse handlers add, modify, remove and reorder fields through the shared
 * CustomMetadataViewModel. The list view's selection and the view model's SelectedField are kept
 * in step in both directions. When the window opens, it snapshots the existing fields into
 * _oldFields, adds entries for chosen Choice fields, and hands the dictionary to the view model on
 * cancel. OK commits through UpdateFieldsOnGroup instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using DevComponents.WpfEditors;

namespace Daltemex.Controls
{
    /// <summary>
    /// Interaction logic for ModifyMetadataDialog.xaml
    /// </summary>
    public partial class ModifyMetadataDialog : Window
    {
        #region Data Members
        /// <summary>
        /// Set only while the combo box is reset to -1, so the SelectionChanged event that the
        /// reset raises is ignored instead of acting as a new choice.
        /// </summary>
        private bool _invalidateSelectionChanged;
        /// <summary>
        /// Keys are "*;" plus the first and second attribute values for fields present at open, or
        /// "**;" for Choice fields added from the chooser; values are the last attribute.
        /// </summary>
        private Dictionary<string, string> _oldFields;
        #endregion

        public ModifyMetadataDialog(Window owner, CustomMetadataViewModel metadataViewModel)
        {
            Owner = owner;

            DataContext = metadataViewModel;

            // The snapshot and an empty NewFields are prepared before InitializeComponent, so they
            // exist before the XAML is loaded and before any editing starts.
            _oldFields = new Dictionary<string, string>();

            (DataContext as CustomMetadataViewModel).NewFields = new ObservableCollection<XElement>();
            RefreshOldFields();

            InitializeComponent();
        }

        private void RefreshOldFields()
        {
            // Rebuilt from scratch, so calling it again never mixes stale keys with current ones.
            _oldFields.Clear();
            foreach (XElement field in (DataContext as CustomMetadataViewModel).Fields)
            {
                try
                {
                    // For a field with attributes "Size", "Choice", "A;B", the key is
                    // "*;Size;Choice" and the value is "A;B". A repeated key makes Add throw, and
                    // that field is skipped.
                    _oldFields.Add("*;" + field.FirstAttribute.Value + ";" + field.FirstAttribute.NextAttribute.Value, field.LastAttribute.Value);
                }
                catch (Exception)
                {
                    // if there are duplicate names, this will fail with an exception
                    // at this point we don't know what to do, so we will simply ignore the field
                }
            }
        }
        #region Delete Command
        private void Delete_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Deleting is allowed only while a row is selected; -1 means no selection.
            e.CanExecute = !(_ItemsListView == null || _ItemsListView.SelectedIndex < 0);
        }
        private void Delete_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            RemoveSelected();
        }
        #endregion

        #region Add Command
        private void Add_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            AddNewMetadataField();
        }
        #endregion

        #region Modify Command
        private void Modify_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // If nothing is selected, CanExecute keeps its default of false.
            if (_ItemsListView != null && _ItemsListView.SelectedIndex >= 0)
            {
                e.CanExecute = CanModifyItem();
            }
        }

        private void Modify_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            ModifySelected();
        }

        private bool CanModifyItem()
        {
            // Grouped as A && B && (Choice || SingleChoice) || (A && B && inNewFields). Existing
            // fields can be modified only if their second attribute is Choice or SingleChoice,
            // while fields created in this session can always be modified.
            return (DataContext as CustomMetadataViewModel) != null
                   && (DataContext as CustomMetadataViewModel).SelectedField != null
                   && (((DataContext as CustomMetadataViewModel).SelectedField.FirstAttribute.NextAttribute.Value.Equals("Choice"))
                   || ((DataContext as CustomMetadataViewModel).SelectedField.FirstAttribute.NextAttribute.Value.Equals("SingleChoice")))
                   || ((DataContext as CustomMetadataViewModel) != null
                   && (DataContext as CustomMetadataViewModel).SelectedField != null
                   && (DataContext as CustomMetadataViewModel).NewFields.Contains((DataContext as CustomMetadataViewModel).SelectedField));
        }

        private void ModifySelected()
        {
            // Rechecked here because double-click calls this directly, without going through
            // Modify_CanExecute.
            if (CanModifyItem())
            {
                (DataContext as CustomMetadataViewModel).AddingField = false;
                (DataContext as CustomMetadataViewModel).ChoicesVisibility = true;
                // Shares the same view model, so the child dialog edits SelectedField in place;
                // AddingField false tells it this is an edit.
                var dialog = new MetadataFieldDialog(this, (DataContext as CustomMetadataViewModel));
                dialog.ShowDialog();
            }
        }

        private void RemoveSelected()
        {
            // Captured before removal, so the selection can land near where the removed row was.
            int position = _ItemsListView.SelectedIndex;
            if ((DataContext as CustomMetadataViewModel).SelectedField != null)
            {
                // When the group check fails, the user must confirm before anything is removed;
                // answering No leaves Fields unchanged.
                if (!(DataContext as CustomMetadataViewModel).CheckFieldOnGroup())
                {
                    string customMessage = Properties.Resources.UniqueFields + Environment.NewLine + Environment.NewLine + Properties.Resources.FieldRemove;
                    var res = MessageBox.Show(customMessage, Properties.Resources.RemoveField, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

                    if (res == MessageBoxResult.Yes)
                    {
                        (DataContext as CustomMetadataViewModel).RemoveMetadataField();
                    }
                }
                else
                {
                    (DataContext as CustomMetadataViewModel).RemoveMetadataField();
                }
            }

            // Clamps the old position to the shortened list: removing index 2 of 3 leaves 2 rows,
            // so index 1 is selected. An empty list yields -1, which leaves SelectedField alone.
            if (position > _ItemsListView.Items.Count - 1)
            {
                _ItemsListView.SelectedIndex = _ItemsListView.Items.Count - 1;
            }
            else
            {
                _ItemsListView.SelectedIndex = position;
            }

            SetDataContextSelectedIndex();
        }
        #endregion

        #region Set the datacontext SelectedField 

        /// <summary>
        /// Relies on the list view showing Fields in the same order, since the list index is used
        /// directly as a Fields index.
        /// </summary>
        private void SetDataContextSelectedIndex()
        {
            if (_ItemsListView.SelectedIndex >= 0)
            {
                (DataContext as CustomMetadataViewModel).SelectedField = (DataContext as CustomMetadataViewModel).Fields[_ItemsListView.SelectedIndex];
            }
        }
        #endregion


        #region Up Command
        private void Up_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // The first field (index 0) can't move up, and a field not in Fields gives -1, which
            // also disables the command.
            e.CanExecute = ((DataContext as CustomMetadataViewModel) != null
                           && (DataContext as CustomMetadataViewModel).SelectedField != null
                           && (DataContext as CustomMetadataViewModel).Fields.IndexOf((DataContext as CustomMetadataViewModel).SelectedField) > 0);
        }

        private void Up_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            XElement tempField = (DataContext as CustomMetadataViewModel).SelectedField;
            // A move is a remove followed by an insert one slot earlier: a field at index 3 ends
            // at index 2.
            int index = (DataContext as CustomMetadataViewModel).Fields.IndexOf((DataContext as CustomMetadataViewModel).SelectedField);
            (DataContext as CustomMetadataViewModel).Fields.RemoveAt(index);
            (DataContext as CustomMetadataViewModel).Fields.Insert(index - 1, tempField);

            (DataContext as CustomMetadataViewModel).SelectedField = tempField;
        }
        #endregion

        #region Down Command
        private void Down_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // The last field can't move down. A field not in Fields gives -1, which also
            // disables the command.
            e.CanExecute = ((DataContext as CustomMetadataViewModel) != null
                           && (DataContext as CustomMetadataViewModel).SelectedField != null
                           && (DataContext as CustomMetadataViewModel).Fields.IndexOf((DataContext as CustomMetadataViewModel).SelectedField) >= 0
                           && (DataContext as CustomMetadataViewModel).Fields.IndexOf((DataContext as CustomMetadataViewModel).SelectedField) < (DataContext as CustomMetadataViewModel).Fields.Count - 1); ;
        }

        private void Down_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            XElement tempField = (DataContext as CustomMetadataViewModel).SelectedField;
            // Same as Up but inserts one slot later: index 1 goes to index 2. Down_CanExecute
            // guarantees index + 1 is within range after the removal.
            int index = (DataContext as CustomMetadataViewModel).Fields.IndexOf((DataContext as CustomMetadataViewModel).SelectedField);
            (DataContext as CustomMetadataViewModel).Fields.RemoveAt(index);
            (DataContext as CustomMetadataViewModel).Fields.Insert(index + 1, tempField);

            (DataContext as CustomMetadataViewModel).SelectedField = tempField;
        }
        #endregion

        private void _ItemsListView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A null selection, for example while items are being removed or inserted, is not
            // copied to the view model.
            if (_ItemsListView.SelectedItem != null)
            {
                (DataContext as CustomMetadataViewModel).SelectedField = (XElement) _ItemsListView.SelectedItem;
            }
            else
            {
                // Instead, the view model's field is pushed back to the list, so a selection
                // survives list changes.
                _ItemsListView.SelectedItem = (DataContext as CustomMetadataViewModel).SelectedField;
            }
        }


        #region button handlers
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as CustomMetadataViewModel).UpdateFieldsOnGroup();
            Close();
        }


        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!_invalidateSelectionChanged)
            {
                var combo = sender as System.Windows.Controls.ComboBox;
                // Item 0 creates a brand-new field; any other item opens the chooser for existing
                // fields.
                if (combo.SelectedIndex == 0)
                {
                    AddNewMetadataField();
                }
                else
                {
                    XElement selEl = null;
                    // The chooser is scoped to the selected group's first attribute value.
                    var fieldChooser = FieldChooser.GetMetadataSelectorWindow((DataContext as CustomMetadataViewModel).LocalServer.MetaDataStorage, (DataContext as CustomMetadataViewModel).SelectedGroup.FirstAttribute.Value.ToString());
                    fieldChooser.Owner = this;
                    bool? result = fieldChooser.ShowDialog();
                    if (result.HasValue && result.Value == true)
                    {
                        foreach (LocalizedItem item in fieldChooser.SelectedFields)
                        {
                            var fieldName = item.Name as string;
                            if (null != fieldName)
                            {
                                XElement field = (DataContext as CustomMetadataViewModel).GetField(fieldName);
                                // Names already in Fields, compared by first attribute ignoring
                                // case, are skipped, so a field is never added twice.
                                if (!(DataContext as CustomMetadataViewModel).Fields.Any(f => f.FirstAttribute.Value.Equals(fieldName, StringComparison.OrdinalIgnoreCase)))
                                {
                                    // selEl ends up holding the last field added in this pass, and
                                    // that field is selected afterwards.
                                    selEl = (DataContext as CustomMetadataViewModel).AddExistingMetadataField((DataContext as CustomMetadataViewModel).SelectedGroup.FirstAttribute.Value.ToString(), field);
                                    if (field.FirstAttribute.NextAttribute.Value.Equals("Choice"))
                                    {
                                        try
                                        {
                                            // Only Choice fields are recorded, with the "**"
                                            // prefix marking them as added during this session.
                                            _oldFields.Add("**;" + field.FirstAttribute.Value + ";" + field.FirstAttribute.NextAttribute.Value, field.LastAttribute.Value);
                                        }
                                        catch (Exception)
                                        {
                                            // if there are duplicate names, this will fail with an exception
                                            // at this point we don't know what to do, so we will simply ignore the field

                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (selEl != null)
                    {
                        _ItemsListView.SelectedItem = selEl;
                    }
                }
                _invalidateSelectionChanged = true;
                // Resets the combo so picking the same item again still raises SelectionChanged;
                // the flag above makes the resulting nested call a no-op.
                combo.SelectedIndex = -1;
            }
            // Runs for both the nested and the outer call, so the flag is always cleared once
            // handling ends.
            _invalidateSelectionChanged = false;
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Cleared here because SelectionChanged can fire while the XAML loads.
            _invalidateSelectionChanged = false;
            // select the first item in the view
            _ItemsListView.SelectedIndex = 0;
        }

        private void TextBlock_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Empty event handler.
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as CustomMetadataViewModel).CancelChangeOnGroup(_oldFields);
        }

        private void AddNewMetadataField()
        {
            (DataContext as CustomMetadataViewModel).AddingField = true;
            (DataContext as CustomMetadataViewModel).SelectedField = null;
            (DataContext as CustomMetadataViewModel).ChoicesVisibility = true;
            var fieldDialog = new MetadataFieldDialog(this, (DataContext as CustomMetadataViewModel));
            bool? result = fieldDialog.ShowDialog();
            if (result.HasValue && result.Value == true)
            {
                // On OK, the newly created item becomes the selected row; on cancel, the selection
                // is left as it was.
                _ItemsListView.SelectedItem = fieldDialog.EditedItem;
            }
            // Syncs SelectedField from the list index in both outcomes, since SelectedField was
            // cleared above.
            SetDataContextSelectedIndex();
        }


        private void AddButtonMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            AddNewMetadataField();
        }

        private void MetadataFields_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.OriginalSource != null)
            {
                // Only clicks that land on a row's visual parts count; double-clicking empty list
                // space does nothing.
                if (e.OriginalSource is System.Windows.Controls.TextBlock || e.OriginalSource is System.Windows.Controls.Border || e.OriginalSource is System.Windows.Shapes.Rectangle)
                {
                    // The XElement DataContext check confirms the element belongs to a field row.
                    // The three type tests exclude one another, so ModifySelected runs at most
                    // once per click.
                    if (e.OriginalSource is System.Windows.Controls.TextBlock && (e.OriginalSource as System.Windows.Controls.TextBlock).DataContext is XElement)
                    {
                        ModifySelected();
                    }
                    if (e.OriginalSource is System.Windows.Controls.Border && (e.OriginalSource as System.Windows.Controls.Border).DataContext is XElement)
                    {
                        ModifySelected();
                    }
                    if (e.OriginalSource is System.Windows.Shapes.Rectangle && (e.OriginalSource as System.Windows.Shapes.Rectangle).DataContext is XElement)
                    {
                        ModifySelected();
                    }
                }
            }
        }
    }
}
