/*
 * Collects per-task statistics and debug lines from the engine's run notifications and turns them
 * into a text report. The AddExecutionLogs overloads and UpdateScriptTaskInfo create a task's
 * entry on first mention and update it under one lock, and GetExecutionLogs builds the report
 * under the same lock. UpdateExecutionLogs pushes that report to the storage and raises
 * ExecutionLogsAvailable only after RequestExecutionLogs(true). ClearExecutionLogs empties
 * everything and writes the empty report whether or not logs are requested.
 */
namespace Daltemex.ScriptClientExtension
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using Daltemex.Script.Decorators;
    using Daltemex.Script.RunRequests;

    /// <summary>
    /// Keeps the engine's execution log: per task its last run times, result, error and counts,
    /// and the debug lines the runs wrote (the newest MaximumDebugMessages). While logs are
    /// requested, each UpdateExecutionLogs writes the report (GetExecutionLogs) to the storage
    /// and raises ExecutionLogsAvailable.
    /// </summary>
    public class ScriptExecutionLogsManager : IScriptExecutionLogsManager
    {
        public const int MaximumDebugMessages = 1000;

        private readonly IScriptExecutionLogsStorage _storage;
        /// <summary>
        /// Guards _stats and _debugMessages; every read or write of them takes this lock.
        /// </summary>
        private readonly object _gate = new object();
        /// <summary>
        /// Keyed by task id with the default, case-sensitive comparer, so ids that differ only in
        /// case get separate entries.
        /// </summary>
        private readonly Dictionary<string, ScriptTaskStats> _stats = new Dictionary<string, ScriptTaskStats>();
        /// <summary>
        /// Oldest first, and trimmed to MaximumDebugMessages across all tasks, not per task.
        /// </summary>
        private readonly List<ScriptTaskDebugMessageRecord> _debugMessages = new List<ScriptTaskDebugMessageRecord>();
        private bool _logsRequested;

        public ScriptExecutionLogsManager(IScriptExecutionLogsStorage storage)
        {
            if (storage == null)
            {
                throw new ArgumentNullException("storage");
            }
            _storage = storage;
        }

        public event EventHandler ExecutionLogsAvailable;

        public int InstancesRunning
        {
            get
            {
                lock (_gate)
                {
                    // Counts tasks whose last reported status is Executing; a task that starts
                    // again before its previous run ends still counts once.
                    return _stats.Values.Count(s => s.Status == ScriptEventStatus.Executing);
                }
            }
        }

        public void AddExecutionLogs(ScriptRunRequest scriptTask, ScriptLogMessageType messageType, string message)
        {
            if (scriptTask == null || string.IsNullOrEmpty(message))
            {
                return;
            }
            lock (_gate)
            {
                // Fail messages only replace the task's last error text; they are not added to the
                // debug lines or counted in DebugMessageSize.
                if (messageType == ScriptLogMessageType.Fail)
                {
                    Stats(scriptTask.TaskId).LastRunFailErrorMessage = message;
                    return;
                }
                _debugMessages.Add(new ScriptTaskDebugMessageRecord(scriptTask) { DebugMessage = message, DebugMessageTimeStamp = DateTime.UtcNow });
                // At most one line is over the cap here, so removing the oldest brings the list
                // back to 1000; for example, adding the 1001st line drops the first one.
                if (_debugMessages.Count > MaximumDebugMessages)
                {
                    _debugMessages.RemoveAt(0);
                }
                // Counts every line the task added, including lines later trimmed from the list.
                Stats(scriptTask.TaskId).DebugMessageSize++;
            }
        }

        public void AddExecutionLogs(ScriptRunRequest scriptTask, ScriptLogTimeType scriptLogTimeType, DateTime scriptLogTime)
        {
            if (scriptTask == null)
            {
                return;
            }
            lock (_gate)
            {
                // The entry is created before the switch, so a time type outside the four cases
                // still registers the task with no other change.
                var stats = Stats(scriptTask.TaskId);
                switch (scriptLogTimeType)
                {
                    case ScriptLogTimeType.LastRunStart:
                        stats.LastRunStart = scriptLogTime;
                        stats.Status = ScriptEventStatus.Executing;
                        break;
                    // A plain end time leaves the status as it was; only the success and failure
                    // cases set Idle and increment a counter.
                    case ScriptLogTimeType.LastRunEnd:
                        stats.LastRunEnd = scriptLogTime;
                        break;
                    case ScriptLogTimeType.LastRunSucceed:
                        stats.LastRunEnd = scriptLogTime;
                        stats.LastRunSucceed = scriptLogTime;
                        stats.SuccessfulRuns++;
                        stats.Status = ScriptEventStatus.Idle;
                        break;
                    case ScriptLogTimeType.LastRunFail:
                        stats.LastRunEnd = scriptLogTime;
                        stats.LastRunFail = scriptLogTime;
                        stats.FailedRuns++;
                        stats.Status = ScriptEventStatus.Idle;
                        break;
                }
            }
        }

        public void AddExecutionLogs(ScriptRunRequest scriptTask, ScriptEventStatus status, ScriptRunMode taskType)
        {
            if (scriptTask == null)
            {
                return;
            }
            lock (_gate)
            {
                var stats = Stats(scriptTask.TaskId);
                // Overwrites status and type unconditionally, so this call can also mark a task
                // Executing or Idle outside the time notifications.
                stats.Status = status;
                stats.TaskType = taskType;
            }
        }

        public void AddExecutionLogs(ScriptRunRequest scriptTask, ScriptEventStatus status, ScriptManualModeType manualMode)
        {
            if (scriptTask == null)
            {
                return;
            }
            lock (_gate)
            {
                var stats = Stats(scriptTask.TaskId);
                stats.Status = status;
                stats.TaskManualMode = manualMode;
            }
        }

        public void UpdateScriptTaskInfo(string scriptTaskId, ScriptRunMode runMode, ScriptManualModeType modeType)
        {
            if (scriptTaskId == null)
            {
                return;
            }
            lock (_gate)
            {
                var stats = Stats(scriptTaskId);
                stats.TaskType = runMode;
                stats.TaskManualMode = modeType;
            }
        }

        /// <summary>Starts (true) or stops keeping the report in the storage; starting loads nothing, it writes from now on.</summary>
        public void RequestExecutionLogs(bool enable)
        {
            // Enabling writes the current report at once and raises ExecutionLogsAvailable;
            // disabling only stops later writes and leaves the stored report as it is.
            _logsRequested = enable;
            if (enable)
            {
                UpdateExecutionLogs();
            }
        }

        public void ClearExecutionLogs()
        {
            lock (_gate)
            {
                _stats.Clear();
                _debugMessages.Clear();
            }
            // Written outside the lock and whether or not logs are requested, so the storage shows
            // the cleared state at once.
            _storage.SaveExecutionLogsToStorage(GetExecutionLogs(), true);
        }

        public void UpdateExecutionLogs()
        {
            if (!_logsRequested)
            {
                return;
            }
            _storage.SaveExecutionLogsToStorage(GetExecutionLogs(), false);
            var handler = ExecutionLogsAvailable;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>The report: per task its last runs and counts, then the debug lines, newest last.</summary>
        public string GetExecutionLogs()
        {
            var report = new StringBuilder();
            report.AppendLine(Resources.SummaryReportTitle);
            report.AppendLine(Resources.SummaryReportSeparator);
            lock (_gate)
            {
                // With no entries, only the no-logs line follows the title; there can be no debug
                // lines then, since adding one also creates its task's entry.
                if (_stats.Count == 0)
                {
                    report.AppendLine(Resources.NoScriptLogs);
                    return report.ToString();
                }
                foreach (var stats in _stats.Values.OrderBy(s => s.Id, StringComparer.OrdinalIgnoreCase))
                {
                    // TaskType prints as an enum name, and ScriptRunMode has several names per
                    // value, so any of them may appear, such as Timed or Scheduled for 1.
                    report.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} ({2}, {3})", Resources.SummaryExecutionLog, stats.Id, stats.TaskType, stats.Status).AppendLine();
                    report.AppendFormat(CultureInfo.InvariantCulture, "  {0}: {1}", Resources.LastRunSucceed, Format(stats.LastRunSucceed)).AppendLine();
                    report.AppendFormat(CultureInfo.InvariantCulture, "  {0}: {1}", Resources.LastRunFail, Format(stats.LastRunFail)).AppendLine();
                    // Successful runs over failed runs; for example, 12/3 means twelve successes
                    // and three failures.
                    report.AppendFormat(CultureInfo.InvariantCulture, "  {0}/{1}", stats.SuccessfulRuns, stats.FailedRuns).AppendLine();
                    if (!string.IsNullOrEmpty(stats.LastRunFailErrorMessage))
                    {
                        report.AppendFormat(CultureInfo.InvariantCulture, "  {0} {1}", Resources.SummaryFailedLog, stats.LastRunFailErrorMessage).AppendLine();
                    }
                }
                report.AppendLine(Resources.SummaryReportSeparator);
                report.AppendLine(Resources.SummaryDebugLog);
                if (_debugMessages.Count == 0)
                {
                    report.AppendLine(Resources.NoScriptDebugMessages);
                }
                foreach (var message in _debugMessages)
                {
                    report.AppendLine(message.GetFormattedDebugMessage());
                }
            }
            return report.ToString();
        }

        /// <summary>
        /// Finds or creates the entry for a task id; callers must hold _gate. UpdateScriptTaskInfo
        /// returns early on a null id because a null dictionary key throws.
        /// </summary>
        private ScriptTaskStats Stats(string taskId)
        {
            ScriptTaskStats stats;
            if (!_stats.TryGetValue(taskId, out stats))
            {
                stats = new ScriptTaskStats(taskId);
                _stats.Add(taskId, stats);
            }
            return stats;
        }

        private static string Format(DateTime? time)
        {
            // Formats the stored time as given, with no time-zone conversion, and labels it UTC; a
            // task that never succeeded or failed shows "-".
            return time.HasValue ? time.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " UTC" : "-";
        }
    }
}
