/*
 * Event data carrying the manual run request for which no matching script event was found; the
 * request is set once at construction and is read-only afterwards.
 */
using System;
using Daltemex.Script.Decorators;

namespace Daltemex.Script.Execution.Management
{
    public class ManualScriptEventNotFoundEventArgs : EventArgs
    {
        public ManualRunRequestDecorator ManualRunRequest { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ManualScriptEventNotFoundEventArgs(ManualRunRequestDecorator manualRunRequest)
        {
            ManualRunRequest = manualRunRequest;
        }
    }
}
