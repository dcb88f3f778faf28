/*
 * Polls named global semaphores to learn whether the agent is running and whether an upgrade has
 * completed, and caches each outcome in fields that the read-only properties expose.
 * StartAgentMonitor launches one background loop per instance. Every second the loop checks the
 * running semaphore, then the upgrade-complete semaphore, and then raises StatusChanged so
 * subscribers can read the fresh values. A semaphore counts as a signal when it exists, and a
 * failure to open it counts as its absence.
 */
using System;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Threading;
using System.Threading.Tasks;

namespace Daltemex.StudioUpgradeMonitor.Utils
{
    internal sealed class AgentStatusChecker
    {
        #region private fields

        /// <summary>
        /// Set by the first StartAgentMonitor call so that later calls return without starting a
        /// second polling loop; it is never reset, so a cancelled monitor cannot be restarted on
        /// the same instance.
        /// </summary>
        private bool started;

        #endregion

        #region events

        /// <summary>
        /// Status changed
        /// </summary>
        public event EventHandler StatusChanged
        {
            // Subscriptions are forwarded to the private backing event, which OnStatusChanged
            // reads.
            add { _statusChanged += value; }
            remove { _statusChanged -= value; }
        }

        private event EventHandler _statusChanged;

        private void OnStatusChanged()
        {
            // Copying to a local means a handler removed between the null test and the call cannot
            // cause a null reference.
            EventHandler handler = _statusChanged;
            if (handler != null)
            {
                // Raised from the polling loop's thread-pool thread, not the subscriber's thread,
                // so handlers that touch UI elements have to dispatch themselves.
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Each property returns what the last poll stored: the text is null and the flags are
        /// false until the first pass finishes, about one second after start.
        /// </summary>
        public string AgentRunningStatus { get { return _agentRunningStatus; } }

        public string AgentCommandStatus { get { return _agentCommandStatus; } }

        public bool IsAgentRunning { get { return _isAgentRunning; } }

        /// <summary>
        /// Only GetAgentLauchCommandStatus sets this, and it never sets it back to false.
        /// </summary>
        public bool HasLaunchedCommand { get { return _hasLaunchedCommand; } }

        /// <summary>
        /// Installer Complete Signaling Object
        /// </summary>
        public bool UpgradeCompleted { get { return _upgradeCompleted; } }

        #endregion

        #region public constants

        /// <summary>
        /// Semaphore signal from AGENT that agent is running
        /// processes can use this to determine if the AGENT is running 
        /// </summary>
        internal const string AgentRunningSignalingObjectName = @"Global\692016Up";

        /// <summary>
        /// Signal by FRONTEND telling the AGENT to LAUNCH the APPLICATION
        /// </summary>
        internal const string AgentLaunchApplicationCommandSignalingObjectName = @"Global\692016LaunchCmd";

        /// <summary>
        /// When the upgrade finishes, this is signaled by studio agent
        /// </summary>
        internal const string UpgradeCompletedSignalingObjectName = @"Global\6152016UpgradeComplete";
        #endregion

        #region private fields

        private string _agentRunningStatus;
        private string _agentCommandStatus;
        /// <summary>
        /// The catch-all branch of GetAgentRunningStatus leaves this unchanged, so an unexpected
        /// error keeps the previous answer.
        /// </summary>
        private bool _isAgentRunning;
        private bool _hasLaunchedCommand;
        private bool _upgradeCompleted;

        #endregion
        #region public methods

        /// <summary>
        /// Start a monitor that polls the agent status every second
        /// </summary>
        /// <param name="token">Stops the monitor when cancelled</param>
        public void StartAgentMonitor(CancellationToken token)
        {
            if (started)
            {
                return;
            }

            started = true;
            try
            {
                // Passing the token means the loop never starts if cancellation was already
                // requested; the catch covers only scheduling, since InnerLoop runs on its own
                // once queued.
                Task.Run(()  => InnerLoop(token), token);
            }
            catch (Exception ex)
            {
                Trace.TraceError("StartAgentMonitor {0}", ex);
            }
        }

        /// <summary>
        /// Cancellation is checked only at the top of each pass and the delay ignores the token, so
        /// stopping can take up to a second plus the poll time.
        /// </summary>
        private async void InnerLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                await Task.Delay(1000);

                GetAgentRunningStatus();


                GetInstallerCompleteStatus();

                // Both checks finish before the event is raised, so handlers read running and
                // completion values from the same pass.
                OnStatusChanged();
            }
        }

