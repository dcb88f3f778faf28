/*
 * Drives the wizard page that sets up the IIS website and application pool. It loads the site
 * whose id is stored in the registry, or prepares defaults for a new one, and re-runs form
 * validation whenever the models raise change events. It tests the pool account against Active
 * Directory on a background thread. ExecuteOperation then updates the found site, or creates the
 * pool and site, grants the account rights on install subfolders and writes the site id and HTTPS
 * port back to the registry. The shared credential info follows the pool account as it changes,
 * and RollbackOperation undoes creation only when this instance created the site.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Daltemex.QuickLink.Configuration.Business;
using Daltemex.QuickLink.Configuration.Helpers;
using Daltemex.QuickLink.Configuration.Models;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Security.Interfaces;
using ILogService = Daltemex.QuickLink.Logging.Interfaces.ILogService;
using LogService = Daltemex.QuickLink.Configuration.Business.LogService;
using Microsoft.Web.Administration;
using Daltemex.QuickLink.Configuration.Views.Overview;
using QLC_Resources = Daltemex.QuickLink.Resources.QLC;

namespace Daltemex.QuickLink.Configuration.ViewModels
{
    public class SetupWebsiteViewModel : BaseViewModel, IWizardPage
    {
        #region Constants
        /// <summary>
        /// Runtime version assigned to the application pool on every execute, before the site is
        /// updated or created.
        /// </summary>
        private const string RUNTIMEVERSION = "v4.0";
        /// <summary>
        /// One manager instance serves every IIS lookup, create, update and remove call made by
        /// this page.
        /// </summary>
        private readonly InternetInformationServicesManager iisManager = new InternetInformationServicesManager();
        #endregion

        #region Private Fields
        /// <summary>
        /// Credential record handed in by the caller. The pool account's user name and password are
        /// copied into it as they change, and a finished credential test sets its IsValid flag.
        /// </summary>
        private CredentialInfo _credentialInfo;
        private ILogService _logService;
        private IActiveDirectoryQuerier _activeDirectory;
        private SiteModel _siteModel;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets a value indicating whether next is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if next is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool NextAllowed
        {
            // Re-evaluated on each read. The model change handlers raise PropertyChanged for it so
            // bindings query it again.
            get { return ValidateForm(); }
        }

        /// <summary>
        /// Gets a value indicating whether previous is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if previous is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool PreviousAllowed
        {
            get { return true; }
        }

        /// <summary>
        /// Set only after CreateWebsite reports success. RollbackOperation removes the site and
        /// pool only when it is true.
        /// </summary>
        public bool IsWebsiteCreatedByTool { get; set; }

        public SiteModel SiteModel
        {
            get { return _siteModel; }
            set
            {
                // The equality check avoids a PropertyChanged notification when the same model is
                // assigned again.
                if (_siteModel != value)
                {
                    _siteModel = value;
                    RaisePropertyChanged(() => SiteModel);
                }
            }
        }

        #endregion

        public SetupWebsiteViewModel(ref CredentialInfo credentialInfo)
        {
            _logService = new LogService();
            _activeDirectory = new Security.ActiveDirectoryQuerier(_logService);
            
            _credentialInfo = credentialInfo;
            SiteModel = null;
            // A stored id of zero or less means no site has been recorded, so the IIS lookup is
            // skipped and defaults are built below.
            long siteId = RegistryManager.QuickLinkSiteId;
            if (siteId > 0)
            {
                SiteModel = iisManager.GetWebsiteById(siteId);
            }

            // Also covers a stored id whose lookup returns null: a new site is prepared instead.
            if (SiteModel != null)
            {
                // An existing site turns off form checks and operations: ValidateForm returns true
                // and HasOperations returns false.
                SiteModel.CreateNewSite = false;

                // Seeds the shared credential info with the existing site's pool account.
                _credentialInfo.FullUserName = SiteModel.ApplicationPoolModel.UserName;
            }
            else
            {
                // Defaults for a new site are HTTP 80, HTTPS 443, a custom pool account and the
                // loaded certificate list to choose from. IsUserNameFilled stays false until a
                // credential test finishes.
                SiteModel = new SiteModel();
                SiteModel.ApplicationPoolModel = new ApplicationPoolModel();
                SiteModel.SslCertificateCollection = iisManager.GetSslCertificates();
                SiteModel.ApplicationPoolModel.UseCustomAccount = true;
                SiteModel.BindingHttp = 80;
                SiteModel.BindingHttps = 443;
                SiteModel.ApplicationPoolModel.IsUserNameFilled = false;
                SiteModel.CreateNewSite = true;
            }

            // Subscribed after SiteModel is final, so both paths get the handlers that keep
            // NextAllowed and the credentials current.
            SiteModel.ModelChanged += SiteModel_OnModelChange;
            SiteModel.ApplicationPoolModel.OnModelChange += ApplicationPoolModel_OnModelChange;
        }

        /// <summary>
        /// On every pool model change, raises NextAllowed and copies the current pool user name and
        /// password into the shared credential info.
        /// </summary>
        private void ApplicationPoolModel_OnModelChange(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => NextAllowed);
            _credentialInfo.FullUserName = SiteModel.ApplicationPoolModel.UserName;
            _credentialInfo.Password = SiteModel.ApplicationPoolModel.Password;
        }

        private void SiteModel_OnModelChange(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => NextAllowed);
        }

        /// <summary>
        /// Returns false at the first missing or invalid field, in this order: name, host name,
        /// both ports, SSL certificate, then the user name when a custom account is used. Unlike
        /// ExecuteOperation it does not require the domain backslash, so Next can be enabled with a
        /// user name that execution rejects.
        /// </summary>
        private bool ValidateForm()
        {
            if (!SiteModel.CreateNewSite)
            {
                return true;
            }

            if (String.IsNullOrEmpty(SiteModel.Name))
            {
                return false;
            }

            if (string.IsNullOrEmpty(SiteModel.HostName))
            {
                return false;
            }

            // Ports are checked as text. The pattern accepts 0 through 65535: 8080 matches the
            // four-digit branch and 65535 the last branch, while 65536 and any value with a minus
            // sign fail.
            Match matchHttp = Regex.Match(SiteModel.BindingHttp.ToString(CultureInfo.InvariantCulture),
                                         @"^([0-9]{1,4}|[1-5][0-9]{4}|6[0-4][0-9]{3}|65[0-4][0-9]{2}|655[0-2][0-9]|6553[0-5])$",
                                         RegexOptions.IgnoreCase);

            if (!matchHttp.Success)
            {
                return false;
            }

            Match matchHttps = Regex.Match(SiteModel.BindingHttps.ToString(CultureInfo.InvariantCulture),
                                          @"^([0-9]{1,4}|[1-5][0-9]{4}|6[0-4][0-9]{3}|65[0-4][0-9]{2}|655[0-2][0-9]|6553[0-5])$",
                                          RegexOptions.IgnoreCase);

            if (!matchHttps.Success)
            {
                return false;
            }

            if (SiteModel.SelectedSslCertificate == null)
            {
                return false;
            }

            if (SiteModel.ApplicationPoolModel.UseCustomAccount && string.IsNullOrEmpty(SiteModel.ApplicationPoolModel.UserName))
            {
                return false;
            }

            return true;
        }

        #region Delegates
        /// <summary>
        /// Each read creates a new command bound to OnTestCredential.
        /// </summary>
        public ICommand TestCredentialCommand
        {
            get { return new DelegateCommand(OnTestCredential); }
        }
        /// <summary>
        /// Clears IsUserNameFilled and sets IsTesting before the check runs, then restores both on
        /// the UI thread when it ends.
        /// </summary>
        private void OnTestCredential()
        {
            SiteModel.ApplicationPoolModel.IsUserNameFilled = false;
            SiteModel.IsTesting = true;

            // BeginInvoke runs the delegate on a thread pool thread. The delegate itself is passed
            // as the state object, so the callback can call EndInvoke on it to get the result.
            AsyncTestCredential.BeginInvoke(SiteModel, result =>
            {
                var testCredential = result.AsyncState as Func<SiteModel, TestCredentialResult>;
                var resultModel = testCredential.EndInvoke(result);

                // The callback runs off the UI thread, so the model updates that drive bindings
                // are marshalled through the application dispatcher.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    SiteModel.ApplicationPoolModel.ValidationMessage = resultModel.Message;
                    SiteModel.ApplicationPoolModel.IsCredentialValid = resultModel.IsValid;
                    _credentialInfo.IsValid = resultModel.IsValid;
                    SiteModel.ApplicationPoolModel.IsUserNameFilled = true;
                    SiteModel.IsTesting = false;
                }));
            },
              AsyncTestCredential);
        }

        /// <summary>
        /// This lambda is a field initializer and cannot reach the current instance. It therefore
        /// builds a separate view model, which reads the registry and IIS again, just to call its
        /// TestCredential. Every exception is caught and turned into an invalid result carrying the
        /// exception message, so EndInvoke in the callback always receives a result.
        /// </summary>
        Func<SiteModel, TestCredentialResult> AsyncTestCredential = siteModel =>
        {
            ILogService logger = new LogService();
            TestCredentialResult result = new TestCredentialResult();
            CredentialInfo credentialInfo = new CredentialInfo();
            try
            {
                // A null user name skips this check. TestCredential then returns false and the
                // result is ValidationFailed.
                if (siteModel.ApplicationPoolModel.UserName != null)
                {
                    // Check if username contain a "\"
                    if (siteModel.ApplicationPoolModel.UserName.Count(x => x == '\\') != 1)
                    {
                        result.Message = QLC_Resources.ValidationFailed;
                        result.IsValid = false;
                        return result;
                    }
                }

                // Separate credential record: whatever the new view model writes into it does not
                // reach this page's _credentialInfo.
                var viewModel = new SetupWebsiteViewModel(ref credentialInfo);

                if (viewModel.TestCredential(siteModel))
                {
                    result.Message = QLC_Resources.ValidationSuccessful;
                    result.IsValid = true;
                }
                else
                {
                    result.Message = QLC_Resources.ValidationFailed;
                    result.IsValid = false;
                }

                return result;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, MethodBase.GetCurrentMethod());
                result.IsValid = false;
                result.Message = ex.Message;
                return result;
            }
        };
        #endregion

        /// <summary>
        /// A new site is the only case with operations. For an existing site, SummaryViewModel
        /// skips this page's steps.
        /// </summary>
        public override bool HasOperations()
        {
            if (!SiteModel.CreateNewSite)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lines without a leading tab become numbered steps in SummaryViewModel.GenerateSteps, and
        /// tab-prefixed lines are listed under them. This gives two headed steps: pool creation and
        /// permissions. The folder lines name the same six folders that
        /// CheckAndSetPermissionCustomAccount grants rights on, built the same way by appending the
        /// subfolder to the install folder.
        /// </summary>
        public override IEnumerable<string> RetrieveSummarySteps()
        {
            var result = new List<string>();
            string path = RegistryManager.QuickLinkInstallFolder;

            result.Add(QLC_Resources.CreateIisAppPool);
            // Built before the CreateNewSite check, so it reads No only if the method is called
            // for an existing site.
            result.Add(String.Format(CultureInfo.InstalledUICulture, "\t" + QLC_Resources.CreateWebsite + " {0}", SiteModel.CreateNewSite ? QLC_Resources.Yes : QLC_Resources.No));

            if (SiteModel.CreateNewSite)
            {
                result.Add(String.Format(CultureInfo.InstalledUICulture, "\t" + QLC_Resources.WebsiteName + " {0}", SiteModel.Name));
                result.Add(String.Format(CultureInfo.InstalledUICulture, "\t" + QLC_Resources.HostName + " {0}", SiteModel.HostName));
                result.Add(String.Format(CultureInfo.InstalledUICulture, "\t" + QLC_Resources.BindingHttp + " {0}", SiteModel.BindingHttp));
                result.Add(String.Format(CultureInfo.InstalledUICulture, "\t" + QLC_Resources.BindingHttps + " {0}", SiteModel.BindingHttps));
                // Requires a selected certificate, the same condition ValidateForm checks before
                // Next is allowed.
                result.Add(String.Format(CultureInfo.InstalledUICulture, "\t" + QLC_Resources.SslCertificate + " {0}", SiteModel.SelectedSslCertificate.Name));

                result.Add(String.Format(CultureInfo.InstalledUICulture, "\t" + QLC_Resources.RunAppPoolAccount + " {0}", SiteModel.ApplicationPoolModel.UseCustomAccount ? QLC_Resources.Yes : QLC_Resources.No));
                if (SiteModel.ApplicationPoolModel.UseCustomAccount)
                {
                    result.Add(String.Format(CultureInfo.InstalledUICulture, "\t" + QLC_Resources.Username + " {0}", SiteModel.ApplicationPoolModel.UserName));
                }

                // Second headed step. Each folder line below reads To <user> At <install
                // folder><subfolder>.
                result.Add(QLC_Resources.SetPermissions);
                result.Add(String.Format(CultureInfo.InstalledUICulture, "\t" + QLC_Resources.To + " {0} " + QLC_Resources.At + " {1}{2}", SiteModel.ApplicationPoolModel.UserName, path, @"App_Data"));
                result.Add(String.Format(CultureInfo.InstalledUICulture, "\t" + QLC_Resources.To + " {0} " + QLC_Resources.At + " {1}{2}", SiteModel.ApplicationPoolModel.UserName, path, @"ErrorLogs"));
                result.Add(String.Format(CultureInfo.InstalledUICulture, "\t" + QLC_Resources.To + " {0} " + QLC_Resources.At + " {1}{2}", SiteModel.ApplicationPoolModel.UserName, path, @"Content\LibraryLayout"));
                result.Add(String.Format(CultureInfo.InstalledUICulture, "\t" + QLC_Resources.To + " {0} " + QLC_Resources.At + " {1}{2}", SiteModel.ApplicationPoolModel.UserName, path, @"Content\LibraryZone"));
                result.Add(String.Format(CultureInfo.InstalledUICulture, "\t" + QLC_Resources.To + " {0} " + QLC_Resources.At + " {1}{2}", SiteModel.ApplicationPoolModel.UserName, path, @"Content\Upload"));
                result.Add(String.Format(CultureInfo.InstalledUICulture, "\t" + QLC_Resources.To + " {0} " + QLC_Resources.At + " {1}{2}", SiteModel.ApplicationPoolModel.UserName, path, @"Content\PendingApproval"));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Repeats the form checks with one error message per failure and adds the domain check. It
        /// then tests credentials and sets folder permissions before any IIS call. CreateNewSite is
        /// not consulted here: update or create depends only on whether the registry id resolves to
        /// a site. Any exception is logged and returned as an error notification with false.
        /// </summary>
        public override bool ExecuteOperation(out IList<OperationNotification> messageCollection)
        {
            messageCollection = new List<OperationNotification>();

            try
            {
                if (string.IsNullOrEmpty(SiteModel.Name))
                {
                    messageCollection.Add(new OperationNotification { Message = QLC_Resources.WebsiteNameMissing, MessageLevel = MessageType.Error });

                    return false;
                }

                if (string.IsNullOrEmpty(SiteModel.HostName))
                {
                    messageCollection.Add(new OperationNotification { Message = QLC_Resources.HostNameMissing, MessageLevel = MessageType.Error });

                    return false;
                }

                Match matchHttp = Regex.Match(SiteModel.BindingHttp.ToString(CultureInfo.InvariantCulture),
                                             @"^([0-9]{1,4}|[1-5][0-9]{4}|6[0-4][0-9]{3}|65[0-4][0-9]{2}|655[0-2][0-9]|6553[0-5])$",
                                             RegexOptions.IgnoreCase);

                if (!matchHttp.Success)
                {
                    messageCollection.Add(new OperationNotification { Message = QLC_Resources.HttpBindingInvalid, MessageLevel = MessageType.Error });

                    return false;
                }

                Match matchHttps = Regex.Match(SiteModel.BindingHttps.ToString(CultureInfo.InvariantCulture),
                                              @"^([0-9]{1,4}|[1-5][0-9]{4}|6[0-4][0-9]{3}|65[0-4][0-9]{2}|655[0-2][0-9]|6553[0-5])$",
                                              RegexOptions.IgnoreCase);

                if (!matchHttps.Success)
                {
                    messageCollection.Add(new OperationNotification { Message = QLC_Resources.HttpsBindingInvalid, MessageLevel = MessageType.Error });
                    return false;
                }

                if (SiteModel.SelectedSslCertificate == null)
                {
                    messageCollection.Add(new OperationNotification { Message = QLC_Resources.SelectSsl, MessageLevel = MessageType.Error });
                    return false;
                }

                if (SiteModel.ApplicationPoolModel.UseCustomAccount && string.IsNullOrEmpty(SiteModel.ApplicationPoolModel.UserName))
                {
                    messageCollection.Add(new OperationNotification { Message = QLC_Resources.AppPoolUsernameMissing, MessageLevel = MessageType.Error });
                    return false;
                }

                // Check if username contain a "\"
                if (SiteModel.ApplicationPoolModel.UseCustomAccount)
                {
                    // Example: CORP\svc passes with one backslash, while svc or CORP\x\svc fail
                    // with DomainMissing.
                    if (SiteModel.ApplicationPoolModel.UserName.Count(x => x == '\\') != 1)
                    {
                        messageCollection.Add(new OperationNotification { Message = QLC_Resources.DomainMissing, MessageLevel = MessageType.Error });
                        return false;
                    }
                }

                // Read again at execute time, so the choice between update and create follows the
                // registry as it is now.
                long siteId = RegistryManager.QuickLinkSiteId;
                SiteModel currentSite = iisManager.GetWebsiteById(siteId);
                string path = RegistryManager.QuickLinkInstallFolder;

                // Set Permissions
                if (SiteModel.ApplicationPoolModel.UseCustomAccount && !CheckAndSetPermissionCustomAccount(SiteModel, currentSite))
                {
                    // Reached only when the credential test inside
                    // CheckAndSetPermissionCustomAccount fails, which is that method's only false
                    // result.
                    messageCollection.Add(new OperationNotification { Message = QLC_Resources.ApplicationPoolCredentialsInvalid, MessageLevel = MessageType.Error });
                    return false;
                }

                // The fixed pool settings and the install folder as site path are applied to the
                // model before either IIS call, so update and create both use them.
                SiteModel.ApplicationPoolModel.RuntimeVersion = RUNTIMEVERSION;
                SiteModel.ApplicationPoolModel.PipelineMode = ManagedPipelineMode.Integrated;
                SiteModel.SitePath = RegistryManager.QuickLinkInstallFolder;

                // A positive id alone is not enough. If the lookup found no site, currentSite is
                // null and a new pool and site are created.
                if (siteId > 0 && currentSite != null)
                {
                    iisManager.UpdateWebsite(SiteModel);

                    // Writes back the same id and records the HTTPS port, which may have changed.
                    RegistryManager.QuickLinkSiteId = siteId;
                    RegistryManager.QuickLinkHttpsPort = SiteModel.BindingHttps;
                    messageCollection.Add(new OperationNotification { Message = QLC_Resources.WebsiteUpdated, MessageLevel = MessageType.Information });
                }
                else
                {
                    iisManager.CreateApplicationPool(SiteModel.ApplicationPoolModel);

                    // CreateWebsite returns true or throws (e.g. on a duplicate name); when it
                    // throws, the new pool is removed again.
                    bool isWebsiteCreated;
                    try
                    {
                        isWebsiteCreated = iisManager.CreateWebsite(SiteModel);
                    }
                    catch
                    {
                        iisManager.RemoveApplicationPool(SiteModel.ApplicationPoolModel.Name);
                        throw;
                    }

                    // The id is only stored and the rollback flag only set when creation succeeds.
                    if (isWebsiteCreated)
                    {
                        IsWebsiteCreatedByTool = true;
                        // The id is looked up by name after creation and stored, so the
                        // constructor finds this site on the next run.
                        siteId = iisManager.GetWebsiteIdByName(SiteModel.Name);
                        RegistryManager.QuickLinkSiteId = siteId;
                        RegistryManager.QuickLinkHttpsPort = SiteModel.BindingHttps;
                    }

                    messageCollection.Add(new OperationNotification { Message = QLC_Resources.WebsiteCreated, MessageLevel = MessageType.Information });
                }

                return true;
            }
            catch (Exception ex)
            {
                _logService.LogError(ex, MethodBase.GetCurrentMethod());
                messageCollection.Add(new OperationNotification { Message = ex.Message, MessageLevel = MessageType.Error });
                return false;
            }
        }

        /// <summary>
        /// Removes the site and pool by name only for a new site that this instance created;
        /// otherwise it does nothing. Always returns true.
        /// </summary>
        public override bool RollbackOperation(out IList<OperationNotification> messageCollection)
        {
            messageCollection = new List<OperationNotification>();

            if (SiteModel.CreateNewSite)
            {
                if (IsWebsiteCreatedByTool)
                {
                    iisManager.RemoveWebsite(SiteModel.Name);
                    iisManager.RemoveApplicationPool(SiteModel.ApplicationPoolModel.Name);
                    messageCollection.Add(new OperationNotification { Message = QLC_Resources.WebsiteRemoved, MessageLevel = MessageType.Information });
                }
            }

            return true;
        }

        /// <summary>
        /// Tests the credentials only when there is no current site, or when the user name differs
        /// from the current pool's (compared case-insensitively). An unchanged account skips the
        /// password check. Permissions are then granted on all six folders whenever the check
        /// passes or is skipped.
        /// </summary>
        private bool CheckAndSetPermissionCustomAccount(SiteModel siteModel, SiteModel currentSite)
        {
            bool result = true;

            if (currentSite != null)
            {
                // Example: CORP\svc against corp\SVC compares equal, so no test is run.
                if (string.Compare(SiteModel.ApplicationPoolModel.UserName, currentSite.ApplicationPoolModel.UserName, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    result = TestCredential(SiteModel);
                }
            }
            else
            {
                result = TestCredential(SiteModel);
            }

            if (!result)
            {
                return false;
            }

            // Subfolder names are appended without a separator, so each path is a subfolder of the
            // install folder only when that value ends with one.
            string path = RegistryManager.QuickLinkInstallFolder;

            // Set Permission for all custom accounts because QL don't would know if there was a change to an older username
            DirectoryPermissionManager.SetDirectorySecurity(path + @"App_Data", siteModel.ApplicationPoolModel.UserName);
            DirectoryPermissionManager.SetDirectorySecurity(path + @"ErrorLogs", siteModel.ApplicationPoolModel.UserName);
            DirectoryPermissionManager.SetDirectorySecurity(path + @"Content\Upload", siteModel.ApplicationPoolModel.UserName);
            DirectoryPermissionManager.SetDirectorySecurity(path + @"Content\LibraryZone", siteModel.ApplicationPoolModel.UserName);
            DirectoryPermissionManager.SetDirectorySecurity(path + @"Content\LibraryLayout", siteModel.ApplicationPoolModel.UserName);
            DirectoryPermissionManager.SetDirectorySecurity(path + @"Content\PendingApproval", siteModel.ApplicationPoolModel.UserName);

            return true;
        }

        /// <summary>
        /// Valid only when the user name has exactly one backslash and the Active Directory lookup
        /// returns a user with a non-empty unique identifier. A null user name gives false. Only
        /// the part after the backslash goes to ValidateUser, so for CORP\svc the query uses svc
        /// and the domain part is not used. A null password is sent as an empty string.
        /// </summary>
        private bool TestCredential(SiteModel siteModel)
        {
            if (siteModel == null)
            {
                throw new ArgumentNullException("siteModel");
            }

            bool result = false;
            string userName = string.Empty;

            if (siteModel.ApplicationPoolModel.UserName != null)
            {
                { // Check if username contain a "\"
                    if (siteModel.ApplicationPoolModel.UserName.Count(x => x == '\\') == 1)
                    {
                        IUser user = null;
                        string[] values = siteModel.ApplicationPoolModel.UserName.Split('\\');

                        if (values.Length == 2)
                        {
                            userName = values[1];

                            user = _activeDirectory.ValidateUser(userName, siteModel.ApplicationPoolModel.Password ?? string.Empty);
                        }

                        if (user != null && !string.IsNullOrEmpty(user.UniqueIdentifier))
                        {
                            result = true;
                        }
                    }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Carries the outcome of a background credential test back to the UI thread.
    /// </summary>
    public class TestCredentialResult
    {
        public String Message { get; set; }
        public Boolean IsValid { get; set; }
    }
}
