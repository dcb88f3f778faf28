/*
 * Manages the SQL Server credentials page. It loads server, database, port and authentication
 * settings from DatabaseSettings into a DatabaseCredentialsViewModel, tests a connection with
 * them, and saves the authentication choice and SQL credentials back. _LastDatabaseConnectionTest
 * is the shared state: TestDatabaseConnection sets it, while credential edits, ForceValidation and
 * server, database or port changes found by RefreshState clear it. IsValid returns true only while
 * that flag is set. Initialize has to run before RefreshState, because it captures the original
 * server, database and port values. RunAnalyzer separately stops services and runs a database
 * analysis behind a modal progress dialog.
 */
namespace Daltemex.Moxie.DSConfiguration.BusinessLogic
{
  using System;
  using System.Windows;
  using Daltemex.BackboneShared;
  using Daltemex.Moxie.DSConfiguration.Resources;
  using Daltemex.Moxie.DSConfiguration.Utils;
  using Daltemex.Moxie.DSConfiguration.ViewModels;
  using Daltemex.Moxie.DSConfiguration.Views;
  
  using Daltemex.EnterpriseSetupLibrary;
  using Daltemex.Backbone;
  using Daltemex.Backbone.Common;
  using Daltemex.Controls.Commands;

  /// <summary>
  /// A <see cref="ConfigurationBusinessLogic"/> instance responsible for managing the "Microsoft SQL Server Database Connection" UI
  /// and state.
  /// </summary>
  internal sealed class SQLServerDatabaseConnectionBL : ConfigurationBusinessLogic
  {
    // The view model used by by the UI that this instance handles.
    private readonly DatabaseCredentialsViewModel _dbCredentialsViewModel;
    /// <summary>
    /// Replaced with a new instance at the start of each connection test and handed to the test
    /// object built by PerformTest_SqlAuth or PerformTest_WinAuth.
    /// </summary>
    private TelvidorBackboneCommon _BackboneCommon;

    // Indicates if database test connection with current credential information was successful.
    private bool _LastDatabaseConnectionTest = false;
    /// <summary>
    /// These hold the server name, port and database name read by the first Initialize.
    /// CheckForChanges compares later reloads against them, and nothing here updates them
    /// afterwards.
    /// </summary>
    private string _originalDatabaseServerName;
    private int _originalDatabaseServerPort;
    private string _originalDatabaseName;
    /// <summary>
    /// Guards Initialize so the originals above are captured and the handler is attached only once.
    /// </summary>
    private bool _isInitialized = false;

    private Utils.IUxNotifications _uIHelper;

    public override DSConfigurationViewModel ViewModel
    {
      get { return _dbCredentialsViewModel; }
    }

    internal Utils.IUxNotifications UIHelper
    {
      get { return _uIHelper; }
    }

    public SQLServerDatabaseConnectionBL(System.Windows.Input.ICommand helpCommand, Utils.IUxNotifications uIHelper)
      : this(helpCommand)
    {
      if (uIHelper == null)
      {
        throw new ArgumentNullException(nameof(uIHelper));
      }

      _uIHelper = uIHelper;
    }

    private SQLServerDatabaseConnectionBL(System.Windows.Input.ICommand helpCommand)
    {
      _dbCredentialsViewModel = new DatabaseCredentialsViewModel();
      _dbCredentialsViewModel.PageTitle = DatabaseOptions.DatabaseCredentials_PageTitle;
      // The test command has no CanExecute, so it stays enabled; SignalCommandChanges refreshes
      // only the Next command.
      _dbCredentialsViewModel.TestDatabaseConnection = new DelegateCommand<object>(s => TestConnectionWork());
      _dbCredentialsViewModel.HelpCommand = helpCommand;
      _dbCredentialsViewModel.FinishButtonVisibility = Visibility.Collapsed;
    }

