/*
 * Runs the enterprise data-server setup as a wizard of eight pages inside the main window's page
 * holder. PrepareConfiguration builds one business-logic object per page, all sharing one help
 * command and one notification object. It then wires each view model's Next, Previous and Finish
 * commands, creates the pages bound to those view models and shows the database setup page.
 * Whether SQL Server is the chosen database decides the route: the credentials and fail-over pages
 * appear only on that route, and both forward and backward navigation check it. Each Next that
 * saves does so before switching pages, and Finish saves, restarts the data server and shuts the
 * application down.
 */
using System;
using System.Windows.Input;

using Daltemex.Controls.Commands;
using Daltemex.EnterpriseSetupLibrary;

using Daltemex.Moxie.DSConfiguration.BusinessLogic;
using Daltemex.Moxie.DSConfiguration.Properties;
using Daltemex.Moxie.DSConfiguration.Utils;
using Daltemex.Moxie.DSConfiguration.Views;


namespace Daltemex.Moxie.DSConfiguration
{
    public class DataServerEnterpriseConfigurator
    {
        /// <summary>
        /// Hosts one page at a time in ConfigPageHolder; every Show method clears the holder before
        /// adding its page.
        /// </summary>
        private readonly MainWindow _mainWindow;

        /// <summary>
        /// Page views created in BuildEnterpriseUI; the same instances are re-added on every visit
        /// rather than recreated.
        /// </summary>
        private DatabaseSetupPage _databaseSetupPageUI;
        private DatabaseCredentialOptionsPage _dbCredentials;
        private PortsOptionsPage _portsUI;
        private CacheOptionsPage _cacheUI;
        private ClientConfigurationOptions _clientConfigurationUI;
        private CommEncryptionOptionsPage _commEncryptionUI;        
        private FailOverPage _failOverUI;
        private PermissionOptionsPage _permissionUI;

        //UI Bussiness Objects
        private DatabaseTypeSelectionBL _databaseConfigurationBL;
        private SQLServerDatabaseConnectionBL _databaseCredentialsBL;
        private PortConfigurationBL _portConfigurationBL;
        private CacheConfigurationBL _cacheConfigurationBL;
        private ClientConfigurationBL _clientConfigurationBL;
        private CommEncryptionConfigurationBL _commEncryptionConfigurationBL;
        private PermissionsConfigurationBL _permissionsConfigurationBL;
        private FailOverBL _failOverConfigurationBL;
        /// <summary>
        /// Passed unchanged to every analyzer run and to the final data-server restart.
        /// </summary>
        private readonly MoxieServiceRestartOptions _restartOptions;

        /// <summary>
        /// Throws ArgumentNullException when mainWindow is null; restartOptions is stored as given.
        /// No page or business object exists until PrepareConfiguration is called.
        /// </summary>
        public DataServerEnterpriseConfigurator(MainWindow mainWindow, MoxieServiceRestartOptions restartOptions)
        {
            _mainWindow = mainWindow;
            if (mainWindow == null)
            {
                throw new ArgumentNullException(nameof(mainWindow));
            }
            _mainWindow = mainWindow;
            _restartOptions = restartOptions;
        }

