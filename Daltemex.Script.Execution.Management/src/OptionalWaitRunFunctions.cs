/*
 * Request objects naming which script task to run and why. A plain request also carries the data
 * item whose change triggered the run. The manual variant instead carries an arbitrary key and
 * never has a changed item.
 */
using Daltemex.Script.Decorators;

namespace Daltemex.Script.Execution.Management
{
    public class ScriptTaskRunRequest
    {
        private ScriptTaskDecorator _ScriptEvent;
        private Daltemex.Data.IDataItem _ChangedBackboneDataItem;

        public ScriptTaskDecorator ScriptEvent
        {
            get { return _ScriptEvent; }
            private set { _ScriptEvent = value; }
        }

        public Daltemex.Data.IDataItem ChangedBackboneDataItem
        {
            get { return _ChangedBackboneDataItem; }
            private set { _ChangedBackboneDataItem = value; }
        }

        /// <summary>
        /// Neither argument is checked, so both may be null.
        /// </summary>
        public ScriptTaskRunRequest(ScriptTaskDecorator scriptEvent, Daltemex.Data.IDataItem changedBackboneDataItem)
        {
            ScriptEvent = scriptEvent;
            ChangedBackboneDataItem = changedBackboneDataItem;
        }
    }

    public class ManualScriptEventRunRequest : ScriptTaskRunRequest
    {
        /// <summary>
        /// Passes null as the changed item because a manual run has no data change behind it;
        /// consumers reading ChangedBackboneDataItem on this type always get null.
        /// </summary>
        public ManualScriptEventRunRequest(ScriptTaskDecorator scriptEvent, object key) : base(scriptEvent, null)
        {
            Key = key;
        }

        public object Key { get; private set; }
    }
}
