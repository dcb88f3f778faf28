/*
 * Runs a WiX bootstrapper application as a WPF wizard. Run hands control to
 * CustomBoostrapperConfigurator.Configure, which blocks for the UI's whole lifetime. Configure
 * first checks for .NET 4.6.1 or newer and quits if it is missing. Otherwise it builds view
 * models, pages and commands, then starts a background check that unbinds the bundle. It shows the
 * Welcome page and runs the dispatcher loop until the main window closes. Navigation swaps the
 * single child of PagesHolder through Welcome, Eula, Components and Finish. Background threads
 * reach the UI only through the static BootstrapperDispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using CustomBootstrapper.Properties;
using CustomBootstrapperShared;
using Microsoft.Win32;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;
using Action = System.Action;
using ApplicationCommands = System.Windows.Input.ApplicationCommands;
using ExecutedRoutedEventArgs = System.Windows.Input.ExecutedRoutedEventArgs;
using ICommand = System.Windows.Input.ICommand;
using MessageBox = System.Windows.MessageBox;
using Process = System.Diagnostics.Process;
using ErrorEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs;
using Unbinder = Microsoft.Tools.WindowsInstallerXml.Unbinder;
using OutputType = Microsoft.Tools.WindowsInstallerXml.OutputType;


namespace CustomBootstrapper
{
    /// <summary>
    /// The engine calls Run, which does not return until Configure's dispatcher loop has ended.
    /// </summary>
    public class CustomBootstrapperApplication : BootstrapperApplication
    {
        CustomBoostrapperConfigurator configurator;

        public static Dispatcher BootstrapperDispatcher { get; private set; }

        protected override void Run()
        {
            configurator = new CustomBoostrapperConfigurator(this);
            configurator.Configure();
        }
    }

    /// <summary>
    /// Owns every page and view model for one bootstrapper run and drives navigation, installation
    /// and shutdown.
    /// </summary>
    public class CustomBoostrapperConfigurator
    {
        #region Dependencies

        /// <summary>
        /// Process name passed to GetProcessesByName in IsHelpShown; any running process with this
        /// name counts as help already being open.
        /// </summary>
        private const string Helpprocess = "hh";

        private readonly BootstrapperApplication _BootsrapperApp;
        private readonly Engine _Engine;
        /// <summary>
        /// Read once in the constructor from WixBundleOriginalSource; ExtractComponentsFromBundle
        /// unbinds the file at this path.
        /// </summary>
        private readonly string _BundlePath;

        /// <summary>
        /// The page and view-model fields below are null until Configure calls BuildViewModels and
        /// BuildPages. They are then reused on each navigation, so a page keeps its state when the
        /// user goes Back and Next.
        /// </summary>
        private MainWindow _MainWindow;
        private CustomBootstrapperShared.Welcome _WelcomePage;
        private CustomBootstrapperShared.Eula _EulaPage;
        private Components _ComponentsPage;
        private CustomBootstrapperShared.Finish _FinishPage;
        private MainViewModel _MainViewModel;
        private WelcomeViewModel _WelcomeViewModel;
        private EulaViewModel _EulaViewModel;
        private ComponentsViewModel _ComponentsViewModel;
        private FinishViewModel _FinishViewModel;

        /// <summary>
        /// Captured on the UI thread in Configure; the pool thread and helper threads post UI work
        /// through it.
        /// </summary>
        public static Dispatcher BootstrapperDispatcher { get; private set; }
        #endregion

        #region Constructors

        /// <summary>
        /// The bootstrapper application must already expose its Engine, because the bundle path is
        /// read here.
        /// </summary>
        public CustomBoostrapperConfigurator(BootstrapperApplication bootstrapperApp)
        {
            _BootsrapperApp = bootstrapperApp;
            _Engine         = _BootsrapperApp.Engine;
            _BundlePath     = _Engine.StringVariables["WixBundleOriginalSource"];
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Blocks until the main window closes. If the framework check fails and the user presses
        /// OK, it quits with code 0 and returns before any UI is built.
        /// </summary>
        public void Configure()
        {
            if(!RegistryDetection.DetectNET461orNewerInstalled())
            {
                var messageResult = MessageBox.Show(
                        string.Format(Resources.NetFrameworkUpgradeMessage, Environment.NewLine),
                        Resources.NetFrameworkUpgradeTitle,
                        MessageBoxButton.OK);
                if (messageResult == MessageBoxResult.OK)
                {
                    _Engine.Quit(0);
                    return;
                }
            }

            _Engine.Log(LogLevel.Verbose, "Launching custom Bootstrapper UX");

            // Must be assigned before the Task below starts, because UpdateValidStatus
            // dereferences it from that task.
            BootstrapperDispatcher = Dispatcher.CurrentDispatcher;
            // Bootstrapper_Error reaches the window through Application.Current: this is that
            // application, and the first window built becomes its MainWindow.
            new System.Windows.Application();
            // Order matters: pages take the view models as DataContext, and WireSequence needs
            // both pages and view models to exist.
            BuildViewModels();
            BuildPages();
            WireSequence();

            // Runs on a pool thread once the pages exist. UpdateValidStatus marshals through
            // BootstrapperDispatcher, assigned above; the install button stays hidden until the
            // result arrives.
            Task.Factory.StartNew(() =>
            {
                var canInstall = ExtractComponentsFromBundle();
                UpdateValidStatus(canInstall);
            });

            // Requires BuildPages to have run, since it fills PagesHolder with the Welcome page.
            ShowWelcomePage();

            // Runs for every way the window closes. InvokeShutdown ends the Dispatcher.Run call
            // below, which lets Configure return.
            _MainWindow.Closed += (sender, e) =>
                                           {
                                               CopyLogs();
                                               BootstrapperDispatcher.InvokeShutdown();
                                               _Engine.Quit(0);
                                           };

            WireBootstrapperErrorEvent();
            _MainWindow.Show();
            // Pumps UI messages on this thread until the Closed handler shuts the dispatcher down.
            Dispatcher.Run();
        }

        /// <summary>
        /// Returns true only when Unbind completes without throwing. A failure to create the
        /// directory is only logged, and Unbind still runs. Temporary files are deleted in the
        /// finally block, and the whole extract directory is then removed recursively, whatever the
        /// result.
        /// </summary>
        private bool ExtractComponentsFromBundle()
        {
            var canInstall = false;
            
            #region"Extract Bundle"
            _Engine.Log(LogLevel.Error, "extracting bundle to verify it is not corrupt");
            _Engine.Log(LogLevel.Verbose, "Bundle Path  " + _BundlePath);
            
            // make sure bundle extract directory exists
            try
            {
                if (!Directory.Exists("C:\\ProgramData\\Daltemex\\$MoxieInstaller$\\Bundle"))
                {
                    Directory.CreateDirectory("C:\\ProgramData\\Daltemex\\$MoxieInstaller$\\Bundle");
                }
            }
            catch (Exception e)
            {
                _Engine.Log(LogLevel.Error, "Could not create bundle extract directory" + "C:\\ProgramData\\Daltemex\\$MoxieInstaller$\\Bundle" + "\n" + e.Message);
            }
            
            // Starts as null so the finally block calls DeleteTempFiles only if the constructor
            // succeeded.
            Unbinder unbinder = null;
            
            try
            {
                unbinder = new Unbinder();
                unbinder.Unbind(_BundlePath, OutputType.Bundle, "C:\\ProgramData\\Daltemex\\$MoxieInstaller$\\Bundle");
                _Engine.Log(LogLevel.Error, "bundle was extracted successfully");
                canInstall = true;
            }
            catch (Exception e)
            {
                _Engine.Log(LogLevel.Error, "Failed to extract bundle" + "\n" + e.Message);
                canInstall = false;
            }
            finally
            {
                // remove the extracted bundle
                if (unbinder != null) 
                    unbinder.DeleteTempFiles();
            }

            // remove bundle extract directory
            try
            {
                if (Directory.Exists("C:\\ProgramData\\Daltemex\\$MoxieInstaller$\\Bundle"))
                {
                    Directory.Delete("C:\\ProgramData\\Daltemex\\$MoxieInstaller$\\Bundle", true);
                }
            }
            catch (Exception e)
            {
                _Engine.Log(LogLevel.Error, "Could not remove bundle extract directory " + "C:\\ProgramData\\Daltemex\\$MoxieInstaller$\\Bundle" + "\n" + e.Message);
            }
            #endregion

            return canInstall;
        }

        /// <summary>
        /// Returns at once; the work runs later on the UI thread. A valid bundle hides the
        /// validation indicator and shows the install button with its label. An invalid bundle
        /// shows a warning box and quits with code 0 when the user presses OK.
        /// </summary>
        private void UpdateValidStatus(bool isValid)
        {
            BootstrapperDispatcher.BeginInvoke(new Action(() =>
            {
                if (isValid)
                {
                    _WelcomeViewModel.InstallValidate = Visibility.Hidden;
                    _WelcomeViewModel.InstallVisible = Visibility.Visible;
                    _WelcomeViewModel.StatusLabel = Resources.WelcomeInstallButtonLabel;
                }
                else
                {
                    var messageResult = System.Windows.Forms.MessageBox.Show(
                    String.Format(
                        Resources.ExtractMessageBundle, Environment.NewLine, Environment.NewLine),
                        Resources.ExtractMessageBundleTitle,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Warning);
                    if (messageResult == System.Windows.Forms.DialogResult.OK)
                    {
                        _Engine.Quit(0);
                    }
                }
            }));
        }

        private void WireBootstrapperErrorEvent()
        {
            _MainViewModel.Bootstrapper.Error += Bootstrapper_Error;
        }

        /// <summary>
        /// May be raised off the UI thread, so the message box is shown either directly or through
        /// the application's dispatcher. Any package id containing "SQLExpress" (case-sensitive) is
        /// shown as "SQL Express", and any other id is shown as it is. After logging the error, the
        /// wizard jumps to the Finish page.
        /// </summary>
        private void Bootstrapper_Error(object sender, ErrorEventArgs e)
        {
            string packageName;
            if(e.PackageId.Contains("SQLExpress"))
            {
                packageName = "SQL Express";
            }
            else 
            {
                packageName = e.PackageId;
            }

            var formattedMessage = string.Format(Resources.InstallationErrorMessage, packageName,  _MainViewModel.ClientPackage.Id, Environment.NewLine);
            _FinishViewModel.LaunchClientVisible = Visibility.Hidden;
            var errorCode = e.PackageId + " failed with error code  " + e.ErrorCode + " " + e.ErrorMessage;

            var app = System.Windows.Application.Current;
            if (app.Dispatcher.CheckAccess())
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, formattedMessage);
            }
            else
            {
                // Invoke is synchronous at Send priority, so the raising thread waits until the
                // user dismisses the box.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action( 
                    () => { MessageBox.Show(System.Windows.Application.Current.MainWindow, formattedMessage);

                }));
            }

            _Engine.Log(LogLevel.Error, errorCode);

            // The helper thread only posts to BootstrapperDispatcher. The page switch matches the
            // one in ProgressViewModelOnInstallationCompleted.
            var start = new ThreadStart(() =>
                                            {
                                                BootstrapperDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                                                                               {
                                                                                   _MainWindow.PagesHolder.Children.Clear();
                                                                                   _MainWindow.PagesHolder.Children.Add(_FinishPage);
                                                                                   _MainViewModel.InstallationInstallState = InstallState.Passed;
                                                                                   _MainViewModel.DoneInstallState = InstallState.Current;
                                                                                   _MainViewModel.InstallStage = Constants.FinishStage;
                                                                               }));
                                            });

            var thread = new Thread(start);
            thread.Start();
        }

        /// <summary>
        /// Scans every Uninstall entry. It returns true if any DisplayName matches MoxieApp, or
        /// StudioApp when the client package is Player, or PlayerApp when it is Studio. Names are
        /// compared ignoring case. Entries that cannot be opened or have no DisplayName are
        /// skipped. A missing Uninstall key yields false.
        /// </summary>
        private bool IsMoxieInstalled()
        {
            var isInstalled = false;

            // The 32-bit registry view maps to WOW6432Node on 64-bit Windows, so entries that
            // exist only in the 64-bit view are not seen.
            var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            var parentKey = key.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
            
            if (parentKey != null)
            {
                var subKeyNames = parentKey.GetSubKeyNames();
                foreach (var subKeuName in subKeyNames)
                {
                    var subKey = parentKey.OpenSubKey(subKeuName);
                    if (subKey == null)
                    {
                        continue;
                    }
                    var displayName = subKey.GetValue("DisplayName") as string;
                    if (displayName == null)
                    {
                        continue;
                    }

                    if (Resources.MoxieApp.Equals(displayName, StringComparison.OrdinalIgnoreCase))
                    {
                        isInstalled = true;
                    }
                    else if (_MainViewModel.ClientPackage.Id.Equals(Resources.Player, StringComparison.InvariantCultureIgnoreCase) &&
                        Resources.StudioApp.Equals(displayName, StringComparison.OrdinalIgnoreCase))
                    {
                        isInstalled = true;
                    }
                    else if (_MainViewModel.ClientPackage.Id.Equals(Resources.Studio, StringComparison.InvariantCultureIgnoreCase) &&
                             Resources.PlayerApp.Equals(displayName, StringComparison.OrdinalIgnoreCase))
                    {
                        isInstalled = true;  
                    }
                }
            }

            return isInstalled;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The Components and Finish view models receive the main view model, so they share its
        /// client package and engine wrapper.
        /// </summary>
        private void BuildViewModels()
        {
            _MainViewModel = new MainViewModel(_BootsrapperApp);
            _WelcomeViewModel = new WelcomeViewModel();
            _EulaViewModel = new EulaViewModel();
            _ComponentsViewModel = new ComponentsViewModel(_MainViewModel);
            _ComponentsViewModel.InstallationCompleted += ProgressViewModelOnInstallationCompleted;
            _FinishViewModel = new FinishViewModel(_MainViewModel);
        }

        /// <summary>
        /// Unsubscribes first, so a repeated InstallationCompleted event does nothing. The page
        /// switch is then posted to the UI thread from a new thread.
        /// </summary>
        void ProgressViewModelOnInstallationCompleted(object sender, EventArgs eventArgs)
        {
            _ComponentsViewModel.InstallationCompleted -= ProgressViewModelOnInstallationCompleted;
            var start = new ThreadStart(() =>
                                            {
                                                BootstrapperDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                                                {
                                                    _MainWindow.PagesHolder.Children.Clear();
                                                    _MainWindow.PagesHolder.Children.Add(_FinishPage);
                                                    _MainViewModel.InstallationInstallState = InstallState.Passed;
                                                    _MainViewModel.DoneInstallState = InstallState.Current;
                                                    _MainViewModel.InstallStage = Constants.FinishStage;
                                                }));
                                            }
                );

            var thread = new Thread(start);
            thread.Start();
        }

        private void BuildPages()
        {
            _MainWindow = new MainWindow { DataContext = _MainViewModel };
            _WelcomePage = new CustomBootstrapperShared.Welcome { DataContext = _WelcomeViewModel };
            _EulaPage = new CustomBootstrapperShared.Eula { DataContext = _EulaViewModel };
            _ComponentsPage = new Components { DataContext = _ComponentsViewModel };
            _FinishPage = new CustomBootstrapperShared.Finish { DataContext = _FinishViewModel };
            _MainWindow.DataContext = _MainViewModel;
        }

        /// <summary>
        /// The Help command binding routes ApplicationCommands.Help (F1 by default) to ShowHelp.
        /// Welcome gets no PreviousCommand because it is the first page.
        /// </summary>
        private void WireSequence()
        {
            _MainWindow.CommandBindings.Add(
                new CommandBinding(ApplicationCommands.Help, ExecuteHelp));

            _MainViewModel.HelpCommand = BuildHelpCommand();
            _MainViewModel.MinimizeCommand = BuildMinimizeCommand();
            _MainViewModel.CloseCommand = BuildCloseCommand();

            _WelcomeViewModel.NextCommand = BuildWelcomeNextCommand();
            _WelcomeViewModel.PreviousCommand = null;

            _EulaViewModel.PreviousCommand = BuildEulaPreviousCommand();
            _EulaViewModel.NextCommand = BuildEulaNextCommand();

            _ComponentsViewModel.PreviousCommand = BuildComponentsPreviousCommand();
            _ComponentsViewModel.NextCommand = BuildComponentsNextCommand();
            _ComponentsViewModel.BrowseCommand = BuildComponentsBrowseCommand();

            _FinishViewModel.FinishCommand = BuildFinishCommand();
        }

        void ExecuteHelp(object sender, ExecutedRoutedEventArgs e)
        {
            ShowHelp();
        }

        /// <summary>
        /// Each Build method wraps an action and a can-execute predicate in a DelegateCommand; the
        /// command parameter is ignored.
        /// </summary>
        private ICommand BuildHelpCommand()
        {
            var command = new DelegateCommand<object>(
                s =>
                {
                    ShowHelp();
                },
                s =>
                {
                    return CanShowHelp();
                });

            return command;
        }

        private ICommand BuildMinimizeCommand()
        {
            var command = new DelegateCommand<object>(
                s =>
                {
                    Minimize();
                },
                s =>
                {
                    return CanMinimize();
                });

            return command;
        }

        private ICommand BuildCloseCommand()
        {
            var command = new DelegateCommand<object>(
                s =>
                {
                    Close();
                },
                s =>
                {
                    return CanClose();
                });

            return command;
        }

        private ICommand BuildWelcomeNextCommand()
        {
            var command = new DelegateCommand<object>(
                s =>
                {
                    WelcomeGoNext();
                },
                s =>
                {
                    return CanGoToNextPage();
                });

            return command;
        }

        private ICommand BuildEulaPreviousCommand()
        {
            var command = new DelegateCommand<object>(
                s =>
                {
                    EulaGoBack();
                },
                s =>
                {
                    return CanGoToPreviousPage();
                });

            return command;
        }

        private ICommand BuildEulaNextCommand()
        {
            var command = new DelegateCommand<object>(
                s =>
                {
                    EulaGoNext();
                },
                s =>
                {
                    return CanGoToNextPage();
                });

            return command;
        }

        private ICommand BuildComponentsPreviousCommand()
        {
            var command = new DelegateCommand<object>(
                s =>
                {
                    ComponentsGoBack();
                },
                s =>
                {
                    return CanGoToPreviousPage();
                });

            return command;
        }

        private ICommand BuildComponentsNextCommand()
        {
            var command = new DelegateCommand<object>(
                s =>
                {
                    ComponentsGoNext();
                },
                s =>
                {
                    return CanGoToNextPage();
                });

            return command;
        }

        private ICommand BuildComponentsBrowseCommand()
        {
            var command = new DelegateCommand<object>(
                s =>
                {
                    ComponentsGoBrowse();
                },
                s =>
                {
                    return CanGoBrowse();
                });

            return command;
        }

        private ICommand BuildFinishCommand()
        {
            var command = new DelegateCommand<object>(
                s =>
                {
                    Finish();
                },
                s =>
                {
                    return CanFinish();
                });

            return command;
        }

        /// <summary>
        /// These predicates all return true, so every command is always enabled.
        /// </summary>
        private bool CanGoToPreviousPage()
        {
            return true;
        }

        private bool CanGoToNextPage()
        {
            return true;
        }

        private bool CanGoBrowse()
        {
            return true;
        }

        private bool CanShowHelp()
        {
            return true;
        }

        private bool CanMinimize()
        {
            return true;
        }

        private bool CanClose()
        {
            return true;
        }

        /// <summary>
        /// Sets the view model's WindowState rather than the window's own state.
        /// </summary>
        private void Minimize()
        {
            _MainViewModel.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Answering No leaves the wizard unchanged; Yes runs the full shutdown in
        /// CompleteFinalSteps.
        /// </summary>
        private void Close()
        {
            var messageResult = MessageBox.Show(
                Resources.ConfirmExitMessage, 
                string.Format(Resources.ConfirmExitMessageTitle, _MainViewModel.ClientPackage.Id),
                MessageBoxButton.YesNo);
            if (messageResult == MessageBoxResult.Yes)
            {
                CompleteFinalSteps();
            }
        }

        /// <summary>
        /// An empty HelpFile path is only logged. Process.Start opens the path with its associated
        /// program, but not while an "hh" process is already running. Any exception is logged, not
        /// rethrown.
        /// </summary>
        private void ShowHelp()
        {
            var path = _MainViewModel.ClientPackage.HelpFile;
            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    if (!IsHelpShown())
                    {
                        Process.Start(path);
                    }
                }
                catch (Exception ex)
                {
                    _Engine.Log(LogLevel.Error, "Failed to show help file: " + ex.Message);
                }
            }
            else
            {
                _Engine.Log(LogLevel.Verbose, "There was a problem getting the file path of help file");
            }
        }

        private bool IsHelpShown()
        {
            var processes = Process.GetProcessesByName(Helpprocess);
            return (processes.Length > 0);
        }

        private void WelcomeGoNext()
        {
            ShowEulaPage();
        }

        /// <summary>
        /// The Components page is shown first, then the warning appears over it. When a conflicting
        /// install is found, the client checkbox is cleared.
        /// </summary>
        private void EulaGoNext()
        {
            ShowComponentsPage();

            if (IsMoxieInstalled())
            {
                _ComponentsViewModel.IsClientChecked = false;
                MessageBox.Show(string.Format(Resources.PreviouslyInstalledMoxieWarning, _MainViewModel.ClientPackage.Id, Environment.NewLine, Environment.NewLine, _MainViewModel.ClientPackage.Id),
                Resources.PreviouslyInstalledMoxieWarningTitle, MessageBoxButton.OK);
            }
        }

        private void EulaGoBack()
        {
            ShowWelcomePage();
        }

        private void ComponentsGoBack()
        {
            ShowEulaPage();
        }

        /// <summary>
        /// Does nothing unless the client is checked. It sets the engine variables ClientInstall
        /// and DALTEMEXDIRECTORY and builds the executable path from the chosen folder. It then
        /// clears the checkbox, disables Back and shows progress, so a second click does nothing.
        /// Plan(Install) starts the engine. The result returns through InstallationCompleted or the
        /// Error event.
        /// </summary>
        private void ComponentsGoNext()
        {
            if (_ComponentsViewModel.IsClientChecked)
            {
                _Engine.NumericVariables["ClientInstall"] = 1;
                _MainViewModel.ClientPackage.BuildExecutable(_ComponentsViewModel.InstallFolder);
                _Engine.StringVariables["DALTEMEXDIRECTORY"] = _ComponentsViewModel.InstallFolder;
                _ComponentsViewModel.IsClientChecked = false;
                _ComponentsViewModel.IsBackButtonEnabled = false;
                _ComponentsViewModel.ProgressVisible = Visibility.Visible;
                _Engine.Plan(LaunchAction.Install);
            }
        }

        /// <summary>
        /// When the folder cannot be browsed, only a message is shown. Cancelling the dialog keeps
        /// the current folder.
        /// </summary>
        private void ComponentsGoBrowse()
        {
            if (_ComponentsViewModel.IsInstallFolderBrowseable)
            {
                FolderBrowserDialog openFolderDialog = new FolderBrowserDialog();
                DialogResult result = openFolderDialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    _ComponentsViewModel.InstallFolder = openFolderDialog.SelectedPath;
                }
            }
            else
            {
                MessageBox.Show(Resources.InstallFolderISNotBrowsableMessage,
                    string.Format(Resources.InstallFolderISNotBrowsableMessageTitle, _MainViewModel.ClientPackage.Id));
            }
        }

        /// <summary>
        /// The client is launched before shutdown, so it starts even though the bootstrapper then
        /// quits.
        /// </summary>
        private void Finish()
        {
            if (_FinishViewModel.IsLaunchClient)
            {
                LaunchClient();
            }
            CompleteFinalSteps();
        }

        /// <summary>
        /// Unsubscribes from Error first, so no error dialog appears during shutdown. Close raises
        /// the Closed handler from Configure, which copies logs again, stops the dispatcher and
        /// quits the engine.
        /// </summary>
        private void CompleteFinalSteps()
        {
            _MainViewModel.Bootstrapper.Error -= Bootstrapper_Error;
            CopyLogs();
            _MainWindow.Close();
            _Engine.Quit(0);
        }

        /// <summary>
        /// A missing executable or a failed start is only logged.
        /// </summary>
        private void LaunchClient()
        {
            var executable = _MainViewModel.ClientPackage.Executable;
            if (File.Exists(executable))
            {
                try
                {
                    _Engine.Log(LogLevel.Verbose, "Launch " + executable);
                    Process.Start(executable);
                }
                catch (Exception ex)
                {
                    _Engine.Log(LogLevel.Error, ex.Message);
                }
            }
            else
            {
                _Engine.Log(LogLevel.Verbose, executable + " does not exist");
            }
        }

        /// <summary>
        /// For each variable name in Logs, reads the engine string variable with that name. If the
        /// file exists, copies it to LogDirectory under the same file name, overwriting any earlier
        /// copy. For example, a variable holding a path ending in Setup.log produces
        /// LogDirectory\Setup.log. A copy failure is logged, and the loop continues.
        /// </summary>
        private void CopyLogs()
        {
            _MainViewModel.Bootstrapper.Engine.Log(LogLevel.Verbose, "Copy log files");
            foreach (var log in _MainViewModel.Logs)
            {
                if (_MainViewModel.Bootstrapper.Engine.StringVariables.Contains(log))
                {
                    var fullLog = _MainViewModel.Bootstrapper.Engine.StringVariables[log];

                    if (File.Exists(fullLog))
                    {
                        try
                        {
                            var fileInfo = new FileInfo(fullLog);
                            fileInfo.CopyTo(Path.Combine(_MainViewModel.ClientPackage.LogDirectory, fileInfo.Name), true);
                        }
                        catch (Exception ex)
                        {
                            _MainViewModel.Bootstrapper.Engine.Log(LogLevel.Error, ex.Message);
                        }
                    }
                }
            }
        }

        private bool CanFinish()
        {
            return true;
        }

        /// <summary>
        /// Each Show method clears PagesHolder before adding its page, so exactly one page is
        /// visible at a time. Each also updates the step states in the main view model.
        /// </summary>
        private void ShowWelcomePage()
        {
            _MainWindow.PagesHolder.Children.Clear();
            _MainWindow.PagesHolder.Children.Add(_WelcomePage);
            _MainViewModel.WelcomeInstallState = InstallState.Current;
            _MainViewModel.EulaInstallState = InstallState.NotPassed;
            // The Welcome view model's InstallStage is set to the client package's background
            // image.
            _WelcomeViewModel.InstallStage = _MainViewModel.ClientPackage.BackgroundImage;
        }

        private void ShowEulaPage()
        {
            _MainWindow.PagesHolder.Children.Clear();
            _MainWindow.PagesHolder.Children.Add(_EulaPage);
            _MainViewModel.WelcomeInstallState = InstallState.Passed;
            _MainViewModel.EulaInstallState = InstallState.Current;
            _MainViewModel.InstallationInstallState = InstallState.NotPassed;
            _MainViewModel.InstallStage = Constants.EulaStage;
        }

        private void ShowComponentsPage()
        {
            _MainWindow.PagesHolder.Children.Clear();
            _MainWindow.PagesHolder.Children.Add(_ComponentsPage);
            _MainViewModel.EulaInstallState =  InstallState.Passed;
            _MainViewModel.InstallationInstallState = InstallState.Current;
            _MainViewModel.InstallStage = Constants.ComponentsStage;
        }
        #endregion
    }
}
