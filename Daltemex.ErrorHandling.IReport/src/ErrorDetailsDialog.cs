/*
 * A modal WPF window that shows error details and the location of a bug report file, and binds its
 * XAML to its own properties. Each property raises PropertyChanged only when its value actually
 * changes. The Send and Cancel buttons close the window by setting DialogResult to true or false.
 * The Restart flag remains readable after the window closes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Daltemex.Common;

namespace Daltemex.ErrorHandling.IReport
{
    public partial class ErrorDetailsDialog : Window, INotifyPropertyChanged, IDetailsDialog, IDialog
    {
        public ErrorDetailsDialog()
        {
            InitializeComponent();
            // Bindings in the markup resolve against this window's Restart, Details and
            // BugFileReport properties.
            DataContext = this;
        }

        /// <summary>
        /// Styling happens here rather than in the constructor because the native window handle
        /// exists only once the source is initialized.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }

        private void ExpandButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the mouse-down as handled when the expander is already open and the click hit
            // the expander itself, so it cannot collapse. Clicks whose Source is a child element
            // still pass through.
            if (e.Source == ExpandButton && ExpandButton.IsExpanded)
            {
                e.Handled = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window closes it, and ShowDialog then returns this
            // value.
            DialogResult = false;
        }

        private void SendReport_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        public bool Restart
        {
            get { return _Restart; }
            set
            {
                // The equality check stops bindings from being notified when the same value is
                // assigned again.
                if (_Restart != value)
                {
                    _Restart = value;
                    OnPropertyChanged("Restart");
                }
            }
        }

        public string Details
        {
            get { return _Details; }
            set
            {
                if (_Details != value)
                {
                    _Details = value;
                    OnPropertyChanged("Details");
                }
            }
        }

        public string BugFileReport
        {
            get { return _bugFileReport; }
            set
            {
                if (_bugFileReport != value)
                {
                    _bugFileReport = value;
                    OnPropertyChanged("BugFileReport");
                }
            }
        }

        private bool _Restart;
        private string _Details;
        private string _bugFileReport;

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private void Email_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start("mailto:support@daltemex.example");
        }

        private void FileLink_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Cuts the path at its last separator to get the containing folder, and quotes it so
            // spaces survive. For example, C:\Logs\bug.xml opens Explorer on "C:\Logs".
            Process.Start("explorer.exe", "\"" + _bugFileReport.Substring(0, _bugFileReport.LastIndexOf(Path.DirectorySeparatorChar)) + "\"");
        }

        /// <summary>
        /// The explicit interface member lets callers that only hold an IDialog get the modal
        /// result.
        /// </summary>
        bool? IDialog.ShowDialog()
        {
            return ShowDialog();
        }
    }
}
