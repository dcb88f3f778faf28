/*
 * Hosts a monitor window that connects to the log server through a named-pipe client and turns
 * each message it receives into changes on screen. Status text goes to a capped list box.
 * Configuration text is parsed and shown in a dialog only when the user asked for it.
 * Counter-snapshot XML is deserialized, and each counter is matched by name to the label that
 * shows it. Average logs per container and records per second are derived from last values cached
 * in fields, and they are recomputed whenever either input arrives. A one-second timer shows
 * uptime measured from _RunningTime, which is reset on connect or taken from a time message the
 * server sends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.Windows.Forms;
using System.Xml.Linq;
using Daltemex.Moxie;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.LogServer;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using Daltemex.Moxie.NamedPipes;
using Daltemex.Moxie.Serialization;
using Daltemex.Moxie.PerformanceCounters.Snapshotting;
using Daltemex.Moxie.PerformanceCounters.Snapshotting.Serialization;

namespace Daltemex.Moxie.LogServerMonitor
{
    public partial class LogServerMonitorForm : Form
    {
        #region Const

        private const string ServiceFriendlyName = "Daltemex Moxie Log Server";
        /// <summary>
        /// Used both to format tooltips and to parse the server's running-time text with
        /// TryParseExact, so the server must send exactly this layout or the value is ignored.
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        private const string TimeFormat = "HH:mm:ss";
        /// <summary>
        /// Renders a tick count as days, a dot, then hh:mm:ss, with days unpadded; for example,
        /// 36,000,000,000 ticks (3600 seconds) shows as "0.01:00:00".
        /// </summary>
        private const string TimeSpanFormat = @"d\.hh\:mm\:ss";

        #endregion

        #region Members

        /// <summary>
        /// Reference point for the uptime display; starts at form creation, is reset to now on
        /// connect, and is overwritten by a running-time message from the server.
        /// </summary>
        private DateTime _RunningTime = DateTime.Now;
        /// <summary>
        /// Toggled by the Scroll button; while true, each new status entry is selected so the list
        /// box scrolls to it.
        /// </summary>
        private bool _ScrollStatus = true;

        // Config
        private ILogServerConfiguration _CurrentConfig;

        // Named Pipe
        private NamedPipesClient _ClientPipe;        

        private bool _NeedLatestConfig;
        /// <summary>
        /// Set by the View Configuration button; a configuration reply opens the dialog only while
        /// this is true, and the flag is then cleared, so other configuration replies just update
        /// _CurrentConfig.
        /// </summary>
        private bool _RequestConfig;
        
        /// <summary>
        /// Latest Stage 1 record count and processing time; they arrive as separate counters, so
        /// each is cached here and the rate is recomputed with the other's last known value.
        /// </summary>
        long _LastStage1RecordsToProcess;
        long _LastStage1ProcessingTimeTicks;
        
        /// <summary>
        /// Same pairing as above for the retry pass, feeding CalculateRecordsPerSecondRetry.
        /// </summary>
        long _LastStage1RecordsToProcessRetry;
        long _LastStage1ProcessingTimeRetryTicks;
        
        /// <summary>
        /// Latest container and log totals, cached so the average can be recomputed when either
        /// counter arrives.
        /// </summary>
        long _LastContainersUnpacked;
        long _LastLogsUnpacked;
        private int _Secs;
        #endregion

        #region Const and Enum

        /// <summary>
        /// Caps the status list: once it holds more than 5100 entries, the 100 oldest are removed
        /// before the next add, e.g. 5101 entries drop to 5001, then become 5002.
        /// </summary>
        private enum UIConstants
        {
            MaxListSize = 5100,
            RemoveSize = 100
        }

        #endregion

        public LogServerMonitorForm()
        {
            // Controls must exist before the pipe starts, because the pipe's event handlers write
            // to labels and the list box.
            InitializeComponent();
            SetupNamedPipesConnection();
        }

        private void SetupNamedPipesConnection()
        {
            try
            {
                _ClientPipe = new NamedPipesClient();
                if (_ClientPipe != null)
                {
                    // Handlers are attached before Start so that events the client raises once
                    // running reach the form.
                    _ClientPipe.ConnectionChanged += PipeConnectionChanged;
                    _ClientPipe.ServerMessageReceived += ServerMessageReceived;
                    _ClientPipe.Start();
                }
            }
            catch (Exception ex)
            {
                // A failure creating or starting the client is only reported; the form still
                // opens, and the client stays without subscribers if the constructor threw.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Compares the counter name, ignoring case, against each PerfCounterName in turn, and only
        /// the first match is applied; names that match nothing are ignored. Plain counts show
        /// Value, timestamp-style counters show the time of LastSample with the full date in a
        /// tooltip, and duration counters treat Value as ticks. Any exception is swallowed, so one
        /// bad counter does not stop the caller's loop over the rest.
        /// </summary>
        private void ProcessCounter(IPerformanceCounterSnapshot counter)
        {
            try
            {
                #region  Container Stats

                if (string.Compare(counter.Name, PerfCounterName.ContainerReceived.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelContainersReceived.Text = counter.Value.ToString();
                }
                else if (string.Compare(counter.Name, PerfCounterName.ContainerProcessed.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelContainersProcessed.Text = counter.Value.ToString();
                    // Cache before recomputing so the average uses this new total together with
                    // the last logs-unpacked value.
                    _LastContainersUnpacked = counter.Value;
                    CalculateAverageLogsPerContainer();
                }
                else if (string.Compare(counter.Name, PerfCounterName.ContainerCorrupt.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelContainersCorrupt.Text = counter.Value.ToString();
                }
                else if (string.Compare(counter.Name, PerfCounterName.ContainerIOException.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelContainerIOException.Text = counter.Value.ToString();
                }

                #endregion

                #region Log Stats

                else if (string.Compare(counter.Name, PerfCounterName.LogUnpacked.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelLogUnpacked.Text = counter.Value.ToString();
                    // Paired with _LastContainersUnpacked above; either update triggers the
                    // recomputation.
                    _LastLogsUnpacked = counter.Value;
                    CalculateAverageLogsPerContainer();
                }
                else if (string.Compare(counter.Name, PerfCounterName.LogCorrupt.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelLogCorrupt.Text = counter.Value.ToString();
                }
                #endregion

                #region Stage 0 Statistics
                else if (string.Compare(counter.Name, PerfCounterName.DatabaseConnectionStatusSuccess.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Displays when the counter was last sampled rather than its value; an unset
                    // DateTime gives empty text and an empty tooltip.
                    labelDatabaseConnectionStatusSuccess.Text = GetTimeString(counter.LastSample);
                    toolTip1.SetToolTip(labelDatabaseConnectionStatusSuccess, GetDateTimeString(counter.LastSample));
                }
                else if (string.Compare(counter.Name, PerfCounterName.DatabaseConnectionStatusFailure.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelDatabaseConnectionStatusFailure.Text = GetTimeString(counter.LastSample);
                    toolTip1.SetToolTip(labelDatabaseConnectionStatusFailure, GetDateTimeString(counter.LastSample));
                }
                #endregion

                #region Stage 1 Statistics

                else if (string.Compare(counter.Name, PerfCounterName.DatabaseConnectionStage1Success.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelDatabaseConnectionStage1Success.Text = GetTimeString(counter.LastSample);
                    toolTip1.SetToolTip(labelDatabaseConnectionStage1Success, GetDateTimeString(counter.LastSample));
                }
                else if (string.Compare(counter.Name, PerfCounterName.DatabaseConnectionStage1Failure.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelDatabaseConnectionStage1Failure.Text = GetTimeString(counter.LastSample);
                    toolTip1.SetToolTip(labelDatabaseConnectionStage1Failure, GetDateTimeString(counter.LastSample));
                }
                else if (string.Compare(counter.Name, PerfCounterName.DatabaseProcessingCycles.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelDatabaseProcessingCycles.Text = GetTimeString(counter.LastSample);
                    toolTip1.SetToolTip(labelDatabaseProcessingCycles, GetDateTimeString(counter.LastSample));
                }
                else if (string.Compare(counter.Name, PerfCounterName.DatabaseRecordsToProcess.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelDatabaseRecordsToProcess.Text = counter.Value.ToString();
                    // Cached for the rate calculation, which stays 0 until a nonzero processing
                    // time has also arrived.
                    _LastStage1RecordsToProcess = counter.Value;
                    CalculateRecordsPerSecond();
                }
                else if (string.Compare(counter.Name, PerfCounterName.DatabaseLogsSuccessful.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelDatabaseLogsSuccessful.Text = counter.Value.ToString();
                }
                else if (string.Compare(counter.Name, PerfCounterName.DatabaseLogsFailed.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelDatabaseLogsFailed.Text = counter.Value.ToString();
                }
                else if (string.Compare(counter.Name, PerfCounterName.DatabaseProcessingTime.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Value is taken as ticks (100 ns each); the tooltip keeps the exact tick
                    // count, which the d.hh:mm:ss text rounds away.
                    labelDatabaseProcessingTime.Text = TimeSpan.FromTicks(counter.Value).ToString(TimeSpanFormat);
                    toolTip1.SetToolTip(labelDatabaseProcessingTime, counter.Value.ToString(CultureInfo.InvariantCulture) + " Ticks");
                    // Cached for the rate; arriving after the record count causes the rate to be
                    // recomputed with the stored count.
                    _LastStage1ProcessingTimeTicks = counter.Value;
                    CalculateRecordsPerSecond();
                }
                #endregion

                #region Stage 1 Retry Statistics

                else if (string.Compare(counter.Name, PerfCounterName.DatabaseProcessingCyclesRetry.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelDatabaseProcessingCyclesRetry.Text = GetTimeString(counter.LastSample);
                    toolTip1.SetToolTip(labelDatabaseProcessingCyclesRetry, GetDateTimeString(counter.LastSample));
                }
                else if (string.Compare(counter.Name, PerfCounterName.DatabaseRecordsToProcessRetry.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelDatabaseRecordsToProcessRetry.Text = counter.Value.ToString();
                    _LastStage1RecordsToProcessRetry = counter.Value;
                    CalculateRecordsPerSecondRetry();
                }
                else if (string.Compare(counter.Name, PerfCounterName.DatabaseLogsSuccessfulRetry.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelDatabaseLogsSuccessfulRetry.Text = counter.Value.ToString();
                }
                else if (string.Compare(counter.Name, PerfCounterName.DatabaseLogsFailedRetry.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelDatabaseLogsFailedRetry.Text = counter.Value.ToString();
                }
                else if (string.Compare(counter.Name, PerfCounterName.DatabaseProcessingTimeRetry.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Retry counterpart of the Stage 1 processing time, feeding the retry rate.
                    labelDatabaseProcessingTimeRetry.Text = TimeSpan.FromTicks(counter.Value).ToString(TimeSpanFormat);
                    toolTip1.SetToolTip(labelDatabaseProcessingTimeRetry, counter.Value.ToString(CultureInfo.InvariantCulture) + " Ticks");
                    _LastStage1ProcessingTimeRetryTicks = counter.Value;
                    CalculateRecordsPerSecondRetry();
                }
                #endregion

                #region Deadlocks
                else if (string.Compare(counter.Name, PerfCounterName.DatabaseStatusTransactionDeadlock.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelDeadlocks.Text = counter.Value.ToString();
                }
                else if (string.Compare(counter.Name, PerfCounterName.DatabaseStatusTransactionDeadlockRetry.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelDeadlockRetries.Text = counter.Value.ToString();
                }
                else if (string.Compare(counter.Name, PerfCounterName.DatabaseStatusTransactionDeadlockCancel.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelDeadlockFailures.Text = counter.Value.ToString();
                }
                #endregion

                #region Status Files

                else if (string.Compare(counter.Name, PerfCounterName.StatusFileAlreadyExists.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelStatusFileAlreadyExist.Text = counter.Value.ToString();
                }
                else if (string.Compare(counter.Name, PerfCounterName.StatusFilesSucceeded.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelStatusFilesSucceeded.Text = counter.Value.ToString();
                }
                else if (string.Compare(counter.Name, PerfCounterName.StatusFilesFailed.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelStatusFilesFailed.Text = counter.Value.ToString();
                }
                else if (string.Compare(counter.Name, PerfCounterName.StatusFileWriteTime.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Tick-based duration: the label shows the formatted span, and the tooltip
                    // shows the raw tick count.
                    labelStatusFileWriteTime.Text = TimeSpan.FromTicks(counter.Value).ToString(TimeSpanFormat);
                    toolTip1.SetToolTip(labelStatusFileWriteTime, counter.Value.ToString() + " Ticks");
                }
                else if (string.Compare(counter.Name, PerfCounterName.StatusRecordDeleteTime.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelStatusRecordDeleteTime.Text = TimeSpan.FromTicks(counter.Value).ToString(TimeSpanFormat);
                    toolTip1.SetToolTip(labelStatusRecordDeleteTime, counter.Value.ToString() + " Ticks");
                }
                #endregion

                #region Log Processing

                else if (string.Compare(counter.Name, PerfCounterName.LogProcessingGetStatusRecordsTime.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelLogProcessingGetStatusRecordsTime.Text = TimeSpan.FromTicks(counter.Value).ToString(TimeSpanFormat);
                    toolTip1.SetToolTip(labelLogProcessingGetStatusRecordsTime, counter.Value.ToString() + " Ticks");
                }
                else if (string.Compare(counter.Name, PerfCounterName.LogProcessingFileReadTime.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelLogProcessingFileReadTime.Text = TimeSpan.FromTicks(counter.Value).ToString(TimeSpanFormat);
                    toolTip1.SetToolTip(labelLogProcessingFileReadTime, counter.Value.ToString() + " Ticks");
                }
                else if (string.Compare(counter.Name, PerfCounterName.LogProcessingFileReadContentsTime.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelLogProcessingFileReadContentsTime.Text = TimeSpan.FromTicks(counter.Value).ToString(TimeSpanFormat);
                    toolTip1.SetToolTip(labelLogProcessingFileReadContentsTime, counter.Value.ToString() + " Ticks");
                }
                else if (string.Compare(counter.Name, PerfCounterName.LogProcessingFileParseXmlTime.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelLogProcessingFileParseXmlTime.Text = TimeSpan.FromTicks(counter.Value).ToString(TimeSpanFormat);
                    toolTip1.SetToolTip(labelLogProcessingFileParseXmlTime, counter.Value.ToString() + " Ticks");
                }
                else if (string.Compare(counter.Name, PerfCounterName.LogProcessingFileDeserializeTime.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelLogProcessingFileDeserializeTime.Text = TimeSpan.FromTicks(counter.Value).ToString(TimeSpanFormat);
                    toolTip1.SetToolTip(labelLogProcessingFileDeserializeTime, counter.Value.ToString() + " Ticks");
                }
                else if (string.Compare(counter.Name, PerfCounterName.LogProcessingHashesComputed.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelLogProcessingHashesComputed.Text = counter.Value.ToString();
                }
                else if (string.Compare(counter.Name, PerfCounterName.LogProcessingHashTime.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelLogProcessingHashTime.Text = TimeSpan.FromTicks(counter.Value).ToString(TimeSpanFormat);
                    toolTip1.SetToolTip(labelLogProcessingHashTime, counter.Value.ToString(CultureInfo.InvariantCulture) + " Ticks");
                }
                else if (string.Compare(counter.Name, PerfCounterName.LogProcessingWriteLogsTime.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelLogProcessingWriteLogsTime.Text = TimeSpan.FromTicks(counter.Value).ToString(TimeSpanFormat);
                    toolTip1.SetToolTip(labelLogProcessingWriteLogsTime, counter.Value.ToString(CultureInfo.InvariantCulture) + " Ticks");
                }
                else if (string.Compare(counter.Name, PerfCounterName.LogProcessingCleanupTime.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    labelLogProcessingCleanupTime.Text = TimeSpan.FromTicks(counter.Value).ToString(TimeSpanFormat);
                    toolTip1.SetToolTip(labelLogProcessingCleanupTime, counter.Value.ToString(CultureInfo.InvariantCulture) + " Ticks");
                }
                #endregion
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Integer division truncates, e.g. 25 logs over 4 containers shows 6; if either total is
        /// zero or negative, 0 is shown.
        /// </summary>
        private void CalculateAverageLogsPerContainer()
        {
            long avg = 0;
            
            if (_LastContainersUnpacked > 0 && _LastLogsUnpacked > 0)
            {
                avg = _LastLogsUnpacked / _LastContainersUnpacked;
            }

            labelAverageLogsPerContainer.Text = avg.ToString();
        }

        private string GetDateTimeString(DateTime dateTime)
        {
            // A default DateTime (year 1) is read as never sampled and yields an empty string
            // instead of a bogus date.
            if (dateTime == new DateTime())
            {
                return string.Empty;
            }

            return dateTime.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        private string GetTimeString(DateTime dateTime)
        {
            // Same default-value check as GetDateTimeString, giving only the time of day for the
            // label text.
            if (dateTime == new DateTime())
            {
                return string.Empty;
            }

            return dateTime.ToString(TimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Divides records by elapsed milliseconds and scales by 1000, e.g. 5000 records over
        /// 25,000,000 ticks (2500 ms) gives 2 per ms, shown as 2000; if either cached value is zero
        /// it shows 0, which also avoids dividing by zero.
        /// </summary>
        private void CalculateRecordsPerSecond()
        {
            long recordsPerSecond = 0;

            if (_LastStage1RecordsToProcess != 0 && _LastStage1ProcessingTimeTicks != 0)
            {
                var time = TimeSpan.FromTicks(_LastStage1ProcessingTimeTicks);

                decimal rps = Convert.ToDecimal(_LastStage1RecordsToProcess)/Convert.ToDecimal(time.TotalMilliseconds);
                // Convert.ToInt64 on a decimal rounds to the nearest whole number, with ties going
                // to the even value, rather than truncating.
                recordsPerSecond = Convert.ToInt64(rps*1000);
            }

            labelRecordsPerSecond.Text = recordsPerSecond.ToString();
        }

        /// <summary>
        /// Same calculation as CalculateRecordsPerSecond, applied to the retry pass's cached count
        /// and time.
        /// </summary>
        private void CalculateRecordsPerSecondRetry()
        {
            long recordsPerSecond = 0;

            if (_LastStage1RecordsToProcessRetry != 0 && _LastStage1ProcessingTimeRetryTicks != 0)
            {
                var time = TimeSpan.FromTicks(_LastStage1ProcessingTimeRetryTicks);

                decimal rps = Convert.ToDecimal(_LastStage1RecordsToProcessRetry) / Convert.ToDecimal(time.TotalMilliseconds);
                recordsPerSecond = Convert.ToInt64(rps * 1000);
            }

            labelRecordsPerSecondRetry.Text = recordsPerSecond.ToString();
        }

        #region IPC
        #region General Stats

        /// <summary>
        /// Returns the parsed configuration, or null for empty text, a parse exception or a null
        /// result; because the caller assigns the result straight to _CurrentConfig, an unparseable
        /// reply clears the previously held configuration.
        /// </summary>
        private ILogServerConfiguration ProcessConfigurationRequest(string configStr)
        {
            // Check for a config as it is possible we got the start message first
            if (!string.IsNullOrEmpty(configStr))
            {
                try
                {
                    ILogServerConfiguration newConfig = ConfigurationHelpers.ExtractConfiguration(configStr);

                    if (newConfig != null)
                    {
                        return newConfig;
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        //reads in the units generalstats
        private void ProcessGeneralStats(Dictionary<int, string> stats)
        {
            // An entry with key 4 is parsed as the server's running start time and restarts the
            // uptime timer, and an unparseable value is dropped; every other entry is wrapped as
            // an IPCMessageData and routed through ProcessIPCMessage as if it had arrived on the
            // pipe.
            foreach (var item in stats)
            {
                var key = item.Key;
                if (key == 4)
                {
                    // Time Stuff
                    DateTime time;
                    if (DateTime.TryParseExact(item.Value, DateTimeFormat, null, DateTimeStyles.None, out time))
                    {
                        _RunningTime = time;
                        timerRunningTime.Enabled = true;
                    }
                }
                else
                {
                    var message = new IPCMessageData();
                    message.Key = item.Key;
                    message.Value = item.Value;

                    ProcessIPCMessage(message);
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Connected: logs the change, resets uptime to now, asks the server for counter stats and
        /// enables View Configuration. Any other state stops the uptime timer, replaces the uptime
        /// text and disables the button.
        /// </summary>
        private void PipeConnectionChanged(Object sender, EventArgs<ServerConnectionState> e)
        {
            // check e.Data for the current state information
            if (e.Data == ServerConnectionState.Connected)
            {
                UpdateUIStatusListBox(string.Format(CultureInfo.InvariantCulture, "{0}   {1}", DateTime.Now, "Connection: Connected"));
                statusConnected.Text = "Connected";
                if (_ClientPipe != null)
                {
                    _RunningTime = DateTime.Now;
                    // The reply comes back as a RequestCountersStatsText message and is
                    // deserialized in ProcessIPCMessage.
                    _ClientPipe.RequestInformationFromServer((int) LogServerNamedPipeMessage.RequestCountersStatsText, string.Empty);
                }
                buttonViewConfig.Enabled = true;

            }
            else
            {
                UpdateUIStatusListBox(string.Format(CultureInfo.InvariantCulture, "{0}   {1}", DateTime.Now, "Connection: Disconnected"));
                statusConnected.Text = "Disconnected";
                timerRunningTime.Enabled = false;
                statusUpTime.Text = "Running: No connection";
                buttonViewConfig.Enabled = false;
            }
        }

        private void ServerMessageReceived(Object sender, EventArgs<IPCMessageData> e)
        {
            // Any message restarts the uptime timer, which a disconnect had stopped.
            timerRunningTime.Enabled = true;

            // A running-time message whose text fails the exact parse is dropped here rather than
            // passed on to ProcessIPCMessage.
            if (e.Data.Key == (int)LogServerNamedPipeMessage.GetLogServerRunnningTime)
            {
                // Time Stuff
                DateTime time;
                if (DateTime.TryParseExact(e.Data.Value, DateTimeFormat, null, DateTimeStyles.None, out time))
                {
                    _RunningTime = time;
                    return;
                }
            }
            else
            {
                ProcessIPCMessage(e.Data);
            }
        }

        // process the IPC messages received from the service
        private void ProcessIPCMessage(IPCMessageData message)
        {
            // Keys that match none of the cases below are silently ignored.
            switch ((LogServerNamedPipeMessage) message.Key)
            {
                case LogServerNamedPipeMessage.Status:
                    {
                        UpdateUIStatusListBox(message.Value);
                        break;
                    }
                case LogServerNamedPipeMessage.ConfigurationText:
                    {
                        // Configuration
                        _CurrentConfig = ProcessConfigurationRequest(message.Value);

                        // Check to see if this was a request
                        if (_CurrentConfig != null && _RequestConfig)
                        {
                            _RequestConfig = false;
                            var config = new ConfigurationDlg(_CurrentConfig);
                            // ShowDialog is modal, so this handler does not return until the user
                            // closes the dialog.
                            config.ShowDialog();
                        }

                        break;
                    }

                case LogServerNamedPipeMessage.RequestCountersStatsText:
                    {
                        var raw = message.Value;

                        // Gives the service serializers for each snapshot shape, so that the
                        // PerformanceSnapshot root and its nested categories and counters can be
                        // read.
                        var serializers = new ISerializer[]
                            {
                                new PerformanceCounterSnapshotXmlSerializer(),
                                new PerformanceCounterSnapshotCollectionXmlSerializer(),
                                new PerformanceCounterCategorySnapshotXmlSerializer(),
                                new PerformanceCounterCategorySnapshotCollectionXmlSerializer(),
                                new PerformanceSnapshotXmlSerializer(),
                            };

                        var serializerService = new SerializerService(serializers);

                        try
                        {
                            // The parsed element is discarded; the call only makes malformed XML
                            // throw into the catch below, so that no labels are touched.
                            XElement.Parse(raw);

                            // We do not care which serializer handles this Element
                            string[] errors = null;
                            PerformanceSnapshot performanceSnapshot = null;

                            // On failure the errors are discarded and the display keeps its
                            // previous values; on success every counter of every category is
                            // applied in order.
                            if (serializerService.TryDeserializeFromXmlString(raw, out performanceSnapshot, out errors))
                            {
                                foreach (var category in performanceSnapshot.Categories)
                                {
                                    foreach (var counter in category.Counters)
                                    {
                                        ProcessCounter(counter);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Adds a blank separator entry, then one entry per carriage-return-delimited line with
        /// line feeds turned into spaces, so CRLF text becomes one entry per line; entries are
        /// added directly, not through UpdateUIStatusListBox and its size cap.
        /// </summary>
        private void _LoggingBroker_StatusChanged(object sender, EventArgs<IPCMessageData> e)
        {
            statusListBox.Items.Add(string.Empty);

            var lines = e.Data.Value.Split('\r');
            foreach (var line in lines)
            {
                statusListBox.Items.Add(line.Replace('\n', ' '));
                statusListBox.SelectedItem = line;
            }
        }

        private void UpdateUIStatusListBox(string message)
        {
            // Trimming happens before the add, so the count check sees the size without the new
            // message.
            if (statusListBox.Items.Count > (int)UIConstants.MaxListSize)
            {
                // Suspends redraw during the 100 removals; EndUpdate sits in finally so painting
                // resumes even if a removal throws.
                statusListBox.BeginUpdate();
                try
                {
                    for (int i = 0; i < (int)UIConstants.RemoveSize; i++)
                        statusListBox.Items.RemoveAt(0);
                }
                finally
                {
                    statusListBox.EndUpdate();
                }
            }
            statusListBox.Items.Add(message);
            if (_ScrollStatus)
            {
                // Selecting the new entry is what scrolls the list to the bottom; with scrolling
                // off, the entry is added but the view stays where it was.
                statusListBox.SelectedItem = message;
            }
        }

        #endregion

        #endregion

        #region Data Entry
        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!((e.KeyChar > 47 && e.KeyChar < 59) || e.KeyChar == 8))
            {
                e.Handled = true;
            }
        }

        private void edUploadFreq_TextChanged(object sender, EventArgs e)
        {
            SetUploadContainerFrequency();
        }

        private void edAckNakFreq_TextChanged(object sender, EventArgs e)
        {
            SetAckNakRequestFrequency();
        }

        private void SetUploadContainerFrequency()
        {
        }

        private void SetAckNakRequestFrequency()
        {
        }

        #endregion



        private void ClearLogClick(object sender, EventArgs e)
        {
            // Redraw is suspended around Clear, and EndUpdate is placed in finally so the list
            // never stays frozen.
            statusListBox.BeginUpdate();
            try
            {
                statusListBox.Items.Clear();
            }
            finally
            {
                statusListBox.EndUpdate();
            }
        }

        /// <summary>
        /// Splits on both '|' and ',' with empty pieces dropped, then reads alternating key and
        /// value, e.g. "1|a,2|b" gives {1:"a", 2:"b"}. A repeated key keeps its first value. A
        /// non-integer key or an odd piece count throws inside the loop; the exception is caught
        /// and the pairs read so far are returned, e.g. "1|a,x|b" gives {1:"a"}.
        /// </summary>
        private static Dictionary<int, string> GetDictionaryFromString(string dictionaryAsString)
        {
            var dictionary = new Dictionary<int, string>();
            if (!string.IsNullOrEmpty(dictionaryAsString))
            {
                try
                {
                    string[] items = dictionaryAsString.Split(new[] { '|', ',' }, StringSplitOptions.RemoveEmptyEntries);

                    for (var i = 0; i < items.Length; i += 2 )
                    {
                        string value = items[i + 1];
                        string key = items[i];
                        int keyValue = int.Parse(key);

                        if (!dictionary.ContainsKey(keyValue))
                        {
                            dictionary.Add(keyValue, value);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return dictionary;
        }

        private void timerRunningTime_Tick(object sender, EventArgs e)
        {
            // Elapsed time since _RunningTime, recomputed on each tick rather than accumulated, so
            // a reset of _RunningTime takes effect on the next tick.
            var ts = DateTime.Now - _RunningTime;
            if (ts.Days > 0)
            {
                // Hours are unpadded while minutes and seconds are padded to two digits, e.g. 1
                // day 3 h 5 min 9 s shows "Running: 1 Day(s) 3:05:09".
                statusUpTime.Text = string.Format("Running: {0} Day(s) {1}:{2}:{3}", ts.Days, ts.Hours,
                                                  ts.Minutes.ToString().PadLeft(2, '0'), ts.Seconds.ToString().PadLeft(2, '0'));
            }
            else
            {
                statusUpTime.Text = string.Format("Running: {0}:{1}:{2}", ts.Hours, ts.Minutes.ToString().PadLeft(2, '0'),
                                                  ts.Seconds.ToString().PadLeft(2, '0'));
            }

            // Issues one configuration request per setting of the flag, clearing it right after;
            // since _RequestConfig is not set, the reply only updates _CurrentConfig and opens no
            // dialog.
            if (_NeedLatestConfig)
            {
                _ClientPipe.RequestInformationFromServer((int) LogServerNamedPipeMessage.ConfigurationText, string.Empty);

                _NeedLatestConfig = false;
            }
        }

        private void buttonViewConfig_Click(object sender, EventArgs e)
        {
            // The flag must be set before the request, so that the ConfigurationText reply handled
            // in ProcessIPCMessage opens the dialog.
            _RequestConfig = true;
            _ClientPipe.RequestInformationFromServer((int) LogServerNamedPipeMessage.ConfigurationText, string.Empty);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // The button text names the action the next click will take, so it reads "Scroll Off"
            // while scrolling is on.
            _ScrollStatus = !_ScrollStatus;
            (sender as Button).Text = _ScrollStatus ? "Scroll Off" : "Scroll On";
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // Joins every entry with CRLF in list order; nothing is placed on the clipboard when
            // the list is empty.
            string logs = "";
            foreach (var item in statusListBox.Items)
            {
                logs += item + "\r\n";
            }
            if (!string.IsNullOrEmpty(logs))
                Clipboard.SetText(logs);
        }
    }
}
