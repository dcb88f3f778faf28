/*
 * Code-behind for a modal dialog that asks for a value to ignore; its title comes from the
 * localized resources.
 */
using System.Windows;
using Daltemex.Common;
using Daltemex.Script.Dialogs.Properties;

namespace Daltemex.Script.Dialogs
{
    /// <summary>
    /// Interaction logic for IgnoreValuesDialog.xaml
    /// </summary>
    public partial class IgnoreValuesDialog : Window
    {

        public IgnoreValuesDialog()
        {
            InitializeComponent();
            Title = Properties.Resources.ValueToIgnoreTitle;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);
            WindowHelper.SetModalDialogWithNoIconSyle(this);
            _valueToIgnore.Focus();

            // Puts the caret after any preset text instead of selecting it, so typing adds to the
            // text.
            if (!string.IsNullOrEmpty(_valueToIgnore.Text))
            {
                _valueToIgnore.Select(_valueToIgnore.Text.Length, 0);
            }
        }

        private void _valueToIgnore_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // OK is enabled only while the box holds a non-whitespace character, and this is
            // recomputed on every edit.
            BtnOK.IsEnabled = !string.IsNullOrWhiteSpace((sender as System.Windows.Controls.TextBox).Text);
        }


    }
}
