/*
 * Event arguments that carry one settable State string and nothing else.
 */
using System;

namespace Daltemex.Moxie.ContentLogging.Configuration.Repository
{
    internal class LogServerConfigRepositoryEventArgs : EventArgs
    {
        #region Public Properties

        public string State { get; set; }
        #endregion
    }
}
