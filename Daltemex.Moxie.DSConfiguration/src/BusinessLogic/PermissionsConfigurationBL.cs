/*
 * Drives the permissions page of the configuration wizard. It loads authentication settings from
 * LdapSettings into a PermissionsViewModel, lets the user test the chosen authentication mode, and
 * writes the values back on save. The view model's PropertyChanged handler decides whether a
 * successful test is needed, and TestConnection records the outcome. IsValid combines those two
 * flags, and after each change SignalCommandChanges makes the Finish and test commands re-query
 * CanExecute. Azure AD tests queue their work as Background dispatcher operations, then pump the
 * dispatcher until AzureAdUserHelpers reports completion, so the caller waits synchronously while
 * queued work still runs.
 */
using System;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using Daltemex.Backbone.Common;
using Daltemex.Backbone.Permissioning;
using Daltemex.BackboneShared;
using Daltemex.Controls.Commands;
using Daltemex.Login;
using Daltemex.Moxie.DSConfiguration.Properties;
using Daltemex.Moxie.DSConfiguration.Resources;
using Daltemex.Moxie.DSConfiguration.Utils;
using Daltemex.Moxie.DSConfiguration.ViewModels;
using Daltemex.Moxie.DSConfiguration.Views;

namespace Daltemex.Moxie.DSConfiguration.BusinessLogic
{
  /// <summary>
  /// A <see cref="ConfigurationBusinessLogic"/> instance responsible for managing the "Windows Permissions Configuration" UI
  /// and state.
  /// </summary>
  internal sealed class PermissionsConfigurationBL : ConfigurationBusinessLogic
  {
    // The view model used by by the UI that this instance handles.
    private readonly PermissionsViewModel _permissionsViewModel;

    // Indicates if user test connection with current credential information was successful.
    private bool _isTestConnectionRequired = false;
    /// <summary>
    /// Both flags start false, so IsValid returns true until the PropertyChanged handler first sets
    /// them. The handler always sets them as a pair, while TestConnection overwrites only the
    /// success flag.
    /// </summary>
    private bool _lastTestConnectionSuccess = false;
    /// <summary>
    /// Guards Initialize so LdapSettings is read only on the first call; later calls keep whatever
    /// the view model holds.
    /// </summary>
    private bool _isInitialized = false;

    /// <summary>
    /// Set only by the public constructor, which rejects null; every message box on this page goes
    /// through it.
    /// </summary>
    private Utils.IUxNotifications _uIHelper;

    public override DSConfigurationViewModel ViewModel
    {
      get
      {
        return _permissionsViewModel;
      }
    }

    internal Utils.IUxNotifications UIHelper
    {
      get { return _uIHelper; }
    }

    /// <summary>
    /// Chains to the private constructor first, so the view model and its commands are already
    /// built when the null check runs and throws.
    /// </summary>
    public PermissionsConfigurationBL(ICommand helpCommand, Utils.IUxNotifications uIHelper)
      : this(helpCommand)
    {
      if (uIHelper == null)
      {
        throw new ArgumentNullException(nameof(uIHelper));
      }

      _uIHelper = uIHelper;
    }

    /// <summary>
    /// Wires the test command so that CanTestConnection decides its enabled state. The
    /// PropertyChanged subscription is made here, before Initialize, so values assigned while
    /// loading settings also run the handler whenever the view model raises the event for them.
    /// </summary>
    private PermissionsConfigurationBL(ICommand helpCommand)
    {
      _permissionsViewModel = new PermissionsViewModel();
      _permissionsViewModel.HelpCommand = helpCommand;
      _permissionsViewModel.TestConnection = new DelegateCommand<object>(
        s => TestConnection(),
        o => CanTestConnection());

      // Only the Next button is hidden; the Finish command stays in use and is refreshed by
      // SignalCommandChanges.
      _permissionsViewModel.NextButtonVisibility = System.Windows.Visibility.Collapsed;
      _permissionsViewModel.PageTitle = PermissionsOptions.PageTitle;

      _permissionsViewModel.PropertyChanged += _permissionsViewModel_PropertyChanged;
    }

