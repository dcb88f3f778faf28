/*
 * Contract for a disposable monitor that is started and stopped explicitly, reports whether it is
 * running and whether the last write succeeded, and raises events on faults and flag changes.
 */
using System;

namespace Daltemex.Moxie.LogServer.Database.Monitoring
{
    public interface IDatabaseConnectionMonitor
        : IDisposable
    {
        #region Events (2)(2)

        event EventHandler Faulted;
        event EventHandler LastWriteSucceededChanged;

        #endregion Events

        #region Properties (2)(2)

        bool LastWriteSucceeded { get; }
        bool IsStarted { get; }

        #endregion Properties

        #region Methods (2)(2)

        void StartService();

        void StopService();

        #endregion Methods
    }
}
