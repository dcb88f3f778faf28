/*
 * Modal dialog for entering a new name. Each public entry point sets the label, height and warning
 * visibility, fills the text box through NameEdit and shows the dialog; the OK button sets the
 * result to true. Characters listed in the InvalidChars resource are blocked as they are typed and
 * stripped from any other text change, such as a paste.
 */
namespace Daltemex.DataManager
{
    #region "Using Directives"
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Daltemex.DataManager.Properties;
    #endregion

    public partial class RenameDialog : Window
    {
        public string NameEdit
        {
            // Trimmed on both read and write, so leading or trailing spaces never reach the
            // caller.
            get { return _NameEdit.Text.Trim(); }
            set
            {
                _NameEdit.Text = value.Trim();
                _NameEdit.Focus();

                // A name of ten or more characters containing "Workspace" anywhere keeps its first
                // ten characters unselected: for "Workspace 3", only "3" is selected. Other names
                // are fully selected.
                if (_NameEdit.Text.Length >= 10 && _NameEdit.Text.IndexOf("Workspace", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    _NameEdit.Select(10, _NameEdit.Text.Length - 10);
                }
                else
                {
                    _NameEdit.Select(0, _NameEdit.Text.Length);
                }
            }
        }

        public RenameDialog(Window owner)
        {
            Owner = owner;
            InitializeComponent();

            Title = Daltemex.DataManager.Properties.Resources.FolderRename;
            // Registered with handledEventsToo set to true, so the check runs even when another
            // handler has already marked the input handled.
            _NameEdit.AddHandler(UIElement.PreviewTextInputEvent,
                 new TextCompositionEventHandler(_NameEdit_TextInput), true);
        }

        public bool? NewName(string initialValue)
        {
            _RenameWarning.Visibility = Visibility.Collapsed;
            // Smaller than the rename variants because the warning text stays collapsed here.
            Height = 140;
            _Label.Text = Daltemex.DataManager.Properties.Resources.Name;
            NameEdit = initialValue;

            return ShowDialog();
        }

        public bool? RenameFile(string initialValue)
        {
            Title = Daltemex.DataManager.Properties.Resources.FileRename;
            Height = 200;
            _Label.Text = Daltemex.DataManager.Properties.Resources.Name;
            _RenameWarning.Visibility = Visibility.Visible;
            NameEdit = initialValue;

            return ShowDialog();
        }

        public bool? RenameFolder(string initialValue)
        {
            Height = 200;
            _Label.Text = Daltemex.DataManager.Properties.Resources.Name;
            _RenameWarning.Visibility = Visibility.Visible;
            NameEdit = initialValue;

            return ShowDialog();
        }

        private void _NameEdit_TextChanged(object sender, TextChangedEventArgs e)
        {
            string invalid = Daltemex.DataManager.Properties.Resources.InvalidChars;
            TextBox tx = sender as TextBox;
            string txt = string.Empty;

            char value;
            for (int i = 0; i < tx.Text.Length; i++)
            {
                value = tx.Text[i];
                if (!(invalid.Contains(value)))
                {
                    txt += value;
                }
            }

            // Characters are only ever removed, so any difference means an invalid one was
            // present. Reassigning NameEdit raises this handler again, but the cleaned text then
            // matches and the cycle ends; the reassignment also trims and reselects the text.
            if (string.Compare(tx.Text, txt, StringComparison.OrdinalIgnoreCase) != 0)
            {
                // Gives feedback when the user types, pastes or drags and drops invalid characters.
                NameEdit = txt;
            }
        }

        private void _NameEdit_TextInput(object sender, TextCompositionEventArgs e)
        {
            string invalid = Daltemex.DataManager.Properties.Resources.InvalidChars;

            // Only the first character of the composition is checked; a non-ASCII character is
            // encoded as '?', so it is blocked only when '?' is invalid.
            char c = (char)System.Text.Encoding.ASCII.GetBytes(e.Text)[0];

            // The character is upper-cased before lookup, so it is matched against the upper-case
            // form in the resource.
            if (invalid.Contains(c.ToString().ToUpper()))
            {
                e.Handled = true;
            }
        }

        private void _OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
