namespace Daltemex.Moxie.ContentLogging.Configuration.Utilities
{
    /// <summary>
    /// Whether the wizard runs as the program the user started (its start sets the flag): errors are then shown
    /// in a message box, else they go to the trace output only.
    /// </summary>
    public static class RunningAsApplication
    {
        private static bool _ApplicationIsRunning;

        /// <summary>Called by the program's start.</summary>
        public static void InitializeApplicationIsRunningFlag()
        {
            _ApplicationIsRunning = true;
        }

        /// <summary>True once the program's start set the flag.</summary>
        public static bool RunningAsDialog
        {
            get { return _ApplicationIsRunning; }
        }
    }
}
