/*
 * Manages metadata groups through a CustomMetadataViewModel built over the given
 * LocalBackboneServer. The list box selection is copied into the view model's SelectedGroup. Add,
 * rename and modify open child dialogs that share the view model, and delete calls the view model
 * directly; each action then reselects an item in the list. Rename and delete are disabled for the
 * group whose first attribute equals the CustomGroupName resource. Every close of the window saves
 * the view model's file.
 */
using Daltemex.Controls.Properties;
using Daltemex.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Daltemex.Controls
{
    public partial class CustomMetadataDialog : Window
    {
        #region Private properties

        /// <summary>
        /// Created once in the constructor, used as the DataContext and passed to every child
        /// dialog, so their edits show up here.
        /// </summary>
        private CustomMetadataViewModel _metadataViewModel;

        #endregion Private properties

        public CustomMetadataDialog(LocalBackboneServer localServer)
        {
            this.InitializeComponent();

            _metadataViewModel = new CustomMetadataViewModel(localServer)
            {
                Owner = this
            };

            this.DataContext = _metadataViewModel;
        }

        #region Events

        private void _AddButton_Click(object sender, RoutedEventArgs e)
        {
            // After the dialog closes, its MetadataGroupElement is selected, which raises
            // SelectionChanged and so also updates SelectedGroup.
            NewMetadataGroupDialog newMetadataGroupDialog = new NewMetadataGroupDialog(Application.Current.MainWindow, _metadataViewModel, "Group")
            {
                AddingGroup = true,
                Title = Properties.Resources.NewMetadataGroup,
            };
            newMetadataGroupDialog.ShowDialog();
            _ListBoxGroup.SelectedItem = newMetadataGroupDialog.MetadataGroupElement;
        }

        private void _ListBoxGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cast expects list items to be XElement; an empty selection gives a null
            // SelectedGroup.
            _metadataViewModel.SelectedGroup = (System.Xml.Linq.XElement)_ListBoxGroup.SelectedItem;
        }

        private void Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With no selection, e.CanExecute keeps its default of false.
            if (_ListBoxGroup.SelectedItem != null && _ListBoxGroup.SelectedIndex >= 0)
            {
                e.CanExecute = Rename_Delete_CanExceute();
            }
        }

        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteGroup();
        }

        private void Modify_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_ListBoxGroup.SelectedItem != null && _ListBoxGroup.SelectedIndex >= 0)
            {
                // Unlike rename and delete, modify is allowed for the CustomGroupName group too.
                e.CanExecute = _metadataViewModel != null && _metadataViewModel.SelectedGroup != null;
            }
        }

        private void Modify_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ModifyGroup();
        }

        #endregion Events

        private void ModifyGroup()
        {
            if (_metadataViewModel.SelectedGroup != null)
            {
                // The element is kept before the dialog opens so the same group is selected again
                // afterwards.
                var selectedGroup = _metadataViewModel.SelectedGroup;
                var newModifyDialog = new ModifyMetadataDialog(Application.Current.MainWindow, _metadataViewModel) { Title = _metadataViewModel.SelectedGroup.FirstAttribute.Value.ToString() };
                newModifyDialog.ShowDialog();

                _ListBoxGroup.SelectedItem = selectedGroup;
            }
        }

        private void DeleteGroup()
        {
            if (_metadataViewModel.SelectedGroup != null)
            {
                // The old position is kept so the selection stays near the deleted group.
                var currentIndex = _ListBoxGroup.SelectedIndex;

                // A group with unique fields is deleted only after the user confirms a message
                // listing those fields; any other group is deleted without a prompt.
                var uniqueFieldsGroup = _metadataViewModel.CheckUniqueFieldsOnGroup();

                if (uniqueFieldsGroup.Count > 0)
                {
                    string message = Properties.Resources.UniqueFieldsGroup + System.Environment.NewLine + System.Environment.NewLine;
                    foreach (var uniqueFieldName in uniqueFieldsGroup)
                    {
                        message += uniqueFieldName + System.Environment.NewLine;
                    }
                    message += System.Environment.NewLine + Properties.Resources.DeleteGroup + System.Environment.NewLine + System.Environment.NewLine + Properties.Resources.DeleteGroupSummary + System.Environment.NewLine + System.Environment.NewLine + Properties.Resources.DeleteGroupConfirmation;
                    var result = MessageBox.Show(message, Properties.Resources.DeleteMetadataGroup, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    if (result == MessageBoxResult.Yes)
                    {
                        _metadataViewModel.DeleteMetadataGroup();
                    }
                }
                else
                {
                    _metadataViewModel.DeleteMetadataGroup();
                }

                // For example, with 3 items and index 2 deleted, Count becomes 2, so 2 > 1 and
                // index 1 is selected; an emptied list gives -1, which clears the selection. If
                // the user answered No, the same index is selected again.
                if (currentIndex > _ListBoxGroup.Items.Count - 1)
                {
                    _ListBoxGroup.SelectedIndex = _ListBoxGroup.Items.Count - 1;
                }
                else
                {
                    _ListBoxGroup.SelectedIndex = currentIndex;
                }


            }
        }

        private void Rename_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_ListBoxGroup.SelectedItem != null && _ListBoxGroup.SelectedIndex >= 0)
            {
                e.CanExecute = Rename_Delete_CanExceute();
            }
        }

        private bool Rename_Delete_CanExceute()
        {
            // The group is identified by its first attribute's value, compared with a
            // case-sensitive string Equals.
            return (_metadataViewModel != null && _metadataViewModel.SelectedGroup != null && !_metadataViewModel.SelectedGroup.FirstAttribute.Value.Equals(Properties.Resources.CustomGroupName));
        }

        private void Rename_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The add dialog is reused in rename mode and starts with the group's current name.
            NewMetadataGroupDialog newMetadataGroupDialog = new NewMetadataGroupDialog(Application.Current.MainWindow, _metadataViewModel,  _metadataViewModel.SelectedGroup.FirstAttribute.Value.ToString())
            {
                AddingGroup = false,
                Title = Properties.Resources.RenameMetadataGroup,
            };
            newMetadataGroupDialog.ShowDialog();
            _ListBoxGroup.SelectedItem = newMetadataGroupDialog.MetadataGroupElement;
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            // Runs on every close, including the title-bar button, not only after OK.
            _metadataViewModel.SaveFile();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void MetadataGroups_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only double clicks that start on a TextBlock, Image or Border open the modify
            // dialog; clicks on other elements are ignored.
            if (e.OriginalSource is TextBlock || e.OriginalSource is Image || e.OriginalSource is Border)
            {
                ModifyGroup();
            }
        }
    }
}