        /// <summary>
        /// The business-logic objects must exist before WireEnterpriseNavigationSequence and
        /// BuildEnterpriseUI read their view models, so the order inside the try matters. Any
        /// exception is traced and reported to the user; if it comes before the last step, the
        /// setup page is never added to the window.
        /// </summary>
        public void PrepareConfiguration()
        {
            try
            {
                // One help command instance is shared by every page; it ignores its parameter and
                // opens help for the current page.
                ICommand helpCommand = BuildHelpCommand();

                //initialize all UI requirements-- creating Business logic
                UserNotifications uxNotification = new UserNotifications();
                // Created first because the predicates handed to the ports, cache and fail-over
                // objects read this field.
                _databaseConfigurationBL = new DatabaseTypeSelectionBL(helpCommand, uxNotification);
                _databaseConfigurationBL.Initialize();
                _databaseCredentialsBL = new SQLServerDatabaseConnectionBL(helpCommand, uxNotification);
                _databaseCredentialsBL.Initialize();
                // The lambda is evaluated each time the ports logic calls it, so it follows the
                // current database choice, not the choice at construction; it returns true when
                // SQL Server is not used.
                _portConfigurationBL = new PortConfigurationBL(helpCommand, () => !_databaseConfigurationBL.IsSqlServerDatabaseUsed(), uxNotification);
                _portConfigurationBL.Initialize();
                _cacheConfigurationBL = new CacheConfigurationBL(helpCommand, () => !_databaseConfigurationBL.IsSqlServerDatabaseUsed(), uxNotification);
                _cacheConfigurationBL.Initialize();
                _clientConfigurationBL = new ClientConfigurationBL(helpCommand, uxNotification);
                _clientConfigurationBL.Initialize();
                _commEncryptionConfigurationBL = new CommEncryptionConfigurationBL(helpCommand, uxNotification);
                _commEncryptionConfigurationBL.Initialize();
                // Fail-over gets the opposite predicate: true only when SQL Server is the chosen
                // database, matching the route that shows the fail-over page.
                _failOverConfigurationBL = new FailOverBL(helpCommand, () => _databaseConfigurationBL.IsSqlServerDatabaseUsed(), uxNotification);
                _failOverConfigurationBL.Initialize();
                _permissionsConfigurationBL = new PermissionsConfigurationBL(helpCommand, uxNotification);
                _permissionsConfigurationBL.Initialize();
                // Commands are set on the view models before any page is bound to them.
                WireEnterpriseNavigationSequence();                
                BuildEnterpriseUI();
                // Only the first page is shown here; every later page is reached through the wired
                // commands.
                ShowEnterpriseDataBaseSetupPage();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError("DataServerEnterpriseConfigurator PrepareConfiguration {0}", e);
                UserNotifications notification = new UserNotifications();
                notification.NotifyUnHandledException(e);
            }
        }

        /// <summary>
        /// Only the cache logic is shut down. The null check covers PrepareConfiguration never
        /// running or failing before the cache logic was created.
        /// </summary>
        public void ShutDown()
        {
            if (_cacheConfigurationBL != null)
            {
                _cacheConfigurationBL.ShutDown();
            }
        }

        /// <summary>
        /// Each page gets its business object's view model as DataContext, so this needs every
        /// business object already created.
        /// </summary>
        private void BuildEnterpriseUI()
        {
            _databaseSetupPageUI = new DatabaseSetupPage { DataContext = _databaseConfigurationBL.ViewModel };
            // The page tells its view model where to focus and what password was typed (a password box does not bind).
            var databaseOptions = (ViewModels.DatabaseConfigOptionsViewModel)_databaseConfigurationBL.ViewModel;
            databaseOptions.View = _databaseSetupPageUI;
            _databaseSetupPageUI.SetSQLAuthPasswordChangedAction(password => databaseOptions.SQLAuthPassword = password);
            _dbCredentials = new DatabaseCredentialOptionsPage { DataContext = _databaseCredentialsBL.ViewModel };
            _portsUI = new PortsOptionsPage { DataContext = _portConfigurationBL.ViewModel };
            _cacheUI = new CacheOptionsPage { DataContext = _cacheConfigurationBL.ViewModel };
            _clientConfigurationUI = new ClientConfigurationOptions { DataContext = _clientConfigurationBL.ViewModel };
            _commEncryptionUI = new CommEncryptionOptionsPage { DataContext = _commEncryptionConfigurationBL.ViewModel };
            _failOverUI = new FailOverPage { DataContext = _failOverConfigurationBL.ViewModel };            
            _permissionUI = new PermissionOptionsPage { DataContext = _permissionsConfigurationBL.ViewModel };
        }


