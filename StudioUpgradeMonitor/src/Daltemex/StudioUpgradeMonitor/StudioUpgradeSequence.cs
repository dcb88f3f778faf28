using System;
using System.Diagnostics;
using System.Globalization;
using Daltemex.StudioUpgradeMonitor.Utils;
using Daltemex.StudioUpgradeMonitor.VM;

namespace Daltemex.StudioUpgradeMonitor
{
    /// <summary>
    /// The stages of a Studio upgrade as the monitor sees them through the agent's signals, and the
    /// Studio restart at their end. Studio starts the monitor with
    /// studioPath="..." studioArguments="..." newVersion=x.y.z.w windowLeftTop=x,y
    /// (036 StudioUpgradeUtils.GetStudioRestartArguments), then has the agent run the installer:
    /// the installer stops the agent with the other services, installs, the agent comes back and
    /// the upgrade-complete signal is raised. The window holds no logic; ApplicationController
    /// feeds each status poll into Advance.
    /// </summary>
    internal sealed class StudioUpgradeSequence
    {
        internal const string StudioPathKey = "studioPath";
        internal const string StudioArgumentsKey = "studioArguments";
        internal const string NewVersionKey = "newVersion";
        internal const string WindowPositionKey = "windowLeftTop";

        private readonly StudioUpgradeProgressViewModel _viewModel;
        private readonly string _studioPath;
        private readonly string _studioArguments;
        private readonly string _newVersion;
        private readonly string _windowLeftTop;

        public StudioUpgradeSequence(string[] args, StudioUpgradeProgressViewModel viewModel)
        {
            var parser = new ArgumentParser(args);
            _studioPath = parser.GetSetting(StudioPathKey);
            _studioArguments = parser.GetSetting(StudioArgumentsKey);
            _newVersion = parser.GetSetting(NewVersionKey);
            _windowLeftTop = parser.GetSetting(WindowPositionKey);
            _viewModel = viewModel;
            Stage = StudioUpgradeStage.DetectAgentRunningStatus;
            _viewModel.Message = Properties.Resources.DetectingAgent;
        }

        public StudioUpgradeStage Stage { get; private set; }

        public bool StudioApplicationLaunched { get; private set; }

        /// <summary>
        /// Where Studio's window was, so the monitor shows up in the same place; null when the
        /// argument is missing or not "x,y".
        /// </summary>
        public Tuple<double, double> WindowLeftTop
        {
            get
            {
                if (_windowLeftTop == null) return null;
                string[] parts = _windowLeftTop.Split(',');
                double left, top;
                if (parts.Length == 2
                    && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out left)
                    && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out top))
                {
                    return Tuple.Create(left, top);
                }
                return null;
            }
        }

        /// <summary>
        /// Moves on by one stage when the signals allow it. Reaching StartingStudio starts Studio
        /// once; the result tells whether that happened in this call.
        /// </summary>
        public bool Advance(bool agentRunning, bool upgradeCompleted)
        {
            StudioUpgradeStage next = Stage;
            switch (Stage)
            {
                case StudioUpgradeStage.DetectAgentRunningStatus:
                    // The installer has not stopped the services yet, or it already has.
                    next = agentRunning ? StudioUpgradeStage.ShuttingDownServices : StudioUpgradeStage.Installing;
                    break;
                case StudioUpgradeStage.ShuttingDownServices:
                    if (upgradeCompleted) next = StudioUpgradeStage.InstallCompleted;
                    else if (!agentRunning) next = StudioUpgradeStage.Installing;
                    break;
                case StudioUpgradeStage.Installing:
                    if (upgradeCompleted) next = StudioUpgradeStage.InstallCompleted;
                    break;
                case StudioUpgradeStage.InstallCompleted:
                    // Studio needs its agent: it is started once the agent is back.
                    if (agentRunning) next = StudioUpgradeStage.StartingStudio;
                    break;
            }

            if (next == Stage) return false;

            Trace.TraceInformation("Upgrade stage {0} -> {1}", Stage, next);
            Stage = next;
            switch (next)
            {
                case StudioUpgradeStage.ShuttingDownServices:
                    _viewModel.Message = Properties.Resources.ShuttingDownServices;
                    break;
                case StudioUpgradeStage.Installing:
                    _viewModel.UpgradeStarted = true;
                    _viewModel.Message = string.Format(Properties.Resources.Installing, _newVersion);
                    break;
                case StudioUpgradeStage.InstallCompleted:
                    _viewModel.UpgradeStarted = true;
                    _viewModel.Message = Properties.Resources.InstallCompleted;
                    break;
                case StudioUpgradeStage.StartingStudio:
                    _viewModel.Message = Properties.Resources.StartingStudio;
                    new AppStarter(_studioPath, _studioArguments ?? string.Empty).StartApplicationImmediate();
                    StudioApplicationLaunched = true;
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Starts Studio again when the monitor ends without having started it (the window was
        /// closed during the upgrade). The start runs on its own task; the caller waits for it.
        /// </summary>
        public void SpawnNewApplication()
        {
            new AppStarter(_studioPath, _studioArguments ?? string.Empty).StartApplication();
        }
    }
}
