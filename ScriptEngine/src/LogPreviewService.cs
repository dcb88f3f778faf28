/*
 * Tracks which applications want a log preview, each with the UTC time of its last request. While
 * any request is live, a 15-second DispatcherTimer rebuilds an XML "stats" snapshot and writes it
 * into the shared log data item. Requests not refreshed within a minute are dropped on each tick.
 * When the last request goes, execution-log collection is switched off, the timer is stopped and
 * the log is cleared. Callers must keep calling UpdatePreviewRequest to stay registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Xml.Linq;
using Daltemex.Data;
using Daltemex.ScriptClientExtension;

namespace Daltemex.ScriptEngine.Service
{
    public sealed class LogPreviewService
    {
        /// <summary>
        /// A request expires once its timestamp plus one minute is earlier than now. With 15-second
        /// ticks, a request last refreshed at 10:00:00 is dropped at the first tick after 10:01:00.
        /// </summary>
        private static readonly TimeSpan Timeout = new TimeSpan(0, 1, 0);
        /// <summary>
        /// Static, so it is shared by every instance, and each constructor call overwrites it.
        /// </summary>
        public static IScriptExecutionLogsManager _scriptLogManager;
        private readonly Dictionary<IApplicationIdentifier, DateTime> _Applications;
        private readonly CommonMoxieDataItems _CommonMoxieDataItems;
        private readonly BackboneConnection _DataServer;
        private DispatcherTimer _logPreviewTimer;

        public LogPreviewService(BackboneConnection connection, CommonMoxieDataItems commonMoxieDataItems, string currentLogValue, IScriptExecutionLogsManager scriptLogManager)
        {
            _CommonMoxieDataItems = commonMoxieDataItems;
            _DataServer = connection;
            _scriptLogManager = scriptLogManager;
            _Applications = new Dictionary<IApplicationIdentifier, DateTime>();
        }

        private void StartPreviewTimer()
        {
            // Stopping first detaches any earlier timer's Tick handler, so two timers never fire
            // together.
            StopPreviewTimer();

            _logPreviewTimer = new DispatcherTimer();
            _logPreviewTimer.Tick += _Timer_Tick;
            _logPreviewTimer.Interval = new TimeSpan(0, 0, 15);
            _logPreviewTimer.Start();
        }

        private void StopPreviewTimer()
        {
            if (_logPreviewTimer != null)
            {
                _logPreviewTimer.Stop();
                _logPreviewTimer.Tick -= _Timer_Tick;
                _logPreviewTimer = null;
            }
        }

        public void RemovePreviewRequest(IApplicationIdentifier requestingApp)
        {
            DateTime lastUpdate;
            // Only a registered application is removed; an unknown one is ignored.
            if (_Applications.TryGetValue(requestingApp, out lastUpdate))
                RemovePreviewRequest(requestingApp, lastUpdate);
        }

        public void UpdateLog(string initialLogMessage)
        {
            _CommonMoxieDataItems.UpdateLog(initialLogMessage);
        }

        public void UpdatePreviewRequest(IApplicationIdentifier requestingApp)
        {
            // Adds a new entry or refreshes an existing one, so repeated calls from one
            // application keep a single entry.
            _Applications[requestingApp] = DateTime.UtcNow;

            if (_scriptLogManager != null)
                _scriptLogManager.RequestExecutionLogs(true);

            // Only the first request, or one arriving after the timer stopped, starts the timer
            // and publishes a snapshot at once. Later calls only refresh the timestamp.
            if (_logPreviewTimer == null || !_logPreviewTimer.IsEnabled)
            {
                StartPreviewTimer();
                UpdateLogDataItemValue();
            }
        }

        /// <summary>
        /// Returns XML such as
        /// &lt;stats&gt;&lt;log&gt;&lt;/log&gt;&lt;pop&gt;&lt;/pop&gt;&lt;mc&gt;&lt;/mc&gt;&lt;scriptlog&gt;…&lt;/scriptlog&gt;&lt;/stats&gt;
        /// as a string. It does not write anything itself.
        /// </summary>
        private string PrepareAndUpdateLogData()
        {
            XElement stats = new XElement("stats");

            XElement logElement = new XElement("log", "");
            stats.Add(logElement);

            #region Populate the lists
            string rrsPopulated = string.Empty;
            XElement rrsElement = new XElement("pop", rrsPopulated);
            stats.Add(rrsElement);

            string ccAttached = string.Empty;
            string ccPresented = string.Empty;
            string moreColorsRemaining = string.Empty;

            XElement moreColorsElement = new XElement("mc", moreColorsRemaining);
            stats.Add(moreColorsElement);
            #endregion

            #region Executed Scripts elapsed time

            // The scriptlog element appears only when a log manager was supplied.
            if (_scriptLogManager != null)
            {
                string scriptLogMessage = _scriptLogManager.GetExecutionLogs();
                XElement scriptLog = new XElement("scriptlog", scriptLogMessage);
                stats.Add(scriptLog);
            }

            #endregion

           
             return stats.ToString();
        }
        
        private void RemovePreviewRequest(IApplicationIdentifier requestingApp, DateTime time)
        {
            // Remove returns false for an application that is not registered, which leaves
            // everything unchanged.
            if (_Applications.Remove(requestingApp))
            {
                // Shutdown happens only when the last outstanding request is gone.
                if (_Applications.Count == 0)
                {
                    if (_scriptLogManager != null)
                        _scriptLogManager.RequestExecutionLogs(false);

                    StopPreviewTimer();

                    //Clear out the final PDM var
                    _CommonMoxieDataItems.UpdateLog(string.Empty);
                }
            }
        }

        private void UpdateLogDataItemValue()
        {
            if (_CommonMoxieDataItems == null)
                return;

            _CommonMoxieDataItems.UpdateLog(PrepareAndUpdateLogData());
        }

        private void _Timer_Tick(object sender, EventArgs e)
        {
            // Iterates over a copy, because RemovePreviewRequest changes the dictionary and
            // changing it during direct enumeration would throw.
            var apps = _Applications.ToArray();
            foreach (var req in apps)
            {
                if (req.Value + Timeout < DateTime.UtcNow)
                    RemovePreviewRequest(req.Key);
            }

            // Removing the last request sets the timer to null. That prevents a fresh snapshot
            // from overwriting the log that was just cleared.
            if (_logPreviewTimer != null)
                _CommonMoxieDataItems.UpdateLog(PrepareAndUpdateLogData());
        }
    }
}
