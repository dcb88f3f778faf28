/*
 * Base event data that identifies a script run by its task and the script item being run. Both
 * values are set only through the constructor, which derived run-start and run-end argument types
 * call through base(...).
 */
using System;
using Daltemex.Script.Decorators;

namespace Daltemex.Script.Execution.Management
{
    public class ScriptEventEventArgs : EventArgs
    {
        private ScriptTaskDecorator _ScriptEvent;
        private ScriptItemDecorator _ScriptItem;

        public ScriptTaskDecorator ScriptEvent
        {
            get { return _ScriptEvent; }
            private set { _ScriptEvent = value; }
        }

        public ScriptItemDecorator ScriptItem
        {
            get { return _ScriptItem; }
            private set { _ScriptItem = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScriptEventEventArgs(ScriptTaskDecorator scriptEvent, ScriptItemDecorator scriptItem)
        {
            ScriptEvent = scriptEvent;
            ScriptItem = scriptItem;
        }
    }
}