        private void GetAgentRunningStatus()
        {
            try
            {
                // Opening with only Synchronize rights succeeds whenever a semaphore of this name
                // exists; if none exists it throws WaitHandleCannotBeOpenedException, which is
                // read as the agent not running.
                var semaphoreForRunningAgent = Semaphore.OpenExisting(AgentRunningSignalingObjectName, SemaphoreRights.Synchronize);
                // The wait's result is not checked, so the agent counts as running whether or not
                // a count was obtained within 500 ms.
                semaphoreForRunningAgent.WaitOne(500);
                semaphoreForRunningAgent.Close();
                _agentRunningStatus = "Agent does run";
                _isAgentRunning = true;
                Trace.TraceInformation("got {1}  with handle: {0}", semaphoreForRunningAgent.SafeWaitHandle, AgentRunningSignalingObjectName);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                _agentRunningStatus = "Agent does not run WaitHandleCannotBeOpenedException";
                _isAgentRunning = false;
                Trace.TraceInformation(" {0}", _agentRunningStatus);
            }
            catch (AbandonedMutexException)
            {
                _agentRunningStatus = "Agent does not run AbandonedMutexException";
                _isAgentRunning = false;
                Trace.TraceInformation(" {0}", _agentRunningStatus);
            }
            catch (Exception ex)
            {
                // Unlike the other catches, this one leaves _isAgentRunning as it was and logs at
                // error level.
                _agentRunningStatus = "Agent does not run " + ex.Message;
                Trace.TraceError("Could not open signaling object {0}", ex);
            }
        }

        /// <summary>
        /// Follows the same pattern as the running check, with a 250 ms wait; success sets
        /// _hasLaunchedCommand, while failures only update the status text.
        /// </summary>
        private void GetAgentLauchCommandStatus()
        {
            try
            {
                var semaphoreForApplicationLauncher = Semaphore.OpenExisting(AgentLaunchApplicationCommandSignalingObjectName, SemaphoreRights.Synchronize);
                semaphoreForApplicationLauncher.WaitOne(250);
                semaphoreForApplicationLauncher.Close();
                _agentCommandStatus = "Has Command";
                _hasLaunchedCommand = true;
                Trace.TraceInformation("got {1}  with handle: {0}", semaphoreForApplicationLauncher.SafeWaitHandle, AgentLaunchApplicationCommandSignalingObjectName);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                _agentCommandStatus = "No Command WaitHandleCannotBeOpenedException";
                Trace.TraceInformation(" {0}", _agentCommandStatus);
            }
            catch (AbandonedMutexException)
            {
                _agentCommandStatus = "No Command AbandonedMutexException";
                Trace.TraceInformation(" {0}", _agentCommandStatus);
            }
            catch (Exception ex)
            {
                _agentCommandStatus = "No Command " + ex.Message;
                Trace.TraceError("Could not open signaling object {0}", ex);
            }
        }

        /// <summary>
        /// Get status for installer complete semaphore
        /// </summary>
        private void GetInstallerCompleteStatus()
        {
            try
            {
                // verify that this semaphore exists
                var semaphoreForInstallerComplete = Semaphore.OpenExisting(UpgradeCompletedSignalingObjectName, SemaphoreRights.Synchronize);
                // No wait is done here: the semaphore's existence alone marks the upgrade as
                // completed.
                semaphoreForInstallerComplete.Close();
                _upgradeCompleted = true;
                Trace.TraceInformation("Opened {0}  ", UpgradeCompletedSignalingObjectName);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                // Any failure to open resets the flag, so completion reads false again once every
                // handle to the semaphore is closed.
                _upgradeCompleted = false;
                Trace.TraceInformation("WaitHandleCannotBeOpenedException for {0}", UpgradeCompletedSignalingObjectName);
            }
            catch (Exception ex)
            {
                _upgradeCompleted = false;
                Trace.TraceError("Could not open signaling object {0}", ex);
            }
        }
        #endregion
    }
}
