/*
 * Read-only shape of a stored container status: its container Guid, file path, ContentLogStatus
 * and UTC added and updated times, each nullable where typed so.
 */
using System;

namespace Daltemex.Moxie.LogServer.Status.Database
{
    public interface IContainerStatusRecord
    {
        long? Id { get; }

        long? ClientLoggingAgentComputerId { get; }

        Guid? ContainerId { get; }

        string ContainerFilePath { get; }

        ContentLogStatus? Status { get; }

        DateTime? AddedDateTimeUtc { get; }

        DateTime? UpdatedDateTimeUtc { get; }
    }
}
