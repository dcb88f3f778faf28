/*
 * Holds the settings of a web site being configured and keeps related values in step as they are
 * edited. Each setter acts only when the value really changes, and then raises PropertyChanged for
 * bindings. Most setters also raise ModelChanged, so one listener can react to any edit. Setting
 * Name copies the same name into the attached application pool model. It also rewrites HostName to
 * "<name>.com" while the host name is empty or still mirrors the old name. The port setters
 * refresh the computed port-availability flags and show a warning dialog when both ports are
 * equal.
 */
using Daltemex.QuickLink.Configuration.Business;
using Daltemex.QuickLink.Configuration.Helpers;
using Daltemex.QuickLink.Configuration.Views;
using Resources = Daltemex.QuickLink.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;

namespace Daltemex.QuickLink.Configuration.Models
{
    public class SiteModel : NotificationObject
    {
        #region Event Handling
        /// <summary>
        /// Explicit accessors store subscribers in the private _modelChanged delegate, which
        /// OnModelChanged invokes. It is raised by CreateNewSite, Name, HostName, both ports and
        /// SelectedSslCertificate. SitePath, ApplicationPoolModel, IsTesting and the certificate
        /// collection do not raise it.
        /// </summary>
        public event EventHandler ModelChanged
        {
            add { _modelChanged += value; }
            remove { _modelChanged -= value; }
        }
        protected void OnModelChanged()
        {
            // The null-conditional call skips raising when nothing has subscribed.
            _modelChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion
        #region Property

        public SiteModel()
        {
        }

        private EventHandler _modelChanged;

        private bool _createNewSite;
        public bool CreateNewSite
        {
            get
            {
                return _createNewSite;
            }
            set
            {
                if (_createNewSite != value)
                {
                    _createNewSite = value;
                    RaisePropertyChanged(() => CreateNewSite);
                    OnModelChanged();
                }
            }
        }

        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    // ApplicationPoolModel must be assigned before Name is set, or this line
                    // throws NullReferenceException; the pool's name follows every change of the
                    // site name.
                    ApplicationPoolModel.Name = value;
                    // SetHostName runs before _name is updated, so inside it Name still returns
                    // the previous name, which is how it tells whether HostName was derived from
                    // that old name.
                    SetHostName(value);
                    _name = value;
                    RaisePropertyChanged(() => Name);
                    OnModelChanged();
                }
            }
        }

        private string _hostName;
        public string HostName
        {
            get
            {
                return _hostName;
            }
            set
            {
                if (_hostName != value)
                {
                    _hostName = value;
                    RaisePropertyChanged(() => HostName);
                    OnModelChanged();
                }
            }
        }

        private string _sitePath;
        public string SitePath
        {
            get
            {
                return _sitePath;
            }
            set
            {
                if (_sitePath != value)
                {
                    _sitePath = value;
                    RaisePropertyChanged(() => SitePath);
                }
            }
        }

        private int _bindingHttp;
        public int BindingHttp
        {
            get
            {
                return _bindingHttp;
            }
            set
            {
                if (_bindingHttp != value)
                {
                    _bindingHttp = value;
                    RaisePropertyChanged(() => BindingHttp);
                    // IsHttpPortAvailable is computed from BindingHttp, so bindings are told to
                    // re-read it as well.
                    RaisePropertyChanged(() => IsHttpPortAvailable);                    
                    OnModelChanged();
                    // Runs after the new value is stored, so only an edit that makes the two ports
                    // equal shows the warning; edits that leave them different stay silent.
                    ValidateEqualPorts();
                }
            }
        }

        private int _bindingHttps;
        public int BindingHttps
        {
            get
            {
                return _bindingHttps;
            }
            set
            {
                if (_bindingHttps != value)
                {
                    _bindingHttps = value;
                    RaisePropertyChanged(() => BindingHttps);
                    RaisePropertyChanged(() => IsHttpsPortAvailable);                    
                    OnModelChanged();
                    ValidateEqualPorts();
                }
            }
        }

        /// <summary>
        /// Queried on every read rather than cached, so the answer reflects the port's state at the
        /// moment a binding asks.
        /// </summary>
        public bool IsHttpPortAvailable
        {
            get
            {
                return InternetInformationServicesManager.IsTcpPortAvailable(BindingHttp, "http");
            }
        }

        public bool IsHttpsPortAvailable
        {
            get
            {
                return InternetInformationServicesManager.IsTcpPortAvailable(BindingHttps, "https");
            }
        }

        private IEnumerable<SslCertificateModel> _sslCertificateCollection;
        public IEnumerable<SslCertificateModel> SslCertificateCollection
        {
            get
            {
                return _sslCertificateCollection;
            }
            // Assigning a new collection raises neither PropertyChanged nor ModelChanged, so views
            // already bound to it are not told of the change.
            set
            {
                _sslCertificateCollection = value;
            }
        }

        private SslCertificateModel _selectedSslCertificate;
        public SslCertificateModel SelectedSslCertificate
        {
            get
            {
                return _selectedSslCertificate;
            }
            set
            {
                if (_selectedSslCertificate != value)
                {
                    _selectedSslCertificate = value;
                    RaisePropertyChanged(() => SelectedSslCertificate);
                    OnModelChanged();
                }
            }
        }

        private ApplicationPoolModel _applicationPoolModel;
        public ApplicationPoolModel ApplicationPoolModel
        {
            get
            {
                return _applicationPoolModel;
            }
            set
            {
                if (_applicationPoolModel != value)
                {
                    _applicationPoolModel = value;
                    RaisePropertyChanged(() => ApplicationPoolModel);
                }
            }
        }

        private bool _isTesting;
        public bool IsTesting
        {
            get
            {
                return _isTesting;
            }
            set
            {
                if (_isTesting != value)
                {
                    _isTesting = value;
                    RaisePropertyChanged(() => IsTesting);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Example with old Name "shop" and HostName "shop.com": setting Name to "store" yields
        /// "store.com". A HostName of "intranet.com" is left alone because its label differs from
        /// the old name. "portal.example.org" is left alone because it does not match the pattern.
        /// </summary>
        private void SetHostName(string name)
        {
            // Matches one label of letters, digits, underscores or hyphens followed by ".com",
            // ignoring case, and captures that label as group 1.
            Regex regex = new Regex(@"^([\w\-]*)\.com{1}$", RegexOptions.IgnoreCase);

            // Turns a null HostName into an empty string so regex.Match is never handed null,
            // which would throw ArgumentNullException.
            if (string.IsNullOrEmpty(HostName))
            {
                HostName = string.Empty;
            }
            if (string.IsNullOrEmpty(HostName) || regex.Match(HostName).Success)
            {
                // Clearing the name clears HostName only when its label equals the old name, e.g.
                // "shop.com" with old name "shop".
                if (string.IsNullOrEmpty(name))
                {
                    if (ExtractHostNameNoTld(regex).Equals(Name, System.StringComparison.OrdinalIgnoreCase))
                    {
                        HostName = string.Empty;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(HostName))
                    {
                        // The new name is non-empty on this branch, so indexing its last character
                        // is in range; a name ending in '.' leaves HostName unchanged.
                        if (ExtractHostNameNoTld(regex).Equals(Name, System.StringComparison.OrdinalIgnoreCase) && name[name.Length - 1] != '.')
                        {
                            HostName = string.Format(CultureInfo.CurrentUICulture, "{0}.com", name);
                        }
                    }
                    else
                    {
                        // An empty HostName is always filled from the new name, e.g. "store" gives
                        // "store.com".
                        HostName = string.Format(CultureInfo.CurrentUICulture, "{0}.com", name);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the label before ".com" from the first match, or an empty string when HostName
        /// does not match; an empty result equals only an empty old name.
        /// </summary>
        private string ExtractHostNameNoTld(Regex regex)
        {
            var matches = regex.Matches(HostName);
            var tldLessHostName = string.Empty;

            if (matches.Count >= 1 && matches[0].Groups.Count >= 2)
            {
                tldLessHostName = matches[0].Groups[1].Value;
            }

            return tldLessHostName;
        }

        private void ValidateEqualPorts()
        {
            if (BindingHttp == BindingHttps)
            {
                // MessageBox.Show should be used with the Main Window as a parent to Show
                // this mention can be tested here : https://msdn.microsoft.com/en-us/library/system.windows.window.topmost.aspx , but using Application.Current.MainWindow is not working.
                MessageBox.Show(MainWindow.Instance, Resources.QLC.PortBindingWarning, Resources.QLC.PortBindingTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        #endregion
    }
}
