using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Daltemex.Common {
    /// <summary>
    /// Code-behind for an exception dialog.
    /// </summary>
    public partial class ExceptionDialog : Window {

        #region DependencyProperty Declaration

        /// <summary>
        /// Exception string to be displayed.
        /// </summary>
        public static readonly DependencyProperty ExceptionProperty = DependencyProperty.Register("Exception", typeof(String), typeof(ExceptionDialog), new UIPropertyMetadata("Gathering exception information..."));

        /// <summary>
        /// Exception string to be displayed.
        /// </summary>
        public string Exception {
            // The default value, shown until a caller sets it, is the "Gathering exception
            // information..." text.
            get { return (string)GetValue(ExceptionProperty); }
            set { SetValue(ExceptionProperty, value); }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public ExceptionDialog() {
            // HeaderTextBlock is created by InitializeComponent, so this call must come before it
            // is used.
            InitializeComponent();

            // Display current process 
            System.Diagnostics.Process process = System.Diagnostics.Process.GetCurrentProcess();
            // MainWindowTitle is empty when the process has no main window with a title, and the
            // header then starts with the fixed sentence.
            Title = process.MainWindowTitle; // HeaderTextBlock is defined in XAML

            HeaderTextBlock.Text = Title + " has encountered an unexpected exception and will have to close. We are sorry for the inconvenience.";
        }
        #endregion
    }
}
