using System;

namespace Daltemex.Sync.Manager.Shared
{
    /// <summary>
    /// A line of a Sync Service's log, as it writes its last action into its "RemoteStatus" item: the task's id, its
    /// running status, the time and the message, separated by tabs. The time and the message are the action as the task
    /// shows it (RawMessageRecord).
    /// </summary>
    public class SyncTaskLogRecord
    {
        public Guid SyncItemTaskId { get; private set; }

        /// <summary>The task's running status; null when the record gives none.</summary>
        public SyncTaskRunningStatusValue? RunningStatus { get; private set; }

        /// <summary>The time and the message, separated by a tab.</summary>
        public string RawMessageRecord { get; private set; }

        /// <summary>Reads a log line; false when it is none.</summary>
        public static bool TryCreate(string line, out SyncTaskLogRecord record)
        {
            record = null;
            var fields = line == null ? new string[0] : line.TrimEnd('\r', '\n').Split(new[] { '\t' }, 4);
            Guid id;
            if (fields.Length < 4 || !Guid.TryParse(fields[0], out id))
            {
                return false;
            }
            record = new SyncTaskLogRecord
            {
                SyncItemTaskId = id,
                RunningStatus = SyncTaskStatus.GetTaskRunningStatusEnumValue(fields[1]),
                RawMessageRecord = fields[2] + "\t" + fields[3]
            };
            return true;
        }
    }
}
