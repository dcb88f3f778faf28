/*
 * Data access contract for the status database. It covers client logging agent computers, content
 * log statuses, container statuses and requested content log statuses. Most writes and
 * per-computer reads are keyed by forest, domain and computer name. Each status kind has Delete
 * and Reset operations for sent rows that return a row count, which the reconciler logs.
 * CanConnect, StartService and StopService govern the service itself.
 */
using System;
using Daltemex.Moxie.LogServer.Status.Database.Monitoring;

namespace Daltemex.Moxie.LogServer.Status.Database
{
    public interface ILogServerStatusRepository
    {
        bool CanConnect();

        void StartService();

        void StopService();

        IClientLoggingAgentComputerRecord[] GetComputers();

        void AddContentLogStatus(Guid logId, Guid? containerId, string logFilePath, ContentLogStatus status, string forest, string domain, string computerName);

        void AddContentLogStatuses(ContentLogStatusType[] contentLogRecords, string forest, string domain, string computerName);

        bool ContentLogStatusExists(Guid logId);

        void UpdateContentLogStatus(Guid logId, ContentLogStatus status);

        void UpdateContentLogStatuses(Guid[] logIds, ContentLogStatus status);

        void DeleteContentLogStatus(Guid logId);

        void DeleteContentLogStatuses(Guid[] logIds);

        IContentLogStatusRecord[] GetContentLogStatusesForComputer(string forest, string domain, string computerName, int maximumCount);

        IContentLogStatusRecord[] GetContentLogStatuses(int count, ContentLogStatus status);

        /// <summary>
        /// Paged read: the reconciler passes 0 first, then one past the last Id it received, and
        /// stops on a null or empty array.
        /// </summary>
        IContentLogStatusRecord[] GetContentLogStatuses(int count, ContentLogStatus status, long minimumId);

        bool ResetContentLogStatusSentToClient(Guid logId);

        /// <summary>
        /// Counterparts of the Reset methods; the reconciler calls only the Reset forms.
        /// </summary>
        int DeleteSentContentLogStatusWrittenToPermanentStorage();

        int ResetSentContentLogStatusWrittenToPermanentStorage();

        int DeleteSentContentLogStatusLogFileCorrupt();

        int ResetSentContentLogStatusLogFileCorrupt();

        void AddCorruptContainerStatus(Guid containerId, string containerFilePath, string forest, string domain, string computerName);

        void DeleteContainerStatus(Guid containerId);

        void DeleteContainerStatuses(Guid[] containerIds);

        IContainerStatusRecord[] GetContainerStatusesForComputer(string forest, string domain, string computerName, int maximumCount);

        int DeleteSentContainerStatus();

        int ResetSentContainerStatus();

        void AddRequestedContentLogStatus(Guid logId, Guid? containerId, ContentLogStatus status, string forest, string domain, string computerName);

        void DeleteRequestedContentLogStatus(Guid logId);

        void DeleteRequestedContentLogStatuses(Guid[] logIds);

        IRequestedContentLogStatusRecord[] GetRequestedContentLogStatusesForComputer(string forest, string domain, string computerName, int maximumCount);

        int DeleteSentRequestedContentLogStatus();

        int ResetSentRequestedContentLogStatus();

        ContentLogStatus GetContentLogStatusFromArchive(Guid logId);

        void PurgeContentLogStatusArchive(int olderThanDays);

        /// <summary>
        /// The reconciler logs a notice only when this returns true.
        /// </summary>
        bool RemoveAnyContainerComputerIds();
    }
}
