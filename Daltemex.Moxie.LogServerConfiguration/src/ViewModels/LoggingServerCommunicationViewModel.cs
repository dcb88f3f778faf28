using nsoftware.IPWorks;
using Daltemex.Moxie.ContentLogging.Configuration.Model;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Daltemex.Moxie.ContentLogging.Configuration.ViewModels
{
    /// <summary>
    /// A view model for displaying Log Server Communication.
    /// </summary>
    public class LoggingServerCommunicationViewModel : ViewModelBase
    {
        /// <summary>
        /// Cleared whenever the client certificate passphrase changes, so the view must set it true
        /// again before the wizard may advance.
        /// </summary>
        private bool _CanMoveToNextAction;
        private List<string> _certificatesLocalMachine;
        private CertMgr _certManager;
        private bool _selfSigned;
        /// <summary>
        /// Shared instance, so every view model in the wizard reads and writes the same settings
        /// object.
        /// </summary>
        private ConfigOptions _configOptions = ConfigOptions.ConfigurationOptions;

        /// <summary>
        /// Gets the can move to next action.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can move to next action; otherwise, <c>false</c>.
        /// </value>
        public bool CanMoveToNextAction
        {
            get { return _CanMoveToNextAction; }
            set
            {
                _CanMoveToNextAction = value;
                NotifyPropertyChanged(nameof(CanMoveToNextAction));
            }
        }
        /// <summary>
        /// Gets or sets the certificate.
        /// </summary>
        /// <value>
        /// The certificate.
        /// </value>
        public string Certificate
        {
            // The stored value is the display string built in CertManager_OnCertLocalMachineList,
            // "Subject (Expires: date) [thumbprint]", not the raw certificate.
            get { return _configOptions.Certificate; }
            set
            {
                // A null value is ignored entirely: the stored certificate, the self-signed flag
                // and change notification all stay as they were.
                if (value != null)
                {
                    _configOptions.Certificate = value;

                    // The O and OU parts must appear after position 0, while the CN part may start
                    // at 0. The CN match needs the trailing comma, so a name that is only a prefix
                    // of the CN does not match.
                    if ((value.IndexOf("O=Daltemex Corporation", StringComparison.OrdinalIgnoreCase) > 0)
                        && (value.IndexOf("OU=Daltemex Moxie Log Server", StringComparison.OrdinalIgnoreCase) > 0) 
                        && (value.IndexOf(string.Format(CultureInfo.InvariantCulture, "CN={0},", _configOptions.LogServerName), StringComparison.OrdinalIgnoreCase) > -1))
                    {
                        IsSelfSigned = true;
                    }
                    else
                    {
                        IsSelfSigned = false;
                    }
                    NotifyPropertyChanged(nameof(Certificate));
                }
            }
        }

        /// <summary>
        /// Gets or sets the clientCertificate passphrase.
        /// </summary>
        /// <value>
        /// The clientCertificate passphrase.
        /// </value>
        public string CertificatePassphrase
        {
            // Despite the name, this reads and writes the ClientCertificate field of the shared
            // options.
            get { return _configOptions.ClientCertificate; }
            set
            {
                _configOptions.ClientCertificate = value;
                NotifyPropertyChanged(nameof(CertificatePassphrase));
                // only allow next action whenever the connectivity test runs again
                InvalidateVerificationOptions();
            }
        }

        /// <summary>
        /// Gets or sets the certificate store.
        /// </summary>
        /// <value>
        /// The certificate store.
        /// </value>
        public string CertificateStore
        {
            // Raises no change notification of its own; the constructor's NotifyAll covers the
            // initial value.
            get { return _configOptions.CertificateStore; }
            set
            {
                _configOptions.CertificateStore = value;
            }
        }

        /// <summary>
        /// Gets or sets the communication protocol.
        /// </summary>
        /// <value>
        /// The communication protocol.
        /// </value>
        public LogServerProtocol CommunicationProtocol
        {
            get { return _configOptions.LogServerCommunicationProtocol; }
            set
            {
                // The protocol is stored first because the LogServerPortNumber setter below picks
                // the HTTP or HTTPS port field from it.
                _configOptions.LogServerCommunicationProtocol = value;
                if (value == LogServerProtocol.Http)
                {
                    // This writes the port back into the same field it was read from, so each
                    // protocol keeps its own port when the user switches between them.
                    LogServerPortNumber = _configOptions.LogServerHttpPort;
                }
                else if (value == LogServerProtocol.Https)
                {
                    LogServerPortNumber = _configOptions.LogServerHttpsPort;
                }
                NotifyPropertyChanged(nameof(CommunicationProtocol));
                NotifyPropertyChanged(nameof(LogServerPortNumber));
                // IsHttps is derived from the protocol and has no setter, so it must be raised
                // here for the view to refresh.
                NotifyPropertyChanged(nameof(IsHttps));
            }
        }

        public bool IsHttps => CommunicationProtocol == LogServerProtocol.Https;

        /// <summary>
        /// Gets the local machine certificates.
        /// </summary>
        /// <value>
        /// The local machine certificates.
        /// </value>
        public List<string> LocalMachineCertificates
        {
            get { return _certificatesLocalMachine; }
        }

        /// <summary>
        /// Gets or sets the name of the log server.
        /// </summary>
        /// <value>
        /// The name of the log server.
        /// </value>
        public string LogServerName
        {
            get { return _configOptions.LogServerName; }
            set
            {
                _configOptions.LogServerName = value;
                NotifyPropertyChanged(nameof(LogServerName));
            }
        }

        /// <summary>
        /// Gets or sets the log server port.
        /// </summary>
        /// <value>
        /// The log server port.
        /// </value>
        public int LogServerPortNumber
        {
            get
            {
                // Any protocol other than Http maps to the HTTPS port.
                return _configOptions.LogServerCommunicationProtocol == LogServerProtocol.Http ? _configOptions.LogServerHttpPort : _configOptions.LogServerHttpsPort;
            }

            set
            {
                // A new port goes to whichever field matches the current protocol, so set the
                // protocol before the port.
                if (_configOptions.LogServerCommunicationProtocol == LogServerProtocol.Http)
                {
                    _configOptions.LogServerHttpPort = value;
                }
                else
                {
                    _configOptions.LogServerHttpsPort = value;
                }
                NotifyPropertyChanged(nameof(LogServerPortNumber));
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether or not the selected certificate is the default self-signed Moxie certificate.
        /// </summary>
        public bool IsSelfSigned
        {
            get => _selfSigned;
            set
            {
                if (value != _selfSigned)
                {
                    _selfSigned = value;
                    // Bindings to IsSelfSigned are updated through this notification.
                    NotifyPropertyChanged(nameof(IsSelfSigned));
                }
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="LoggingServerCommunicationViewModel" /> class.
        /// </summary>
        public LoggingServerCommunicationViewModel()
        {
            // Must run first: LoadLocalMachineCertificates and the certificate event handler use
            // the list and manager created here.
            SetupCertificateManager();

            // These assignments write values back into the shared options to run the setters' side
            // effects, such as port selection and the self-signed check.
            LogServerName = _configOptions.LogServerName;
            CommunicationProtocol = _configOptions.LogServerCommunicationProtocol;
            LogServerPortNumber = _configOptions.LogServerCommunicationProtocol == LogServerProtocol.Http ? _configOptions.LogServerHttpPort : _configOptions.LogServerHttpsPort;

            // This runs InvalidateVerificationOptions, so CanMoveToNextAction starts false.
            CertificatePassphrase = _configOptions.ClientCertificate;
            Certificate = _configOptions.Certificate;
            CertificateStore = _configOptions.CertificateStore;

            NotifyAll();
        }

        /// <summary>
        /// Are we allowed to proceed based on our being Http or have values in the properties
        /// </summary>
        /// <returns></returns>
        public override bool IsNextButtonAllowed()
        {
            // && binds tighter than ||, so HTTP always passes, while HTTPS needs both a passphrase
            // and a certificate.
            return (!IsHttps || !string.IsNullOrEmpty(CertificatePassphrase) && !string.IsNullOrEmpty(Certificate));
        }

        public void LoadLocalMachineCertificates()
        {
            // The list is cleared before each listing so entries are not added twice.
            _certificatesLocalMachine.Clear();
            // The handler is removed before it is added so repeated loads subscribe it only once
            // and each certificate is added once.
            _certManager.OnCertList -= CertManager_OnCertLocalMachineList;
            _certManager.OnCertList += CertManager_OnCertLocalMachineList;
            _certManager.CertStoreType = CertStoreTypes.cstMachine;
            _certManager.CertStore = "My";
            // The list is sorted only after this returns, which assumes OnCertList fires
            // synchronously during the call.
            _certManager.ListStoreCertificates();
            if (_certificatesLocalMachine != null && _certificatesLocalMachine.Count > 0)
            {
                // Ordinal sorting of the display strings puts the list in subject order.
                _certificatesLocalMachine.Sort();
            }
        }


        internal void InvalidateVerificationOptions()
        {
            CanMoveToNextAction = false;
        }




        #region IPWorks.CertMgr

        private void CertManager_OnCertLocalMachineList(object sender, CertMgrCertListEventArgs e)
        {
            using (Certificate cert = new Certificate(e.CertEncodedB))
            {
                // The format places the thumbprint (index 1) after the expiry date (index 2),
                // giving "Subject (Expires: date) [thumbprint]".
                _certificatesLocalMachine.Add(string.Format(CultureInfo.InvariantCulture, "{0} (Expires: {2}) [{1}]", cert.Subject, cert.ThumbprintSHA1, cert.ExpirationDate));
            }
        }

        #endregion

        private void NotifyAll()
        {
            NotifyPropertyChanged(nameof(LogServerName));
            NotifyPropertyChanged(nameof(CommunicationProtocol));
            NotifyPropertyChanged(nameof(LogServerPortNumber));
            NotifyPropertyChanged(nameof(CertificatePassphrase));
            NotifyPropertyChanged(nameof(Certificate));
            NotifyPropertyChanged(nameof(CertificateStore));
        }

        private void SetupCertificateManager()
        {
            _certificatesLocalMachine = new List<string>();
            _certManager = new CertMgr {RuntimeLicense = "<IPWORKS_RUNTIME_LICENSE>"};
        }

        private void SortCertificatesList()
        {
            if (_certificatesLocalMachine != null && _certificatesLocalMachine.Count > 0)
            {
                _certificatesLocalMachine.Sort();
            }
        }

    }

}
