/*
 * Event argument types that carry a single content log or an array of them. The array reference is
 * stored as passed, and neither property can be set outside its class.
 */
using System;

namespace Daltemex.Moxie.ContentLogging
{
    public class IContentLogEventArgs : EventArgs
    {
        public IContentLogEventArgs(IContentLog contentLog)
        {
            ContentLog = contentLog;
        }

        public IContentLog ContentLog { get; private set; }
    }

    public class IContentLogsEventArgs : EventArgs
    {
        public IContentLogsEventArgs(IContentLog[] contentLogs)
        {
            ContentLogs = contentLogs;
        }

        public IContentLog[] ContentLogs { get; private set; }
    }
}
