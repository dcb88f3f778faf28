/*
 * Holds failover page settings: an application to run and its arguments, whether to run it,
 * impersonation with a user name and password, the detection interval in seconds and the page
 * title. ImpersonateAllowed is computed from Impersonate and RunApplication, so both setters raise
 * its change. Username, Password and FailoverDetectSeconds store their values without raising
 * PropertyChanged, so bindings do not see changes made to them in code. View lets the page model
 * keep a reference to its configuration view.
 */
using System.ServiceProcess;
using Microsoft.Win32;
using Daltemex.Moxie.DSConfiguration.Properties;
using System.Windows;
using Daltemex.Moxie.DSConfiguration.Views;
using System.Windows.Forms;
using Daltemex.Moxie.DSConfiguration.ViewModels;

namespace Daltemex.Moxie.DSConfiguration.ViewModels
{
    public class FailoverViewModel : DSConfigurationViewModel
    {
        #region Fields (8) 

        private string _applicationArgs;
        private string _applicationName;
        private int _failoverDetectSeconds;
        private string _pageTitle;
        private bool _runApplication;
        private bool _impersonate;
        private string _username;
        private string _password;

        #endregion Fields 

        #region Properties (10) 

        public string ApplicationArgs
        {
            get
            {
                return _applicationArgs;
            }
            set
            {
                if (_applicationArgs != value)
                {
                    _applicationArgs = value;
                    OnPropertyChanged("ApplicationArgs");
                }
            }
        }

        public string ApplicationName
        {
            get
            {
                return _applicationName;
            }
            set
            {
                if (_applicationName != value)
                {
                    _applicationName = value;
                    OnPropertyChanged("ApplicationName");
                }
            }
        }

        public bool RunApplication
        {
            get
            {
                return _runApplication;
            }
            set
            {
                // There is no equality check, so every assignment raises both notifications.
                _runApplication = value;
                OnPropertyChanged("RunApplication");
                OnPropertyChanged("ImpersonateAllowed");
            }
        }

        public bool Impersonate
        {
            get
            {
                return _impersonate;
            }
            set
            {
                _impersonate = value;
                OnPropertyChanged("Impersonate");
                OnPropertyChanged("ImpersonateAllowed");
            }
        }

        public bool ImpersonateAllowed
        {
            get
            {
                // True only when both flags are set. For example, Impersonate true with
                // RunApplication false gives false.
                return (Impersonate && RunApplication);
            }
        }

        public string Username
        {
            get { return _username; }
            // Stored without notification.
            set { _username = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        public int FailoverDetectSeconds
        {
            get
            {
                return _failoverDetectSeconds;
            }
            set
            {
                // No validation is done: 0 or negative values are stored as given, and no change
                // is announced.
                _failoverDetectSeconds = value;
            }
        }

        public string PageTitle
        {
            get
            {
                return _pageTitle;
            }
            set
            {
                if (_pageTitle != value)
                {
                    _pageTitle = value;
                    OnPropertyChanged("PageTitle");
                }
            }
        }

        public IConfigurationView View { get; set; }

        #endregion Properties 

        #region Constructors (1) 

        public FailoverViewModel()
            : base()
        {
            // A new page model starts with a 60-second detection interval until it is assigned.
            _failoverDetectSeconds = 60;
        }

        #endregion Constructors 
    }
}