    /// <summary>
    /// The handler is attached after the first read, so loading settings here does not clear the
    /// test flag. The reads made later by RefreshState do run it whenever the view model raises
    /// PropertyChanged.
    /// </summary>
    public override void Initialize()
    {
      if (!_isInitialized)
      {
        ReadDatabaseCredentialSettings();
        _originalDatabaseName = _dbCredentialsViewModel.DatabaseName;
        _originalDatabaseServerName = _dbCredentialsViewModel.DatabaseServerName;
        _originalDatabaseServerPort = _dbCredentialsViewModel.DatabaseServerPort;

        _dbCredentialsViewModel.PropertyChanged += _dbCredentialsViewModel_PropertyChanged;
        _isInitialized = true;
      }
    }

    public override bool IsValid()
    {
      return IsValidInternal();
    }

    public override void SaveStateToRepository()
    {
      SaveData(_dbCredentialsViewModel);
    }

    public override void RefreshState()
    {
      // Always refresh from persistence when we are active
      ReadDatabaseCredentialSettings();
      // Clears the test flag only if server, database or port differ from the values captured at
      // Initialize; credential edits are handled by the PropertyChanged handler instead.
      CheckForChanges();
    }

    /// <summary>
    /// Discards any earlier successful test, so IsValid returns false until a new test passes, and
    /// updates Next to match.
    /// </summary>
    public void ForceValidation()
    {
      _LastDatabaseConnectionTest = false;
      SignalCommandChanges();
    }

    /// <summary>
    /// The busy cursor is restored in finally, so it goes back to normal even if stopping services
    /// or the analysis throws. Services are stopped before the analysis, and this method does not
    /// start them again.
    /// </summary>
    public void RunAnalyzer(Window owner, MoxieServiceRestartOptions configuration, bool isSqlCe)
    {
      try
      {
        _uIHelper.SetBussyCursor();

        // We stop all services here, because of the previous behavior on ProductConfigurer
        Utils.RestartServices.StopAllServices(string.Empty, owner, configuration);

        RunAnalyzerInternal(owner, isSqlCe, _dbCredentialsViewModel.DatabaseServerName, _dbCredentialsViewModel.DatabaseName, _dbCredentialsViewModel.DatabaseServerPort, _dbCredentialsViewModel.IsWindowsAuth,
          _dbCredentialsViewModel.SQLAuthUserName, _dbCredentialsViewModel.SQLAuthPassword);
      }
      finally
      {
        _uIHelper.SetNormalCursor();
      }
    }

    /// <summary>
    /// Only the four credential and auth-mode property names clear the test result. Every change,
    /// whatever its name, re-evaluates Next so its enabled state follows IsValid.
    /// </summary>
    private void _dbCredentialsViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "SQLAuthPassword"
        || e.PropertyName == "SQLAuthUserName"
        || e.PropertyName == "IsSQLAuth"
        || e.PropertyName == "IsWindowsAuth")
      {
        _LastDatabaseConnectionTest = false;
      }

