/*
 * Contract for a startable, stoppable, disposable uploader whose database and status-repository
 * connections can be monitored and which exposes a Faulted event.
 */
using Daltemex.Moxie.LogServer.Database.Monitoring;
using Daltemex.Moxie.LogServer.Status.Database.Monitoring;
using System;

namespace Daltemex.Moxie.LogServer.LogProcessing
{
    internal interface ILogDatabaseUploader :  IDatabaseConnectionMonitorable, IStatusRepositoryConnectionMonitorable, IDisposable
    {
        event EventHandler Faulted;

        void Shutdown();

        void Startup();
    }
}
