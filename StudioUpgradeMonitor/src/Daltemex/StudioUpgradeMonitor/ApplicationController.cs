using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using Daltemex.StudioUpgradeMonitor.Utils;
using Daltemex.StudioUpgradeMonitor.VM;
using Daltemex.StudioUpgradeMonitor.Views;

namespace Daltemex.StudioUpgradeMonitor
{
    /// <summary>
    /// Runs the progress mode: shows the window, polls the agent's signals every second through
    /// AgentStatusChecker, moves the upgrade through its stages (StudioUpgradeSequence) and, once
    /// Studio has been started again, closes the window, which ends the program.
    /// </summary>
    internal sealed class ApplicationController
    {
        private readonly StudioUpgradeProgressWindow _window;
        private readonly StudioUpgradeSequence _sequence;
        private readonly AgentStatusChecker _agentStatusChecker = new AgentStatusChecker();
        private readonly CancellationTokenSource _monitorCancellation = new CancellationTokenSource();
        private readonly object _sync = new object();

        public ApplicationController(StudioUpgradeProgressWindow window, string[] args, StudioUpgradeProgressViewModel viewModel)
        {
            _window = window;
            _sequence = new StudioUpgradeSequence(args, viewModel);
            _window.DataContext = viewModel;

            var leftTop = _sequence.WindowLeftTop;
            if (leftTop != null)
            {
                _window.WindowStartupLocation = WindowStartupLocation.Manual;
                _window.Left = leftTop.Item1;
                _window.Top = leftTop.Item2;
            }
            else
            {
                _window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        /// <summary>
        /// True once Studio has been started by this monitor.
        /// </summary>
        public bool StudioApplicationLaunched
        {
            get { return _sequence.StudioApplicationLaunched; }
        }

        public void Start()
        {
            _window.Show();
            _agentStatusChecker.StatusChanged += AgentStatusChecker_StatusChanged;
            _agentStatusChecker.StartAgentMonitor(_monitorCancellation.Token);
        }

        public void Stop()
        {
            _agentStatusChecker.StatusChanged -= AgentStatusChecker_StatusChanged;
            _monitorCancellation.Cancel();
        }

        public void SpawnNewApplication()
        {
            _sequence.SpawnNewApplication();
        }

        private void AgentStatusChecker_StatusChanged(object sender, EventArgs e)
        {
            bool launched;
            lock (_sync)
            {
                launched = _sequence.Advance(_agentStatusChecker.IsAgentRunning, _agentStatusChecker.UpgradeCompleted);
            }

            if (launched)
            {
                Stop();
                Trace.TraceInformation("Studio started, closing the monitor");
                // Raised on a pool thread: the window is closed on its own.
                _window.Dispatcher.BeginInvoke(new Action(() => _window.Close()));
            }
        }
    }
}
