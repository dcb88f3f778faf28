/*
 * Runs the WPF startup and exit logic in one of two modes, chosen from the "start" argument. With
 * no arguments, or with any start value, it holds the upgrade-complete semaphore for thirty
 * seconds and then shuts down. With arguments but no start key, it creates the progress window and
 * view model and hands them to ApplicationController. On exit in window mode, unless the close was
 * forced, it stops the controller and spawns a new instance when the studio has not been launched.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Daltemex.Common.ApplicationSignaling;
using Daltemex.StudioUpgradeMonitor;
using Daltemex.StudioUpgradeMonitor.Utils;
using Daltemex.StudioUpgradeMonitor.VM;
using Daltemex.StudioUpgradeMonitor.Views;

namespace StudioUpgradeMonitor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        private ApplicationController _appController;
        private StudioUpgradeProgressWindow _mainWindow;
        /// <summary>
        /// Times the run from startup to exit, then is restarted so the last exit log shows only
        /// how long the exit handler took.
        /// </summary>
        private readonly Stopwatch _runTimer = new Stopwatch();
        private StudioUpgradeProgressViewModel _viewModel;
        /// <summary>
        /// Holds "upgradecomplete" in signaling mode and stays null in window mode, which is how
        /// Application_Exit tells the two apart.
        /// </summary>
        private string typeOfStart;
        /// <summary>
        /// Kept in a field so the handle stays open for the whole signaling period.
        /// </summary>
        private Semaphore _installCompleteSignalObject;
        private bool _userForcedClose;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            _runTimer.Start();

            var args = e.Args;

            var argumentParser = new ArgumentParser(args);

            // Null when no argument has the form "start=value".
            typeOfStart = argumentParser.GetSetting("start");

            Trace.TraceInformation("Application_Startup {0}", typeOfStart);

            foreach (var arg in args)
            {
                Trace.TraceInformation(arg);
            }

            // no start arg or start just was to signal upgrade completed
            if (String.Compare(typeOfStart, "upgradecomplete", StringComparison.OrdinalIgnoreCase) == 0
                || typeOfStart != null
                || args.Length == 0)
            {
                // Reached when there are no arguments or when any start value was given, since the
                // non-null test covers every value; "start=upgradecomplete" and "start=other" both
                // land here.
                typeOfStart = "upgradecomplete";
                Trace.TraceInformation("Assumed typeOfStart upgradecomplete");
                // The call returns at its first await, so Startup ends while the application keeps
                // running until that method calls Shutdown.
                SignalUpgradeCompleteForSeconds(30);
                return;
            }

            // Reached only when arguments exist without a start key, so this test always holds.
            if (typeOfStart == null)
            {
                _viewModel = new StudioUpgradeProgressViewModel();
                _mainWindow = new StudioUpgradeProgressWindow();

                _mainWindow.Closed += _mainWindow_Closed;
                _appController = new ApplicationController(_mainWindow, args, _viewModel);
                _appController.Start();
            }
        }

        private void _mainWindow_Closed(object sender, EventArgs e)
        {
        }

        private async void SignalUpgradeCompleteForSeconds(int seconds)
        {
            try
            {
                // The semaphore uses the same name that AgentStatusChecker opens, so while this
                // handle is open a monitoring process reads the upgrade as completed.
                _installCompleteSignalObject = ApplicationSignalingFactory.BuildApplicationCommandSignalingSemaphore(AgentStatusChecker.UpgradeCompletedSignalingObjectName);
                await Task.Delay(TimeSpan.FromSeconds(seconds));
                _installCompleteSignalObject.Close();
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(" {0}", ex);
            }
            // Runs even when building the semaphore failed, so this mode always ends and
            // Application_Exit follows.
            Current.Shutdown();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            Trace.TraceInformation("Application exit was called after {0}", _runTimer.Elapsed);
            // Restarting lets the final log line measure only this handler, including the
            // two-minute wait.
            _runTimer.Restart();
            try
            {
                Trace.TraceInformation("typeOfStart {0} {1}", typeOfStart, _userForcedClose);
                // Only window mode passes this test, so the signaling instance never spawns
                // anything; in window mode Startup set _appController, so it is not null here.
                if (typeOfStart == null && _userForcedClose == false)
                {
                    if (_appController.StudioApplicationLaunched == false)
                    {
                        _appController.Stop();
                        Trace.TraceInformation("Starting a new instance");
                        _appController.SpawnNewApplication();
                        // wait duration of app inception
                        Thread.Sleep(TimeSpan.FromMinutes(2));
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures while stopping or spawning are only logged, so the exit still
                // completes.
                Trace.TraceError("Application_Exit {0}", ex);
            }
            Trace.TraceInformation("Application exit after {0}", _runTimer.Elapsed);
        }
    }
}
