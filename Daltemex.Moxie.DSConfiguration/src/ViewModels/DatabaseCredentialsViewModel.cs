/*
 * Holds a database page's server, port, database name, authentication choice, SQL credentials and
 * test command. IsWindowsAuth and IsSqlAuth are kept mutually exclusive: switching one on switches
 * the other off through WinAuthSelected or SQLAuthSelected. Switching one off does not switch the
 * other on, so both can be false. The setters notify only on a real change, except
 * IsSqlServerDatabaseUsed, which is a plain auto-property that never notifies.
 */
using System.Windows;
using System.Windows.Input;

namespace Daltemex.Moxie.DSConfiguration.ViewModels
{
    public sealed class DatabaseCredentialsViewModel : DSConfigurationViewModel
    {
        #region Fields (9) 

        private string _pageTitle;
        private string _databaseServerName;
        /// <summary>
        /// Defaults to 0 until set. No range check is made here, so any int is stored.
        /// </summary>
        private int _databaseServerPort;
        private string _databaseName;
        private bool _isWindowsAuth;
        private bool _isSqlAuth;
        private string _SQLAuthUserName;
        /// <summary>
        /// Starts as an empty string, while the user name starts as null.
        /// </summary>
        private string _SQLAuthPassword = "";
        private ICommand _TestDatabaseConnection;

        #endregion Fields 

        #region Properties (10) 

        public string PageTitle
        {
            get { return _pageTitle; }
            set
            {
                if (_pageTitle != value)
                {
                    _pageTitle = value;
                    OnPropertyChanged("PageTitle");
                }
            }
        }

        public string DatabaseServerName
        {
            get
            {
                return _databaseServerName;
            }
            set
            {
                if (_databaseServerName != value)
                {
                    _databaseServerName = value;
                    OnPropertyChanged("DatabaseServerName");
                }
            }
        }

        public int DatabaseServerPort
        {
            get
            {
                return _databaseServerPort;
            }
            set
            {
                if (_databaseServerPort != value)
                {
                    _databaseServerPort = value;
                    OnPropertyChanged("DatabaseServerPort");
                }
            }
        }

        public string DatabaseName
        {
            get
            {
                return _databaseName;
            }
            set
            {
                if (_databaseName != value)
                {
                    _databaseName = value;
                    OnPropertyChanged("DatabaseName");
                }
            }
        }

        /// <summary>
        /// Plain auto-property with no notification, so a binding does not see later changes unless
        /// something else makes it re-read the value.
        /// </summary>
        public bool IsSqlServerDatabaseUsed { get; set; }

        public bool IsWindowsAuth
        {
            get
            {
                return _isWindowsAuth;
            }
            set
            {
                if (_isWindowsAuth != value)
                {
                    _isWindowsAuth = value;
                    // This notification is raised before the other flag is cleared, so listeners
                    // briefly see both flags true.
                    OnPropertyChanged("IsWindowsAuth");

                    // Example: with IsSqlAuth true, setting IsWindowsAuth to true calls
                    // WinAuthSelected, which sets IsSqlAuth to false. SQLAuthSelected then sees
                    // false and does nothing, and the != guards end the chain.
                    WinAuthSelected();
                }
            }
        }

        public bool IsSqlAuth
        {
            get
            {
                return _isSqlAuth;
            }
            set
            {
                if (_isSqlAuth != value)
                {
                    _isSqlAuth = value;
                    OnPropertyChanged("IsSqlAuth");

                    SQLAuthSelected();
                }
            }
        }

        public string SQLAuthUserName
        {
            get
            {
                return _SQLAuthUserName;
            }
            set
            {
                if (_SQLAuthUserName != value)
                {
                    _SQLAuthUserName = value;
                    OnPropertyChanged("SQLAuthUserName");
                }
            }
        }

        public string SQLAuthPassword
        {
            get
            {
                return _SQLAuthPassword;
            }
            set
            {
                // Strings compare by value here, so retyping the same password raises nothing.
                if (_SQLAuthPassword != value)
                {
                    _SQLAuthPassword = value;
                    OnPropertyChanged("SQLAuthPassword");
                }
            }
        }

        public ICommand TestDatabaseConnection
        {
            get
            {
                return _TestDatabaseConnection;
            }
            set
            {
                if (_TestDatabaseConnection != value)
                {
                    _TestDatabaseConnection = value;
                    OnPropertyChanged("TestDatabaseConnection");
                }
            }
        }

        #endregion Properties 

        #region Constructors (1) 

        public DatabaseCredentialsViewModel()
            : base() { }

        #endregion Constructors 

        #region Methods (2) 

        // Private Methods (2) 

        private void WinAuthSelected()
        {
            // Acts only when the flag has just become true. Clearing Windows authentication leaves
            // SQL authentication as it is.
            if (IsWindowsAuth)
                IsSqlAuth = false;
        }

        private void SQLAuthSelected()
        {
            if (IsSqlAuth)
                IsWindowsAuth = false;
        }
        #endregion Methods 
    }
}