    public override bool IsValid()
    {
      return IsValidInternal();
    }

    public override void SaveStateToRepository()
    {
      SaveData(_permissionsViewModel);
    }

    public override void Initialize()
    {
      if (!_isInitialized)
      {
        //read permission configuration data
        ReadPermissionSettings();

        _isInitialized = true;
      }
    }

    /// <summary>
    /// Does nothing: unlike Initialize it does not reload LdapSettings, so the current view model
    /// values are left as they are.
    /// </summary>
    public override void RefreshState()
    {
    }

    /// <summary>
    /// Writes every field under the same keys ReadPermissionSettings reads, then persists once with
    /// Save. Booleans go out through bool.ToString as "True" or "False", which bool.TryParse reads
    /// back without regard to case.
    /// </summary>
    private void SaveData(PermissionsViewModel viewModel)
    {
      LdapSettings.Edit("UsePermissions", viewModel.UsePermissions.ToString());

      int authentationType = viewModel.AuthenticationType;
      LdapSettings.Edit("AuthenticationType", authentationType.ToString());
      LdapSettings.Edit("ActiveDirectoryDomain", viewModel.ActiveDirectoryDomain);
      LdapSettings.Edit("ActiveDirectoryUsername", viewModel.ActiveDirectoryUserName);
      LdapSettings.Edit("ActiveDirectoryPassword", viewModel.ActiveDirectoryPassword);

      LdapSettings.Edit("LdapPath", viewModel.LDAPPath);
      LdapSettings.Edit("LdapUsername", viewModel.LDAPUserName);
      LdapSettings.Edit("LdapPassword", viewModel.LDAPPassword);
      LdapSettings.Edit("LdapServer", viewModel.LDAPServer);
      LdapSettings.Edit("LdapPort", viewModel.LDAPPort.ToString(System.Globalization.CultureInfo.InvariantCulture));

      LdapSettings.Edit("AzureActiveDirectoryClientId", viewModel.AzureActiveDirectoryClientId);
      LdapSettings.Edit("AzureActiveDirectoryTenantId", viewModel.AzureActiveDirectoryTenantId);

      LdapSettings.Save();
    }

    /// <summary>
    /// Reloads LdapSettings before reading. Missing or unparsable values fall back to TryParse
    /// defaults: UsePermissions false, AuthenticationType 0 and port 0. The string fields take
    /// whatever FindValue returns.
    /// </summary>
    private void ReadPermissionSettings()
    {
      LdapSettings.Load();

      string strUsePermissions = LdapSettings.FindValue("UsePermissions");
      bool bUsePermissions = false;
      bool.TryParse(strUsePermissions, out bUsePermissions);

      string strAuthName = LdapSettings.FindValue("AuthenticationType");
      int iAuthType = 0;
      int.TryParse(strAuthName, out iAuthType);
      // AuthenticationType is assigned before UsePermissions. If the view model raises
      // PropertyChanged for it, the handler still sees the old UsePermissions value; the later
      // UsePermissions assignment then runs the handler again with both values set.
      _permissionsViewModel.AuthenticationType = iAuthType;

      _permissionsViewModel.UsePermissions = bUsePermissions;
      _permissionsViewModel.ActiveDirectoryDomain = LdapSettings.FindValue("ActiveDirectoryDomain");
      _permissionsViewModel.ActiveDirectoryUserName = LdapSettings.FindValue("ActiveDirectoryUsername");
      _permissionsViewModel.ActiveDirectoryPassword = LdapSettings.FindValue("ActiveDirectoryPassword");

      _permissionsViewModel.LDAPPath = LdapSettings.FindValue("LdapPath");
      _permissionsViewModel.LDAPUserName = LdapSettings.FindValue("LdapUsername");
      _permissionsViewModel.LDAPPassword = LdapSettings.FindValue("LdapPassword");
      _permissionsViewModel.LDAPServer = LdapSettings.FindValue("LdapServer");
      string temp = LdapSettings.FindValue("LdapPort");
      int port = 0;
      int.TryParse(temp, out port);

      _permissionsViewModel.LDAPPort = port;

      _permissionsViewModel.AzureActiveDirectoryClientId = LdapSettings.FindValue("AzureActiveDirectoryClientId");
      _permissionsViewModel.AzureActiveDirectoryTenantId = LdapSettings.FindValue("AzureActiveDirectoryTenantId");
    }

