/*
 * Event data for a script run that has just begun, adding the start time to the task and item
 * inherited from ScriptEventEventArgs.
 */
using System;
using Daltemex.Script.Decorators;

namespace Daltemex.Script.Execution.Management
{
    public class ScriptEventRunStartEventArgs : ScriptEventEventArgs
    {
        private DateTime _RunStart;

        public DateTime RunStart
        {
            get { return _RunStart; }
            private set { _RunStart = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScriptEventRunStartEventArgs(ScriptTaskDecorator scriptEvent, ScriptItemDecorator scriptItem, DateTime runStart) : base (scriptEvent, scriptItem)
        {
            RunStart = runStart;
        }
    }
}
