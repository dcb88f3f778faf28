/*
 * Event data raised when a manually triggered script event finishes, pairing the event that ran
 * with the caller-supplied key that identifies the request.
 */
using System;
using Daltemex.Script.RunRequests;

namespace Daltemex.Script.Execution.Management
{
    public class ManualScriptEventRunEndEventArgs : EventArgs
    {
        private ScriptEvent _ScriptEvent;
        /// <summary>
        /// Untyped so any object can act as the key; it is passed back unchanged so a listener can
        /// match this notice to its own request.
        /// </summary>
        private object _Key;

        public ScriptEvent ScriptEvent
        {
            get { return _ScriptEvent; }
            private set { _ScriptEvent = value; }
        }

        public object Key
        {
            get { return _Key; }
            private set { _Key = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ManualScriptEventRunEndEventArgs(ScriptEvent scriptEvent, object key)
        {
            ScriptEvent = scriptEvent;
            Key = key;
        }
    }
}
