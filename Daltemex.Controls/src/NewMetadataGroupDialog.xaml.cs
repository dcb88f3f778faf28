/*
 * Runs a small window that names a new metadata group or renames the selected one. AddingGroup
 * decides which view model call OK_Executed makes. OK_CanExecute validates the text on every
 * command requery, showing a warning row and enlarging the window when the name is already taken
 * or contains a character from the InvalidChars resource. The resulting group element and trimmed
 * name are exposed to the caller.
 */
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using System.Linq;
using System;

namespace Daltemex.Controls
{
    /// <summary>
    /// Interaction logic for NewMetadataGroupDialog.xaml
    /// </summary>
    public partial class NewMetadataGroupDialog : Window
    {
        /// <summary>
        /// Set by the caller before the dialog is shown; false means OK renames SelectedGroup.
        /// </summary>
        public bool AddingGroup { get; set; }
        public string MetadataGroupName
        {
            get { return _NameEdit.Text.Trim(); }
            set
            {
                // Trims the value, focuses the box and selects part of the text so typing replaces
                // it. For "Group 3", Select(5, 2) highlights " 3"; text without "Group" is
                // selected in full.
                _NameEdit.Text = value.Trim();
                _NameEdit.Focus();
                if (_NameEdit.Text.IndexOf("Group", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    _NameEdit.Select(5, _NameEdit.Text.Length - 5);
                }
                else
                {
                    _NameEdit.Select(0, _NameEdit.Text.Length);
                }
            }
        }

        /// <summary>
        /// Starts as the view model's SelectedGroup, so it is still set if the dialog is cancelled.
        /// </summary>
        public XElement MetadataGroupElement { get; private set; }

        public NewMetadataGroupDialog(Window owner, CustomMetadataViewModel metadataViewModel, string initialValue)
        {
            Owner = owner;

            DataContext = metadataViewModel;

            InitializeComponent();

            // Passing true registers the handler even for input that other handlers already marked
            // handled.
            _NameEdit.AddHandler(PreviewTextInputEvent, new TextCompositionEventHandler(_NameEdit_TextInput), true);
            _NameWarning.Visibility = System.Windows.Visibility.Collapsed;
            // 140 is the compact height with the warning row collapsed; OK_CanExecute switches
            // between this and 200.
            Height = 140;
            _Label.Text = Properties.Resources.NameWithColon;

            MetadataGroupName = initialValue;

            MetadataGroupElement = (DataContext as CustomMetadataViewModel).SelectedGroup;
        }

        private void _NameEdit_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
        }

        private void _NameEdit_TextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
        }

        #region OK Command
        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Each requery first resets to the no-warning layout, so a warning disappears as soon
            // as the text becomes valid.
            _NameWarning.Visibility = System.Windows.Visibility.Collapsed;
            Height = 140;
            System.Windows.GridLength wHeight = new System.Windows.GridLength(1, System.Windows.GridUnitType.Auto);
            _globalGrid.RowDefinitions[2].Height = wHeight;
            // A name matching any group's first attribute, ignoring case, blocks OK and shows the
            // rename warning.
            if (!string.IsNullOrEmpty(_NameEdit.Text) && (DataContext as CustomMetadataViewModel).Groups.Any(f => f.FirstAttribute.Value.Equals(_NameEdit.Text, StringComparison.OrdinalIgnoreCase)))
            {
                _NameWarning.Visibility = System.Windows.Visibility.Visible;
                _TextWarning.Text = Properties.Resources.RenameWarning;
                Height = 200;
                wHeight = new System.Windows.GridLength(55, System.Windows.GridUnitType.Auto);
                _globalGrid.RowDefinitions[2].Height = wHeight;
                e.CanExecute = false;
            }
            else
            {
                string invalidChars = Properties.Resources.InvalidChars;
                bool containsInvalidChar = false;
                foreach (char ch in _NameEdit.Text)
                {
                    // Any single character listed in the InvalidChars resource disables OK.
                    if (invalidChars.Contains(ch))
                    {
                        containsInvalidChar = true;
                        break;
                    }

                }

                if (containsInvalidChar) 
                {
                    _NameWarning.Visibility = System.Windows.Visibility.Visible;
                    _TextWarning.Text = Properties.Resources.InvalidWarning;
                    Height = 200;
                    wHeight = new System.Windows.GridLength(55, System.Windows.GridUnitType.Auto);
                    _globalGrid.RowDefinitions[2].Height = wHeight;
                    e.CanExecute = false;
                }
                else
                {
                    // Whitespace-only text passes the character check but still leaves OK
                    // disabled.
                    e.CanExecute = !string.IsNullOrWhiteSpace(_NameEdit.Text);
                }

                
            }
        }

        private void OK_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (AddingGroup)
            {
                // Stores the element returned by the view model, so callers get the group that was
                // created or renamed.
                MetadataGroupElement = (DataContext as CustomMetadataViewModel).AddMetadataGroup(_NameEdit.Text);
            }
            else
            {
                MetadataGroupElement = (DataContext as CustomMetadataViewModel).RenameMetadataGroup(_NameEdit.Text);
            }
            // Goes through the setter, so the stored name is trimmed.
            MetadataGroupName = _NameEdit.Text;
            // Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
            // return true.
            DialogResult = true;
        }
        #endregion
    }
}