        /// <summary>
        /// Sets Next and Previous on every page's view model and Finish on the last one. The setup
        /// page has no Previous, and the permissions page's Next is cleared so Finish is its only
        /// way forward.
        /// </summary>
        private void WireEnterpriseNavigationSequence()
        {
            //setup wiring for navigation events for Enterprise FS data server
            _databaseConfigurationBL.ViewModel.NextCommand = BuildDatabaseSetupNextCommand();
            _databaseConfigurationBL.ViewModel.PreviousCommand = null;

            _databaseCredentialsBL.ViewModel.NextCommand = BuildDatabaseCredentialsNextCommand();
            _databaseCredentialsBL.ViewModel.PreviousCommand = BuildDatabaseCredentialsPreviousCommand();

            _portConfigurationBL.ViewModel.NextCommand = BuildPortsNextCommand();
            _portConfigurationBL.ViewModel.PreviousCommand = BuildPortsPreviousCommand();

            _cacheConfigurationBL.ViewModel.NextCommand = BuildCacheNextCommand();
            _cacheConfigurationBL.ViewModel.PreviousCommand = BuildCachePreviousCommand();

            _clientConfigurationBL.ViewModel.NextCommand = BuildClientConfigNextCommand();
            _clientConfigurationBL.ViewModel.PreviousCommand = BuildClientConfigPreviousCommand();

            _commEncryptionConfigurationBL.ViewModel.NextCommand = BuildCommEncryptionNextCommand();
            _commEncryptionConfigurationBL.ViewModel.PreviousCommand = BuildCommEncryptionPreviousCommand();

            _failOverConfigurationBL.ViewModel.NextCommand = BuildFailOverNextCommand();
            _failOverConfigurationBL.ViewModel.PreviousCommand = BuildFailOverPreviousCommand();

            _permissionsConfigurationBL.ViewModel.FinishCommand = BuildPermisionsFinishCommand();
            _permissionsConfigurationBL.ViewModel.PreviousCommand = BuildPermisionsPreviousCommand();


            _permissionsConfigurationBL.ViewModel.NextCommand = null;
            _permissionsConfigurationBL.ViewModel.FinishCommand = BuildPermisionsFinishCommand();
            _permissionsConfigurationBL.ViewModel.PreviousCommand = BuildPermisionsPreviousCommand();
        }

        /// <summary>
        /// The window title is set only here, on first display and again whenever navigation
        /// returns to this page.
        /// </summary>
        private void ShowEnterpriseDataBaseSetupPage()
        {
            _mainWindow.Title = Properties.Resources.Lbl_WindowTitleDataServerConfig;
            _mainWindow.ConfigPageHolder.Children.Clear();
            _mainWindow.ConfigPageHolder.Children.Add(_databaseSetupPageUI);
        }

        /// <summary>
        /// The credentials are refreshed and validated on every entry, including Previous from the
        /// ports page, before the page is displayed.
        /// </summary>
        private void ShowEnterpriseDataBaseCredentialsPage()
        {
            _databaseCredentialsBL.RefreshState();
            _databaseCredentialsBL.ForceValidation();
            _mainWindow.ConfigPageHolder.Children.Clear();
            _mainWindow.ConfigPageHolder.Children.Add(_dbCredentials);
        }

        private void ShowEnterprisePortsPage()
        {
            _mainWindow.ConfigPageHolder.Children.Clear();
            _mainWindow.ConfigPageHolder.Children.Add(_portsUI);
        }

        private void ShowEnterpriseFileCachePage()
        {
            _mainWindow.ConfigPageHolder.Children.Clear();
            _mainWindow.ConfigPageHolder.Children.Add(_cacheUI);
        }

        private void ShowEnterpriseClientIDPage()
        {
            _mainWindow.ConfigPageHolder.Children.Clear();
            _mainWindow.ConfigPageHolder.Children.Add(_clientConfigurationUI);
        }

        private void ShowEnterpriseEncryptionPage()
        {
            _mainWindow.ConfigPageHolder.Children.Clear();
            _mainWindow.ConfigPageHolder.Children.Add(_commEncryptionUI);
        }

        private void ShowFailOverPage()
        {
            _mainWindow.ConfigPageHolder.Children.Clear();
            _mainWindow.ConfigPageHolder.Children.Add(_failOverUI);
        }

        private void ShowEnterprisePermissionsPage()
        {
            _mainWindow.ConfigPageHolder.Children.Clear();
            _mainWindow.ConfigPageHolder.Children.Add(_permissionUI);
        }

        private ICommand BuildHelpCommand()
        {
            return new DelegateCommand<object>(s => UtilityHelper.ProcessPageHelpRequest());
        }

        /// <summary>
        /// Enabled only while the database-type logic is valid; which page follows is decided in
        /// DatabaseSetupGoNext.
        /// </summary>
        private ICommand BuildDatabaseSetupNextCommand()
        {
            DelegateCommand<object> nextCommand = new DelegateCommand<object>(s => DatabaseSetupGoNext(),
                                                                  s => CanGoToNextPage(_databaseConfigurationBL));

            return nextCommand;
        }

        private ICommand BuildDatabaseCredentialsNextCommand()
        {
            return new DelegateCommand<object>(s => DatabaseCredentialsGoNext(),
                                                              s => CanGoToNextPage(_databaseCredentialsBL));
        }

