/*
 * View model for generating one client certificate. It exposes the record being edited, an export
 * file path and a visibility for the generate UI, and each of these raises PropertyChanged when it
 * changes. The commands and the two bool flags are plain auto-properties that raise no
 * notification, so a bound view does not see later changes to them.
 */
namespace DPServerAuthConfig.ViewModel
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    public sealed class ClientRecordViewModel : INotifyPropertyChanged
    {
        private event PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = _propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ClientRecordModel Data
        {
            get { return _data; }
            set
            {
                // Models are compared by reference, so assigning the same instance raises nothing.
                // Edits inside the model are raised by the model itself and not as a change to
                // Data.
                if (value != _data)
                {
                    _data = value;
                    OnPropertyChanged("Data");
                }
            }
        }

        public string CertificateExportFilePath
        {
            get { return _certificateExportFilePath; }
            set
            {
                if (value != _certificateExportFilePath)
                {
                    _certificateExportFilePath = value;
                    OnPropertyChanged("CertificateExportFilePath");
                }
            }
        }

        public Visibility GenVisibility
        {
            get { return _genVisibility; }
            set
            {
                if (value != _genVisibility)
                {
                    _genVisibility = value;
                    OnPropertyChanged("GenVisibility");
                }
            }
        }

        /// <summary>
        /// Set by whoever builds this view model, and null until then.
        /// </summary>
        public ICommand GenerateCertificateCommand { get; set; }

        public ICommand ClearCommand { get; set; }

        public ICommand SelectCertificateExportPathCommand { get; set; }

        public ICommand CloseCommand { get; set; }

        public bool CanExecuteGenerate { get; set; }

        public bool GenerateCertificateCompleted { get; set; }

        private ClientRecordModel _data;
        private string _certificateExportFilePath;
        /// <summary>
        /// Starts as Hidden, so the generate UI stays hidden until something assigns another
        /// Visibility.
        /// </summary>
        private Visibility _genVisibility = Visibility.Hidden;
    }
}