    /// <summary>
    /// Valid when a test has succeeded since the last change, or when no test is needed. Example:
    /// with UsePermissions true and type 1, any edit sets required to true and success to false, so
    /// this returns false until TestConnection succeeds.
    /// </summary>
    private bool IsValidInternal()
    {
      if (_lastTestConnectionSuccess == true || _isTestConnectionRequired == false)
      {
        return true;
      }
      else 
      {
        return false;
      }
    }

    /// <summary>
    /// Sets the TelvidorBackboneCommon mode flags for the selected type before validating. Type 0
    /// checks AD domain credentials, 1 checks LDAP, 2 only switches on local NT authentication and
    /// shows no message, and 3 checks Azure AD. No branch runs for any other value. Because
    /// connectionSuccess starts false, type 2 and unknown types record a failed test.
    /// </summary>
    [STAThread]
    private void TestConnection()
    {
      string captionTitle = Daltemex.Moxie.DSConfiguration.Properties.Resources.MessageBoxTitleConnectionTest;

      TelvidorBackboneCommon.UsePermissioning = true;

      bool connectionSuccess = false;

      if (_permissionsViewModel.AuthenticationType == 0)
      {
        TelvidorBackboneCommon.UseLocalNtAuthentication = false;
        TelvidorBackboneCommon.UseWindowsLogon = false;
        TelvidorBackboneCommon.UseAdDirect = true;
        TelvidorBackboneCommon.UseLdap = false;

        connectionSuccess = TelvidorLDAP.ValidateUser(_permissionsViewModel.ActiveDirectoryDomain, 
                                                  _permissionsViewModel.ActiveDirectoryUserName, 
                                                  _permissionsViewModel.ActiveDirectoryPassword);

        if (connectionSuccess)
        {
          string message = PermissionsOptions.Txt_ADCreadentialsVerifiedSuccess;
          ProvideInfoToUser(message, captionTitle);
        }
        else
        {
          string message = PermissionsOptions.Txt_ADCreadentialsVerifiedFailed;
          ProvideInfoToUser(message, captionTitle);
        }
      }
      else if (_permissionsViewModel.AuthenticationType == 1)
      {
        TelvidorBackboneCommon.UseLocalNtAuthentication = false;
        TelvidorBackboneCommon.UseWindowsLogon = false;
        TelvidorBackboneCommon.UseAdDirect = false;
        TelvidorBackboneCommon.UseLdap = true;

        // Server, port and path are joined as server:port/path. For example, server "dc01", port
        // 389 and path "DC=example,DC=com" give "dc01:389/DC=example,DC=com".
        connectionSuccess = TelvidorLDAP.ValidateUser(_permissionsViewModel.LDAPServer + ":" + _permissionsViewModel.LDAPPort.ToString(
                                                 System.Globalization.CultureInfo.InvariantCulture)
                                                 + "/" + _permissionsViewModel.LDAPPath,
                                                 _permissionsViewModel.LDAPUserName,
                                                 _permissionsViewModel.LDAPPassword);

        if (connectionSuccess)
        {
          string message = PermissionsOptions.Txt_LDAPCreadentialsVerifiedSuccess;
          ProvideInfoToUser(message, captionTitle);
        }
        else
        {
          string message = PermissionsOptions.Txt_LDAPCreadentialsVerifiedFailed;
          ProvideInfoToUser(message, captionTitle);
        }
      }
      else if (_permissionsViewModel.AuthenticationType == 2)
      {
        TelvidorBackboneCommon.UseLocalNtAuthentication = true;
      }
      else if (_permissionsViewModel.AuthenticationType == 3)
      {
        TelvidorBackboneCommon.UseLocalNtAuthentication = false;
        TelvidorBackboneCommon.UseWindowsLogon = false;
        TelvidorBackboneCommon.UseAdDirect = false;
        TelvidorBackboneCommon.UseAzureActiveDirectory = true;
        TelvidorBackboneCommon.UseLdap = false;

        Guid clientGuid;
        // Both IDs must parse as GUIDs before any sign-in is tried. On failure this branch reports
        // the message, records a failed test and refreshes the commands itself, because the early
        // return skips the shared code at the end of the method.
        if (!Guid.TryParse(_permissionsViewModel.AzureActiveDirectoryClientId, out clientGuid))
        {
          string message = PermissionsOptions.Txt_AzureADClientIdFailed;
          ProvideInfoToUser(message, captionTitle);
          _lastTestConnectionSuccess = false;
          SignalCommandChanges();
          return;
        }

        Guid tenantGuid;
        if (!Guid.TryParse(_permissionsViewModel.AzureActiveDirectoryTenantId, out tenantGuid))
        {
          string message = PermissionsOptions.Txt_AzureADTenantIdFailed;
          ProvideInfoToUser(message, captionTitle);
          _lastTestConnectionSuccess = false;
          SignalCommandChanges();
          return;
        }

        // The raw strings, not the parsed GUIDs, are passed on; the parsing above only checks
        // their format.
        connectionSuccess = AzureActiveDirectoryGetCredentials(_permissionsViewModel.AzureActiveDirectoryClientId,
                                                               _permissionsViewModel.AzureActiveDirectoryTenantId);

        if (connectionSuccess == true)
        {
          // If we could sign in successfully with Azure AD account, make sure supplied
          // credentials are part of Data Server Admins Group.
          bool dataServerAdmin = false;

          // Sign-in alone is not enough: the signed-in user must belong to a group named Data
          // Server Admins, compared without regard to case. Groups with a null or empty name are
          // skipped.
          foreach (IGroup group in AzureAdUserHelpers.LoggedInUserGroups)
          {
            if (!String.IsNullOrEmpty(group.GroupName))
            {
              if (group.GroupName.Equals("Data Server Admins", StringComparison.OrdinalIgnoreCase))
              {
                dataServerAdmin = true;
                break;
              }
            }
          }

          if (dataServerAdmin == true)
          {
            // For an admin, the result becomes that of a second query for all of the user's
            // groups, so a failure there still fails the test.
            connectionSuccess = AzureActiveGetUserGroups();
          }
          else
          {
            // The reason is added to AzureAdUserHelpers.Errors so it appears in the failure
            // message built below.
            AzureAdUserHelpers.Errors.Add(PermissionsOptions.NotValidAzureAdmin);
            connectionSuccess = false;
          }
        }

        if (connectionSuccess == false)
        {
          string message = PermissionsOptions.Txt_AzureADCreadentialsVerifiedFailed;

          if (AzureAdUserHelpers.Errors != null)
          {
            if (AzureAdUserHelpers.Errors.Count > 0)
            {
              // Each error is appended after two spaces, so base text "T" with errors "e1" and
              // "e2" becomes "T  e1  e2".
              foreach (string err in AzureAdUserHelpers.Errors)
              {
                message += "  " + err;
              }
            }
          }

          ProvideInfoToUser(message, captionTitle);
        }
        else
        {
          string message = PermissionsOptions.Txt_AzureADCreadentialsVerifiedSuccess;
          ProvideInfoToUser(message, captionTitle);
        }
      }

      // Stored for IsValidInternal; the commands then re-query CanExecute so Finish reflects the
      // outcome.
      _lastTestConnectionSuccess = connectionSuccess;

      SignalCommandChanges();
    }

