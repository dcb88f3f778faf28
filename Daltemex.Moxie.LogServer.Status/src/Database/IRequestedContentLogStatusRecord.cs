/*
 * Read-only shape of a requested content log status: log and container Guids, status and UTC
 * timestamps, all nullable.
 */
using System;

namespace Daltemex.Moxie.LogServer.Status.Database
{
    public interface IRequestedContentLogStatusRecord
    {
        long? Id { get; }

        long? ClientLoggingAgentComputerId { get; }

        Guid? LogId { get; }

        Guid? ContainerId { get; }

        ContentLogStatus? Status { get; }

        DateTime? AddedDateTimeUtc { get; }

        DateTime? UpdatedDateTimeUtc { get; }
    }
}
