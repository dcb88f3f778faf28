/*
 * Holds run statistics for one script task: the start, end, success and failure times, the last
 * error message, a status, and run counters. CompareTo orders instances by their last start time.
 * Reset clears the timing fields and the message for a new round of runs. The fields backing the
 * counters are declared at the end of the class.
 */
using Daltemex.Script.RunRequests;

namespace Daltemex.ScriptClientExtension
{
    using System;
    using Daltemex.Script.Decorators;

    public class ScriptTaskStats : IComparable
    {
        private DateTime? _lastRunStart;
        private DateTime? _lastRunSucceed;
        private DateTime? _lastRunFail;
        private string _lastRunFailErrorMessage;
        private DateTime? _lastRunEnd;
        private ScriptEventStatus _status;

        /// <summary>
        /// Settable only from the constructor or from inside this assembly.
        /// </summary>
        public string Id { get; internal set; }

        public DateTime? LastRunStart
        {
            get
            {
                return _lastRunStart;
            }
            set
            {
                if (_lastRunStart != value)
                {
                    _lastRunStart = value;
                }
            }
        }

        public DateTime? LastRunSucceed
        {
            get
            {
                return _lastRunSucceed;
            }
            set
            {
                if (_lastRunSucceed != value)
                {
                    _lastRunSucceed = value;
                }
            }
        }

        public DateTime? LastRunFail
        {
            get
            {
                return _lastRunFail;
            }
            set
            {
                if (_lastRunFail != value)
                {
                    _lastRunFail = value;
                }
            }
        }

        public string LastRunFailErrorMessage
        {
            get
            {
                return _lastRunFailErrorMessage;
            }
            set
            {
                if (_lastRunFailErrorMessage != value)
                {
                    _lastRunFailErrorMessage = value;
                }
            }
        }

        public DateTime? LastRunEnd
        {
            get
            {
                return _lastRunEnd;
            }
            set
            {
                if (_lastRunEnd != value)
                {
                    _lastRunEnd = value;
                }
            }
        }

        public ScriptEventStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                if (_status != value)
                {
                    _status = value;
                }
            }
        }

        public ScriptRunMode TaskType { get; set; }
        public int DebugMessageSize { get; set; }
        public ScriptManualModeType TaskManualMode { get; set; }
        public int InstancesQueued
        {
            get { return _InstancesQueued; }
            private set { _InstancesQueued = value; }
        }

        public DateTime? LastQueued
        {
            get { return _LastQueued; }
            private set { _LastQueued = value; }
        }

        public int InstancesRunning
        {
            get { return _InstancesRunning; }
            private set { _InstancesRunning = value; }
        }

        public int SuccessfulRuns
        {
            get { return _SuccessfulRuns; }
            set { _SuccessfulRuns = value; }
        }

        public int FailedRuns
        {
            get { return _FailedRuns; }
            set { _FailedRuns = value; }
        }


        public ScriptTaskStats(string id)
        {
            Id = id;
        }
        #region IComparable Members

        /// <summary>
        /// This compares the other object's LastRunStart with this one's, so a more recent start
        /// sorts earlier, giving newest-first order. For example, if this task started at 10:00 and
        /// the other at 11:00, the result is positive and this one sorts after the other. Each time
        /// is round-tripped through ToString and TryParse, so fractions of a second are lost and
        /// starts within the same second compare equal. A null time gives an empty string, which
        /// fails to parse and becomes MinValue, so never-started tasks sort last. A
        /// non-ScriptTaskStats argument returns 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            var taskStatsDesc = obj as ScriptTaskStats;
            int result = 0;
            if (taskStatsDesc != null)
            {
                DateTime thisTime = DateTime.MinValue;
                DateTime.TryParse(taskStatsDesc.LastRunStart.ToString(), out thisTime);
                DateTime thatTime = DateTime.MinValue;
                DateTime.TryParse(LastRunStart.ToString(), out thatTime);
                result = DateTime.Compare(thisTime, thatTime);
            }

            return result;
        }

        #endregion
        /// <summary>
        /// Clears only the timestamps and sets the message to an empty string rather than null;
        /// Status, TaskType and the run counters keep their values.
        /// </summary>
        public void Reset()
        {
            LastRunStart = null;
            LastRunEnd = null;
            LastRunSucceed = null;
            LastRunFail = null;
            LastRunFailErrorMessage = string.Empty;
        }
        #region Execution Stats
        /// <summary>
        /// Backing fields for the execution counter properties; they start at null or zero.
        /// </summary>
        private DateTime? _LastQueued = null;
        private int _InstancesQueued;
        private int _InstancesRunning = 0;
        private int _SuccessfulRuns;
        private int _FailedRuns;
        #endregion
    }

}
