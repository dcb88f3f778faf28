using System;
using Daltemex.QuickLink.Configuration.Helpers;
using Microsoft.Web.Administration;
using System.Linq.Expressions;

namespace Daltemex.QuickLink.Configuration.Models
{
    /// <summary>
    /// Model to store data of Application Pool section.
    /// </summary>
    public class ApplicationPoolModel : NotificationObject
    {
        /// <summary>
        /// Raised only for changes that affect credential checks (UseCustomAccount, UserName,
        /// Password), not for the other properties.
        /// </summary>
        public event EventHandler OnModelChange;

        /// <summary>
        /// Executes notification against the event handlers to inform to any changes in the model.
        /// </summary>
        protected void OnModelChanged()
        {
            if (OnModelChange != null)
                OnModelChange(this, EventArgs.Empty);
        }
        
        #region Private Fields
        private string _name;
        private string _runtimeVersion;
        private ManagedPipelineMode _pipelineMode;
        private bool _useCustomAccount;
        private string _userName;
        private string _password;
        private string _validationMessage;
        private bool _isUserNameFilled;
        private bool _isCredentialValid;
        #endregion

        #region Public properties

        /// <summary>
        /// Name of the Quicklink Application Pool
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }
        
        /// <summary>
        /// .NET Framework version to use for Quicklink services
        /// </summary>
        public string RuntimeVersion
        {
            get { return _runtimeVersion; }
            set
            {
                if (_runtimeVersion != value)
                {
                    _runtimeVersion = value;
                    RaisePropertyChanged(() => RuntimeVersion);
                }
            }
        }
        
        /// <summary>
        /// Indicator for Quicklink managed pipeline mode either 'Integrated' or 'Classic'
        /// </summary>
        public ManagedPipelineMode PipelineMode
        {
            get { return _pipelineMode; }
            set
            {
                if (_pipelineMode != value)
                {
                    _pipelineMode = value;
                    RaisePropertyChanged(() => PipelineMode);
                }
            }
        }

        /// <summary>
        /// Indicator to select account for Quicklink Application pool.
        /// True to use the custom account for Quicklink Application Pool.
        /// False to use Application Pool Identity (default) account.
        /// </summary>
        public bool UseCustomAccount
        {
            get { return _useCustomAccount; }
            set
            {
                if (_useCustomAccount != value)
                {
                    _useCustomAccount = value;
                    RaisePropertyChanged(() => UseCustomAccount);

                    // Listeners are told after the property notification, so they observe the new
                    // value.
                    OnModelChanged();
                }
            }
        }

        /// <summary>
        /// User name to use for custom application pool
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                    // Any earlier validation result refers to the old user name, so it is cleared
                    // before listeners react.
                    ValidationMessage = "";
                    // Kept in sync with UserName; null and empty both count as not filled.
                    IsUserNameFilled = !string.IsNullOrEmpty(_userName);
                    RaisePropertyChanged(() => UserName);
                    
                    // Raised only after the message is cleared and IsUserNameFilled is updated, so
                    // handlers see a consistent state.
                    OnModelChanged();
                }
            }
        }

        /// <summary>
        /// Password to use for custom application pool
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    // Changing the password also invalidates any earlier validation message.
                    ValidationMessage = "";
                    RaisePropertyChanged(() => Password);

                    OnModelChanged();
                }
            }
        }

        public string ValidationMessage
        {
            get { return _validationMessage; }
            set
            {
                if (_validationMessage != value)
                {
                    _validationMessage = value;
                    RaisePropertyChanged(() => ValidationMessage);
                }
            }
        }

        public bool IsUserNameFilled
        {
            get { return _isUserNameFilled; }
            set
            {
                if (_isUserNameFilled != value)
                {
                    _isUserNameFilled = value;
                    RaisePropertyChanged(() => IsUserNameFilled);
                }
            }
        }

        /// <summary>
        /// Not reset when UserName or Password change; whoever sets it must clear it as well.
        /// </summary>
        public bool IsCredentialValid
        {
            get { return _isCredentialValid; }
            set
            {
                if (_isCredentialValid != value)
                {
                    _isCredentialValid = value;
                    RaisePropertyChanged(() => IsCredentialValid);
                }
            }
            
        }

        #endregion
    }
}
