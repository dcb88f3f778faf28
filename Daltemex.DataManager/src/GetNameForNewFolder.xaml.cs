/*
 * Shows a dialog for naming a new folder and hands the decisions to a WorkspaceImportViewModel
 * taken from the window's DataContext. OK only asks the model to check that the name is unique.
 * The dialog closes when CloseUI or Cancel sets DialogResult. Every close notifies the model
 * through OnClosing. While the user types, the model may swap the text for a corrected version.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using Daltemex.Controls;

namespace Daltemex.DataManager
{
    /// <summary>
    /// Interaction logic for GetNewWorkspaceName.xaml
    /// </summary>
    public partial class GetNameForNewFolder : Window, IGetWorkspaceNameView
    {
        private bool _IsCancelled = false;
        private WorkspaceImportViewModel _Model = null;

        public GetNameForNewFolder()
        {
            InitializeComponent();
            // The model is captured only through this event, so every handler below checks it for
            // null in case the DataContext is unset or not a WorkspaceImportViewModel.
            this.DataContextChanged += GetNameForNewFolder_DataContextChanged;
        }

        void GetNameForNewFolder_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _Model = e.NewValue as WorkspaceImportViewModel;
        }

        private void _ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            if(_Model != null)
            {
                _Model.CancelClicked();
            }

            // Setting DialogResult closes a modally shown window, which runs OnClosing and so
            // calls the model's Close.
            this.DialogResult = false;
        }

        private void _ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            if(_Model != null)
            {
                // The dialog is not closed here, so DialogResult stays unset until CloseUI is
                // called.
                _Model.ValidateWorkspaceNameUniqness();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (_Model != null)
            {
                // Runs for every way the window closes, including the title-bar button.
                _Model.Close();
            }
            base.OnClosing(e);
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            _ButtonCancel.Content = Localized.GetCommonString(Localized.MoxieCommon.MC_CANCEL);
            _ButtonOk.Content = Localized.GetCommonString(Localized.MoxieCommon.MC_OK);

            Keyboard.Focus(_TextBoxNameNewFolder);
            // Selecting the whole suggested name lets the first keystroke replace it.
            _TextBoxNameNewFolder.Select(0, _TextBoxNameNewFolder.Text.Length);

            // Start validation
            if (_Model != null)
                _Model.StartValidation();
        }

        private void _TextBoxNameNewFolder_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            // If import package has validation error do not correct the file name.
            if (_Model != null && textBox != null)
            {
                string actual = textBox.Text;
                string original;
                int selectionStart = textBox.SelectionStart;

                // The model returns the corrected text through original, and the text is rewritten
                // only while the import package is valid.
                if (_Model.ImportPackageIsValid && _Model.InvalidCharactersAreReplaced(actual, out original))
                {
                    textBox.Text = original;
                    if (!string.IsNullOrEmpty(original))
                    {
                        // Setting Text moves the caret, so the old position is restored but
                        // clamped to the new length; for example, a caret at 7 with a 5-character
                        // result ends at 5.
                        textBox.SelectionStart = (selectionStart <= original.Length) ? selectionStart : original.Length;
                    }
                }
            }
        }

        public void CloseUI(bool status)
        {
            if (status == true)
            {
                this.DialogResult = true;
            }
            else
            {
                this.DialogResult = false;
            }
        }

        
    }
}
