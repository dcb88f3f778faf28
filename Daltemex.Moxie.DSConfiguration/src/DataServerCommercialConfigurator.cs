/*
 * Runs a step-by-step wizard for the commercial data server configuration inside the main window.
 * PrepareConfiguration must be called first: it creates and initializes one business-logic object
 * per step, gives each step's view model its Next, Previous or Finish commands, binds one reusable
 * page to each view model, and shows the database setup page. Each forward move saves that step's
 * state to the repository before switching pages. The order is database setup, then the
 * credentials page only when SQL Server is chosen, then ports, cache, client and encryption.
 * Finish restarts the data server and closes the application.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Daltemex.BackboneShared;
using Daltemex.Controls.Commands;
using Daltemex.EnterpriseSetupLibrary;
using Daltemex.Moxie.DSConfiguration.BusinessLogic;
using Daltemex.Moxie.DSConfiguration.Properties;
using Daltemex.Moxie.DSConfiguration.Utils;
using Daltemex.Moxie.DSConfiguration.Views;

namespace Daltemex.Moxie.DSConfiguration
{
    /// <summary>
    /// Supports the commercial configuration of the data server.
    /// </summary>
    public class DataServerCommercialConfigurator
    {
        /// <summary>
        /// Host for every page: its ConfigPageHolder shows one page at a time, and its Title is set
        /// when the first page appears.
        /// </summary>
        private readonly MainWindow _mainWindow;
        /// <summary>
        /// Stored unchecked and handed to every analyzer run and to the data server restart in
        /// Finish.
        /// </summary>
        private readonly MoxieServiceRestartOptions _restartOptions;
        /// <summary>
        /// All fields below stay null until PrepareConfiguration assigns them; each step has a
        /// business-logic object and, separately, the page bound to its view model.
        /// </summary>
        private CacheConfigurationBL _cacheConfigurationBL;
        private ClientConfigurationBL _clientConfigurationBL;
        private ClientConfigurationOptions _clientConfigurationUI;
        private CommEncryptionConfigurationBL _commEncryptionConfigurationBL;
        private CommEncryptionOptionsPage _commEncryptionUI;
        private DatabaseTypeSelectionBL _databaseConfigurationBL;
        private SQLServerDatabaseConnectionBL _databaseCredentialsBL;
        private DatabaseSetupPage _databaseSetupPageUI;
        private DatabaseCredentialOptionsPage _dbCredentials;
        private CacheOptionsPage _fileCacheUI;
        private PortConfigurationBL _portConfigurationBL;
        private PortsOptionsPage _portsUI;

        /// <summary>
        /// Only the window is required; restartOptions may be any value the caller supplies.
        /// </summary>
        public DataServerCommercialConfigurator(MainWindow mainWindow, MoxieServiceRestartOptions restartOptions)
        {
            if (mainWindow == null)
            {
                throw new ArgumentNullException("mainWindow");
            }

            _mainWindow = mainWindow;
            _restartOptions = restartOptions;
        }

        public void PrepareConfiguration()
        {
            try
            {
                // Shared services
                var helpCommand = BuildHelpCommand();
                // A single notifier and a single help command are shared by all six business-logic
                // objects.
                var userNotifications = new UserNotifications();
                
                // Step 0:
                _databaseConfigurationBL = new DatabaseTypeSelectionBL(helpCommand, userNotifications);
                _databaseConfigurationBL.Initialize();

                // Step 1a:
                _databaseCredentialsBL = new SQLServerDatabaseConnectionBL(helpCommand, userNotifications);
                _databaseCredentialsBL.Initialize();

                // Step 2:
                _portConfigurationBL = new PortConfigurationBL(helpCommand, () => !_databaseConfigurationBL.IsSqlServerDatabaseUsed(), userNotifications);
                _portConfigurationBL.Initialize();

                // Step 3:
                _cacheConfigurationBL = new CacheConfigurationBL(helpCommand, () => !_databaseConfigurationBL.IsSqlServerDatabaseUsed(), userNotifications);
                _cacheConfigurationBL.Initialize();

                // Step 4:
                _clientConfigurationBL = new ClientConfigurationBL(helpCommand, userNotifications);
                _clientConfigurationBL.Initialize();

                // Step 5
                _commEncryptionConfigurationBL = new CommEncryptionConfigurationBL(helpCommand, userNotifications);
                _commEncryptionConfigurationBL.Initialize();

                // Both the command wiring and the page binding read each business-logic object's
                // ViewModel, so they must come after every Initialize call above.
                WireCommercialNavigationSequence();
                BuildCommercialUI();

                // The wizard always opens on the database setup page, which also sets the window
                // title.
                ShowCommercialDataBaseSetupPage();
            }
            catch (Exception exc)
            {
                // Any failure during setup is traced and reported, and no page is shown; fields
                // created before the failure stay assigned.
                Trace.TraceError("DataServerCommercialConfigurator PrepareConfiguration {0}", exc);
                var notifier = new UserNotifications();
                notifier.NotifyUnHandledException(exc);
            }
        }

        /// <summary>
        /// Only the cache step needs shutting down here; the null check covers a call before
        /// PrepareConfiguration or after it failed before step 3.
        /// </summary>
        public void ShutDown()
        {
            if (_cacheConfigurationBL != null)
            {
                _cacheConfigurationBL.ShutDown();
            }
        }

        private void BuildCommercialUI()
        {
            _databaseSetupPageUI = new DatabaseSetupPage();
            _databaseSetupPageUI.DataContext = _databaseConfigurationBL.ViewModel;

            // The page tells its view model where to focus and what password was typed (a password box does not bind).
            var databaseOptions = (ViewModels.DatabaseConfigOptionsViewModel)_databaseConfigurationBL.ViewModel;
            databaseOptions.View = _databaseSetupPageUI;
            // Each password change in the page is copied into the view model, because the password
            // box cannot be bound.
            _databaseSetupPageUI.SetSQLAuthPasswordChangedAction(password => databaseOptions.SQLAuthPassword = password);

            // Each page instance is created once and reused on every visit, so values entered on a
            // page survive moving back and forth.
            _dbCredentials = new DatabaseCredentialOptionsPage();
            _dbCredentials.DataContext = _databaseCredentialsBL.ViewModel;

            _portsUI = new PortsOptionsPage();
            _portsUI.DataContext = _portConfigurationBL.ViewModel;

            _fileCacheUI = new CacheOptionsPage();
            _fileCacheUI.DataContext = _cacheConfigurationBL.ViewModel;

            _clientConfigurationUI = new ClientConfigurationOptions();
            _clientConfigurationUI.DataContext = _clientConfigurationBL.ViewModel;

            _commEncryptionUI = new CommEncryptionOptionsPage();
            _commEncryptionUI.DataContext = _commEncryptionConfigurationBL.ViewModel;
        }

        private ICommand BuildHelpCommand()
        {
            // The command parameter is ignored; every page's help request goes to the same
            // handler.
            var handler = new DelegateCommand<object>(s => UtilityHelper.ProcessPageHelpRequest());
            return (handler);
        }

        private void ShowCommercialClientIdPage()
        {
            // Clearing before adding keeps exactly one page in the holder.
            _mainWindow.ConfigPageHolder.Children.Clear();
            _mainWindow.ConfigPageHolder.Children.Add(_clientConfigurationUI);
        }

        private void ShowCommercialDataBaseCredentialsPage()
        {
            // Refreshing and validating on every visit means the page reflects current state and a
            // fresh validity result, whether reached going forward or coming back from the ports
            // page.
            _databaseCredentialsBL.RefreshState();
            _databaseCredentialsBL.ForceValidation();

            _mainWindow.ConfigPageHolder.Children.Clear();
            _mainWindow.ConfigPageHolder.Children.Add(_dbCredentials);
        }

        private void ShowCommercialDataBaseSetupPage()
        {
            _mainWindow.Title = Properties.Resources.Lbl_WindowTitleDataServerConfig;

            _mainWindow.ConfigPageHolder.Children.Clear();
            _mainWindow.ConfigPageHolder.Children.Add(_databaseSetupPageUI);
        }

        private void ShowCommercialEncryptionPage()
        {
            _mainWindow.ConfigPageHolder.Children.Clear();
            _mainWindow.ConfigPageHolder.Children.Add(_commEncryptionUI);
        }

        private void ShowCommercialFileCachePage()
        {
            _mainWindow.ConfigPageHolder.Children.Clear();
            _mainWindow.ConfigPageHolder.Children.Add(_fileCacheUI);
        }

        private void ShowCommercialPortsPage()
        {
            _mainWindow.ConfigPageHolder.Children.Clear();
            _mainWindow.ConfigPageHolder.Children.Add(_portsUI);
        }

        private void WireCommercialNavigationSequence()
        {
            // Step 1
            _databaseConfigurationBL.ViewModel.NextCommand = BuildDatabaseSetupNextCommand();
            // The first page has no previous command, so there is no way back from it.
            _databaseConfigurationBL.ViewModel.PreviousCommand = null;

            _databaseCredentialsBL.ViewModel.NextCommand = BuildDatabaseCredentialsNextCommand();
            _databaseCredentialsBL.ViewModel.PreviousCommand = BuildDatabaseCredentialsPreviousCommand();

            // Step 2
            _portConfigurationBL.ViewModel.NextCommand = BuildPortsNextCommand();
            _portConfigurationBL.ViewModel.PreviousCommand = BuildPortsPreviousCommand();

            // Step 3
            _cacheConfigurationBL.ViewModel.NextCommand = BuildCacheNextCommand();
            _cacheConfigurationBL.ViewModel.PreviousCommand = BuildCachePreviousCommand();

            // Step 4
            _clientConfigurationBL.ViewModel.NextCommand = BuildClientConfigNextCommand();
            _clientConfigurationBL.ViewModel.PreviousCommand = BuildClientConfigPreviousCommand();

            // The last step has no Next; its Next button is hidden and Finish is shown in its
            // place.
            _commEncryptionConfigurationBL.ViewModel.NextCommand = null;
            _commEncryptionConfigurationBL.ViewModel.NextButtonVisibility = Visibility.Collapsed;
            _commEncryptionConfigurationBL.ViewModel.FinishButtonVisibility = Visibility.Visible;
            _commEncryptionConfigurationBL.ViewModel.FinishCommand = BuildCommEncryptionFinishCommand();
            _commEncryptionConfigurationBL.ViewModel.PreviousCommand = BuildCommEncryptionPreviousCommand();
        }

        private ICommand BuildDatabaseSetupNextCommand()
        {
            // Next can execute only while the step's business logic reports itself valid.
            var handler = new DelegateCommand<object>(s => DatabaseSetupGoNext(), s => CanGoToNextPage(_databaseConfigurationBL));
            return (handler);
        }

        private ICommand BuildDatabaseCredentialsNextCommand()
        {
            var handler = new DelegateCommand<object>(s => DatabaseCredentialsGoNext(), s => CanGoToNextPage(_databaseCredentialsBL));
            return (handler);
        }

        private ICommand BuildDatabaseCredentialsPreviousCommand()
        {
            var handler = new DelegateCommand<object>(s => ShowCommercialDataBaseSetupPage());
            return (handler);
        }

        private ICommand BuildPortsNextCommand()
        {
            var handler = new DelegateCommand<object>(s =>
            {
                try
                {
                    // Order matters: the saved port settings are stored before the analyzer runs,
                    // and the cache page appears only if both succeed; on an exception the user is
                    // notified and stays on the ports page.
                    _portConfigurationBL.SaveStateToRepository();
                    _portConfigurationBL.RunAnalyzer(_mainWindow, _restartOptions);
                    ShowCommercialFileCachePage();
                }
                catch (Exception exc)
                {
                    var notifier = new UserNotifications();
                    notifier.NotifyUnHandledException(exc);
                }
            }, s => CanGoToNextPage(_portConfigurationBL));
            return (handler);
        }

        private ICommand BuildPortsPreviousCommand()
        {
            var handler = new DelegateCommand<object>(s =>
            {
                // The back target follows the database choice at the moment of the click,
                // mirroring the forward path: with SQL Server the user returns to the credentials
                // page, otherwise to the setup page.
                if (_databaseConfigurationBL.IsSqlServerDatabaseUsed())
                {
                    ShowCommercialDataBaseCredentialsPage();
                }
                else
                {
                    ShowCommercialDataBaseSetupPage();
                }
            });
            return (handler);
        }

        private ICommand BuildCacheNextCommand()
        {
            var handler = new DelegateCommand<object>(s =>
            {
                try
                {
                    // A failed save is reported and leaves the user on the cache page.
                    _cacheConfigurationBL.SaveStateToRepository();

                    ShowCommercialClientIdPage();
                }
                catch (Exception exc)
                {
                    var notifier = new UserNotifications();
                    notifier.NotifyUnHandledException(exc);
                }
            }, s => CanGoToNextPage(_cacheConfigurationBL));
            return (handler);
        }

        private ICommand BuildCachePreviousCommand()
        {
            var handler = new DelegateCommand<object>(s => ShowCommercialPortsPage());
            return (handler);
        }

        private ICommand BuildClientConfigNextCommand()
        {
            var handler = new DelegateCommand<object>(s =>
            {
                try
                {
                    // A failed save is reported and leaves the user on the client page.
                    _clientConfigurationBL.SaveStateToRepository();

                    ShowCommercialEncryptionPage();
                }
                catch (Exception exc)
                {
                    var notifier = new UserNotifications();
                    notifier.NotifyUnHandledException(exc);
                }
            }, s => CanGoToNextPage(_clientConfigurationBL));
            return (handler);
        }

        private ICommand BuildClientConfigPreviousCommand()
        {
            var handler = new DelegateCommand<object>(s => ShowCommercialFileCachePage());
            return (handler);
        }

        private ICommand BuildCommEncryptionFinishCommand()
        {
            // Finish is gated by the encryption step's validity, in the same way the Next commands
            // are gated.
            var handler = new DelegateCommand<object>(s => Finish(_commEncryptionConfigurationBL), s => CanFinish(_commEncryptionConfigurationBL));
            return (handler);
        }

        private ICommand BuildCommEncryptionPreviousCommand()
        {
            var handler = new DelegateCommand<object>(s => ShowCommercialClientIdPage());
            return (handler);
        }

        /// <summary>
        /// Saves the database type, then branches. With SQL Server chosen, the path is setup, then
        /// credentials, then ports, and the analyzer runs later with isSqlCe false. Without it, the
        /// analyzer runs here with isSqlCe true and the user goes straight to ports.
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
                    ShowCommercialDataBaseCredentialsPage();
                }
                else
                {
                    // Without SQL Server the credentials page is skipped. The analyzer still runs,
                    // on the embedded database, before the ports page.
                    _databaseCredentialsBL.RunAnalyzer(_mainWindow, _restartOptions, isSqlCe: true);
                    ShowCommercialPortsPage();
                }
            }
            catch (Exception exc)
            {
                var notifier = new UserNotifications();
                notifier.NotifyUnHandledException(exc);
            }
        }

        /// <summary>
        /// Takes the common base type, so one predicate serves every step's Next command.
        /// </summary>
        private bool CanGoToNextPage(ConfigurationBusinessLogic currentConfiguration)
        {
            bool isOk = currentConfiguration.IsValid();
            return (isOk);
        }

        private void DatabaseCredentialsGoNext()
        {
            try
            {
                // The connection settings are saved before the analyzer runs against them; if
                // either throws, the user is notified and stays on the credentials page.
                _databaseCredentialsBL.SaveStateToRepository();
                _databaseCredentialsBL.RunAnalyzer(_mainWindow, _restartOptions, isSqlCe: false);
                ShowCommercialPortsPage();
            }
            catch (Exception exc)
            {
                var notifier = new UserNotifications();
                notifier.NotifyUnHandledException(exc);
            }
        }

        /// <summary>
        /// Steps run in a fixed order: save encryption settings, turn off permission enforcement,
        /// restart the data server, close the help file, shut the application down. An exception at
        /// any point skips the remaining steps and leaves the application open. For example, a
        /// failed restart means the help file is not closed and the application does not shut down.
        /// </summary>
        private void Finish(CommEncryptionConfigurationBL currentConfiguration)
        {
            try
            {
                currentConfiguration.SaveStateToRepository();
                EnforceNoPermissions();

                // The restart is shown over the application's current main window, with its title
                // text taken from resources.
                var appWindow = Application.Current.MainWindow;
                string serviceRestartText = Properties.Resources.Lbl_WindowTitleRestartingDataServer;
                RestartServices.RestartDataServer(serviceRestartText, appWindow, _restartOptions);

                UtilityHelper.CloseHelpFile();
                Application.Current.Shutdown();
            }
            catch (Exception exc)
            {
                var notifier = new UserNotifications();
                notifier.NotifyUnHandledException(exc);
            }
        }

        // Enforcement of workstation permissions is never enabled by this configurator.
        private void EnforceNoPermissions()
        {
            // Writes false on every Finish, whatever value was stored before.
            TelvidorRegistry.SaveUsePermissionValue(false);
        }

        /// <summary>
        /// Same rule as CanGoToNextPage, applied to the Finish button of the last step.
        /// </summary>
        private bool CanFinish(ConfigurationBusinessLogic currentConfiguration)
        {
            bool isOk = currentConfiguration.IsValid();
            return (isOk);
        }
    }
}
