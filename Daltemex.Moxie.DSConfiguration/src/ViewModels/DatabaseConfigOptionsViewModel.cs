/*
 * Holds the database page's state: the chosen database type from a supported list, server name,
 * port, database name, authentication choice and credentials, plus a create or update command and
 * its status text. Choosing a DatabaseType calls two delegates given at construction. They decide
 * whether a SQL Server database is in use and whether this is a first-time setup, and the results
 * are stored in their own notifying properties. An optional view reference lets callers move
 * keyboard focus to the server or database name editor. The two constructors set up different
 * state, so which one is used decides what works.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Daltemex.Moxie.DSConfiguration.Resources;
using Daltemex.Moxie.DSConfiguration.Views;

namespace Daltemex.Moxie.DSConfiguration.ViewModels
{
    public sealed class DatabaseConfigOptionsViewModel : DSConfigurationViewModel
    {
        /// <summary>
        /// Readonly delegates: set only by the parameterised constructor and null when the
        /// parameterless one is used.
        /// </summary>
        private readonly Func<string, bool> _isSqlServerSelected;
        private readonly Func<bool> _isFirstTimeSetup;
        private readonly List<string> _supportedDatabaseTypes;

        private string _pageTitle;
        private string _databaseType;
        private string _databaseServerName;
        private int _databaseServerPort;
        private string _databaseName;
        private bool _firstTimeSetup;
        private bool _isSqlServerDatabaseUsed;
        /// <summary>
        /// Windows authentication starts selected and SQL authentication does not; the two flags
        /// are stored independently, so setting one does not change the other.
        /// </summary>
        private bool _isWindowsAuth = true;
        private bool _isSqlAuth;

        private string _sQLAuthUserName;
        /// <summary>
        /// The password starts as an empty string while the user name starts as null.
        /// </summary>
        private string _sQLAuthPassword = string.Empty;
        private string _databaseCreateUpdateStatus;

        private ICommand _createUpdateDatabaseCommand;

        /// <summary>
        /// Attached from outside; the focus methods below do nothing while it is null.
        /// </summary>
        internal IConfigurationView View { get; set; }

        /// <summary>
        /// Throws ArgumentNullException for a null in any of the three arguments before storing
        /// anything. This constructor leaves PageTitle and the navigation button visibilities
        /// untouched.
        /// </summary>
        public DatabaseConfigOptionsViewModel(IEnumerable<string> supportedDatabaseTypes,
            Func<string, bool> isSqlServerSelected,
            Func<bool> isFirstTimeSetup)
        {
            if (supportedDatabaseTypes == null)
                throw new ArgumentNullException("supportedDatabaseTypes");
            if (isSqlServerSelected == null)
                throw new ArgumentNullException("isSqlServerSelected");
            if (isFirstTimeSetup == null)
                throw new ArgumentNullException("isFirstTimeSetup");

            // The List constructor copies the items, so later changes to the caller's sequence do
            // not reach this view model; an empty sequence gives an empty list.
            _supportedDatabaseTypes = new List<string>(supportedDatabaseTypes);
            _isSqlServerSelected = isSqlServerSelected;
            _isFirstTimeSetup = isFirstTimeSetup;
        }

        /// <summary>
        /// Sets the title and shows only the Next button, but leaves both delegates null, so
        /// changing DatabaseType on an instance built here updates nothing else.
        /// </summary>
        public DatabaseConfigOptionsViewModel()
        {
            PageTitle = DatabaseOptions.DatabaseSetupPageTitle;
            _supportedDatabaseTypes = new List<string>();
            this.NextButtonVisibility = Visibility.Visible;
            this.PreviousButtonVisibility = Visibility.Collapsed;
            this.FinishButtonVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so callers that add or remove items change
        /// what this view model holds.
        /// </summary>
        public List<string> SupportedDatabaseTypes { get { return _supportedDatabaseTypes; } }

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

        public string DatabaseType
        {
            get { return _databaseType; }
            set
            {
                if (_databaseType != value)
                {
                    _databaseType = value;
                    OnPropertyChanged("DatabaseType");
                    // Called after the field and its notice are updated, so the delegate receives
                    // the new type.
                    OnDatabaseTypeChanged();
                }

            }
        }

        public string DatabaseServerName
        {
            get { return _databaseServerName; }
            set
            {
                if (_databaseServerName != value)
                {
                    _databaseServerName = value;
                    OnPropertyChanged("DatabaseServerName");
                }
            }
        }

        /// <summary>
        /// Stored as given with no range check; it starts at 0.
        /// </summary>
        public int DatabaseServerPort
        {
            get { return _databaseServerPort; }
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
            get { return _databaseName; }
            set
            {
                if (_databaseName != value)
                {
                    _databaseName = value;
                    OnPropertyChanged("DatabaseName");
                }
            }
        }

        public bool FirstTimeSetup
        {
            get { return _firstTimeSetup; }
            set
            {
                if (_firstTimeSetup != value)
                {
                    _firstTimeSetup = value;
                    OnPropertyChanged("FirstTimeSetup");
                }
            }
        }

        public bool IsSqlServerDatabaseUsed
        {
            get { return _isSqlServerDatabaseUsed; }
            set
            {
                if (_isSqlServerDatabaseUsed != value)
                {
                    _isSqlServerDatabaseUsed = value;
                    OnPropertyChanged("IsSqlServerDatabaseUsed");
                }
            }
        }

        public bool IsWindowsAuth
        {
            get { return _isWindowsAuth; }
            set
            {
                if (_isWindowsAuth != value)
                {
                    _isWindowsAuth = value;
                    OnPropertyChanged("IsWindowsAuth");
                }
            }
        }

        public bool IsSqlAuth
        {
            get { return _isSqlAuth; }
            set
            {
                if (_isSqlAuth != value)
                {
                    _isSqlAuth = value;
                    OnPropertyChanged("IsSqlAuth");
                }
            }
        }

        public string SQLAuthUserName
        {
            get { return _sQLAuthUserName; }
            set
            {
                if (_sQLAuthUserName != value)
                {
                    _sQLAuthUserName = value;
                    OnPropertyChanged("SQLAuthUserName");
                }
            }
        }

        public string SQLAuthPassword
        {
            get { return _sQLAuthPassword; }
            set
            {
                if (_sQLAuthPassword != value)
                {
                    _sQLAuthPassword = value;
                    OnPropertyChanged("SQLAuthPassword");
                }
            }
        }

        public string DatabaseCreateUpdateStatus
        {
            get { return _databaseCreateUpdateStatus; }
            set
            {
                if (_databaseCreateUpdateStatus != value)
                {
                    _databaseCreateUpdateStatus = value;
                    OnPropertyChanged("DatabaseCreateUpdateStatus");
                }
            }
        }

        public ICommand CreateUpdateDatabaseCommand
        {
            get { return _createUpdateDatabaseCommand; }
            set
            {
                if (_createUpdateDatabaseCommand != value)
                {
                    _createUpdateDatabaseCommand = value;
                    OnPropertyChanged("CreateUpdateDatabaseCommand");
                }
            }
        }

        public void FocusViewToServerName()
        {
            // The key string goes to the view unchanged; with no view attached the call does
            // nothing.
            if (View != null)
                View.FocusEditor("SqlServerName");
        }

        public void FocusViewToSDatabaseName()
        {
            if (View != null)
                View.FocusEditor("DatabaseName");
        }

        private void OnDatabaseTypeChanged()
        {
            // Only _isSqlServerSelected is checked, which also covers _isFirstTimeSetup because
            // the same constructor assigns both. Example: if the delegate returns true for the new
            // type while the flag was false, IsSqlServerDatabaseUsed flips and raises its notice;
            // if the result is unchanged, nothing is raised.
            if (_isSqlServerSelected != null)
            {
                this.IsSqlServerDatabaseUsed = _isSqlServerSelected(_databaseType);
                this.FirstTimeSetup = _isFirstTimeSetup();
            }
        }
    }
}
