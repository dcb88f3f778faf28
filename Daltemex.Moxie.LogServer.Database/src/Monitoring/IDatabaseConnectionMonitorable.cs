/*
 * Contract for types that raise events when opening a database connection succeeds or fails,
 * passing the exception on failure.
 */
namespace Daltemex.Moxie.LogServer.Database.Monitoring
{
    using Daltemex.Common;
    using System;

    public interface IDatabaseConnectionMonitorable
    {
        #region Events (2)(2)

        event EventHandler EstablishConnectionSucceeded;
        event EventHandler<ExceptionEventArgs> EstablishConnectionFailed;

        #endregion Events
    }
}
