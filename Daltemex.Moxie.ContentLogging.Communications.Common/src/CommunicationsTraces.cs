/*
 * Provides one shared TraceSource named "LoggingCommunications", created on the first read of
 * CommunicationTrace and returned on every later read.
 */
namespace Daltemex.Moxie.ContentLogging.Communications.Common
{
    using System.Diagnostics;

    public static class CommunicationsTraces
    {
        private static TraceSource _CommunicationTrace;

        public static TraceSource CommunicationTrace
        {
            get
            {
                if (_CommunicationTrace == null)
                {
                    _CommunicationTrace = new TraceSource("LoggingCommunications");
                }

                return _CommunicationTrace;
            }
        }

    }
}
