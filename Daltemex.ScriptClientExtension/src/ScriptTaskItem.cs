/*
 * Tracks one script task: its raw task-definition XML, the script XML that goes with it, and the
 * ScriptEvent parsed from the definition. SetTaskXml parses a new definition, and it drops the
 * stored script when the parse fails or the script name changes, so the task waits for script XML
 * again. SetScriptXml supplies that script. DetermineTaskDefinitionChanges compares a proposed
 * definition with the current one without changing any state, so a caller can classify a change
 * before applying it with SetTaskXml.
 */
namespace Daltemex.ScriptClientExtension
{
    using System;
    using Daltemex.Script.Common;
    using Daltemex.Script.RunRequests;

    public class ScriptTaskItem
    {
        private readonly string _taskId;
        private string _scriptXml;
        private string _taskXml;

        /// <summary>
        /// Computed from the stored strings and event, not from TaskState: true only when both XML
        /// strings are non-empty and a ScriptEvent is present.
        /// </summary>
        public bool TaskCanRun
        {
            get { return TaskCanRunInternal(); }
        }

        public ScriptEvent ScriptEvent { get; private set; }

        public string ScriptXml
        {
            get { return _scriptXml; }
        }

        public string TaskId
        {
            get { return _taskId; }
        }

        public TaskState TaskState { get; private set; }

        public string TaskXml
        {
            get { return _taskXml; }
        }

        public ScriptTaskItem(string taskId)
        {
            _taskId = taskId;
            TaskState = TaskState.WaitingForScriptXml;
            // A blank event exists from the start, so the first definition is compared against
            // that event's default values rather than being treated as missing.
            ScriptEvent = new ScriptEvent();
            ScriptEvent.TaskId = taskId;
        }

        public void SetScriptXml(string scriptXml)
        {
            _scriptXml = scriptXml;
            // Only whether script text is present decides the state here; the task definition is
            // not checked.
            TaskState = (string.IsNullOrEmpty(_scriptXml)) ?
                TaskState.WaitingForScriptXml :
                TaskState.TaskCanRun;
        }

        public void SetTaskXml(string taskXml)
        {
            // Stored before parsing, so even an unparseable definition is kept and is later
            // compared against in DetermineTaskDefinitionChanges.
            _taskXml = taskXml;
            try
            {
                ScriptEvent newEvent = TryParseTaskDefinition(taskXml);
                if (newEvent == null)
                {
                    ScriptEvent = null;
                    _scriptXml = null;
                    TaskState = TaskState.WaitingForScriptXml;
                }
                else
                {
                    ScriptEvent oldEvent = ScriptEvent;
                    if (oldEvent == null)
                    {
                        ScriptEvent = new ScriptEvent();
                        ScriptEvent.TaskId = _taskId;
                    }
                    else if (string.Compare(oldEvent.ScriptName, newEvent.ScriptName, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        // Script names are compared case-insensitively; script XML fetched for the
                        // old name no longer applies, so it is cleared.
                        _scriptXml = null;
                        TaskState = TaskState.WaitingForScriptXml;
                    }
                    // The parsed values are applied onto the event the item already holds, or onto
                    // the one just created.
                    newEvent.CopyTo(ScriptEvent);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Update task definition error {0}", ex);
                // Other errors are only traced; out-of-memory is rethrown.
                if (ex is OutOfMemoryException)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Checks run in a fixed order and return at the first hit: the definition is unparseable,
        /// there is no current event, the run mode differs (the script name is then not examined),
        /// or the script name differs case-insensitively. If none apply, the raw XML is compared
        /// case-insensitively with the stored XML, giving Other when it differs and None when it
        /// matches.
        /// </summary>
        public TaskChanges DetermineTaskDefinitionChanges(string newTaskXmlDefinition)
        {
            ScriptEvent newEvent = TryParseTaskDefinition(newTaskXmlDefinition);
            if (newEvent == null)
            {
                return TaskChanges.CouldNotParseTaskDefinition;
            }
            ScriptEvent oldEvent = ScriptEvent;
            if (oldEvent == null)
            {
                // Reached only after a failed parse has nulled the event, so any valid definition
                // now counts as a new script locator.
                return TaskChanges.ScriptLocatorChanged;
            }

            TaskChanges changeState = TaskChanges.None;
            if (oldEvent.RunMode != newEvent.RunMode)
            {
                changeState = TaskChanges.RunModeChanged;
                return changeState;
            }

            if (string.Compare(oldEvent.ScriptName, newEvent.ScriptName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                changeState = TaskChanges.ScriptLocatorChanged;
                if (changeState == TaskChanges.RunModeChanged)
                {
                    changeState = TaskChanges.ScriptLocatorAndRunModeChanged;
                }
            }

            // If nothing changed, set to "other".
            return (changeState == TaskChanges.None && string.Compare(newTaskXmlDefinition, _taskXml, StringComparison.OrdinalIgnoreCase) != 0) ?
                TaskChanges.Other :
                changeState;
        }

        private ScriptEvent TryParseTaskDefinition(string taskXml)
        {
            try
            {
                // A null from the parser and a thrown exception both reach callers as null.
                var updatedTask = ScriptEventProcessor.GetScriptTask(_taskId, taskXml);
                return updatedTask;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Task definition parse error {0}", ex);
                if (ex is OutOfMemoryException)
                {
                    throw;
                }
            }
            return null;
        }

        private bool TaskCanRunInternal()
        {
            return !string.IsNullOrEmpty(_taskXml)
                && !string.IsNullOrEmpty(_scriptXml)
                && null != ScriptEvent;
        }
    }
}
