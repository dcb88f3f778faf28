/*
 * Runs a script item's script as part of a task and decides what goes into the execution log for
 * that run. The base runner receives the item's script. The log hook applies the engine settings
 * to drop or trim entries, then fills in item, task and run-mode details. Successful runs keep
 * only identifying fields, while failed runs keep debug lines, the script text, variables and the
 * description.
 */
using System;
using Daltemex.Data;
using Daltemex.Script.Decorators;
using Daltemex.Script.Execution.ScriptExecutionLogs;
using Daltemex.Script.RunRequests;
using Daltemex.Script.Service.Settings;

namespace Daltemex.Script.Execution.Management
{
    public class ScriptItemRunner : ScriptRunner
    {
        private ScriptItemDecorator _ScriptItem;
        private ScriptTaskDecorator _ScriptEvent;

        public ScriptItemDecorator ScriptItem
        {
            get { return _ScriptItem; }
            private set { _ScriptItem = value; }
        }

        public ScriptTaskDecorator ScriptEvent
        {
            get { return _ScriptEvent; }
            private set { _ScriptEvent = value; }
        }
        
        public ScriptItemRunner(ScriptItemDecorator scriptItem, ScriptTaskDecorator scriptEvent)
            : base(scriptItem.Item.Script)
        {
            if (scriptItem == null)
                throw new ArgumentNullException("scriptItem", "The scriptItem argument cannot be null.");

            ScriptItem = scriptItem;
            ScriptEvent = scriptEvent;
        }

        /// <summary>
        /// The out parameter is assigned on every path. A return with cancelLogging set to true
        /// skips all the field filling below.
        /// </summary>
        protected override void OnAddInformationToLogItem(ScriptExecutionDynamicValues logItem, bool fail, out bool cancelLogging)
        {
            if (fail && !ScriptEngineSettings.Instance.LogFailedRuns)
            {
                cancelLogging = true;
                return;
            }

            if (!fail && !ScriptEngineSettings.Instance.LogSuccessfulRuns)
            {
                cancelLogging = true;
                return;
            }

            cancelLogging = false;
            // A successful run clears the bulky fields, while a failed run keeps whatever the base
            // runner already put there.
            if (!fail)
                logItem.DebugLines = String.Empty;

            if (!fail)
                logItem.Script = String.Empty;

            if (!fail)
                logItem.Variables = String.Empty;

            logItem.Item = ScriptItem.BackboneDataItem.Pointer.FullPath;
            logItem.ItemName = ScriptItem.BackboneDataItem.Name;
            if (fail)
                logItem.ScriptDescription = ScriptItem.Item.Description;
            else
                logItem.ScriptDescription = String.Empty;
            
            logItem.Task = ScriptEvent.BackboneDataItem.Pointer.FullPath;
            logItem.TaskName = ScriptEvent.BackboneDataItem.Name;

            // Starts from the mode name and appends timing details only for Timed. For example, an
            // all-day timed task gives "Timed, All Day, Days of Week = (...)". Procedural and any
            // other mode leave just the mode name.
            String detail = ScriptEvent.Item.RunMode.ToString();
            switch (ScriptEvent.Item.RunMode)
            {
                case ScriptRunMode.Timed:
                    ScriptTimedSettings timedSettings = ScriptEvent.Item.TimedSettings;
                    if (timedSettings.AllDay)
                        detail += ", All Day";
                    else
                        detail += ", " + timedSettings.StartTime.ToString() + " - " + timedSettings.EndTime.ToString();
                    detail += ", Days of Week = (" + timedSettings.DaysOfWeek.ToString() + ")";
                    break;
                case ScriptRunMode.Procedural:
                    break;
            }

            // For example, item Pump on task Nightly in Procedural mode gives "Script Pump ran in
            // Procedural mode on Task Nightly (Procedural)".
            String runDetails = String.Format("Script {0} ran in {1} mode on Task {2} ({3})", logItem.ItemName, ScriptEvent.Item.RunMode, logItem.TaskName, detail);
            logItem.RunDetails = runDetails;
        }
    }
}
