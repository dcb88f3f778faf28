/*
 * Holds a dialog window that lists client certificates in a grid, plus the two change-notifying
 * view models it works with. The owner fills the grid with SetSourceForClientCertificateGrid and
 * registers a callback with SetSelectionAction. Every grid selection change then passes the
 * selected item to that callback, and a double-click runs whatever command is bound to the OK
 * button. ClientCertificateSelectorViewModel carries dialog state and externally supplied
 * commands. ClientCertificateViewModel carries one certificate's store type, store name, subject
 * and thumbprint as text.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using Daltemex.Data;
using Daltemex.Common;
using Daltemex.Common.Backbone;
using Daltemex.PlayerView.Common;

namespace Daltemex.SystemManager.DataPipeSetting
{
    public partial class ClientCertificateSelector : Window
    {
        /// <summary>
        /// Callback set by SetSelectionAction. It stays null until then, and while it is null,
        /// selection changes are ignored.
        /// </summary>
        Action<object> _selectionHandler;

        /// <summary>
        /// Event hookups are made here and undone in the Closed handler. The Loaded handler unhooks
        /// itself after its first run.
        /// </summary>
        public ClientCertificateSelector()
        {
            InitializeComponent();
            _clientCertificatesGrid.GridSelectionChanged += new SelectionChangedEventHandler(_clientCertificatesGrid_GridSelectionChanged);
            _clientCertificatesGrid.GridMouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(_clientCertificatesGrid_GridMouseDoubleClick);
            this.Closed += new EventHandler(ClientCertificateSelector_Closed);
            this.Loaded += new RoutedEventHandler(ClientCertificateSelector_Loaded);
        }

        public void SetSourceForClientCertificateGrid(ObservableCollection<ClientCertificateViewModel> sourceList)
        {
            this._clientCertificatesGrid.BindData(sourceList);
        }

        public void SetSelectionAction(Action<object> selectionHandler)
        {
            _selectionHandler = selectionHandler;
        }

        /// <summary>
        /// A freshly created delegate removes the earlier subscription, because delegates compare
        /// equal by target and method. Loaded is not removed here, since its own handler already
        /// does that.
        /// </summary>
        void ClientCertificateSelector_Closed(object sender, EventArgs e)
        {
            this._clientCertificatesGrid.GridSelectionChanged -= new SelectionChangedEventHandler(_clientCertificatesGrid_GridSelectionChanged);
            _clientCertificatesGrid.GridMouseDoubleClick -= new System.Windows.Input.MouseButtonEventHandler(_clientCertificatesGrid_GridMouseDoubleClick);
            this.Closed -= new EventHandler(ClientCertificateSelector_Closed);
        }

        /// <summary>
        /// Forwards the grid's SelectedItem rather than anything from the event args, so the
        /// callback sees the grid's own view of the selection.
        /// </summary>
        void _clientCertificatesGrid_GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this._selectionHandler != null)
            {
                this._selectionHandler(this._clientCertificatesGrid.SelectedItem);
            }
        }

        /// <summary>
        /// Double-click acts like pressing OK, but only through okButton's Command and only when
        /// CanExecute allows it. A disabled OK therefore also blocks the double-click, and with no
        /// bound command nothing happens.
        /// </summary>
        void _clientCertificatesGrid_GridMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Input.ICommand c = okButton.Command;
            if (c != null && c.CanExecute(null))
            {
                c.Execute(null);
            }
        }

        /// <summary>
        /// Runs once. After unhooking itself it asks CommandManager to re-query CanExecute, so
        /// command-bound buttons pick up their enabled state as soon as the window appears.
        /// </summary>
        void ClientCertificateSelector_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(ClientCertificateSelector_Loaded);
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }
    }

    /// <summary>
    /// Each setter raises PropertyChanged only when the value actually changes, so repeated
    /// assignments do not refresh bindings.
    /// </summary>
    public class ClientCertificateSelectorViewModel : INotifyPropertyChanged
    {
        #region PropertyChanged
        /// <summary>
        /// The public event forwards add and remove to this backing event, which OnPropertyChanged
        /// raises.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this._propertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion PropertyChanged

        /// <summary>
        /// Compared by reference, so assigning the same object again raises no notification.
        /// </summary>
        private object _selectedCertificate;
        public object SelectedCertificate
        {
            get
            {
                return this._selectedCertificate;
            }
            set
            {
                if (_selectedCertificate != value)
                {
                    _selectedCertificate = value;
                    OnPropertyChanged("SelectedCertificate");
                }
            }
        }

        private bool _showFindingProgress;
        public bool ShowFindingProgress
        {
            get
            {
                return this._showFindingProgress;
            }
            set
            {
                if (_showFindingProgress != value)
                {
                    _showFindingProgress = value;
                    OnPropertyChanged("ShowFindingProgress");
                }
            }
        }

        private bool _refreshRequestInProgress;
        public bool RefreshRequestInProgress
        {
            get
            {
                return _refreshRequestInProgress;
            }
            set
            {
                if (_refreshRequestInProgress != value)
                {
                    _refreshRequestInProgress = value;
                    OnPropertyChanged("RefreshRequestInProgress");
                }
            }
        }

        private string _progressMessage;
        public string ProgressMessage
        {
            get
            {
                return _progressMessage;
            }
            set
            {
                if (_progressMessage != value)
                {
                    _progressMessage = value;
                    OnPropertyChanged("ProgressMessage");
                }
            }
        }

        /// <summary>
        /// Commands are assigned from outside this class and can be replaced later. PropertyChanged
        /// lets bound buttons switch to the new command.
        /// </summary>
        private ICommand _refreshListCommand;
        public ICommand RefreshListCommand
        {
            get
            {
                return _refreshListCommand;
            }
            set
            {
                if (_refreshListCommand != value)
                {
                    _refreshListCommand = value;
                    OnPropertyChanged("RefreshListCommand");
                }
            }
        }

        private ICommand _oKCommand;
        public ICommand OKCommand
        {
            get
            {
                return _oKCommand;
            }
            set
            {
                if (_oKCommand != value)
                {
                    _oKCommand = value;
                    OnPropertyChanged("OKCommand");
                }
            }
        }

        private ICommand _cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand;
            }
            set
            {
                if (_cancelCommand != value)
                {
                    _cancelCommand = value;
                    OnPropertyChanged("CancelCommand");
                }
            }
        }
    }

    /// <summary>
    /// Text form of one certificate choice. StoreType holds an enum name such as "CurrentUser",
    /// which ClientCertificateRepository.GetRecord parses back. The string setters compare by
    /// value, so setting "CurrentUser" twice notifies once.
    /// </summary>
    public class ClientCertificateViewModel : INotifyPropertyChanged
    {
        #region PropertyChanged
        private event PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this._propertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion PropertyChanged

        private string _storeType;
        public string StoreType
        {
            get
            {
                return this._storeType;
            }
            set
            {
                if (_storeType != value)
                {
                    _storeType = value;
                    OnPropertyChanged("StoreType");
                }
            }
        }

        private string _storeName;
        public string StoreName
        {
            get
            {
                return this._storeName;
            }
            set
            {
                if (_storeName != value)
                {
                    _storeName = value;
                    OnPropertyChanged("StoreName");
                }
            }
        }

        private string _subjectName;
        public string SubjectName
        {
            get
            {
                return _subjectName;
            }
            set
            {
                if (_subjectName != value)
                {
                    _subjectName = value;
                    OnPropertyChanged("SubjectName");
                }
            }
        }

        private string _sha1Thumbprint;
        public string Sha1Thumbprint
        {
            get
            {
                return _sha1Thumbprint;
            }
            set
            {
                if (_sha1Thumbprint != value)
                {
                    _sha1Thumbprint = value;
                    OnPropertyChanged("Sha1Thumbprint");
                }
            }
        }
    }
}
