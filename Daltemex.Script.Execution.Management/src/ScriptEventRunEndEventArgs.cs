/*
 * Event data for a script run that ended, adding the start and end times to the task and item
 * inherited from ScriptEventEventArgs. The duration of the run is RunEnd minus RunStart.
 */
using System;
using Daltemex.Script.Decorators;

namespace Daltemex.Script.Execution.Management
{
    public class ScriptEventRunEndEventArgs : ScriptEventEventArgs
    {
        private DateTime _RunStart;
        private DateTime _RunEnd;

        public DateTime RunStart
        {
            get { return _RunStart; }
            private set { _RunStart = value; }
        }

        public DateTime RunEnd
        {
            get { return _RunEnd; }
            private set { _RunEnd = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScriptEventRunEndEventArgs(ScriptTaskDecorator scriptEvent, ScriptItemDecorator scriptItem, DateTime runStart, DateTime runEnd) : base(scriptEvent, scriptItem)
        {
            RunStart = runStart;
            RunEnd = runEnd;
        }
    }
}
