using System;

namespace Daltemex.Moxie.LogServer.Status.Database.Monitoring
{
    /// <summary>
    /// Repository interface to enable external components to monitor the Status Database
    /// connectivity.
    /// </summary>
    public interface IStatusRepositoryConnectionMonitorable
    {
        /// <summary>
        /// This event is fired to the subscribers when a connection has been successfully
        /// established with the Status Database.
        /// </summary>
        event EventHandler StatusRepositoryConnectionSucceeded;

        /// <summary>
        /// This event is fired to the subscribers when a connection with the Status Database
        /// cannot be established; and nothing can be done with the database.
        /// </summary>
        event EventHandler StatusRepositoryConnectionFailed;
    }
}
