using System;
using System.Windows;
using Daltemex.Common;

namespace Daltemex.ErrorHandling.IReport
{
    /// <summary>
    /// Asks whether to retry a failed upload; ShowDialog returns true for retry.
    /// </summary>
    public partial class FailedConnectionDialog : Window, IDialog
    {
        public FailedConnectionDialog()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The window's handle exists from here on, which a style change on the window needs.
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }

        private void Retry_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window; ShowDialog then returns true.
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing by the title bar also makes ShowDialog return false.
            DialogResult = false;
        }

        /// <summary>
        /// Forwards to Window.ShowDialog, so callers through IDialog block the same way.
        /// </summary>
        bool? IDialog.ShowDialog()
        {
            return ShowDialog();
        }
    }
}
