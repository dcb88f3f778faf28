/*
 * Main list view model. It holds the observable collection of all records, the storage file path,
 * the script path, the current selection and the commands. Two computed flags have no setters, so
 * StorageFilePath and SelectedRecords raise the flags' change notifications to make bindings read
 * them again. The collection is never replaced, so a view can bind to it once and still see
 * additions and removals.
 */
namespace DPServerAuthConfig.ViewModel
{
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Input;

    public class DPSClientRecordsViewModel : INotifyPropertyChanged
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

        public ObservableCollection<ClientRecordModel> AllClientRecords
        {
            get { return _allClientRecords; }
        }

        public string StorageFilePath
        {
            get { return _storageFilePath; }
            set
            {
                if (value != _storageFilePath)
                {
                    _storageFilePath = value;
                    OnPropertyChanged("StorageFilePath");
                    // IsGenerateCertEnabled depends on this path, so it is announced here as well.
                    // For example, setting the path to "" turns the flag false.
                    OnPropertyChanged("IsGenerateCertEnabled");
                }
            }
        }

        public string PowershellScriptsPath
        {
            get { return _powershellScriptsPath; }
            set
            {
                if (value != _powershellScriptsPath)
                {
                    _powershellScriptsPath = value;
                    OnPropertyChanged("PowershellScriptsPath");
                }
            }
        }

        public IList SelectedRecords
        {
            get { return _selectedRecords; }
            set
            {
                // This is raised before the equality check and before the field is updated. A list
                // whose contents change while its reference stays the same, such as a grid's
                // SelectedItems, still refreshes IsRemoveEnabled. When a new list is assigned, a
                // handler that reads the flag synchronously still sees the old list.
                OnPropertyChanged("IsRemoveEnabled");
                if (value != _selectedRecords)
                {
                    _selectedRecords = value;
                    OnPropertyChanged("SelectedRecords");
                }
            }
        }

        public bool IsRemoveEnabled
        {
            // False for a null or empty selection. One selected record gives true.
            get { return _selectedRecords != null && _selectedRecords.Count > 0; }
        }

        public bool IsGenerateCertEnabled
        {
            // An empty string counts the same as null.
            get { return !string.IsNullOrEmpty(StorageFilePath); }
        }

        public ICommand GenerateCertificateCommand { get; set; }

        public ICommand RemoveClientRecordCommand { get; set; }

        public ICommand SelectStorageFilePathCommand { get; set; }

        public ICommand SelectPowershellScriptsPathCommand { get; set; }

        public ICommand RefreshCommand { get; set; }

        private string _storageFilePath;
        private string _powershellScriptsPath;
        private IList _selectedRecords;
        private ObservableCollection<ClientRecordModel> _allClientRecords = new ObservableCollection<ClientRecordModel>();
    }
}
