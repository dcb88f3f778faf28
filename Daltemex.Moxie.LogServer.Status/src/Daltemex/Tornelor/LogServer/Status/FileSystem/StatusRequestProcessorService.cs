using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using Daltemex.Moxie.ContentLogging.Status.Request;
using Daltemex.Moxie.LogServer.Status.Database;

namespace Daltemex.Moxie.LogServer.Status.FileSystem
{
    /// <summary>
    /// Records a content log status for each requested log, trying the archive first and searching
    /// for the uploaded container only when the archive no longer knows the log.
    /// </summary>
    public class StatusRequestProcessorService
    {
        private readonly ILogServerStatusRepository _StatusRepository;
        private readonly IContainerFinder _ContainerFinder;

        private readonly TraceSource _StatusRetrievedFromArchiveTraceSource =
            new TraceSource("Daltemex Tornelor Log Server Status Retrieved from Archive");

        public StatusRequestProcessorService(
            ILogServerStatusRepository statusRepository,
            IContainerFinder containerFinder)
        {
            if (statusRepository == null)
                throw new ArgumentNullException("statusRepository");
            if (containerFinder == null)
                throw new ArgumentNullException("containerFinder");

            _StatusRepository = statusRepository;
            _ContainerFinder = containerFinder;
        }

        public void Process(
            StatusRequestRecord[] records,
            string forest,
            string domain,
            string computerName)
        {
            Process(records, forest, domain, computerName, CancellationToken.None);
        }

        /// <summary>
        /// Cancellation is checked before validation and before each record, so records handled
        /// before a cancel keep their stored statuses.
        /// </summary>
        public void Process(
            StatusRequestRecord[] records,
            string forest,
            string domain,
            string computerName,
            CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            if (records == null)
                throw new ArgumentNullException("records");
            if (computerName == null)
                throw new ArgumentNullException("computerName");
            if (string.IsNullOrWhiteSpace(computerName))
                throw new ArgumentException("Empty or whitespace.", "computerName");

            // Per-call caches of container search outcomes, so a container shared by several logs
            // in one batch is searched for at most once.
            var containerNotUnpacked = new List<Guid>();
            var containerNotFound = new List<Guid>();
            foreach (StatusRequestRecord record in records)
            {
                token.ThrowIfCancellationRequested();
                Guid logId = record.LogId;
                Guid containerId = record.ContainerId;
                Guid? nullableContainerId = null;
                // Guid.Empty means the record names no container; it is stored as null and such a
                // log can only end as LogFileNotFound.
                if (containerId != Guid.Empty)
                {
                    nullableContainerId = containerId;
                }

                // Now check to see if the status of this record (i.e logId) is already in the archive database
                // and still has to be returned to the client
                bool found = _StatusRepository.ResetContentLogStatusSentToClient(logId);
                // When no pending status was reset for this log, the archive is consulted before
                // any container search.
                if (!found)
                {
                    ContentLogStatus logStatus = _StatusRepository.GetContentLogStatusFromArchive(logId);
                    // LogFileNotFound is what the repository returns when the archive has no status for this log, so processing falls
                    // through to the container checks.
                    if (logStatus != ContentLogStatus.LogFileNotFound)
                    {
                        _StatusRepository.AddRequestedContentLogStatus(
                            logId,
                            nullableContainerId,
                            logStatus,
                            forest,
                            domain,
                            computerName);

                        string message = string.Format(
                            CultureInfo.InvariantCulture,
                            "Retrieved status from archive. " +
                            "Log ID= {0}, Status = {1}, Forest = {2}, Domain = {3}, Computer Name = {4}.",
                            logId,
                            logStatus,
                            forest,
                            domain,
                            computerName);
                        // Logged as a warning so archive fallbacks remain visible in traces.
                        _StatusRetrievedFromArchiveTraceSource.TraceData(
                            TraceEventType.Warning,
                            0,
                            message);

                        // An archived status is final for this log; no container search is made.
                        continue;
                    }

                    // Here the log id is not known to the archive database anymore.
                    if (!nullableContainerId.HasValue)
                    {
                        _StatusRepository.AddRequestedContentLogStatus(
                            logId,
                            nullableContainerId,
                            ContentLogStatus.LogFileNotFound,
                            forest,
                            domain,
                            computerName);
                        continue;
                    }

                    // Reuses an earlier result from this batch; a container already known to be
                    // awaiting unpacking yields ContainerFileNotUnpacked.
                    if (containerNotUnpacked.Contains(containerId))
                    {
                        // This is an optimization to avoid searching for a container we already know the log file comes from.
                        // If this logID does not have a corresponding entry in the archive database, it has already been considered
                        // (i.e. was not in the archive) and tried to find a container that already exists in the (we now know)
                        // non-cached container search results.
                        _StatusRepository.AddRequestedContentLogStatus(
                            logId,
                            nullableContainerId,
                            ContentLogStatus.ContainerFileNotUnpacked,
                            forest,
                            domain,
                            computerName);
                        continue;
                    }

                    if (containerNotFound.Contains(containerId))
                    {
                        // This is an optimization to avoid searching for a container we already know CANNOT contain the log file.
                        // If this logID does not have a corresponding entry in the archive database, it has already been considered
                        // (i.e. was not in the archive) and tried to find a container that already exists in the (we now know)
                        // non-cached container search results.
                        _StatusRepository.AddRequestedContentLogStatus(
                            logId,
                            nullableContainerId,
                            ContentLogStatus.LogFileNotFound,
                            forest,
                            domain,
                            computerName);
                        continue;
                    }

                    bool findContainerFileRequested = false;
                    string[] unused;
                    // Only the requested flag is used; the second output is discarded.
                    _ContainerFinder.TryFindContainer(
                        containerId,
                        forest,
                        domain,
                        computerName,
                        out findContainerFileRequested,
                        out unused);

                    // A requested search means the container is known and awaiting unpacking, so
                    // the log is not reported missing yet.
                    if (findContainerFileRequested)
                    {
                        // The container does have an entry in the database, 
                        // it might have been found and placed in the archive meanwhile
                        _StatusRepository.AddRequestedContentLogStatus(
                            logId,
                            nullableContainerId,
                            ContentLogStatus.ContainerFileNotUnpacked,
                            forest,
                            domain,
                            computerName);
                        // Cached so later logs from the same container skip the search.
                        containerNotUnpacked.Add(containerId);
                        continue;
                    }

                    // No search was requested, so the log is reported missing and the container is
                    // cached as not found.
                    _StatusRepository.AddRequestedContentLogStatus(
                        logId,
                        nullableContainerId,
                        ContentLogStatus.LogFileNotFound,
                        forest,
                        domain,
                        computerName);
                    containerNotFound.Add(containerId);
                }
            }
        }
    }
}
