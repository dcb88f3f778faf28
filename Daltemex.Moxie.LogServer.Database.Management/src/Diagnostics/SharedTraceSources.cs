/*
 * Holds one static TraceSource that the database management classes share through a read-only
 * property, so all their trace output goes to one configurable source name.
 */
using System.Diagnostics;

namespace Daltemex.Moxie.LogServer.Database.Management.Diagnostics
{
    internal static class SharedTraceSources
    {
        public static TraceSource DatabaseManagementTraceSource
        {
            get { return _DatabaseManagementTraceSource; }
        }

        private static TraceSource _DatabaseManagementTraceSource =
            new TraceSource("Daltemex Moxie Log Server Database Management Trace Source");
    }
}
