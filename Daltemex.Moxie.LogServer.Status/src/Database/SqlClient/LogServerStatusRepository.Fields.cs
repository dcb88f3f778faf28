using System;
using System.Diagnostics;
using Daltemex.Moxie.ContentLogging.Configuration.SqlClient;

namespace Daltemex.Moxie.LogServer.Status.Database.SqlClient
{
    // The other half of the partial class: the fields its first half sets in its constructor and uses.
    public partial class LogServerStatusRepository
    {
        /// <summary>
        /// Attempt limit of a call that SQL Server picks as a deadlock victim.
        /// </summary>
        private readonly int _DeadlockRetries;

        private readonly Object _StartStopLock;

        private readonly Object _OperationLock;

        private readonly SqlClientConnectionStringFactory _ConnectionStringFactory;

        private readonly TraceSource _TraceSource;

        private readonly TraceSource _TraceSourceFileNotFound;

        private readonly TraceSource _TraceSourceLogFileCorrupt;

        private readonly TraceSource _TraceSourceContainerFileCorrupt;

        /// <summary>
        /// Time (UTC) of the last connection CanConnect opened; <c>null</c> after a failure.
        /// </summary>
        private DateTime? _LastSuccessfulConnection;
    }
}