        private ICommand BuildDatabaseCredentialsPreviousCommand()
        {
            return new DelegateCommand<object>(s => ShowEnterpriseDataBaseSetupPage());
        }


        /// <summary>
        /// Saves, switches to the cache page, and only then runs the analyzer with the window and
        /// restart options. A failing save leaves the ports page showing; a failing analyzer leaves
        /// the cache page showing; both are reported to the user.
        /// </summary>
        private ICommand BuildPortsNextCommand()
        {
            DelegateCommand<object> nextCommand = new DelegateCommand<object>(s =>
            {
                try
                {
                    _portConfigurationBL.SaveStateToRepository();
                    ShowEnterpriseFileCachePage();
                    _portConfigurationBL.RunAnalyzer(_mainWindow, _restartOptions);                    
                }
                catch (Exception e)
                {
                    UserNotifications notification = new UserNotifications();
                    notification.NotifyUnHandledException(e);
                }
            },
              s => CanGoToNextPage(_portConfigurationBL));

            return nextCommand;
        }

        /// <summary>
        /// Mirrors the forward route: credentials page when SQL Server is used, otherwise straight
        /// back to the setup page.
        /// </summary>
        private ICommand BuildPortsPreviousCommand()
        {
            DelegateCommand<object> previousCommand = new DelegateCommand<object>(s =>
            {
                if (_databaseConfigurationBL.IsSqlServerDatabaseUsed())
                {
                    ShowEnterpriseDataBaseCredentialsPage();

                    return;
                }

                ShowEnterpriseDataBaseSetupPage();


            });

            return previousCommand;
        }

        /// <summary>
        /// A failing save keeps the user on the client page and reports the error.
        /// </summary>
        private ICommand BuildClientConfigNextCommand()
        {
            DelegateCommand<object> nextCommand = new DelegateCommand<object>(s =>
            {
                try
                {
                    _clientConfigurationBL.SaveStateToRepository();
                    ShowEnterpriseEncryptionPage();
                }
                catch (Exception e)
                {
                    UserNotifications notification = new UserNotifications();
                    notification.NotifyUnHandledException(e);
                }
            },
               s => CanGoToNextPage(_clientConfigurationBL));

            return nextCommand;
        }

        /// <summary>
        /// Cache Next saves then shows the client page; like every Next here, a save that throws
        /// leaves the current page in place.
        /// </summary>
        private ICommand BuildCacheNextCommand()
        {
            DelegateCommand<object> nextCommand = new DelegateCommand<object>(s =>
            {
                try
                {
                    _cacheConfigurationBL.SaveStateToRepository();
                    ShowEnterpriseClientIDPage();
                }
                catch (Exception e)
                {
                    UserNotifications notification = new UserNotifications();
                    notification.NotifyUnHandledException(e);
                }
            },
              s => CanGoToNextPage(_cacheConfigurationBL));

            return nextCommand;
        }

        private ICommand BuildCachePreviousCommand()
        {
            return new DelegateCommand<object>(s => ShowEnterprisePortsPage());
        }

        private ICommand BuildClientConfigPreviousCommand()
        {
            return new DelegateCommand<object>(s => ShowEnterpriseFileCachePage());
        }

        /// <summary>
        /// No can-execute predicate is given. After saving it goes to fail-over on the SQL Server
        /// route, otherwise straight to permissions.
        /// </summary>
        private ICommand BuildCommEncryptionNextCommand()
        {
            DelegateCommand<object> nextCommand = new DelegateCommand<object>(s =>
            {
                try
                {
                    _commEncryptionConfigurationBL.SaveStateToRepository();
                    if (_databaseConfigurationBL.IsSqlServerDatabaseUsed())
                    {
                        ShowFailOverPage();
                    }
                    else
                    {
                        ShowEnterprisePermissionsPage();
                    }
                }
                catch (Exception e)
                {
                    UserNotifications notification = new UserNotifications();
                    notification.NotifyUnHandledException(e);
                }
            });

            return nextCommand;
        }

        private ICommand BuildCommEncryptionPreviousCommand()
        {
            DelegateCommand<object> previousCommand = new DelegateCommand<object>(s =>
                ShowEnterpriseClientIDPage());

            return previousCommand;
        }

