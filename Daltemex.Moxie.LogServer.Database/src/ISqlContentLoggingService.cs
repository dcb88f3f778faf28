/*
 * Contract for a service that writes batches of content logs to a database, splits each batch into
 * successful and failed logs with error text, returns a WriteLogResut, raises write events and can
 * test its connection.
 */
namespace Daltemex.Moxie.LogServer.Database
{
    using Daltemex.Moxie.ContentLogging;
    using Daltemex.Moxie.LogServer.Database.Monitoring;

    public interface ISqlContentLoggingService
        : IDatabaseConnectionMonitorable
    {
        #region Events (2)(2)

        event System.EventHandler<IContentLogsEventArgs> LogWriteSucceeded;

        event System.EventHandler<IContentLogsExceptionEventArgs> LogWriteFailed;

        #endregion Events

        #region Methods (2)(2)

        bool CanConnect(out System.Exception exception);

        WriteLogResut TryWriteLogs(
            IContentLog[] contentLogs,
            out IContentLog[] successfulContentLogs,
            out IContentLog[] failedContentLogs,
            out string[] errors);

        #endregion Methods
    }
}
