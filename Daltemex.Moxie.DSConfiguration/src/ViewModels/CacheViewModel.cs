/*
 * Holds the state of a cache-location page: the location, optional impersonation credentials, the
 * result of an access test and the commands bound to its buttons. Edits to the location, user
 * name, password or impersonation flag call PrepareForCacheTest, which marks access as invalid,
 * re-enables the test and resets the status text, so a location must be tested again after each
 * such edit. CacheAccessIsValid drives both the test button's enabled state and the status colour.
 * The commands are assigned from outside; the class does not run them itself.
 */
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Principal;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using Daltemex.Moxie.DSConfiguration.Properties;

namespace Daltemex.Moxie.DSConfiguration.ViewModels
{
    /// <summary>
    /// Inherits the wizard navigation commands and change notification from
    /// DSConfigurationViewModel.
    /// </summary>
    public sealed class CacheViewModel : DSConfigurationViewModel
    {
        #region Fields (13) 

        private ICommand _browseForCacheLocation;
        /// <summary>
        /// Result of the last access test. Cleared by PrepareForCacheTest whenever an input
        /// changes.
        /// </summary>
        private bool _cacheAccessIsValid;
        private string _cacheLocation;
        private bool _cacheMoveEnabled;
        private bool _cacheTestIsEnabled;
        private string _fileCacheAccessStatus;
        private bool _ignoreCacheMove;
        private ICommand _MoveCacheLocation;
        private string _pageTitle;
        private string _password;
        private ICommand _testCacheAccess;
        private bool _useImpersonation;
        private string _userName;

        #endregion Fields 

        #region Properties (16) 

        public ICommand BrowseForCacheLocation
        {
            get
            {
                return _browseForCacheLocation;
            }
            set
            {
                if (_browseForCacheLocation != value)
                {
                    _browseForCacheLocation = value;
                    OnPropertyChanged("BrowseForCacheLocation");
                }
            }
        }
        
        public bool CacheAccessIsValid
        {
            get
            {
                return _cacheAccessIsValid;
            }
            set
            {
                _cacheAccessIsValid = value;
                // The test button is enabled exactly while access is not confirmed: a successful
                // result (true) disables it, and a reset (false) enables it again. The setter has
                // no equality check, so every assignment notifies.
                CacheTestIsEnabled = !value;
                OnPropertyChanged("CacheAccessIsValid");
                // FileCacheAccessStatusColor is computed from this field, so its change is raised
                // here for bindings to fetch the new brush.
                OnPropertyChanged("FileCacheAccessStatusColor");
            }
        }

        public string CacheLocation
        {
            get
            {
                return _cacheLocation;
            }
            set
            {
                if (_cacheLocation != value)
                {   
                    _cacheLocation = value;
                    // PrepareForCacheTest runs before this setter's own notification and also
                    // raises CacheLocation, so one change notifies CacheLocation twice.
                    // CacheMoveEnabled and CacheMoveOpacity are re-announced even though their
                    // values are not changed here.
                    PrepareForCacheTest();
                    OnPropertyChanged("CacheLocation");
                    OnPropertyChanged("CacheMoveEnabled");
                    OnPropertyChanged("CacheMoveOpacity");
                }
            }

        }

        public bool CacheMoveEnabled
        {
            get
            {
                return _cacheMoveEnabled;
            }
            set
            {
                if (_cacheMoveEnabled != value)
                {
                    _cacheMoveEnabled = value;
                    _cacheMoveOpacity = value ? 1.0 : 0.4;
                    OnPropertyChanged("CacheMoveEnabled");
                    OnPropertyChanged("CacheMoveOpacity");
                }
            }

        }

        public bool CacheTestIsEnabled
        {
            get
            {
                return _cacheTestIsEnabled;
            }
            set
            {
                _cacheTestIsEnabled = value;
                OnPropertyChanged("CacheTestIsEnabled");
            }
        }

        private double _cacheMoveOpacity = 1.0;
        public double CacheMoveOpacity
        {
            get
            {
                // Computed from _cacheMoveEnabled alone: 1.0 when moving is enabled, 0.6
                // otherwise.
                return _cacheMoveEnabled ? 1.0 : .6;
            }
        }

        public string FileCacheAccessStatus
        {
            get
            {
                return _fileCacheAccessStatus;
            }
            set
            {
                _fileCacheAccessStatus = value;
                OnPropertyChanged("FileCacheAccessStatus");
                // CacheTestIsEnabled is re-announced alongside the status text even though its
                // value is not changed here.
                OnPropertyChanged("CacheTestIsEnabled");
            }

        }

        public Brush FileCacheAccessStatusColor
        {
            get
            {
                // DarkGreen after a successful test, and Red otherwise, including before any test
                // has run.
                return _cacheAccessIsValid ? Brushes.DarkGreen : Brushes.Red;
            }
        }

        public ICommand MoveCacheLocation
        {
            get
            {
                return _MoveCacheLocation;
            }
            set
            {
                if (_MoveCacheLocation != value)
                {
                    _MoveCacheLocation = value;
                    OnPropertyChanged("MoveCacheLocation");
                }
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

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                // The reset runs before the value is stored and without an equality check, so even
                // assigning the same password invalidates an earlier successful test.
                PrepareForCacheTest();
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// Plain auto-property with no notification. It is the value ResetCacheLocation restores.
        /// </summary>
        public string SavedCacheLocation { get; set; }

        public ICommand TestCacheAccess
        {
            get
            {
                return _testCacheAccess;
            }
            set
            {
                if (_testCacheAccess != value)
                {
                    _testCacheAccess = value;
                    OnPropertyChanged("TestCacheAccess");
                }
            }

        }

        public bool UseImpersonation
        {
            get
            {
                return _useImpersonation;
            }
            set
            {
                if (value != _useImpersonation)
                {
                    _useImpersonation = value;
                    OnPropertyChanged("UseImpersonation");
                    // Unlike UserName and Password, this resets the test only when the value
                    // really changes.
                    PrepareForCacheTest();
                }
            }

        }

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                OnPropertyChanged("UserName");
                // Every assignment, even of the same name, resets the test state.
                PrepareForCacheTest();
            }

        }

        #endregion Properties 

        #region Constructors (1) 

        public CacheViewModel()
        {
        }

        #endregion Constructors 

        #region Methods (2) 

        // Private Methods (2) 

        private void PrepareForCacheTest()
        {
            // Setting this to false also enables the test button and switches the status colour to
            // red, through the CacheAccessIsValid setter.
            CacheAccessIsValid = false;
            // The status text shows the TestButton resource string until a test sets a new status.
            FileCacheAccessStatus = Properties.Resources.TestButton;

            OnPropertyChanged("CacheLocation");
        }

        private void ResetCacheLocation()
        {
            // Writes the field directly, bypassing the CacheLocation setter, so restoring the
            // saved location does not reset the test state.
            _cacheLocation = SavedCacheLocation;
            OnPropertyChanged("CacheLocation");
        }

        #endregion Methods 

    }
}
