/*
 * Carries one database's action trail, plus any exception hit while working on it, to event
 * subscribers.
 */
using System;

namespace Daltemex.Moxie.ContentLogging.Configuration.Model
{
    internal class DbActionWorkerEventArgs : EventArgs
    {
        #region Public Properties

        public DatabaseConfigurationActionTrail ActionRecordTrail { get; set; }
        public Exception ExceptionEncountered { get; set; }

        #endregion
    }
}
