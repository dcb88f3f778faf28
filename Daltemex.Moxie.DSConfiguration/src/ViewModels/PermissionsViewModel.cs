/*
 * Holds permissions page settings: whether permissions are used, the authentication type, and
 * credentials and connection details for Active Directory, Azure Active Directory and LDAP.
 * AuthenticationType (an int of AuthType) and AuthenticationSelection (one of the display strings
 * in _loginOptions) are kept in step: setting either one updates the other through
 * AuthTypeToAuthSelection or UpdateAuthenticationType. Both mappings rely on the order of
 * _loginOptions: index 0 Active Directory, 1 Azure Active Directory, 2 LDAP, 3 NT. TestConnection
 * is assigned from outside.
 */
using Daltemex.Backbone.Permissions;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Daltemex.Moxie.DSConfiguration.ViewModels
{
    public sealed class PermissionsViewModel : DSConfigurationViewModel
    {
        #region Fields (14) 

        private string _pageTitle;
        private bool _usePermissions;
        private int _authenticationType;
        private string _athenticationSelection;
        private string _activeDirectoryDomain;
        private string _activeDirectoryUserName;
        private string _activeDirectoryPassword;
        private string _LDAPPath;
        private string _LDAPUserName;
        private string _LDAPPassword;
        private string _LDAPServer;
        /// <summary>
        /// Defaults to 0 until set.
        /// </summary>
        private int _LDAPPort;
        private string _azureActiveDirectoryClientId;
        private string _azureActiveDirectoryTenantId;

        #endregion Fields 

        #region Properties (16) 
        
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

        /// <summary>
        /// Returns the backing list itself. Both mapping methods index into it by position, so its
        /// order must stay as initialised.
        /// </summary>
        public List<string> LoginOptions
        {
            get
            {
                return _loginOptions;
            }
        }

        /// <summary>
        /// This setter raises no AuthenticationType notification; bindings only see the change
        /// through AuthenticationSelection's notification.
        /// </summary>
        public int AuthenticationType
        {
            get
            {
                return _authenticationType;
            }
            set
            {
                _authenticationType = value;
                // Example: setting (int)AuthType.LDAP maps to "LDAP". If that differs from the
                // current selection, the selection setter calls UpdateAuthenticationType("LDAP"),
                // which matches index 2 and assigns (int)AuthType.LDAP again. That maps to "LDAP",
                // which now equals the stored selection, so the round trip stops.
                AuthenticationSelection = AuthTypeToAuthSelection(value);
            }
        }

        private string AuthTypeToAuthSelection(int authType)
        {
            // Any value other than LDAP, NT or AzureActiveDirectory, including ActiveDirectory and
            // ints outside the enum, falls to index 0, "Active Directory". If that selection was
            // already current, an out-of-enum int stays in _authenticationType unchanged.
            switch((Daltemex.Backbone.Permissions.AuthType)authType)
            {
                case (Daltemex.Backbone.Permissions.AuthType.LDAP):
                    return _loginOptions[2];

                case (Daltemex.Backbone.Permissions.AuthType.NT):
                    return _loginOptions[3];

                case (Daltemex.Backbone.Permissions.AuthType.AzureActiveDirectory):
                    return _loginOptions[1];

                default:
                    return _loginOptions[0];
            }
        }

        public string AuthenticationSelection
        {
            get
            {
                return _athenticationSelection;
            }
            set
            {
                // This equality guard is what ends the mutual recursion with the
                // AuthenticationType setter.
                if (_athenticationSelection != value)
                {
                    _athenticationSelection = value;
                    // The field is stored before the type is updated, so the nested
                    // AuthenticationType set maps back to an equal selection and stops.
                    UpdateAuthenticationType(value);
                    OnPropertyChanged("AuthenticationSelection");
                }
            }
        }

        private void UpdateAuthenticationType(string authenticationType)
        {
            // Position i in this array is the type for display string i in _loginOptions, so the
            // two must keep the same order and length.
            int[] authTypeArr = new int[] { (int)AuthType.ActiveDirectory, (int)AuthType.AzureActiveDirectory, (int)AuthType.LDAP, (int)AuthType.NT };
            for(int index=0; index < _loginOptions.Count; index++)
            {
	            // Matching ignores case. Text that matches no option leaves AuthenticationType
	            // unchanged while the selection still stores that text. A null selection throws
	            // here, because Equals is called on it.
	            if(authenticationType.Equals(_loginOptions[index], StringComparison.OrdinalIgnoreCase))
                {
                    AuthenticationType = authTypeArr[index];
                }
            }
        }

        public bool UsePermissions
        {
            get
            {
                return _usePermissions;
            }
            set
            {
                if (_usePermissions != value)
                {
                    _usePermissions = value;
                    OnPropertyChanged("UsePermissions");
                }
            }
        }

        public string ActiveDirectoryDomain
        {
            get
            {
                return _activeDirectoryDomain;
            }
            set
            {
                if (_activeDirectoryDomain != value)
                {
                    _activeDirectoryDomain = value;
                    OnPropertyChanged("ActiveDirectoryDomain");
                }
            }
        }

        public string ActiveDirectoryUserName
        {
            get
            {
                return _activeDirectoryUserName;
            }
            set
            {
                if (_activeDirectoryUserName != value)
                {
                    _activeDirectoryUserName = value;
                    OnPropertyChanged("ActiveDirectoryUserName");
                }
            }
        }

        public string ActiveDirectoryPassword
        {
            get
            {
                return _activeDirectoryPassword;
            }
            set
            {
                if (_activeDirectoryPassword != value)
                {
                    _activeDirectoryPassword = value;
                    OnPropertyChanged("ActiveDirectoryPassword");
                }
            }
        }

        public string LDAPPath
        {
            get
            {
                return _LDAPPath;
            }
            set
            {
                if (_LDAPPath != value)
                {
                    _LDAPPath = value;
                    OnPropertyChanged("LDAPPath");
                }
            }
        }

        public string LDAPUserName
        {
            get
            {
                return _LDAPUserName;
            }
            set
            {
                if (_LDAPUserName != value)
                {
                    _LDAPUserName = value;
                    OnPropertyChanged("LDAPUserName");
                }
            }
        }

        public string LDAPPassword
        {
            get
            {
                return _LDAPPassword;
            }
            set
            {
                if (_LDAPPassword != value)
                {
                    _LDAPPassword = value;
                    OnPropertyChanged("LDAPPassword");
                }
            }
        }

        public string LDAPServer
        {
            get
            {
                return _LDAPServer;
            }
            set
            {
                if (_LDAPServer != value)
                {
                    _LDAPServer = value;
                    OnPropertyChanged("LDAPServer");
                }
            }
        }

        public int LDAPPort
        {
            get
            {
                return _LDAPPort;
            }
            set
            {
                if (_LDAPPort != value)
                {
                    _LDAPPort = value;
                    OnPropertyChanged("LDAPPort");
                }
            }
        }

        public string AzureActiveDirectoryClientId
        {
            get
            {
                return _azureActiveDirectoryClientId;
            }
            set
            {
                if (_azureActiveDirectoryClientId != value)
                {
                    _azureActiveDirectoryClientId = value;
                    OnPropertyChanged("AzureActiveDirectoryClientId");
                }
            }
        }

        public string AzureActiveDirectoryTenantId
        {
            get
            {
                return _azureActiveDirectoryTenantId;
            }
            set
            {
                if (_azureActiveDirectoryTenantId != value)
                {
                    _azureActiveDirectoryTenantId = value;
                    OnPropertyChanged("AzureActiveDirectoryTenantId");
                }
            }
        }

        public ICommand TestConnection { get; set; }

        #endregion Properties 

        #region Fields (1) 

        /// <summary>
        /// Field initialisers run before the constructor body, so the list is ready before any
        /// setter can use it. This order defines the index mapping used by both conversion methods.
        /// </summary>
        private readonly List<string> _loginOptions = new List<string>() { "Active Directory", "Azure Active Directory/Entra ID", "LDAP", "NT (local users and groups)" };
        #endregion Fields 

        #region Constructors (1) 

        public PermissionsViewModel()
            : base()
        {
        }

        #endregion Constructors 
    }
}
