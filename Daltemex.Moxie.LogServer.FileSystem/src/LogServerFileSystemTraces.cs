using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Daltemex.Moxie.LogServer.FileSystem
{
    /// <summary>
    /// Internal static class that contains the <see cref="TraceSource" /> for LogServerFileSystem assembly
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal static class LogServerFileSystemTraces
    {
        /// <summary>
        /// Gets TraceSource field
        /// </summary>
        [SwitchAttribute("LogServerFileSystemTraceSwitch", typeof(SourceSwitch))]
        public static TraceSource LogServerFileSystemTrace
        {
            // The field is set by its own initializer, so this branch only runs if the field is
            // ever null, and the method it calls does nothing.
            get
            {
                if (_LogServerFileSystemTrace == null)
                    SetTraceSourceDefaultSettings();

                return _LogServerFileSystemTrace;
            }
        }

        /// <summary>
        /// Initializes the TraceSource and sets its default properties.
        /// </summary>
        private static TraceSource InitLogServerFileSystemTrace()
        {
            // With no settings given for this name in the application config file, the TraceSource
            // uses its default switch and listeners.
            TraceSource source = new TraceSource("LogServerFileSystemTrace");
            return source;
        }

        /// <summary>
        /// Sets the TraceSource default settings if no App.config settings are found.
        /// </summary>
        private static void SetTraceSourceDefaultSettings()
        {

        }
        
        private static TraceSource _LogServerFileSystemTrace = InitLogServerFileSystemTrace();
        
    }
}
