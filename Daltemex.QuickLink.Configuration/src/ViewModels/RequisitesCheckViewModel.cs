/*
 * Runs a set of host prerequisite checks once, while the page is constructed, and exposes each
 * result as a bindable flag. Every failing check except the install-folder check appends an error
 * or warning to SummaryCollection. DisplaySummaryCollection is derived from that list after all
 * checks finish. NextAllowed combines the IIS, ASP.NET, install-folder and domain flags;
 * PreviousAllowed is false in every case. Nothing re-runs the checks after construction.
 */
using Daltemex.QuickLink.Configuration.Business;
using Daltemex.QuickLink.Configuration.Models;
using Resources = Daltemex.QuickLink.Resources;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;

namespace Daltemex.QuickLink.Configuration.ViewModels
{
    public class RequisitesCheckViewModel : BaseViewModel, IWizardPage
    {
        /// <summary>
        /// Initialized at declaration so the check methods called from the constructor can add to
        /// it immediately.
        /// </summary>
        private ObservableCollection<OperationNotification> _summaryCollection = new ObservableCollection<OperationNotification>();
        
        #region Constructor
        
        public RequisitesCheckViewModel()
        {
            // Each check returns its flag and may add a notification. Because the fields start
            // false, only passing checks raise PropertyChanged here.
            IsServerOS = CheckOperationalSystem();
            IsIisInstalled = CheckInternetInformationServer();
            IsAspInstalled = CheckAspNetVersion();
            IsFolderInstalled = CheckQuickLinkInstall();
            IsDomainMember = CheckActiveDirectory();
            // Must stay after every check, since it counts the notifications they added; e.g. a
            // domain-joined server with IIS but no registered ASP.NET leaves one error and shows
            // the summary.
            DisplaySummaryCollection = SummaryCollection.Count > 0;
        }

        #endregion Constructor

        #region Properties
        
        private bool _isIisInstalled;
        public bool IsIisInstalled
        {
            get
            {
                return _isIisInstalled;
            }
            set
            {
                if (_isIisInstalled != value)
                {
                    _isIisInstalled = value;
                    RaisePropertyChanged(() => IsIisInstalled);
                    // NextAllowed is derived from this flag, so bindings on it are told to
                    // re-evaluate too.
                    RaisePropertyChanged(() => NextAllowed);
                }
            }
        }

        private bool _isAspInstalled;
        public bool IsAspInstalled
        {
            get
            {
                return _isAspInstalled;
            }
            set
            {
                if (_isAspInstalled != value)
                {
                    _isAspInstalled = value;
                    RaisePropertyChanged(() => IsAspInstalled);
                    RaisePropertyChanged(() => NextAllowed);
                }
            }
        }

        private bool _isDomainMember;
        public bool IsDomainMember
        {
            get
            {
                return _isDomainMember;
            }
            set
            {
                if (_isDomainMember != value)
                {
                    _isDomainMember = value;
                    RaisePropertyChanged(() => IsDomainMember);
                    RaisePropertyChanged(() => NextAllowed);
                }
            }
        }

        private bool _isServerOS;
        public bool IsServerOS
        {
            get
            {
                return _isServerOS;
            }
            set
            {
                if (_isServerOS != value)
                {
                    _isServerOS = value;
                    RaisePropertyChanged(() => IsServerOS);
                    // NextAllowed does not read IsServerOS, so this extra notification causes only
                    // a re-read with an unchanged result.
                    RaisePropertyChanged(() => NextAllowed);
                }
            }
        }

        private bool _isFolderInstalled;
        public bool IsFolderInstalled
        {
            get
            {
                return _isFolderInstalled;
            }
            set
            {
                if (_isFolderInstalled != value)
                {
                    _isFolderInstalled = value;
                    RaisePropertyChanged(() => IsFolderInstalled);
                    RaisePropertyChanged(() => NextAllowed);
                }
            }
        }

        private bool _displaySummaryCollection;
        public bool DisplaySummaryCollection
        {
            get
            {
                return _displaySummaryCollection;
            }
            set
            {
                if (_displaySummaryCollection != value)
                {
                    _displaySummaryCollection = value;
                    RaisePropertyChanged(() => DisplaySummaryCollection);
                }
            }
        }

        public ObservableCollection<OperationNotification> SummaryCollection
        {
            get
            {
                return _summaryCollection;
            }
            set
            {
                if (_summaryCollection != value)
                {
                    // Replacing the collection does not update DisplaySummaryCollection, which
                    // keeps the value computed in the constructor.
                    _summaryCollection = value;
                    RaisePropertyChanged(() => SummaryCollection);
                }
            }
        }

        #endregion Properties
        
        #region IWizardPage Members

        public bool NextAllowed
        {
            get
            {
                // The OS flag is left out, so a machine that passes the other four checks may
                // continue whatever its edition.
                return IsIisInstalled && IsAspInstalled && IsFolderInstalled && IsDomainMember;
            }
        }

        public bool PreviousAllowed
        {
            get
            {
                return false;
            }
        }

        #endregion IWizardPage Members

        #region Private Methods

        private bool CheckInternetInformationServer()
        {
            var info = new InternetInformationServicesDetection();

            if (!info.IsIis75OrAboveInstalled())
            {
                SummaryCollection.Add(new OperationNotification 
                {  
                    Message = string.Format(CultureInfo.CurrentCulture, Resources.QLC.IisNotInstalled),
                    MessageLevel = MessageType.Error
                });
                 
                return false;
            }

            return true;
        }

        private bool CheckAspNetVersion()
        {
            var info = new InternetInformationServicesDetection();

            if (!info.IsAspNet40Registered())
            {
                SummaryCollection.Add(new OperationNotification 
                {
                    Message = string.Format(CultureInfo.CurrentCulture, Resources.QLC.AspNetNotInstalled),
                    MessageLevel = MessageType.Error
                });

                return false;
            }

            return true;
        }

        private bool CheckOperationalSystem()
        {
            var info = new OperatingSystemDetection();
            
            bool isServer = info.IsRunningServer;
            bool isValidVersion = info.IsRunningValidVersion;
            
            // Not running a server edition adds only a warning and does not by itself make the
            // result false.
            if (!isServer)
            {
                SummaryCollection.Add(new OperationNotification 
                {
                    Message = string.Format(CultureInfo.CurrentUICulture, Resources.QLC.NotAServer, info.GetOSVersion()),
                    MessageLevel = MessageType.Warning
                });
            }
            
            // Returns the version-validity flag rather than the server flag, so IsServerOS ends up
            // holding whether the version is valid.
            return isValidVersion;
        }

        private bool CheckActiveDirectory()
        {
            var info = new OperatingSystemDetection();
            if (!info.IsDomainMember)
            {
                SummaryCollection.Add(new OperationNotification
                {
                    Message = string.Format(CultureInfo.CurrentCulture, Resources.QLC.NotOnActiveDirectory),
                    MessageLevel = MessageType.Error
                });

                return false;
            }

            return true;
        }

        private bool CheckQuickLinkInstall()
        {
            // No notification is added when this check fails, so a missing folder blocks
            // NextAllowed without appearing in the summary.
            string folder = RegistryManager.QuickLinkInstallFolder;
            // A null or empty registry value returns false without touching the file system;
            // otherwise the folder must exist at the moment of the check.
            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                return true;
            }
            
            return false;
        }
        #endregion
    }
}