    /// <summary>
    /// Resets the helper, queues the Azure AD login as a Background-priority operation on the
    /// current thread's dispatcher, and pumps that dispatcher with DoEvents until
    /// AzureAdUserHelpers.Completed is true. The result is the helper's Success flag read after the
    /// loop, not the value the queued delegate returns.
    /// </summary>
    public static bool AzureActiveDirectoryGetCredentials(string clientId, string tenantId)
    {
      // Log in with the Azure AD client
      AzureAdUserHelpers.LoginReset();

      Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(delegate
      {
        AzureAdUserHelpers.LoginAzureAdClient(clientId, tenantId);
        return AzureAdUserHelpers.Success;
      }), null);

      while (!AzureAdUserHelpers.Completed)
      {
        DoEvents();
      }

      return AzureAdUserHelpers.Success;
    }

    /// <summary>
    /// Uses the same reset, queue and pump pattern as AzureActiveDirectoryGetCredentials, but the
    /// queued work loads every Azure AD group of the signed-in user.
    /// </summary>
    public static bool AzureActiveGetUserGroups()
    {
      // Query Azure Actrive Directory and pick up all the groups this user is a member of
      AzureAdUserHelpers.LoginReset();

      Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(delegate
      {
        AzureAdUserHelpers.AllAzureAdGroups();
        return AzureAdUserHelpers.Success;
      }), null);

