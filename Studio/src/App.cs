/*
 * Starts and runs the Studio desktop process from one static class. Main handles command-line
 * switches, shows a splash screen, runs the connection wizard and login, creates the main window
 * and then hands control to the WPF message loop. StartBackbone creates the local backbone server
 * and subscribes to its events, and those handlers keep the status bar and the studio page view
 * model in step with the data server, SQL, file cache, license and data pipe state. Once a data
 * server connection is authenticated and connected, the entry assembly version is compared with
 * the data server version: a match starts module download, and a mismatch starts the upgrade flow,
 * which downloads and checks an installer package, asks the agent to run msiexec and starts a
 * monitor program that restarts Studio. Nearly all state is held in static fields shared by these
 * handlers, so order matters: MainForm must exist before backbone events arrive, and _dataServer
 * is set only after the local server has initialized.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Infralution.Localization.Wpf;
using DevComponents.WpfDock;
using Daltemex.BackboneHelper;
using Daltemex.Common;
using Daltemex.Common.Diagnostics.EventLogging;
using Daltemex.Common.IO;
using Daltemex.Connection;
using Daltemex.Connection.Agent;
using Daltemex.Connection.Legacy;
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.Diagnostics;
using Daltemex.IdType;
using Daltemex.IdType.IdTypeConstants;
using Daltemex.Login;
using Daltemex.Splash;
using Daltemex.Studio.Modules;
using Daltemex.Studio.RegistryAccess;
using Daltemex.Studio.ServiceSupport;
using Daltemex.Studio.Sidebar;
using Daltemex.Studio.Upgrade;
using Daltemex.Studio.UserInactivity;
using Daltemex.TransferView;
using Daltemex.Studio.Properties;

namespace Daltemex.Studio
{
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Runtime.CompilerServices;

    using Daltemex.Login.Helpers;

    ////////////////////////////////////////////////////////////////////////////////////////////////////
    /// <summary>   The application class. </summary>
    ////////////////////////////////////////////////////////////////////////////////////////////////////

    public class App
    {
        /// <summary>
        /// Re-entry counter for the registration challenge dialog. It is raised to 1 while the
        /// modal dialog is open, so a challenge event that arrives during that dialog fails the "==
        /// 0" test and is ignored. It goes back to 0 after the dialog closes or when an exception
        /// occurs.
        /// </summary>
        private static int _dialogReentry = 0;
        #region New Upgrade Flow

        /// <summary>
        /// Routed command bound on the upgrade window. Its handler closes the window, and
        /// CanExecuteOKCommand disables it once the installer has been requested.
        /// </summary>
        private static readonly RoutedCommand OKCommand = new RoutedUICommand("OKCommand", "OKCommand", typeof(App));
        /// <summary>
        /// Token source for the agent ping loop started in KeepUpAgentChannel. StartStudioShutDown
        /// cancels it, which ends that loop, and a cancelled source stays cancelled for the life of
        /// the process.
        /// </summary>
        private static readonly CancellationTokenSource _pingAgentSource = new CancellationTokenSource();
        /// <summary>
        /// Pause between two agent pings in KeepUpAgentChannel.
        /// </summary>
        private static readonly TimeSpan _agentPingFrequency = TimeSpan.FromSeconds(15);
        internal const string StudioUpgradeDataItemPathTemplate = @"||Data|Deployments|Daltemex Moxie Client Upgrade {0}.msi";
        /// <summary>
        /// File name of the monitor program. CopyStudioUpgradeHelperApp copies it out of the
        /// install folder, and StartHelperApplicationApplication launches the copy with the restart
        /// arguments.
        /// </summary>
        internal const string StudioUpgradeMonitorExeName = "StudioUpgradeMonitor.exe";
        /// <summary>
        /// Program that SendCommandToStartUpgrade asks the agent to launch with the package's
        /// command-line arguments.
        /// </summary>
        internal const string MsiExecName = "msiexec.exe";
        /// <summary>
        /// The two folder levels, in this order, under the common application data folder where the
        /// monitor program is copied.
        /// </summary>
        internal const string DaltemexPathSegment = "Daltemex";
        internal const string MoxiePathSegment = "Moxie";
        /// <summary>
        /// Current package downloader. PreparePackageProvider closes and unhooks any earlier one
        /// before replacing it, so only one provider raises availability events at a time.
        /// </summary>
        private static IStudioUpgradePackageProvider _packageProvider;
        /// <summary>
        /// Set by the first data server change event that needs no restart. Later events of that
        /// kind are logged as failovers.
        /// </summary>
        private static bool _serverConnectionEstablished = false;
        /// <summary>
        /// Ensures StudioPackageDownloadProgress is attached to the data server's DownloadProgress
        /// event only once, even if package retrieval is started again.
        /// </summary>
        private static bool StudioDownloadProgressSetup;
        /// <summary>
        /// Path of the package being downloaded. Progress events for any other item are ignored.
        /// </summary>
        private static string _remotepath;
        /// <summary>
        /// Set to true whenever a data server disconnect is observed. Nothing in this class clears
        /// it.
        /// </summary>
        public static bool DataServerWasConnected = false;
        /// <summary>
        /// Last SQL connection state that was announced. Because it starts at true, a first reading
        /// of false produces a notification and a first reading of true does not.
        /// DataServerFileCacheWasConnected below works the same way for the file cache.
        /// </summary>
        public static bool DataServerSqlWasConnected = true;
        public static bool DataServerFileCacheWasConnected = true;

        // Controls the showing/visibility of login/connection wizard
        public static bool HasConnection = false;
        /// <summary>
        /// Guard that lets StartStudioUpgradePackageRetrieval run its flow at most once per
        /// process. It is never reset.
        /// </summary>
        private static bool StudioUpgradeFlowIsRunning;
        /// <summary>
        /// View model and window of the upgrade dialog. Both stay null until the upgrade flow
        /// starts, which is why UpdateProgressUserInterface and UpdateUIForFailedCase test for null
        /// first.
        /// </summary>
        private static StudioUpgradeViewModel _currentUpgradeViewModel;
        private static StudioUpgradeWindow _currentUpgradeWindow;
        /// <summary>
        /// Data server version from the last StudioRequireUpgrade call. It is passed to the monitor
        /// program as the version Studio is being upgraded to.
        /// </summary>
        private static Version _newVersion;
        /// <summary>
        /// One-shot guard for BeginConnectedStudioUgradeFlow, so the upgrade notice appears only
        /// once even when connection-changed events repeat.
        /// </summary>
        private static bool _isInBeginConnectedStudioUgradeFlow;
        /// <summary>
        /// Set once the ping task has been queued, so later StudioRequireUpgrade calls do not start
        /// a second ping loop.
        /// </summary>
        private static bool _agentPingStarted;
        /// <summary>
        /// Last dedicated data pipe usage reported by the local server. The data server connection
        /// handler uses it to show the pipe as not connected after a disconnect.
        /// </summary>
        private static bool _isUsingDedicatedDataPipe = false;

        /// <summary>
        /// Handles the local server's registration challenge. When the agent does not use an alias
        /// file and a registration message is present, the challenge dialog asks the user for new
        /// connection details. On success the new connection string and player ID are sent to the
        /// agent; on cancel the process exits. When the agent uses an alias file, the message is
        /// logged and the process exits. Any exception disposes the wizard, clears the re-entry
        /// counter and is rethrown to whoever raised the event.
        /// </summary>
        private static void _LocalServer_DataServerRegistrationChallenge(object sender, DataServerConnectResponseDataArgs args)
        {
            if (args != null)
            {
                var isModified = false;
                try
                {
                    // If the registration message is empty or a dialog is already open, neither
                    // branch runs and the event is ignored.
                    if (!args.AgentUsesAliasXmlFile && !String.IsNullOrEmpty(args.LastRegistrationMessage) && (_dialogReentry == 0))
                    {
                        _dialogReentry++;
                        // Modal dialog owned by the main window. Its result tells whether the user
                        // changed the connection details.
                        isModified = ConnectionWizardManager.ShowChallenge(Application.Current.MainWindow, "Daltemex Moxie Studio");
                        _dialogReentry = 0;
                        if(isModified)
                        {
                            var connectionString = string.Empty;
                            var newPlayerId = string.Empty;
                            // Reads back the connection string and player ID the user entered in
                            // the dialog. Both start empty and are filled through the ref
                            // parameters.
                            ConnectionWizardManager.ConnectionWizard.GetLastConnectOptions(ref connectionString, ref newPlayerId);

                            // update agent with new connection and player ID
                            var errMessage = string.Empty;
                            // A failed update is only traced, and the handler goes on with the
                            // cleanup below.
                            if (!LocalServer.UpdatePassphraseAndPlayerIdAndConnect(connectionString, newPlayerId, ref errMessage))
                            {
                                Trace.TraceError("DataServerRegistrationChallenge {0} error on sending update connect details", errMessage);
                            }
                        }
                        else
                        {
                            //User didn't enter additional info, shut down Studio
                            Environment.Exit(0);
                        }
                        // Reached only when the dialog was accepted, because the cancel path has
                        // already exited the process. The wizard's connection and the manager are
                        // then disposed.
                        ConnectionWizardManager.IsInitalSetup = false;

                        ConnectionWizardManager.ConnectionWizard.DisposeConnection();
                        ConnectionWizardManager.Dispose();
                    }
                    else if(args.AgentUsesAliasXmlFile && !String.IsNullOrEmpty(args.LastRegistrationMessage) && (_dialogReentry == 0))
                    {
                        //Studio isn't using an alias file, can't register.  Display error and shutdown
                        Trace.TraceError("DataServerRegistrationChallenge {0}", args.LastRegistrationMessage);
                        Environment.Exit(0);
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError("DataServerRegistrationChallenge {0}", ex);
                    // Releases the wizard and clears the counter before rethrowing, so a stale
                    // count cannot block a later challenge.
                    ConnectionWizardManager.Dispose();
                    _dialogReentry = 0;
                    throw;
                }
            }
        }

        private static bool StudioRequireUpgrade()
        {
            if (_dataServer == null)
            {
                return false;
            }

            try
            {
                KeepUpAgentChannel(_pingAgentSource.Token, _agentPingFrequency);
                var dataServerVersion = _dataServer.DataServerVersion;
                // new Version throws for text that is not two to four numeric parts. The catch
                // below turns that into a false result.
                var cloudVersion = new Version(dataServerVersion);
                // Remembered for the restart arguments given to the monitor program.
                _newVersion = cloudVersion;
                var studioVersion = GetVersion(Assembly.GetEntryAssembly());
                bool ret = studioVersion != cloudVersion;
                Trace.TraceInformation(
                    "StudioRequireUpgrade returns {0}. DataServer Version is {1} Studio version is {2}",
                    ret,
                    cloudVersion,
                    studioVersion);
                return ret;
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException)
                {
                    throw;
                }
                Trace.TraceError("Exception in StudioRequireUpgrade {0}", ex);
            }
            return false;
        }

        /// <summary>
        /// Shown when a running Studio reconnects to a data server with a different version. The
        /// user is told an upgrade is needed, and Studio then closes. The guard flag is never
        /// cleared, so at most one notice appears per process.
        /// </summary>
        private static void BeginConnectedStudioUgradeFlow()
        {
            if (_isInBeginConnectedStudioUgradeFlow)
            {
                return;
            }

            _isInBeginConnectedStudioUgradeFlow = true;
            var dlgMessage = string.Format(
                "{1}{0}{2}",
                Environment.NewLine,
                Properties.Resources.StudioUpgradeConnectedMessage1,
                Properties.Resources.StudioUpgradeConnectedMessage2);
            var dlgTitle = Properties.Resources.StudioUpgradeConnectedTitle;
            // Blocks until the user dismisses the notice; shutdown starts only after that.
            MessageBox.Show(MainForm, dlgMessage, dlgTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);

            StartStudioShutDown();
        }

        /// <summary>
        /// Asks a Yes/No question over the main window. Only Yes counts as consent, so closing the
        /// box also declines.
        /// </summary>
        private static bool GetUserConsentForUpgrade()
        {
            var dlgMessage = string.Format(
                "{1}{0}{2}",
                Environment.NewLine,
                Properties.Resources.StudioUpgradeUserConsent1,
                Properties.Resources.StudioUpgradeUserConsent2);
            var dlgTitle = Properties.Resources.StudioUpgradeUserConsentTitle;
            var dlgResult = MessageBox.Show(MainForm, dlgMessage, dlgTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);
            return dlgResult == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Replaces the package downloader with one for remotePackagePath. The two delegates let
        /// the provider resolve the path to a pointer, and the pointer to a data item, through the
        /// data server connection. The availability handler is attached before Start so that a
        /// result raised during Start reaches it.
        /// </summary>
        private static void PreparePackageProvider(
            string remotePackagePath,
            Func<string, BackboneDataPointer> pointerResolution,
            Func<BackboneDataPointer, BackboneDataItem> itemResolution)
        {
            // Closing and unhooking the earlier provider stops its download from raising
            // availability events into the new flow.
            if (_packageProvider != null)
            {
                _packageProvider.Close();
                _packageProvider.StudioPackageAvailabilityChanged -= PackageProviderStudioPackageAvailabilityChanged;
            }
            _packageProvider = new StudioUpgradePackageProvider(remotePackagePath, pointerResolution, itemResolution);
            _packageProvider.StudioPackageAvailabilityChanged += PackageProviderStudioPackageAvailabilityChanged;
            _packageProvider.Start();
            Trace.TraceInformation("Package provider has been started");
        }

        /// <summary>
        /// Runs the upgrade flow the first time a version mismatch is found at startup. After
        /// consent, and unless locally installed components are detected, it builds the progress
        /// dialog, starts the package download and shows the dialog modally. The availability
        /// handler then either reports a failure or starts the install. Whichever way the dialog
        /// closes, ShowDialog returns and Studio shuts down. Declining consent, or the local
        /// components case, closes the main form instead.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "CurrentDispatcher",
            Justification = "False Positive")]
        private static void StartStudioUpgradePackageRetrieval()
        {
            if (StudioUpgradeFlowIsRunning)
            {
                return;
            }

            StudioUpgradeFlowIsRunning = true;

            if (!GetUserConsentForUpgrade())
            {
                // Declining closes the main window. The guard flag stays set, so the flow does not
                // run again.
                MainForm.Close();
                return;
            }

            // When locally installed components are detected, the local upgrade instructions are
            // shown and Studio closes without downloading. The four newlines fill the format
            // placeholders of that message.
            if (LocalInstalledFeaturesDetection.ContainsMoxieComponents())
            {
                var dlgMessage = string.Format(Properties.Resources.LocalUpgradeMessage, Environment.NewLine, Environment.NewLine, Environment.NewLine, Environment.NewLine);
                var dlgTitle = Properties.Resources.LocalUpgradeMessageTitle;
                MessageBox.Show(MainForm, dlgMessage, dlgTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                MainForm.Close();
                return;
            }

            _currentUpgradeViewModel = new StudioUpgradeViewModel { OKCommand = OKCommand };
            // The data server version is parsed again here to fill the package path template.
            var remotePath = string.Format(StudioUpgradeDataItemPathTemplate, new Version(_dataServer.DataServerVersion));
            _remotepath = remotePath;

            UpdateProgressUserInterface(string.Format(Properties.Resources.StudioUpgradeS1LocatingPackageDataItem, _remotepath));
            // Both delegates read _dataServer when the provider calls them, not when they are
            // created, so they use the connection current at that moment.
            Func<string, BackboneDataPointer> pointerResolution = dataServerPath =>
                                                                      {
                                                                          return _dataServer.ResolvePointer(dataServerPath);
                                                                      };
            Func<BackboneDataPointer, BackboneDataItem> itemResolution = pointer =>
                                                            {
                                                                return _dataServer[pointer] as BackboneDataItem;
                                                            };

            if (!StudioDownloadProgressSetup)
            {
                _dataServer.DownloadProgress += StudioPackageDownloadProgress;
                StudioDownloadProgressSetup = true;
            }

            // With MainForm as owner, the dialog is modal to the main window and centered on it.
            _currentUpgradeWindow = new StudioUpgradeWindow
                                        {
                                            DataContext = _currentUpgradeViewModel,
                                            Owner = MainForm
                                        };

            // A binding on the window itself routes its OK button to ExecuteOkCommand, and
            // CanExecuteOKCommand decides whether the button is enabled.
            _currentUpgradeWindow.CommandBindings.Add(
                new CommandBinding(OKCommand, ExecuteOkCommand, CanExecuteOKCommand));
            // The download starts before the dialog is shown. The handlers it triggers need
            // _currentUpgradeViewModel and _currentUpgradeWindow, and both are assigned above.
            PreparePackageProvider(remotePath, pointerResolution, itemResolution);
            _currentUpgradeWindow.Owner = MainForm;
            _currentUpgradeWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Blocks here until the window closes, either through the OK command after a failure
            // or when StartUpgradeProcess closes it after launching the installer.
            _currentUpgradeWindow.ShowDialog();
            StartStudioShutDown();
        }

        /// <summary>
        /// Shows the package download percentage in the dialog. e.Progress is a fraction, so 0.054
        /// rounds to 5 and is padded to "    5" (two spaces for under 10, two more for under 100).
        /// 0.42 becomes "  42", and 1.0 becomes "100".
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.ToString",
            Justification = "False Positive")]
        private static void StudioPackageDownloadProgress(object sender, ProgressChangedEventArgs e)
        {
            // Full paths are compared ordinally and ignoring case.
            if (string.Compare(e.Item.Pointer.FullPath, _remotepath, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }
            var percent = Math.Round(e.Progress * 100);
            var percentageString = percent.ToString(CultureInfo.InvariantCulture);
            if (percent < 10)
            {
                percentageString = string.Format("  {0}", percentageString);
            }
            percentageString = string.Format(percent < 100 ? "  {0}" : "{0}", percentageString);

            UpdateProgressUserInterface(string.Format(Properties.Resources.StudioUpgradeS2PackageDownloadProgress, percentageString));
            Trace.TraceInformation("Studio download {0}", percentageString);
        }

        /// <summary>
        /// Runs on the dispatcher once a checked package is available. It lets the dialog close and
        /// marks the upgrade as started, so the OK command is disabled. It then asks the agent to
        /// run the installer and starts the monitor. After a one-second pause it closes the dialog,
        /// and StartStudioUpgradePackageRetrieval then continues into shutdown.
        /// </summary>
        private static async void StartUpgradeProcess()
        {
            var message = StudioUpgradeUtils.FormatForDialogBox(Properties.Resources.StudioUpgradeS3CompletedDownload1, Properties.Resources.StudioUpgradeS3CompletedDownload2);
            UpdateProgressUserInterface(message);
            _currentUpgradeWindow.CanClose = true;
            // Makes WPF query CanExecuteOKCommand again, so the button reflects the new state.
            CommandManager.InvalidateRequerySuggested();

            var installParams = StudioUpgradeUtils.BuildMsiCommandLineArguments(_packageProvider.LocalPackagePath);

            // From here on, CanExecuteOKCommand returns false.
            _currentUpgradeViewModel.UpgradeStarted = true;
            var isSuccess = await SendCommandToStartUpgrade(installParams);

            // the installer will take control of Studio restart
            UpdateProgressUserInterface(Properties.Resources.StudioUpgradeS5ShuttingDownStudio);
            // Keeps the shutting-down message visible for one second before the window closes.
            await Task.Delay((int)TimeSpan.FromSeconds(1).TotalMilliseconds);

            if (_currentUpgradeWindow != null)
            {
                _currentUpgradeWindow.Close();
            }
        }

        /// <summary>
        /// Asks the agent to start msiexec with the given arguments, starts the monitor program,
        /// then waits one second and returns true. Errors while starting the monitor are logged
        /// inside StartHelperApplicationApplication and do not change the result.
        /// </summary>
        private static async Task<bool> SendCommandToStartUpgrade(string msiParams)
        {
            Trace.TraceInformation("SendCommandToStartUpgrade args {0}", msiParams);
            // tell agent to setup and launch msiexec with these package parameters
            UpdateProgressUserInterface(Properties.Resources.StudioUpgradeS4StartingInstaller);
            // The agent, not this process, launches the installer.
            _dataServer.LocalServer.SendApplicationLaunchCommandToAgent(MsiExecName, msiParams);

            // start the helper app to monitor when the msi exits to restart Studio
            StartHelperApplicationApplication();

            // provide for the result to be available for current UI to update
            await Task.Delay((int)TimeSpan.FromSeconds(1).TotalMilliseconds);
            return true;
        }

        /// <summary>
        /// Called by the package provider when the download finishes or fails. Three checks run in
        /// order. The package must exist. It must pass IsSignedMoxieInstallMSI. If its
        /// CLIENTBITNESS property is x64, the OS must be 64-bit. A failed check puts its message in
        /// the dialog and switches the dialog to the closable failure state. Only a package that
        /// passes all three checks goes on to StartUpgradeProcess.
        /// </summary>
        private static void PackageProviderStudioPackageAvailabilityChanged(object sender, EventArgs e)
        {
            var msiPath = _packageProvider.LocalPackagePath;
            if (_packageProvider.Failed || string.IsNullOrWhiteSpace(msiPath))
            {
                Trace.TraceError("Studio upgrade package is not available. Failed status {0} , path {1}", _packageProvider.Failed, msiPath);
                var message = StudioUpgradeUtils.FormatForDialogBox(Properties.Resources.StudioUpgradePackageDownloadHasFailed1, Properties.Resources.StudioUpgradePackageDownloadHasFailed2);
                UpdateProgressUserInterface(message);
                UpdateUIForFailedCase();
                return;
            }

            if (!KnownMoxieFullTrustApps.IsSignedMoxieInstallMSI(msiPath))
            {
                Trace.TraceError("Studio upgrade package {0} does not pass IsSignedMoxieInstallMSI test", msiPath);
                // The stock downloaded msi does not pass. It should never happen. Instead of throwing up our hands, fail
                var message = StudioUpgradeUtils.FormatForDialogBox(
                    Properties.Resources.StudioUpgradePackageDownloadHasFailed1,
                    Properties.Resources.StudioUpgradePackageDownloadHasFailed2);
                UpdateProgressUserInterface(message);
                UpdateUIForFailedCase();
                return;
            }

            var bitness = MSIPropertyReader.GetMsiProperty(msiPath, "CLIENTBITNESS");
            // An x64 package on a 32-bit OS is refused here. Any other value is accepted on either
            // OS, since only x64 is tested, and Equals is case-sensitive.
            if (bitness.Equals("x64") && !Environment.Is64BitOperatingSystem)
            {
                // Show an error to user
                var message = string.Format(
                    "{0}{1}{2}{3}{4}",
                    Properties.Resources.StudioUpgradePackageIncompatible1,
                    Environment.NewLine,
                    Properties.Resources.StudioUpgradePackageIncompatible2,
                    Environment.NewLine,
                    Properties.Resources.StudioUpgradePackageIncompatible3);
                UpdateProgressUserInterface(message);
                UpdateUIForFailedCase();
                return;
            }

            var action = new Action(StartUpgradeProcess);
            // Queued on the dispatcher of the thread raising this event, so StartUpgradeProcess
            // runs after this handler has returned.
            Dispatcher.CurrentDispatcher.BeginInvoke(action, null);
        }

        /// <summary>
        /// Keeps OK enabled until the install has been requested. After that, only
        /// StartUpgradeProcess closes the dialog.
        /// </summary>
        private static void CanExecuteOKCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !_currentUpgradeViewModel.UpgradeStarted;
        }

        /// <summary>
        /// Closing the dialog returns control to ShowDialog in StartStudioUpgradePackageRetrieval,
        /// which then shuts Studio down.
        /// </summary>
        private static void ExecuteOkCommand(object sender, ExecutedRoutedEventArgs e)
        {
            _currentUpgradeWindow.Close();
        }

        /// <summary>
        /// Turns the dialog into a closable window with a title bar and an OK warning, then asks
        /// WPF to re-query command state so the OK button updates.
        /// </summary>
        private static void UpdateUIForFailedCase()
        {
            if (_currentUpgradeViewModel != null)
            {
                _currentUpgradeWindow.WindowStyle = WindowStyle.SingleBorderWindow;
                _currentUpgradeWindow.CanClose = true;
                _currentUpgradeViewModel.EnsureOKWarning();
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Pushes a progress line into the upgrade dialog. Before the dialog exists, the message is
        /// dropped.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods")]
        private static void UpdateProgressUserInterface(string message)
        {
            if (_currentUpgradeViewModel != null)
            {
                _currentUpgradeViewModel.Message = message;
            }
        }

        /// <summary>
        /// Closes the main window, then stops the agent ping loop. Exceptions from either step are
        /// logged and swallowed, so callers go on in every case.
        /// </summary>
        private static void StartStudioShutDown()
        {
            try
            {
                MainForm.Close();
                _pingAgentSource.Cancel();
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0}", ex);
            }
        }

        /// <summary>
        /// Starts the monitor program that restarts Studio after the installer ends. The restart
        /// arguments are built from the entry assembly path, the rest of the current command line,
        /// the target version and the main window position. The copied program is started through
        /// the shell, and any failure is logged rather than thrown.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private static void StartHelperApplicationApplication()
        {
            var processStartInfo = new Process();
            try
            {
                var thisStudioPath = Assembly.GetEntryAssembly().Location.ToLowerInvariant();
                // Both strings are lowercased so the path can be removed from the command line
                // regardless of case, leaving only the arguments. For example, c:\app\studio.exe
                // /local becomes " /local".
                var thisStudioArguments = Environment.CommandLine.ToLowerInvariant().Replace(thisStudioPath, string.Empty);
                var commandLine = GetStudioRestartArguments(thisStudioPath, thisStudioArguments, _newVersion);
                processStartInfo.StartInfo.UseShellExecute = true;
                processStartInfo.StartInfo.FileName = CopyStudioUpgradeHelperApp();
                processStartInfo.StartInfo.Arguments = commandLine;
                processStartInfo.StartInfo.ErrorDialog = true;
                processStartInfo.Start();
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0}", ex);
            }
        }

        /// <summary>
        /// Uses position 0,0 when no main window exists, so a position is passed in both cases.
        /// </summary>
        private static string GetStudioRestartArguments(string thisStudioPath, string thisStudioArguments, Version newVersion)
        {
            double left = 0;
            double top = 0;
            if (MainForm != null)
            {
                left = MainForm.Left;
                top = MainForm.Top;
            }
            return StudioUpgradeUtils.GetStudioRestartArguments(thisStudioPath, thisStudioArguments, newVersion, left, top);
        }

        /// <summary>
        /// Copies the monitor executable into the common application data folder under
        /// Daltemex\Moxie, overwriting any earlier copy. The returned path is the copied path in
        /// that folder, and it is null when the entry assembly directory cannot be found.
        /// </summary>
        private static string CopyStudioUpgradeHelperApp()
        {
            var assemblyPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            if (assemblyPath != null)
            {
                assemblyPath = Path.Combine(assemblyPath, StudioUpgradeMonitorExeName);
                var targetFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                targetFolder = Path.Combine(targetFolder, DaltemexPathSegment, MoxiePathSegment, StudioUpgradeMonitorExeName);
                // File.Copy throws when the target folder is missing or the file cannot be
                // written. The caller's catch logs that, and the monitor is not started.
                File.Copy(assemblyPath, targetFolder, true);
                assemblyPath = targetFolder;
            }
            else
            {
                Trace.TraceError("Source path for entry assembly is null.");
            }
            return assemblyPath;
        }

        /// <summary>
        /// Starts, once per process, a background task that sends an empty launch command to the
        /// agent at every frequency interval until the token is cancelled. A cancellation during
        /// the wait makes Wait throw; the catch logs it, and the task ends.
        /// </summary>
        private static void KeepUpAgentChannel(CancellationToken cancellationToken, TimeSpan frequency)
        {
            if (_agentPingStarted)
            {
                return;
            }

            Action action = () =>
            {
                try
                {
                    var startTime = DateTimeOffset.Now;
                    var cancel = cancellationToken;
                    // The token is checked before each ping, and during the pause the delay itself
                    // watches the token.
                    while (!cancel.IsCancellationRequested)
                    {
                        if ((_dataServer != null) && (_dataServer.LocalServer != null))
                        {
                            // Sent only when a connection and its local server exist.
                            _dataServer.LocalServer.SendApplicationLaunchCommandToAgent(string.Empty, string.Empty);
                            Trace.TraceInformation("Agent ping done at {0}", DateTimeOffset.Now.Subtract(startTime));
                            Task.Delay(frequency, cancellationToken).Wait(cancellationToken);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (ex is OutOfMemoryException)
                    {
                        throw;
                    }
                    Trace.TraceError("{0}", ex);
                }
            };
            try
            {
                Task.Run(action, cancellationToken);
                // The flag is set only after Task.Run succeeds, so if queuing the task fails, a
                // later call can try again.
                _agentPingStarted = true;
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException)
                {
                    throw;
                }
                Trace.TraceError("{0}", ex);
            }
        }

        #endregion
        #region Properties

        /// <summary>
        /// Folder of the entry assembly, computed on first use and cached. GetEntryAssembly returns
        /// null when there is no managed entry point; in that case the folder of this assembly is
        /// used.
        /// </summary>
        public static string ApplicationDirectory
        {
            get
            {
                if (_appDirectory == null)
                {
                    Assembly assembly = Assembly.GetEntryAssembly();
                    if (assembly != null)
                    {
                        string path = assembly.Location;
                        _appDirectory = Path.GetDirectoryName(path);
                    }
                    else
                    {
                        string path = Assembly.GetExecutingAssembly().Location;
                        _appDirectory = Path.GetDirectoryName(path);
                    }
                }

                return _appDirectory;
            }
        }

        public static BackboneServerIdentifier DataServerId
        {
            get
            {
                return _dataServerId;
            }
        }

        public static bool DownloadModules
        {
            get
            {
                return _downloadModules;
            }
        }

        /// <summary>
        /// These two flags are read from OperatingMode, which DoShutdown sets to ShuttingDown.
        /// </summary>
        public static bool IsClosing
        {
            get
            {
                return OperatingMode == OperatingModes.Closing;
            }
        }

        public static bool IsShuttingDown
        {
            get
            {
                return OperatingMode == OperatingModes.ShuttingDown;
            }
        }
        public static LocalBackboneServer LocalServer
        {
            get
            {
                return _localServer;
            }
        }

        /// <summary>
        /// Current lifecycle stage. StartApplication moves it from Initializing through Loading to
        /// Running, and DoShutdown sets ShuttingDown.
        /// </summary>
        public static OperatingModes OperatingMode { get; set; }
        /// <summary>
        /// When true at the end of DoShutdown, the process is restarted with "/local". A requested
        /// local database purge sets it.
        /// </summary>
        public static bool RestartRequired { get; set; }

        /// <summary>
        /// Version of the assembly that holds this class. It can differ from the entry assembly
        /// version used by StudioRequireUpgrade.
        /// </summary>
        public static Version Version
        {
            get
            {
                Assembly assem = Assembly.GetExecutingAssembly();
                AssemblyName assemName = assem.GetName();
                return assemName.Version;
            }
        }

        #endregion

        #region Methods

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public static string CreationDateFormatted()
        {
            Assembly assem = Assembly.GetExecutingAssembly();
            string codeBase = assem.CodeBase;
            codeBase = codeBase.Replace("file:///", "");
            DateTime creationTime = File.GetCreationTime(codeBase);
            return creationTime.ToShortDateString() + " " + creationTime.ToShortTimeString();
        }

        /// <summary>
        /// Formats the passed in date removes time
        /// </summary>
        /// <param name="date"></param>
        public static string DateFormatted(DateTime date)
        {
            // "d" is the short date pattern of the current culture. If formatting throws, the UI
            // culture from CultureManager is used instead.
            try
            {
                return date.ToString("d");
            }
            catch(Exception)
            {
                return date.ToString("d", CultureManager.UICulture);
            }
        }
        /// <summary>
        /// disconnect states before shutting down app
        /// </summary>
        
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void DoShutdown()
        {
            // set ourselves as not connected
            LoggedOutApplicationStatus();
            // The logged-out status is published first, followed by a half-second pause before
            // teardown.
            Thread.Sleep(500);

            // A second call finds ShuttingDown and returns after only the status update and the
            // pause, so teardown runs once.
            if (OperatingMode == OperatingModes.ShuttingDown)
            {
                return;
            }

            OperatingMode = OperatingModes.ShuttingDown;

            // Services and modules are stopped before the local server is shut down, and the purge
            // below also runs before that shutdown.
            ServiceManager.ShutdownEvents();

            // shut down 3 party modules
            ModuleManager.ShutdownModules();

            // shutdown the backbone
            if (_localServer != null && _localServer.IsPurgeRequested)
            {
                // A purge requested during the session is carried out here. It forces a restart,
                // so Studio starts again with an emptied local database.
                _localServer.PurgeLocalDataBase();
                _localServer.IsPurgeRequested = false;
                RestartRequired = true;
            }

            if (_localServer != null)
            {
                _localServer.ShutdownServer();
            }

            if (RestartRequired)
            {
                Process currentProcess = Process.GetCurrentProcess();
                // The restart is handed to IReport with this process's id, its executable path and
                // the "/local" argument.
                IReport.RestartApplication(currentProcess.Id, currentProcess.MainModule.FileName, "/local");
                RestartRequired = false;
            }

            // Needed because StartApplication sets ShutdownMode to OnExplicitShutdown, so closing
            // windows alone does not end the application.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Writes "category text" to the trace listeners.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public static void ErrorMessage(string category, string text)
        {
            Trace.WriteLine(category.ToString() + " " + text.ToString());
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public static void ExceptionMessage(Exception e)
        {
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time and returns the nearest ancestor of type
        /// T, or null once the root is passed. child itself is not tested.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject child) where T: DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(child);
            if (parent == null) return null;
 
            var parentT = parent as T;
            return parentT ?? FindAncestor<T>(parent);
        }

        /// <summary>
        /// Builds the version text, followed by the bitness text and a build date. The Build number
        /// is used as a count of days added to the base date in the code, so a Build of 10 gives
        /// the date ten days after that base, shown through DateFormatted. For example, 5.3.8000.1
        /// begins "5.03.8000.1".
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public static string FullVersionFormatted(Version unformattedVersion)
        {
            DateTime buildDate = new DateTime(2000, 1, 1, 0,0,0,0, DateTimeKind.Utc);
            buildDate = buildDate.AddDays(unformattedVersion.Build);
            return string.Format("{0}{1} {2}", VersionToString(unformattedVersion), bitness, DateFormatted(buildDate));
        }

        /// <summary>
        /// Returns the studio page's view model when the studio module's main content is a
        /// StudioPage, and null otherwise. Several handlers use the result without a null test, so
        /// they need the page to be present by then.
        /// </summary>
        public static StudioPageViewModel GetStudioPageModel()
        {
            if (ModuleManager.StudioModuleProperties.MainContent is StudioPage mainContent)
            {
                return mainContent.Model;
            }
            return null;
        }

        /// <summary>
        /// Version taken from the assembly's name. StudioRequireUpgrade uses it for the entry
        /// assembly.
        /// </summary>
        public static Version GetVersion(Assembly assembly)
        {
            AssemblyName assemName = assembly.GetName();
            return assemName.Version;
        }


        /// <summary>
        /// Builds a relative component resource URI from the assembly's simple name, which is the
        /// first comma-separated part of its full name. With an assembly named Studio and
        /// "Images/a.png", the URI is "/Studio;Component/Images/a.png".
        /// </summary>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "System.Reflection.AssemblyName.FullName.Split(System.Char[])")]
        public static BitmapImage LocalImageResource(string imgFileName)
        {
            string[] assemblyNameParts = Assembly.GetExecutingAssembly().FullName.Split(',');
            if (assemblyNameParts.Length > 0)
            {
                return new BitmapImage(new Uri(
                                                $"/{assemblyNameParts[0]};Component/{imgFileName}",
                                                UriKind.Relative));
            }
            return null;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public static void LogMessage(string text)
        {
            Trace.WriteLine(DateTime.Now + " " + text);
        }

        /// <summary>
        /// Entry point on an STA thread, which WPF requires. Startup arguments are handled first,
        /// so a requested local database delete happens before the backbone starts. The exception
        /// handler, splash screen and tracing are then set up before StartApplication runs the
        /// rest.
        /// </summary>
        [STAThread]
        [SuppressMessage(
            "Microsoft.Security",
            "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        public static void Main(string[] args)
        {
            DealWithStartupArgs(args);

            ExceptionHandler.InitializeApplication(
                Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), StudioApplication),
                true,
                false);

            OpenSplashScreen();
            SetupTracing();
            StartApplication();
        }

        /// <summary>
        /// Starts the module controller, which downloads modules from the data server and reports
        /// their progress to the sidebar. It runs only in download mode and only once, since the
        /// controller is kept in _moduleController; repeated connection state changes therefore do
        /// not start a second one.
        /// </summary>
        public static void StartServerModuleLoading()
        {
            // pass the current Data Server
            if (_downloadModules && _moduleController == null)
            {
                // The splash screen tells the user Studio is ready and is then stopped with a
                // delay of 3000, in whatever unit StopSplashScreen uses.
                MoxieSplashScreen.Message(Resources.StudioReadyDownloadingModules);
                MoxieSplashScreen.StopSplashScreen(3000);

                StatusMessage(Resources.StartingModuleLoading);
                _moduleController = new ModuleController(_dataServer, ModuleManager);
                _moduleController.ModuleStateChanged += 
                    _ModuleController_ModuleStateChanged;
                _moduleController.ModuleDownloadProgressChanged +=
                    _ModuleController_ModuleDownloadProgressChanged;
                _moduleController.Start();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public static void StatusMessage(string text)
        {
        }

        public static string TimeFormatted(DateTime time)
        {
            return time.ToShortTimeString();
        }
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public static string VersionToString(Version version)
        {
            if (version.Minor < 10)
            {
            return version.Major + ".0" + version.Minor + "." + version.Build + "." + version.Revision;
            }
            return version.ToString();
        }

        /// <summary>
        /// Loads modules from the local load path only when not in download mode. The backbone is
        /// started in both cases, and its events drive the rest of startup.
        /// </summary>
        internal static void LoadModules()
        {
            if (!_downloadModules)
            {
                ModuleManager.LoadModules(ModuleManager.GetModuleLoadPath);
            }
            StartBackbone();
        }
        #endregion Methods
        #region Fields

        /// <summary>
        /// Application identity passed to StartServer together with ApplicationName and the
        /// assembly version.
        /// </summary>
        public const string ApplicationGuid = "{6CFCBA83-416E-4ab8-99A3-12B19B8D7A4C}";
        public const string ApplicationName = "Moxie Studio";
        /// <summary>
        /// Executable name, joined to this assembly's folder for the exception handler.
        /// </summary>
        public const string StudioApplication = "Studio.exe";

        /// <summary>
        /// Shared UI and service objects. StartApplication creates MainForm before StartBackbone
        /// runs, and the backbone handlers use it directly.
        /// </summary>
        public static MainForm MainForm;
        public static ModuleManager ModuleManager;
        public static ServiceManager ServiceManager;
        public static MoxieStudioApp StudioApp;
        /// <summary>
        /// One notifier per source, so the data server, SQL and file cache each keep their own
        /// started state and messages.
        /// </summary>
        private static IDataServerStatusNotifier _dataServerConnectionStatusNotifier = new DataServerStatusNotifier();
        private static IDataServerStatusNotifier _sqlServerConnectionStatusNotifier = new DataServerStatusNotifier();
        private static IDataServerStatusNotifier _fileCacheConnectionStatusNotifier = new DataServerStatusNotifier();
        /// <summary>
        /// Static fields are initialized in textual order, so the data server notifier above
        /// already exists when the inactivity manager receives it.
        /// </summary>
        private static StudioInactivityManager _userInactivityManager = new StudioInactivityManager(_dataServerConnectionStatusNotifier); 
        private static string _appDirectory;
        /// <summary>
        /// Stops the data server switch restart from being started twice.
        /// </summary>
        private static bool _RestartUnderWay  = false;
        private static BackboneConnection _dataServer;
        private static BackboneServerIdentifier _dataServerId;
        private static bool _downloadModules;
        private static LocalBackboneServer _localServer;
        private static ModuleController _moduleController;
        private static DateTime _startTime;
        /// <summary>
        /// Command-line arguments kept for a restart, each with a leading space.
        /// DealWithStartupArgs fills it, and a data server switch appends " /deleteLocalDb".
        /// </summary>
        private static string _startupArgs;
        /// <summary>
        /// Shared data items, created once per process on the first initialized connection. Status
        /// messages go through them only after they have initialized.
        /// </summary>
        private static CommonMoxieDataItems _studioCommonDataItems;
        private static SimpleEventLog _eventLog;

        private static string bitness;

        private static TimerCallback cb = new TimerCallback(ProcessTimerEvent);
        /// <summary>
        /// Timer that calls ProcessTimerEvent every second from startup. Holding it in this field
        /// keeps it from being collected.
        /// </summary>
        private static Timer _timerCheck;
        private delegate void CloseModuleHandler(ModuleProperties module);
        private delegate void UpdateStatusDelegate();
        private bool _studioRunning = false;
        
        /// <summary>
        /// Fires once: it unsubscribes itself, then continues with the connected-and-initialized
        /// setup.
        /// </summary>
        private static void _DataServer_Initialized(object sender, EventArgs e)
        {
            if (_dataServer != null)
            {
                _dataServer.Initialized -= _DataServer_Initialized;
                DataServerIsConnectedAndInitialized(_dataServer);
            }
        }
        /// <summary>
        /// Follows connection state changes. It shows splash messages for security loaded and
        /// authenticated. Once the state holds both the Connected and SecurityLoaded flags, it does
        /// one of two things: in download mode with a version mismatch it starts the upgrade flow;
        /// otherwise it updates the inactivity manager and starts module loading. The handler stays
        /// subscribed and runs on later changes too; the upgrade flow and module loading each guard
        /// against a second start.
        /// </summary>
        private static void _DataServer_StateChanged(object sender, StateEventArgs e)
        {
            if (e.StateChange == ConnectionState.SecurityLoaded)
            {
                MoxieSplashScreen.Message(Resources.PermissionsLoaded);
            }
            else if (e.StateChange == ConnectionState.Authenticated)
            {
                MoxieSplashScreen.Message(Resources.UserFound);
            }

            // Flags are tested by masking, so other bits set in State do not matter.
            var isInitialized = (_dataServer.State & ConnectionState.Connected) == ConnectionState.Connected;
            var isAuthenticated = (_dataServer.State & ConnectionState.SecurityLoaded) == ConnectionState.SecurityLoaded;

            if ((_dataServer != null) && isAuthenticated)
            {
                if (isInitialized)
                {
                    if (_downloadModules && StudioRequireUpgrade())
                    {
                        MoxieSplashScreen.StopSplashScreen(1000);
                        var action = new Action(StartStudioUpgradePackageRetrieval);
                        // Queued on the dispatcher rather than run inline, so the upgrade dialog
                        // opens after this handler has returned.
                        Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, action);
                    }
                    else
                    {
                        _userInactivityManager.UpdateConnection(_dataServer);
                        StartServerModuleLoading();
                    }
                }
            }
        }

        /// <summary>
        /// Passes dedicated data pipe state to the status bar and page model, with the port
        /// formatted in the invariant culture.
        /// </summary>
        private static void _LocalServer_DedicatedDataPipeClientComponentStateChanges(object sender, DedicatedDataPipeClientComponentStateArgs e)
        {
            var studioPageViewModel = GetStudioPageModel();
            UpdateDedicatedDataPipeProperties(studioPageViewModel, e.UsingDedicatedDataPipe, e.IsConnectedToDedicatedDataPipe, e.DedicatedDataPipePort.ToString(CultureInfo.InvariantCulture));
        }

        private static void _LocalServer_GlobalDataPipeStatusChanged(object sender, EventArgs e)
        {
            var studioPageViewModel = GetStudioPageModel();
            studioPageViewModel.GlobalDataPipeStatus = _localServer.GlobalDataPipeStatus;
        }

        /// <summary>
        /// Runs when the local server is ready and connects to the first known data server. If that
        /// connection is already initialized, setup continues at once; otherwise it waits for the
        /// connection's Initialized and StateChanged events. With no data server it only shows a
        /// message. In both cases it then initializes the sidebar, may show the connection status
        /// message and refreshes the status bar.
        /// </summary>
        private static void _LocalServer_Initialized(object sender, EventArgs e)
        {
            _dataServerId = _localServer.DataServers.FirstOrDefault();

            // A server identifier that exists but is empty is treated the same as no server.
            if ((_dataServerId == null) || _dataServerId.IsEmpty)
            {
                MessageBox.Show(Resources.NoDSFoundSetupDS, Resources.UnableToFindDataServer,
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                _dataServer = _localServer.Connect(_dataServerId);

                if (_dataServer.IsInitialized)
                {
                    DataServerIsConnectedAndInitialized(_dataServer);
                }
                else
                {
                    // StateChanged is subscribed only here, for a connection that was not yet
                    // initialized.
                    _dataServer.StateChanged += _DataServer_StateChanged;
                    _dataServer.Initialized += _DataServer_Initialized;
                }
            }
            
            MainForm.SidebarControlInitialize(_localServer);

            // With the dialog enabled in the profile, a disconnected state is announced only if
            // the notifier has not started yet, while a connected state is always announced.
            if (Profile.Current.ShowConnectionStatusChangeDialog)
            {
                if (!_dataServerConnectionStatusNotifier.NotifierStarted && !_localServer.IsDataServerConnected)
                {
                    _dataServerConnectionStatusNotifier.UpdateConnectionStateMessage(ConnectChangeSource.DataServer, _localServer.IsDataServerConnected);
                }
                else if (_localServer.IsDataServerConnected)
                {
                    _dataServerConnectionStatusNotifier.UpdateConnectionStateMessage(ConnectChangeSource.DataServer, _localServer.IsDataServerConnected);
                }
            }
            UpdateConnectionStatus();
        }
        /// <summary>
        /// One-shot: it unsubscribes, then posts UpdateConnectionStatus to the main window's
        /// dispatcher so the status bar is updated on its UI thread.
        /// </summary>
        private static void _LocalServer_IsDataProxyConnectionEstablished(object sender, EventArgs e)
        {
            _localServer.IsDataProxyConnectionEstablished -= _LocalServer_IsDataProxyConnectionEstablished;
            MainForm.Dispatcher.BeginInvoke(new UpdateStatusDelegate(UpdateConnectionStatus));
        }
        /// <summary>
        /// Reacts when the data server connection comes or goes. It updates the status bar and page
        /// model, resets the module sync counter, and refreshes license and status text. After a
        /// reconnect in download mode with a version mismatch, it shows the upgrade notice and
        /// closes Studio, returning before the notifier and permission fields below are touched.
        /// </summary>
        private static void _LocalServer_IsDataServerConnectedChanged(object sender, EventArgs e)
        {
            if(!_localServer.IsDataServerConnected)
            {
                DataServerWasConnected = true;
            }

            var studioPageViewModel = GetStudioPageModel();
            // Chained assignment: the status bar flag and the page model receive the same value.
            studioPageViewModel.DataServerStatus = MainForm.StatusBarConnectionStatus.IsDataServerConnected = _localServer.IsDataServerConnected;

            // depending on the state we need to resync
            if (ModuleManager != null)
            {
                ModuleManager.ResetModuleSyncCounter();
            }

            UpdateLiscensed();
            UpdateConnectionStatus();

            // On disconnect, a dedicated pipe that is in use is shown as not connected, with no
            // port.
            if (!_localServer.IsDataServerConnected && _isUsingDedicatedDataPipe)
            {
                UpdateDedicatedDataPipeProperties(studioPageViewModel, _isUsingDedicatedDataPipe, false, string.Empty);
            }

            if (_downloadModules && _localServer.IsDataServerConnected && StudioRequireUpgrade())
            {
                BeginConnectedStudioUgradeFlow();
                return;
            }

            if (Profile.Current.ShowConnectionStatusChangeDialog)
            {
                if (!_dataServerConnectionStatusNotifier.NotifierStarted && !_localServer.IsDataServerConnected)
                {
                    _dataServerConnectionStatusNotifier.UpdateConnectionStateMessage(ConnectChangeSource.DataServer, _localServer.IsDataServerConnected);
                }
                else if (_localServer.IsDataServerConnected)
                {
                    _dataServerConnectionStatusNotifier.UpdateConnectionStateMessage(ConnectChangeSource.DataServer, _localServer.IsDataServerConnected);
                }
            }

            studioPageViewModel.PermissionStatus = TelvidorLoginSettings.UsePermissions;
            studioPageViewModel.UsePlayerId = _localServer.PlayerMustUsePlayerId;
            studioPageViewModel.UsePassphrase = _localServer.ClientMustUsePassphrase;
        }

        /// <summary>
        /// Updates the page model with the nullable file cache state and announces real changes.
        /// null means unknown: it counts as not connected but never triggers a message, because
        /// only a value that differs from the last announced one does. For example, with a last
        /// value of true, a false reading records false, sends a delayed message if the notifier
        /// has not started, and then sends an immediate message if it still has not started.
        /// </summary>
        private static void _localServer_IsDataServerFileCacheConnectedChanged(object sender, EventArgs e)
        {
            var studioPageViewModel = GetStudioPageModel();
            studioPageViewModel.FileCacheStatus = _localServer.IsDataServerFileCacheConnected;
            var fileCacheConnected = (_localServer.IsDataServerFileCacheConnected.HasValue && _localServer.IsDataServerFileCacheConnected.Value) ? true : false;
            if (_localServer.IsDataServerFileCacheConnected.HasValue && DataServerFileCacheWasConnected != fileCacheConnected)
            {
                DataServerFileCacheWasConnected = fileCacheConnected;
                if (!_fileCacheConnectionStatusNotifier.NotifierStarted && !fileCacheConnected)
                {
                    _fileCacheConnectionStatusNotifier.DelayedConnectionStateMessage(ConnectChangeSource.FileCache, fileCacheConnected);
                }
                if (!_fileCacheConnectionStatusNotifier.NotifierStarted)
                {
                    _fileCacheConnectionStatusNotifier.UpdateConnectionStateMessage(ConnectChangeSource.FileCache, fileCacheConnected);
                }
            }
        }

        private static void _LocalServer_IsLicensedChanged(object sender, EventArgs e)
        {
            UpdateLiscensed();
        }

        /// <summary>
        /// SQL counterpart of the file cache handler, with the same nullable and change rules. It
        /// also sets the status bar text to the connected or not-connected resource.
        /// </summary>
        private static void _localServer_IsDataServerSqlConnectedChanged(object sender, EventArgs e)
        {
            var studioPageViewModel = GetStudioPageModel();
            studioPageViewModel.SqlServerStatus = MainForm.StatusBarConnectionStatus.IsSqlServerConnected = _localServer.IsDataServerSqlConnected;
            var sqlServerConnected = (_localServer.IsDataServerSqlConnected.HasValue && _localServer.IsDataServerSqlConnected.Value) ? true : false;
            MainForm.StatusBarConnectionStatus.SqlServerStatus = sqlServerConnected ? Resources.SqlDatabaseConnected : Resources.SqlDatabaseNotConnected;
            if (_localServer.IsDataServerSqlConnected.HasValue && DataServerSqlWasConnected != sqlServerConnected)
            {
                DataServerSqlWasConnected = sqlServerConnected;
                if (!_sqlServerConnectionStatusNotifier.NotifierStarted && !sqlServerConnected)
                {
                    _sqlServerConnectionStatusNotifier.DelayedConnectionStateMessage(ConnectChangeSource.SqlServer, sqlServerConnected);
                }
                if (!_sqlServerConnectionStatusNotifier.NotifierStarted)
                {
                    _sqlServerConnectionStatusNotifier.UpdateConnectionStateMessage(ConnectChangeSource.SqlServer, sqlServerConnected);
                }
            }
        }

        private static void _LocalServer_LocalDataPipeStatusChanged(object sender, EventArgs e)
        {
            var studioPageViewModel = GetStudioPageModel();
            studioPageViewModel.LocalDataPipeStatus = _localServer.LocalDataPipeStatus;
        }

        /// <summary>
        /// Updates the sidebar only while the module is downloading. Every progress event is
        /// reported to the inactivity manager as download activity.
        /// </summary>
        private static void _ModuleController_ModuleDownloadProgressChanged(object sender, ModuleLoadEventArgs e)
        {
            if (e.Module.State == ModuleLoadState.Downloading)
            {
                SidebarHelper.UpdateSidebarState(MainForm.SidebarControl, e.Module);
            }
            _userInactivityManager.ModuleDownloadInProgress();
        }

        /// <summary>
        /// Every module state change refreshes that module's sidebar entry and also counts as
        /// download activity for the inactivity manager.
        /// </summary>
        private static void _ModuleController_ModuleStateChanged(object sender, ModuleLoadEventArgs e)
        {
            SidebarHelper.UpdateSidebarState(MainForm.SidebarControl, e.Module);
            _userInactivityManager.ModuleDownloadInProgress();
        }

        /// <summary>
        /// One-shot: once the common data items finish initializing, the status bar is refreshed
        /// and the player dynamic list is requested.
        /// </summary>
        private static void _StudioCommonDataItems_CommomPropertiesInitialized(object sender, EventArgs e)
        {
            _studioCommonDataItems.CommomPropertiesInitialized -= _StudioCommonDataItems_CommomPropertiesInitialized;
            UpdateConnectionStatus();
            _dataServer.GetDynamicList(IdTypeConstant.Player);
        }

        /// <summary>
        /// Rebuilds the status bar from the local server: user, permission mode, SQL state, server
        /// text and the page model's port. SQL state is shown as unknown (null) while the data
        /// server is disconnected. At the end, the logged-in status is published through the common
        /// data items.
        /// </summary>
        private static void UpdateConnectionStatus()
        {
            MainForm.StatusBarConnectionStatus.UserName = _localServer.UserName;
            MainForm.StatusBarConnectionStatus.UsePermissions = TelvidorLoginSettings.UsePermissions;
            var proxyMessage = string.Empty;

            if (_localServer.IsDataServerConnected)
            {
                MainForm.StatusBarConnectionStatus.IsSqlServerConnected = _localServer.IsDataServerSqlConnected;
            }
            else
            {
                MainForm.StatusBarConnectionStatus.IsSqlServerConnected = null;
            }
            var sqlServerConnected = (_localServer.IsDataServerSqlConnected.HasValue && _localServer.IsDataServerSqlConnected.Value) ? true : false;
            MainForm.SetSqlStatus(sqlServerConnected ? Resources.SqlDatabaseConnected : Resources.SqlDatabaseNotConnected);
            // With no data servers known, the plain connected text is shown; otherwise details of
            // the first server are added.
            if (_localServer.DataServers.Count == 0)
            {
                MainForm.StatusBarConnectionStatus.ServerStatus = Resources.DataServerConnected;
            }
            else
            {
                // proxyMessage is empty here, so the first pattern is chosen. It gives the
                // connected text followed by "[server name:queue name]", and the remaining
                // arguments are not used by that pattern.
                MainForm.StatusBarConnectionStatus.ServerStatus = string.Format(
                    string.IsNullOrEmpty(proxyMessage) ? "{0} [{1}:{2}]" : "{0} [{1}] {3} [{4}:{5}]", 
                    Resources.DataServerConnected,
                    _localServer.DataServerName,
                    _localServer.DataServers[0].QueueName,
                    Resources.ViaProxy,
                    proxyMessage,
                    _localServer.DataServers[0].QueueName);

                var model = GetStudioPageModel();
                if (model != null)
                {
                    model.CommunicationsPort = _localServer.DataServers[0].QueueName;
                }
            }

            UpdateStudioCurrentStatus(string.Format("{0}: {1}  {2}", Resources.User, _localServer.UserName, Resources.LoggedIn));
        }

        /// <summary>
        /// Sets the dedicated pipe fields of the status bar and page model, with three outcomes.
        /// Not in use gives OFF with an empty port. In use and connected gives Connected with the
        /// port. In use but not connected gives NotConnected with the port. The usage flag is
        /// stored for the data server connection handler.
        /// </summary>
        private static void UpdateDedicatedDataPipeProperties(StudioPageViewModel model, bool isUsingDedicatedDataPipe, bool isConnected, string port)
        {
            MainForm.StatusBarConnectionStatus.IsConnectedToDedicatedDataPipe = isConnected;
            MainForm.StatusBarConnectionStatus.UpdateDedicatedDatePipeStatusDetails(isUsingDedicatedDataPipe);
            _isUsingDedicatedDataPipe = isUsingDedicatedDataPipe;

            if (!isUsingDedicatedDataPipe)
            {
                model.DedicatedDataPipePort = string.Empty;
                model.UsingDedicatedDataPipe = DataPipeConnectionStatus.OFF;
                return;
            }
            model.DedicatedDataPipePort = port;
            MainForm.StatusBarConnectionStatus.DedicatedDataPipePort = port;

            if (isConnected)
            {
                model.UsingDedicatedDataPipe = DataPipeConnectionStatus.Connected;
                return;
            }
            model.UsingDedicatedDataPipe = DataPipeConnectionStatus.NotConnected;
        }

        /// <summary>
        /// Sends a status message only once the common data items exist and are initialized;
        /// earlier messages are dropped.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void UpdateStudioCurrentStatus(string message)
        {
            if (_studioCommonDataItems != null && _studioCommonDataItems.IsInitialized)
            {
                 _studioCommonDataItems.UpdateCurrentStatus(message);
            }
        }

        /// <summary>
        /// License status is shown only while the data server is connected. Otherwise the page
        /// model and the status bar both get null, meaning unknown.
        /// </summary>
        private static void UpdateLiscensed()
        {
            var isLicensed = _localServer.IsLicensed;
            var studioPageViewModel = GetStudioPageModel();
            studioPageViewModel.LicenseStatus = _localServer.IsDataServerConnected ? isLicensed : null;

            MainForm.StatusBarConnectionStatus.IsLicensed = _localServer.IsDataServerConnected ? isLicensed : null;
        }

        /// <summary>
        /// Clears the module's flags, then removes it from the manager and the sidebar. If it had
        /// focus, focus moves to the studio module. A module not in the list is ignored.
        /// </summary>
        private static void CloseModule(ModuleProperties module)
        {
            if (ModuleManager.ModuleProperties.Contains(module))
            {
                var wasFocused = module.IsFocused;
                module.IsFocused = false;
                module.IsActive = false;
                module.IsLoaded = false;
                ModuleManager.ModuleProperties.Remove(module);
                SidebarHelper.RemoveItem(MainForm.SidebarControl, module);
                if (wasFocused)
                {
                    ModuleManager.SelectModule(null, ModuleManager.StudioModuleProperties);
                }
            }
        }

        private static void CultureManager_UICultureChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Finishes setup for an initialized connection. It creates the common data items once,
        /// watches the default permission root folder and makes sure the standard data server
        /// folders exist. It then checks SQL and file cache state: if SQL is not known to be
        /// connected, the SQL handler runs and the file cache check is skipped. The file cache
        /// handler runs only when SQL is connected and the cache is not.
        /// </summary>
        private static void DataServerIsConnectedAndInitialized(BackboneConnection connection)
        {
            // get our targote directiries
            if ((connection != null))
            {
                MoxieSplashScreen.Message(Resources.DataServerConnected);
                if (_studioCommonDataItems == null)
                {
                    _studioCommonDataItems = new CommonMoxieDataItems(connection, Assembly.GetExecutingAssembly(), connection.ApplicationRemoteFolder.Name);
                    if (_studioCommonDataItems.IsInitialized)
                    {
                        UpdateConnectionStatus();
                    }
                    else
                    {
                        _studioCommonDataItems.CommomPropertiesInitialized += _StudioCommonDataItems_CommomPropertiesInitialized;
                    }
                }
                GetDefaultPermissionRootFolder(connection);
                connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.LogFileCache));
                connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.RootDataFolder));
                connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.Deployments));
                connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.DriverCache));
                connection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.DriverCab));

                // check the sql connection if plyaer or Data Server not connected yet.
                if(!_localServer.IsDataServerSqlConnected.HasValue || !_localServer.IsDataServerSqlConnected.Value)
                {
                    _localServer_IsDataServerSqlConnectedChanged(_localServer, new EventArgs());
                    return;
                }

                if(!_localServer.IsDataServerFileCacheConnected.HasValue || !_localServer.IsDataServerFileCacheConnected.Value)
                {
                    _localServer_IsDataServerFileCacheConnectedChanged(_localServer, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Resolves the default permissions folder. When the pointer is not yet valid, the work
        /// continues in the PointerResolved handler.
        /// </summary>
        private static void GetDefaultPermissionRootFolder(BackboneConnection connection)
        {
            var defaultPointer = connection.ResolvePointer(DefaultPermissionRootFolder);
            if (defaultPointer.IsValid)
            {
                DefaultPermissionRootFolderIsReady(defaultPointer);
            }
            else
            {
                defaultPointer.PointerResolved += _DefaultPermissionRoot_PointerResolved;
            }
        }

        /// <summary>
        /// One-shot per pointer: it unsubscribes first and continues only if resolution succeeded,
        /// so a failed resolution ends the chain.
        /// </summary>
        private static void _DefaultPermissionRoot_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            var pointer = sender as BackboneDataPointer;
            if (pointer != null)
            {
                pointer.PointerResolved -= _DefaultPermissionRoot_PointerResolved;
                if (e.Successful)
                {
                    DefaultPermissionRootFolderIsReady(pointer);
                }
            }
        }

        /// <summary>
        /// Subscribes to child changes only when the folder is empty at this moment.
        /// </summary>
        private static void DefaultPermissionRootFolderIsReady(BackboneDataPointer pointer)
        {
            var folder = _dataServer.GetFolder(pointer);
            if(folder.Children.Count == 0)
            {
                folder.ChildrenChanged += DefaultPermissionChildrenChanged;
            }
        }

        private static void DefaultPermissionChildrenChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Switch that requests deleting the local database at startup. A data server switch adds
        /// it to the restart arguments.
        /// </summary>
        private const string DetectedDataServerNameChangeLineArgs = "/deleteLocalDb";
        /// <summary>
        /// Data server path of the default permissions folder.
        /// </summary>
        private const string DefaultPermissionRootFolder = "||Default Permissions";

        /// <summary>
        /// Copies every argument except the delete switch into _startupArgs, each with a leading
        /// space, and runs the delete when the switch is present. Matching ignores case. For
        /// example, {"/local", "/DELETELOCALDB"} leaves " /local" and deletes the local database.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void DealWithStartupArgs(string[] args)
        {
            foreach (var s in args)
            {
                if (string.Compare(s, DetectedDataServerNameChangeLineArgs, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    _startupArgs = string.Concat(string.Format("{0} {1}", _startupArgs, s));
                }
            }
            if (args.Any(s => string.Compare(s, DetectedDataServerNameChangeLineArgs, StringComparison.OrdinalIgnoreCase) == 0))
            {
                DeleteLocalDatabaseBeforeStarting();
            }
        }

        /// <summary>
        /// Asks LocalBackboneServer to delete the local database tied to this assembly. It is
        /// called from Main before the backbone starts.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void DeleteLocalDatabaseBeforeStarting()
        {
            Trace.TraceInformation("Delete local database requested due to data server switch");
            LocalBackboneServer.TryDeleteLocalDatabase(Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Loads a XAML resource dictionary from a relative path inside this application.
        /// </summary>
        private static ResourceDictionary GetDictionary(string uri)
        {
 #pragma warning disable CA2000 // Dispose objects before losing scope
            var resourceDictionary = new ResourceDictionary { Source = new Uri(uri, UriKind.Relative) };
 #pragma warning restore CA2000 // Dispose objects before losing scope
            return resourceDictionary;
        }

        /// <summary>
        /// Creates the module and service managers and sets OperatingMode to Loading.
        /// StartApplication calls it right after setting Initializing.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void InitializeApplication()
        {
            ModuleManager = new ModuleManager();
            ServiceManager = new ServiceManager();

            CultureManager.UICultureChanged += CultureManager_UICultureChanged;
            OperatingMode = OperatingModes.Loading;
        }

        /// <summary>
        /// Handles a detected data server change. For a change that needs a restart, the first time
        /// only, it logs, shows a dialog and restarts with the saved arguments plus "
        /// /deleteLocalDb", so the new process deletes the local database in DealWithStartupArgs.
        /// For a change without a restart, the first event only marks the connection as
        /// established, and later ones log a failover message.
        /// </summary>
        private static void LocalServer_DataServerChangeDetected(object sender, DataServerHasChangedArgs args)
        {
            if(args != null)
            {
                UpdateConnectionStatus();
                if (args.RequiresRestart && !_RestartUnderWay)
                {
                    _RestartUnderWay = true;
                    var message = string.Format("Detected data server switch from {0} to {1}", args.OldIndicatorValue, args.NewIndicatorValue);
                    UpdateEventLog(message, EventLogEntryType.Warning, 14310);
                    Trace.TraceInformation(message);
                    message = string.Format("Clearing local database and restarting Moxie Studio");
                    UpdateEventLog(message, EventLogEntryType.Information, 14315);
                    _startupArgs += " /deleteLocalDb";
                    new MessageBoxDlg { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner, MessageText = Resources.DataServerChanged}.ShowDialog();
                    Process currentProcess = Process.GetCurrentProcess();
                    // The new process is started through IReport once the modal dialog has been
                    // dismissed.
                    IReport.RestartApplication(currentProcess.Id, currentProcess.MainModule.FileName, _startupArgs);
                }
                else if (!args.RequiresRestart && _serverConnectionEstablished)
                {
                    var message = string.Format(Resources.DataServerFailOver, args.NewIndicatorValue);
                    UpdateEventLog(message, EventLogEntryType.Information, 14300);
                }
                else
                {
                    _serverConnectionEstablished = true;
                }
            }
        }
        
        private static void UpdateEventLog(string msg, EventLogEntryType eventType, int eventId)
        {
        }

        /// <summary>
        /// Publishes the logged-out status. It does nothing when the backbone was never started.
        /// </summary>
        private static void LoggedOutApplicationStatus()
        {
            if(_localServer == null)
            {
                return;
            }

            UpdateStudioCurrentStatus(string.Format("{0}: {1}  {2}", Resources.User, _localServer.UserName, Resources.LoggedOut));
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void OpenSplashScreen()
        {
            MoxieSplashScreen.StartSplashScreen("Studio", true);
        }

        /// <summary>
        /// Hides the transparent window that owned the connection wizard and brings the splash
        /// screen back on top.
        /// </summary>
        private static void RemoveHiddenParentWindow()
        {
            TransparentWindow.HideTransparentWindow();
            MoxieSplashScreen.SetTopMost();
        }

        /// <summary>
        /// Merges the theme and control dictionaries. When a key is defined in more than one of
        /// them, WPF uses the dictionary merged last.
        /// </summary>
        private static void SetupResources(Application application)
        {
            application.Resources.MergedDictionaries.Add(GetDictionary("/Themes/Styles.xaml"));
            application.Resources.MergedDictionaries.Add(GetDictionary("/Services/RecentItems/RecentItemsDictionary.xaml"));
            application.Resources.MergedDictionaries.Add(GetDictionary("/Controls/Sidebar/TreeResources.xaml"));
            application.Resources.MergedDictionaries.Add(GetDictionary("/Themes/Office2016Styles.xaml"));
            application.Resources.MergedDictionaries.Add(GetDictionary("/Themes/Office2016VisualStyleResources.xaml"));
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void SetupTracing()
        {
            try
            {
                MoxieSplashScreen.Message(Resources.LoadingTraceSettings);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs the application. It applies the chosen UI culture, creates the WPF application with
        /// explicit shutdown, merges resources, starts the timer and checks for another running
        /// instance. If one runs under the same user it is focused; otherwise a message is shown.
        /// In both of those cases this process does not start. Otherwise it runs the connection
        /// check and login, creates the main window, loads modules and starts the backbone through
        /// LoadModules, clears the PDF cache and enters the message loop.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void StartApplication()
        {
            // "System" means the operating system's culture is kept.
            if (!LocalizedLanguage.CurrentCultureString.Equals("System"))
            {
                Thread.CurrentThread.CurrentUICulture = LocalizedLanguage.CurrentUICulture;
            }

            // "/dontspin" is matched ignoring case.
            if (Environment.GetCommandLineArgs().Any(s => string.Compare(s, "/dontspin", true) == 0))
            {
                MoxieSplashScreen.DontSpinBall();
            }

            MoxieSplashScreen.Message(Resources.StartingMoxieStudio);
            StudioApp = new MoxieStudioApp();
            _startTime = DateTime.UtcNow;

            StudioApp.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            SetupResources(StudioApp);
            // First call at once, then every 1000 ms.
            _timerCheck = new Timer(cb, null, 0, 1000);
            var programFilesPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            AssemblyResolver.AddPath(programFilesPath);
            var process = SingleInstanceManager.ProcessRunning();
            if(process != null)
            {
                string owner;
                var winIdentify = WindowsIdentity.GetCurrent();
                // The running instance is focused only when its owner name matches the current
                // Windows user, compared ignoring case.
                if (winIdentify != null && ProcessFunctions.TryGetUserInfo(process, out owner) && 0 == string.Compare(owner, winIdentify.Name, StringComparison.OrdinalIgnoreCase))
                {
                    ProcessFunctions.Focus(process);
                }
                else
                {
                    MessageBox.Show(Resources.AnotherInstanceRunning, Resources.UnableToStart, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            else
            {
                OperatingMode = OperatingModes.Initializing;
                _downloadModules = true;
                InitializeApplication();
                // this call checks for connection wizard which can't run in splash, wo we hide splash and display connection wizard
                HasConnection = CheckConnection();
                if(HasConnection)
                {
                    OperatingMode = OperatingModes.Running;
                    // MainForm must exist before LoadModules, because StartBackbone and the
                    // backbone handlers update its status bar and sidebar.
                    MainForm = new MainForm();
                    _userInactivityManager.BuildMainSourceOfUserActivity(MainForm);
                    if(HasConnection)
                    {
                        LoadModules();
                    }

                    DeletePDFCache();

                    // Blocks in the WPF message loop until Application.Shutdown is called.
                    StudioApp.Run(MainForm);
                }
                else
                {
                    Application.Current.Shutdown();
                }
            }
            
        }

        /// <summary>
        /// Deletes the PDF cache folder and all its contents at each start.
        /// </summary>
        private static void DeletePDFCache()
        {
            var cachePath = MoxiePaths.ApplicationCachePdfPath;
            DirectoryManager.DeleteDirectory(cachePath, isDeleteAll: true);
        }

        /// <summary>
        /// Creates the local backbone server, subscribes all its events, passes the Azure AD groups
        /// when the login helper succeeded, and starts the server with this application's identity.
        /// Events are subscribed before StartServer, so those raised during start are handled.
        /// Afterwards the page model and status bar are seeded from the server's current state, and
        /// the dedicated pipe starts as OFF.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void StartBackbone()
        {
            try
            {
                StatusMessage(Resources.StartingBackbone);
                MoxieSplashScreen.Message(Resources.StartingBackbone);

                _localServer = new LocalBackboneServer();

                _localServer.Initialized += _LocalServer_Initialized;
                _localServer.GlobalDataPipeStatusChanged += _LocalServer_GlobalDataPipeStatusChanged;
                _localServer.LocalDataPipeStatusChanged += _LocalServer_LocalDataPipeStatusChanged;
                _localServer.IsDataServerConnectedChanged += _LocalServer_IsDataServerConnectedChanged;
                _localServer.IsDataServerSqlConnectedChanged += _localServer_IsDataServerSqlConnectedChanged;
                _localServer.IsDataServerFileCacheConnectedChanged += _localServer_IsDataServerFileCacheConnectedChanged;
                _localServer.DataServerChangeDetected += LocalServer_DataServerChangeDetected;
                _localServer.IsLicensedChanged += _LocalServer_IsLicensedChanged;
                _localServer.DataServerRegistrationChallenge += _LocalServer_DataServerRegistrationChallenge;
                _localServer.DedicatedDataPipeClientComponentStateChanges += _LocalServer_DedicatedDataPipeClientComponentStateChanges;

                var assembly = Assembly.GetExecutingAssembly();

                if(AzureAdUserHelpers.Success) _localServer.UpdateClientsAzureAdGroups(AzureAdUserHelpers.LoggedInUserGroups);

                _localServer.StartServer(new Guid(ApplicationGuid), assembly, ApplicationName, assembly.GetName().Version);


                var studioPageViewModel = GetStudioPageModel();
                studioPageViewModel.LocalDataPipeStatus = _localServer.LocalDataPipeStatus;
                studioPageViewModel.GlobalDataPipeStatus = _localServer.GlobalDataPipeStatus;
                studioPageViewModel.DataServerStatus = MainForm.StatusBarConnectionStatus.IsDataServerConnected = _localServer.IsDataServerConnected;
                studioPageViewModel.SqlServerStatus = _localServer.IsDataServerSqlConnected;
                studioPageViewModel.FileCacheStatus = _localServer.IsDataServerFileCacheConnected;
                studioPageViewModel.LicenseStatus = _localServer.IsLicensed;
                studioPageViewModel.PermissionStatus = TelvidorLoginSettings.UsePermissions;
                studioPageViewModel.UsePlayerId = _localServer.PlayerMustUsePlayerId;
                studioPageViewModel.UsePassphrase = _localServer.ClientMustUsePassphrase;

                UpdateConnectionStatus();
                UpdateDedicatedDataPipeProperties(studioPageViewModel, false, false, string.Empty);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Timer callback on a thread-pool thread. If the user closed the splash screen before a
        /// connection was made, the process is killed; a failure to kill is ignored.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", MessageId = "9", Justification = "Backbone auto-recovery required")]
        private static void ProcessTimerEvent(Object obj)
        {
            if (MoxieSplashScreen.UserClosing && !HasConnection)
            {
                try
                {
                    Process currentProcess = Process.GetCurrentProcess();
                    currentProcess.Kill();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Makes sure a data server connection is configured. If it is not, the splash screen shows
        /// a setup message and the connection wizard runs over a transparent owner window;
        /// cancelling ends the process. The wizard is disposed in every case, the elapsed times go
        /// to StatusMessage, and the user login runs afterwards. When the method returns at all, it
        /// returns true.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        private static bool CheckConnection()
        {
            MoxieSplashScreen.Message(Resources.CheckingForConnection);
            var startTime = DateTime.UtcNow;
            try
            {
                try
                {
                    if (!ConnectionWizardManager.IsConnectionSetup())
                    {
                        MoxieSplashScreen.Message(Resources.DataServerConnectionSetup);
                        TransparentWindow.ShowTransparentWindow();
                        var successfulConnection = ConnectionWizardManager.Show(TransparentWindow.Window, "Daltemex Moxie Studio");
                        if (successfulConnection)
                        {
                            ConnectionWizardManager.IsInitalSetup = true;
                        }
                        else
                        {
                            Environment.Exit(0);
                        }
                    }
                    startTime = DateTime.UtcNow;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            finally
            {
                StatusMessage(string.Format("Connection Wizard Check Time: {0} s", (DateTime.UtcNow - startTime).TotalSeconds));
                startTime = DateTime.UtcNow;
                ConnectionWizardManager.Dispose();
                StatusMessage(string.Format("Connection Wizard Dispose Time: {0} s", (DateTime.UtcNow - startTime).TotalSeconds));
            }
            AuthorizationCheck();

            return true;
        }

        /// <summary>
        /// Runs the user login, then hides the transparent window and brings the splash screen back
        /// on top.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static async void AuthorizationCheck()
        {
            UserLogin.DoLogin();
            RemoveHiddenParentWindow();
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void StartThread()
        {
            UserLogin.DoLogin();
        }


        #endregion Fields

        #region Nested Types

        /// <summary>
        /// Lifecycle stages held in OperatingMode.
        /// </summary>
        public enum OperatingModes
        {
            Initializing,

            Loading,

            Running,

            Closing,

            ShuttingDown
        }

        #endregion Nested Types
    }
}
