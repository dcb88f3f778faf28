using System.Diagnostics;

namespace Daltemex.Moxie.LogServer
{
    /// <summary>
    /// This class contains all the .NET TraceSources used by the LogServer
    /// </summary>
    public static partial class LogServerTraces
    {
        /// <summary>
        /// Each field is built by its own initializer when the class is first touched, in
        /// declaration order, so the getters below normally see a non-null value.
        /// </summary>
        private static TraceSource _ContainerProcessorTrace = InitCp();
        private static TraceSource _DatabaseUploadProcessorTrace = InitDb();
        private static TraceSource _AckNackProducerTrace = InitAckNack();
        private static TraceSource _WindowsServiceTrace = InitWindServTr();

        /// <summary>
        /// Trace source for the service wrapping the command processor (console or windows service)
        /// </summary>
        [System.Diagnostics.Switch("ContainerProcessorTraceSwitch", typeof(System.Diagnostics.SourceSwitch))]
        public static TraceSource ContainerProcessorTrace
        {
            get
            {
                // Only reached if the initializer was skipped or failed; the source is not rebuilt
                // here, so this can still return null.
                if (_ContainerProcessorTrace == null)
                {
                    SetTraceSourceDefaultSettings();
                }

                return _ContainerProcessorTrace;
            }
        }


        /// <summary>
        /// The trace source for DB upload processing.
        /// </summary>
        [System.Diagnostics.Switch("Daltemex Moxie Log Server Database Upload Processing Switch", typeof(System.Diagnostics.SourceSwitch))]
        public static TraceSource DatabaseUploadProcessorTrace
        {
            get { return _DatabaseUploadProcessorTrace; }
        }


        /// <summary>
        /// Trace source for the responses producer
        /// </summary>
        [System.Diagnostics.Switch("AckNackProducerTraceeSwitch", typeof(System.Diagnostics.SourceSwitch))]
        public static TraceSource AckNackProducerTrace
        {
            get { return _AckNackProducerTrace; }
        }



        /// <summary>
        /// Trace source for the windows service (wrapping the command processor)
        /// </summary>
        [System.Diagnostics.Switch("WindowsServiceTraceSwitch", typeof(System.Diagnostics.SourceSwitch))]
        public static TraceSource WindowsServiceTrace
        {
            get { return _WindowsServiceTrace; }
        }



        /// <summary>
        /// The name passed to TraceSource is the key looked up in the application configuration's
        /// sources section; renaming it silently drops any configured listeners and switch level.
        /// </summary>
        private static TraceSource InitCp()
        {
            TraceSource ts = new TraceSource("ContainerProcessorTrace");
            SetTraceSourceDefaultSettings();
            return ts;
        }

        private static TraceSource InitDb()
        {
            // This source name differs from the Switch attribute name on its property, so
            // configuration must use this exact string, spaces included.
            TraceSource ts = new TraceSource("Daltemex Moxie Log Server Database Upload Processing");
            SetTraceSourceDefaultSettings();
            return ts;
        }

        private static TraceSource InitAckNack()
        {
            TraceSource ts = new TraceSource("AckNackProducerTrace");
            SetTraceSourceDefaultSettings();

            return ts;
        }

        private static TraceSource InitWindServTr()
        {
            TraceSource ts = new TraceSource("WindowsServiceTrace");
            SetTraceSourceDefaultSettings();
            return ts;
        }

        /// <summary>
        /// Called after every source is created so that shared defaults apply to all of them; it
        /// currently sets nothing, so configuration file settings are what take effect.
        /// </summary>
        private static void SetTraceSourceDefaultSettings()
        {
        }



    }
}
