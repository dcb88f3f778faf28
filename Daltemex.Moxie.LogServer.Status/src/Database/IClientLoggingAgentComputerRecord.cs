/*
 * Read-only shape of a stored computer: its Id, forest, domain, computer name and added time.
 */
using System;

namespace Daltemex.Moxie.LogServer.Status.Database
{
    public interface IClientLoggingAgentComputerRecord
    {
        long? Id { get; }

        string Forest { get; }

        string Domain { get; }

        string ComputerName { get; }

        DateTime? AddedDateTime { get; }
    }
}
