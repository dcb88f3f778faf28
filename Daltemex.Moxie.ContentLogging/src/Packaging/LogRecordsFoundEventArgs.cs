/*
 * Event data that carries an array of log record GUIDs, stored as given, including null.
 */
namespace Daltemex.Moxie.ContentLogging.Packaging
{
    using System;

    public class LogRecordsFoundEventArgs : EventArgs
    {
        public Guid[] Guids { get; private set; }

        public LogRecordsFoundEventArgs( Guid[] guids )
        {
            Guids = guids;
        }
    }
}
