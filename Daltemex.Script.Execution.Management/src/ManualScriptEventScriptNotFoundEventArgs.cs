/*
 * Event data carrying the manual run request whose script could not be found; the request is fixed
 * at construction and exposed read-only.
 */
using System;
using Daltemex.Script.Decorators;

namespace Daltemex.Script.Execution.Management
{
    public class ManualScriptEventScriptNotFoundEventArgs : EventArgs
    {
        public ManualRunRequestDecorator ManualRunRequest { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ManualScriptEventScriptNotFoundEventArgs(ManualRunRequestDecorator manualRunRequest)
        {
            ManualRunRequest = manualRunRequest;
        }
    }
}