      while (!AzureAdUserHelpers.Completed)
      {
        DoEvents();
      }

      return AzureAdUserHelpers.Success;
    }

    /// <summary>
    /// Runs one nested dispatcher loop. It queues a Background-priority callback that ends the
    /// frame, and PushFrame then processes queued operations until that callback runs. Work queued
    /// earlier at Background priority or higher, such as the Azure AD operation, therefore gets to
    /// execute first.
    /// </summary>
    private static void DoEvents()
    {
      DispatcherFrame frame = new DispatcherFrame(true);

      DispatcherOperation operation = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate (object arg)
      {
        var f = arg as DispatcherFrame;
        f.Continue = false;
      }), frame);
      Dispatcher.PushFrame(frame);
    }

    /// <summary>
    /// Disables the test command for type 2, which has nothing to test; the command re-queries this
    /// each time SignalCommandChanges runs.
    /// </summary>
    private bool CanTestConnection()
    {
      if (_permissionsViewModel.AuthenticationType == 2)
      {
        return false;
      }
      else
      {
        return true;
      }
    }

    /// <summary>
    /// Runs on every property change, whatever its name, and resets the test state from scratch.
    /// Type 2, or UsePermissions turned off, needs no test and counts as valid; otherwise a new
    /// successful test is required. Example: editing the LDAP password while UsePermissions is true
    /// clears a previous success.
    /// </summary>
    private void _permissionsViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if(_permissionsViewModel.AuthenticationType == 2)
      {
        _isTestConnectionRequired = false;
        _lastTestConnectionSuccess = true;
      }
      else if (_permissionsViewModel.UsePermissions == true)
      {
        _lastTestConnectionSuccess = false;
        _isTestConnectionRequired = true;
      }
      else
      {
        _isTestConnectionRequired = false;
        _lastTestConnectionSuccess = true;
      }

      SignalCommandChanges();
    }

    private void SignalCommandChanges()
    {
      // FinishCommand is not assigned in this class; the as-cast and null check skip the refresh
      // when it is absent or of another command type.
      DelegateCommand<object> command = _permissionsViewModel.FinishCommand as DelegateCommand<object>;

      if (command != null)
      {
        command.RaiseCanExecuteChanged();
      }

      DelegateCommand<object> testConnection = _permissionsViewModel.TestConnection as DelegateCommand<object>;

      if (testConnection != null)
      {
        testConnection.RaiseCanExecuteChanged();
      }
    }

    private void ProvideInfoToUser(string message, string caption)
    {
      _uIHelper.ShowAMessageBox(message, caption);
    }
  }
}