      SignalCommandChanges();
    }

    private void CheckForChanges()
    {
      if (_originalDatabaseName != _dbCredentialsViewModel.DatabaseName
        || _originalDatabaseServerName != _dbCredentialsViewModel.DatabaseServerName
        || _originalDatabaseServerPort != _dbCredentialsViewModel.DatabaseServerPort)
      {
        _LastDatabaseConnectionTest = false;
      }
    }

    private void SignalCommandChanges()
    {
      DelegateCommand<object> command = _dbCredentialsViewModel.NextCommand as DelegateCommand<object>;

      if (command != null)
      {
        command.RaiseCanExecuteChanged();
      }
    }

    /// <summary>
    /// Only a successful last test makes this true; every other path, with or without a user name,
    /// yields false.
    /// </summary>
    private bool IsValidInternal()
    {
      bool valid = false;
      if (_LastDatabaseConnectionTest)
      {
        return true;
      }

      // validate that something is supplied for the username
      if (string.IsNullOrEmpty(_dbCredentialsViewModel.SQLAuthUserName))
      {
        return false;
      }
      return valid;
    }

    /// <summary>
    /// Port defaults to 1433 when ServerPort is missing or not a number, such as "" or "abc". A
    /// missing or unparsable UseWinAuth becomes false and selects SQL authentication. IsWindowsAuth
    /// and IsSqlAuth are always set as opposites.
    /// </summary>
    private void ReadDatabaseCredentialSettings()
    {
      // Read the database credential settings
      DatabaseSettings.Load();
      _dbCredentialsViewModel.DatabaseServerName = DatabaseSettings.FindValue("ServerName");
      string dbname = DatabaseSettings.FindValue("DatabaseName");
      _dbCredentialsViewModel.DatabaseName = dbname;

      string dbPort = DatabaseSettings.FindValue("ServerPort");
      int port;
      if (!int.TryParse(dbPort, out port))
      {
        port = 1433;
      }
      _dbCredentialsViewModel.DatabaseServerPort = port;

      string auth = DatabaseSettings.FindValue("UseWinAuth");
      bool useWindowsAuth = false;

      bool.TryParse(auth, out useWindowsAuth);

      _dbCredentialsViewModel.IsWindowsAuth = useWindowsAuth;
      _dbCredentialsViewModel.IsSqlAuth = !useWindowsAuth;

      _dbCredentialsViewModel.SQLAuthUserName = DatabaseSettings.FindValue("SqlAuthUsername");
      _dbCredentialsViewModel.SQLAuthPassword = DatabaseSettings.FindValue("SqlAuthPassword");
    }

    /// <summary>
    /// Writes only the auth mode and SQL credentials; this page reads server, database and port but
    /// does not write them.
    /// </summary>
    private void SaveData(DatabaseCredentialsViewModel credentialViewModel)
    {
      DatabaseSettings.Edit("UseWinAuth", credentialViewModel.IsWindowsAuth.ToString());
      DatabaseSettings.Edit("SqlAuthUsername", credentialViewModel.SQLAuthUserName);
      DatabaseSettings.Edit("SqlAuthPassword", credentialViewModel.SQLAuthPassword);
      DatabaseSettings.Save();
    }

    private void ProvideInfoToUser(string message, string caption)
    {
      _uIHelper.ShowAMessageBox(message, caption);
    }
        
    /// <summary>
    /// Controller status events are passed to the owner's dispatcher, where they update the
    /// progress text and, on completion, set DialogResult, which closes the modal dialog. Analyze
    /// is started before ShowDialog, which blocks until that close, and the handler is then
    /// detached from the controller.
    /// </summary>
    private void RunAnalyzerInternal(Window owner, bool isSqlCe, string sqlServerName, string databaseName, int sqlServerPort,
      bool useWinAuth, string sqlUser, string sqlPassword)
    {
      var model = new ServicesViewModel();
      model.Title = "Scanning DataBase";
      model.ProgressStatus = "Analyzing Data Server Database";
      var progressDialog = new ServiceProgressDialog();
      progressDialog.DataContext = model;

      // Run the validation process
      var controller = new AsyncAnalyzerControlHelper();

      controller.IsSqlServer = !isSqlCe;
      controller.SqlServerName = sqlServerName;
      controller.SqlDatabaseName = databaseName;
      controller.SqlServerPort = sqlServerPort;
      controller.SQLServerUseWinAuth = useWinAuth;
      controller.SQLAuthUsername = sqlUser;
      controller.SQlAuthPassword = sqlPassword;
            
      Action<AsyncServiceControlArgs> statusAction = a =>
      {
        if (a.IsCompleted)
        {
          progressDialog.DialogResult = true;
        }

        model.ProgressStatus = a.Status;
      };

      EventHandler<AsyncServiceControlArgs> handler = (s, e) => owner.Dispatcher.BeginInvoke(statusAction, e);
      controller.StatusChanged += handler;

      // show the message here that says that data server is being validated need to wait for the result.
      progressDialog.Owner = owner;

      controller.Analyze(true);
      progressDialog.ShowDialog();

      controller.StatusChanged -= handler;
    }

    /// <summary>
    /// Performs tests to determine if valid credential information was specified. Displays relevant information
    /// to the user indicating the result of the test.
    /// </summary>
    private void TestConnectionWork()
    {
      // Windows credentials are empty strings and impersonation is off, so a Windows-auth test
      // reaches PerformTest_WinAuth with an empty user and password.
      string winUser = "";
      string winPass = "";
      string sqluser = _dbCredentialsViewModel.SQLAuthUserName;
      string sqlPass = _dbCredentialsViewModel.SQLAuthPassword;
      bool useWinAuth = _dbCredentialsViewModel.IsWindowsAuth;
      bool impersonateThisWork = false;

      bool result = TestDatabaseConnection(useWinAuth, impersonateThisWork, winUser, winPass, sqluser, sqlPass);

      // Success is shown with MessageBox over the application's main window, and failure through
      // _uIHelper; both use the same caption.
      if (result)
      {
        var captionTitle = Daltemex.Moxie.DSConfiguration.Properties.Resources.MessageBoxTestConnectTitleConfig;
        string message = DatabaseOptions.DatabaseCredentials_TestSuccess;
        MessageBox.Show(Application.Current.MainWindow, message, captionTitle);
      }
      else
      {
        string message = DatabaseOptions.DatabaseCredentials_TestFailed;
        var captionTitle = Daltemex.Moxie.DSConfiguration.Properties.Resources.MessageBoxTestConnectTitleConfig;
        ProvideInfoToUser(message, captionTitle);
      }

      SignalCommandChanges();
    }

    /// <summary>
    /// If impersonation is requested, this returns false without running a test. Any exception is
    /// shown with an empty caption and counts as a failure. The cursor is reset after the catch,
    /// which every path reaches, and the result is stored in _LastDatabaseConnectionTest for
    /// IsValidInternal.
    /// </summary>
    private bool TestDatabaseConnection(bool isWindowsAuth, bool impersonate, string winUser, string winPass, string sqlUser, string sqlPass)
    {
      bool result = false;
      try
      {
        _uIHelper.SetBussyCursor();

        var assembly = System.Reflection.Assembly.GetExecutingAssembly();

        _BackboneCommon = new TelvidorBackboneCommon();

        string serverName = _dbCredentialsViewModel.DatabaseServerName;
        int port = _dbCredentialsViewModel.DatabaseServerPort;
        string dbname = _dbCredentialsViewModel.DatabaseName;
                
        if (isWindowsAuth)
        {
          if (impersonate)
          {
            result = false;
          }
          else
          {
            result = PerformTest_WinAuth(serverName, dbname, port, winUser, winPass);
          }
        }
        else
        {
          result = PerformTest_SqlAuth(serverName, dbname, port, sqlUser, sqlPass);
        }
      }
      catch (Exception ex)
      {
        ProvideInfoToUser(ex.Message, string.Empty);
        result = false;
      }

      // Restore the regular cursor
      _uIHelper.SetNormalCursor();

      _LastDatabaseConnectionTest = result;
      return result;
    }

    private bool PerformTest_SqlAuth(string sqlServerName, string databaseName, int sqlport, string sqlUserName, string sqlPass)
    {      
      // The first constructor argument is false here and true in PerformTest_WinAuth; apart from
      // that flag and the credentials passed, the two tests are built alike. TestData's return
      // value is the test result.
      var telvidorDataSQLnativetest = new TelvidorDataSQLite(false, DatabaseTypeEnum.SQLServer, sqlUserName, sqlPass, sqlServerName, databaseName, sqlport, true, false, _BackboneCommon);

      return telvidorDataSQLnativetest.TestData();

    }

    private bool PerformTest_WinAuth(string sqlServerName, string databaseName, int sqlport, string winUser, string winPass)
    {
      // set this up to impersonate the incoming user
      var telvidorDataSQLnativetest = new TelvidorDataSQLite(true, DatabaseTypeEnum.SQLServer, winUser, winPass, sqlServerName, databaseName,sqlport, true, false, _BackboneCommon);
      return telvidorDataSQLnativetest.TestData();
    }
  }

}
