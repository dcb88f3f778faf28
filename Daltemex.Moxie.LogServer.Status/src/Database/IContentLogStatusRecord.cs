/*
 * Read-only shape of a stored content log status; the reconciler combines LogFilePath with the
 * cache root, deletes by LogId and pages by Id.
 */
using System;

namespace Daltemex.Moxie.LogServer.Status.Database
{
    public interface IContentLogStatusRecord
    {
        long? Id { get; }

        long? ClientLoggingAgentComputerId { get; }

        Guid? LogId { get; }

        Guid? ContainerId { get; }

        string LogFilePath { get; }

        ContentLogStatus? Status { get; }

        DateTime? AddedDateTimeUtc { get; }

        DateTime? UpdatedDateTimeUtc { get; }
    }
}
