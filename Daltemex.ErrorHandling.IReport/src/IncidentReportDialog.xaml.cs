using System;
using System.ComponentModel;
using System.Windows;
using Daltemex.Common;

namespace Daltemex.ErrorHandling.IReport
{
    /// <summary>
    /// Shows the identifier the incident service gave the uploaded report.
    /// </summary>
    public partial class IncidentReportDialog : Window, INotifyPropertyChanged, IReportDialog, IDialog
    {
        public IncidentReportDialog()
        {
            InitializeComponent();
            // The dialog is its own DataContext, so bindings to Identifier follow PropertyChanged.
            DataContext = this;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        public string Identifier
        {
            get { return _Identifier; }
            set
            {
                // Ordinal string comparison; setting the same text again raises nothing.
                if (_Identifier != value)
                {
                    _Identifier = value;
                    // Bindings only update the shown identifier through this notification.
                    OnPropertyChanged("Identifier");
                }
            }
        }

        private string _Identifier;

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        bool? IDialog.ShowDialog()
        {
            return ShowDialog();
        }
    }
}
