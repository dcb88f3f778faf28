/*
 * Event data for a script run that failed. It holds the task, the script item, the error messages
 * and the run's start and end times. It derives directly from EventArgs rather than from
 * ScriptEventEventArgs, so a handler written for that base type will not receive it.
 */
using System;
using Daltemex.Script.Decorators;

namespace Daltemex.Script.Execution.Management
{
    public class ScriptEventRunFailedEventArgs : EventArgs
    {
        private ScriptTaskDecorator _ScriptEvent;
        private ScriptItemDecorator _ScritItem;
        /// <summary>
        /// The array passed in is stored directly, so the caller and every listener share the same
        /// instance; it may be null or empty.
        /// </summary>
        private String[] _Errors;
        private DateTime _RunStart;
        private DateTime _RunEnd;

        public ScriptTaskDecorator ScriptEvent
        {
            get { return _ScriptEvent; }
            private set { _ScriptEvent = value; }
        }

        public ScriptItemDecorator ScriptItem
        {
            get { return _ScritItem; }
            private set { _ScritItem = value; }
        }

        public String[] Errors
        {
            get { return _Errors; }
            private set { _Errors = value; }
        }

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
        public ScriptEventRunFailedEventArgs(ScriptTaskDecorator scriptEvent, ScriptItemDecorator scriptItem, String[] errors, DateTime runStart, DateTime runEnd)
        {
            ScriptEvent = scriptEvent;
            ScriptItem = scriptItem;
            Errors = errors;
            RunStart = runStart;
            RunEnd = runEnd;
        }
    }
}
