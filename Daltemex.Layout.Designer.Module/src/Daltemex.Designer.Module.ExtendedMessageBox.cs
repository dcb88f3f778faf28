/*
 * Shows a modal message dialog, centred on its owner, with a "remember my choice" check box. The
 * caller gets the chosen result as the return value and the check box state through the out
 * parameter.
 */
using System.Windows;
using Daltemex.Presentation.Design.Controls;
using Daltemex.Presentation.Design.Properties;

namespace Daltemex.Presentation.Design
{
    internal static class ExtendedMessageBox
    {
        public static MessageBoxResult Show(Window window, string messageBoxText, string caption, MessageBoxButton button, MessageBoxResult defaultResult, out bool rememberOutput)
        {
            var extendedMessageBoxDialog = new ExtendedMessageBoxDialog();

            extendedMessageBoxDialog.Title = caption;
            extendedMessageBoxDialog._MessageText.Text = messageBoxText;
            extendedMessageBoxDialog.Buttons = button;
            // Result starts as defaultResult and is read back after the dialog closes, so
            // defaultResult is returned if nothing in the dialog replaces it.
            extendedMessageBoxDialog.Result = defaultResult;
            extendedMessageBoxDialog.Owner = window;
            extendedMessageBoxDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            extendedMessageBoxDialog._RememberCheckBox.Content = Properties.Resources.RememberMyChoice;

            extendedMessageBoxDialog.ShowDialog();

            // An indeterminate (null) check box counts as unticked.
            rememberOutput = extendedMessageBoxDialog._RememberCheckBox.IsChecked.GetValueOrDefault();

            return extendedMessageBoxDialog.Result;
        }
    }
}