        /// <summary>
        /// No can-execute predicate either; this page is reached only on the SQL Server route.
        /// </summary>
        private ICommand BuildFailOverNextCommand()
        {
            DelegateCommand<object> nextCommand = new DelegateCommand<object>(s =>
            {
                try
                {
                    _failOverConfigurationBL.SaveStateToRepository();
                    ShowEnterprisePermissionsPage();
                }
                catch (Exception e)
                {
                    UserNotifications notification = new UserNotifications();
                    notification.NotifyUnHandledException(e);
                }
            });

            return nextCommand;
        }

        private ICommand BuildFailOverPreviousCommand()
        {
            return new DelegateCommand<object>(s => ShowEnterpriseEncryptionPage());
        }

        /// <summary>
        /// Finish is enabled only while the permissions logic is valid.
        /// </summary>
        private ICommand BuildPermisionsFinishCommand()
        {
            DelegateCommand<object> finishCommand = new DelegateCommand<object>(s => Finish(_permissionsConfigurationBL),
                                                                s => CanFinish(_permissionsConfigurationBL));

            return finishCommand;
        }

        /// <summary>
        /// Mirrors the encryption Next: fail-over on the SQL Server route, otherwise the encryption
        /// page.
        /// </summary>
        private ICommand BuildPermisionsPreviousCommand()
        {
            DelegateCommand<object> previousCommand = new DelegateCommand<object>(s =>
            {
                if (_databaseConfigurationBL.IsSqlServerDatabaseUsed())
                {
                    ShowFailOverPage();

                    return;
                }

                ShowEnterpriseEncryptionPage();
            });

            return previousCommand;
        }

        /// <summary>
        /// Saves the database choice before branching on it. With SQL Server the credentials page
        /// follows; otherwise the credentials analyzer runs with true as its third argument and the
        /// ports page is shown directly.
        /// </summary>
        private void DatabaseSetupGoNext()
        {
            try
            {
                _databaseConfigurationBL.SaveStateToRepository();
                                
                if (_databaseConfigurationBL.IsSqlServerDatabaseUsed())
                {
                    _databaseCredentialsBL.RefreshState();
                    _databaseCredentialsBL.ForceValidation();                    
                    ShowEnterpriseDataBaseCredentialsPage();
                }                
                else
                {                    
                    _databaseCredentialsBL.RunAnalyzer(_mainWindow, _restartOptions, true);
                    ShowEnterprisePortsPage();                    
                }
            }
            catch (Exception e)
            {
                UserNotifications notification = new UserNotifications();
                notification.NotifyUnHandledException(e);
            }
        }

        /// <summary>
        /// Serves as the can-execute predicate of the Next commands that have one; it simply
        /// returns IsValid of the given logic.
        /// </summary>
        private bool CanGoToNextPage(ConfigurationBusinessLogic currentConfiguration)
        {
            return currentConfiguration.IsValid();
        }

        /// <summary>
        /// Reached only on the SQL Server route; here the analyzer runs with false, unlike the true
        /// passed when the credentials page is skipped.
        /// </summary>
        private void DatabaseCredentialsGoNext()
        {
            try
            {
                _databaseCredentialsBL.SaveStateToRepository();
                _databaseCredentialsBL.RunAnalyzer(_mainWindow, _restartOptions, false);
                ShowEnterprisePortsPage();                
            }
            catch (Exception e)
            {
                UserNotifications notification = new UserNotifications();
                notification.NotifyUnHandledException(e);
            }
        }

        /// <summary>
        /// Order: save permissions, restart the data server with the resource string as key, the
        /// application's main window as parent and the stored restart options, then close help and
        /// shut down. If any step throws, the user is notified and the application stays open.
        /// </summary>
        private void Finish(PermissionsConfigurationBL currentConfiguration)
        {
            try
            {

                currentConfiguration.SaveStateToRepository();

                var parent = System.Windows.Application.Current.MainWindow;

                string key = Properties.Resources.Lbl_WindowTitleRestartingDataServer;

                RestartServices.RestartDataServer(key, parent, _restartOptions);

                UtilityHelper.CloseHelpFile();
                System.Windows.Application.Current.Shutdown();
            }
            catch (Exception e)
            {
                UserNotifications notification = new UserNotifications();
                notification.NotifyUnHandledException(e);
            }
        }

        private bool CanFinish(ConfigurationBusinessLogic currentConfiguration)
        {
            return currentConfiguration.IsValid();
        }
    }
}
