using System;

namespace Daltemex.Script.Execution
{
    /// <summary>The errors of a script run that failed (compile errors, or the exception the script raised).</summary>
    public class RunFailedEventArgs : EventArgs
    {
        public RunFailedEventArgs(string[] errors)
        {
            Errors = errors ?? new string[0];
        }

        public string[] Errors { get; private set; }
    }
}
