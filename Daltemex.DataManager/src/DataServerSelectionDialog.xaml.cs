/*
 * Lets the user pick one alias from a list passed in by the caller. The constructor stores the
 * list, and a null list keeps the empty default. The Loaded handler binds the list to the combo
 * box and preselects the first entry. The Select button copies the combo box text into
 * SelectedAlias and closes the dialog with true.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Daltemex.DataManager
{
    /// <summary>
    /// Interaction logic for DataServerSelectionDialog.xaml
    /// </summary>
    public partial class DataServerSelectionDialog : Window
    {
        private List<string> _ListOfAliases = new List<string>();
        private string _SelectedAlias = null;

        public List<string> ListOfAliases
        {
            get { return _ListOfAliases; }
            set { _ListOfAliases = value; }
        }
        public string SelectedAlias
        {
            get { return _SelectedAlias; }
            set { _SelectedAlias = value; }
        }

        public DataServerSelectionDialog(List<string> list)
        {
            InitializeComponent();
            if (list != null)
                _ListOfAliases = list;
        }

        private void _ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves SelectedAlias as the load handler set it, which is the first alias
            // when the list is not empty. Callers must therefore check the dialog result, not
            // SelectedAlias alone.
            DialogResult = false;
        }

        private void _ButtonSelect_Click(object sender, RoutedEventArgs e)
        {
            _SelectedAlias = _ComboBoxAlias.Text;
            DialogResult = true;
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            _ComboBoxAlias.ItemsSource = _ListOfAliases;
            if (_ComboBoxAlias.Items.Count > 0)
            {
                _ComboBoxAlias.SelectedItem = _ComboBoxAlias.Items[0];
                _ComboBoxAlias.Text = _ComboBoxAlias.SelectedItem.ToString();
                _SelectedAlias = _ComboBoxAlias.Text;
            }
        }
    }
}
