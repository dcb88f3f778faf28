/*
 * Keeps the task definitions known to this client and mirrors them into every run requester it was
 * given. UpdateScriptTask and UpdateScriptTaskScriptData feed definition and script XML into one
 * ScriptTaskItem per task ID and classify what changed. They then add, update or remove that task
 * in each requester. RemoveScriptTask drops both the item and the requester registrations. The two
 * Add methods build one-off tasks with fresh GUID-based IDs and send them straight to the
 * requesters without storing them; errors from requesters are traced and not rethrown.
 */
namespace Daltemex.ScriptClientExtension
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Daltemex.Script;
    using Daltemex.Script.Common;
    using Daltemex.Script.RunRequests;
    using Daltemex.Common.ScriptTask;

    public class ScriptTaskManager : IScriptTaskManager
    {
        /// <summary>
        /// The constructor replaces this list with the list it receives, so the requesters are held
        /// in the caller's list instance, not in a copy.
        /// </summary>
        private readonly List<RunRequester> _runRequesters = new List<RunRequester>();
        private readonly Dictionary<string, ScriptTaskItem> _taskDefinitions = new Dictionary<string, ScriptTaskItem>();

        internal ScriptTaskManager(List<RunRequester> runRequesters)
        {
            _runRequesters = runRequesters;
        }

        /// <summary>
        /// Each call gets a unique ID built from the script path, the requester and a new GUID, so
        /// repeated calls never replace each other. The task uses Hard manual mode and no context,
        /// and it is not kept in the task dictionary.
        /// </summary>
        public void AddScriptActionTask(string requester, string scriptPath, string scriptXml)
        {
            const string context = null;
            var taskId = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}{3}{4}", scriptPath, "=INVOKER=:", requester, "=GUID=:", Guid.NewGuid());

            var scriptTask = new ScriptEvent()
            {
                ScriptName = scriptPath,
                IsActive = true,
                TaskId = taskId
            };

            try
            {
                // An exception from one requester ends the loop, so the requesters after it do not
                // get the task.
                foreach (var request in _runRequesters)
                {
                    request.AddScriptTask(new UnwrappedScriptTask(scriptXml, taskId, scriptTask, context, requester, ScriptManualModeType.Hard));
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Could not execute script request {0}", ex);
            }
        }

        /// <summary>
        /// A null scriptCommandInfo throws on the first line, outside the try.
        /// </summary>
        public void AddManualScriptTask(string requester, ScriptCommandInfo scriptCommandInfo, string scriptXml)
        {
            var manualModeType = scriptCommandInfo.ManualMode;
            string context = null;

            // The event's TaskId is the plain command path, while the ID sent to the requesters
            // appends "=GUID=" and a new GUID, so the two IDs differ.
            var scriptTask = new ScriptEvent()
            {
                RunMode = ScriptRunMode.ManuallyRun,
                IsActive = true,
                TaskId = scriptCommandInfo.Path,
                ScriptName = requester
            };

            string taskId;
            try
            {
                // Fully specified locator - always has a hierarchy.
                context = scriptCommandInfo.ChangedItemLocator;
                taskId = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}",
                    scriptCommandInfo.Path, "=GUID=", Guid.NewGuid());

                foreach (var request in _runRequesters)
                {
                    request.AddScriptTask(new UnwrappedScriptTask(scriptXml, taskId, scriptTask, context, requester, manualModeType));
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Could not execute script request {0}", ex);
            }
        }

        /// <summary>
        /// Requesters are told to remove the ID whether or not a definition was stored under it.
        /// </summary>
        public void RemoveScriptTask(string taskId)
        {
            if (TaskExists(taskId))
            {
                _taskDefinitions.Remove(taskId);
            }

            RemoveScriptTaskRunner(taskId);
        }

        public void UpdateScriptTask(string taskId, string taskXml)
        {
            ScriptTaskItem task;

            if (TaskExists(taskId))
            {
                task = _taskDefinitions[taskId];
            }
            else
            {
                // A task ID seen for the first time gets a new item, so every definition update is
                // stored.
                task = new ScriptTaskItem(taskId);
                _taskDefinitions.Add(taskId, task);
            }

            if (task != null)
            {
                // The change is classified against the item's current state before SetTaskXml
                // applies the new definition.
                TaskChanges changeType = task.DetermineTaskDefinitionChanges(taskXml);
                switch (changeType)
                {
                    case TaskChanges.None:
                        // Nothing to do.
                        break;
                    // SetTaskXml clears the script and the event in this case, so the task waits
                    // until a valid definition and new script XML arrive.
                    case TaskChanges.CouldNotParseTaskDefinition:
                        // Ensure the task has been removed (if it was running.)
                        RemoveScriptTaskRunner(taskId);
                        // Note it.
                        task.SetTaskXml(taskXml);
                        break;
                    case TaskChanges.RunModeChanged:
                        // Ensure the task has been removed (if it was running.)
                        RemoveScriptTaskRunner(taskId);
                        task.SetTaskXml(taskXml);
                        // The task is re-added only when the script XML is still held; otherwise
                        // it waits for UpdateScriptTaskScriptData.
                        if (task.TaskCanRun)
                        {
                            AddScriptTaskRunner(task);
                        }
                        break;
                    case TaskChanges.ScriptLocatorAndRunModeChanged:
                    case TaskChanges.ScriptLocatorChanged:
                        // The runner is removed and SetTaskXml drops the old script XML, so the
                        // task stays stopped until UpdateScriptTaskScriptData supplies the new
                        // script and adds the task again.
                        RemoveScriptTaskRunner(taskId);
                        task.SetTaskXml(taskXml);
                        break;
                    default:
                        // Other changes keep the script and push the updated definition to the
                        // requesters in place.
                        task.SetTaskXml(taskXml);
                        UpdateScriptTaskRunner(task);
                        break;
                }
            }

        }

        /// <summary>
        /// Script data for an ID with no stored definition is ignored.
        /// </summary>
        public void UpdateScriptTaskScriptData(string taskId, string scriptXml)
        {
            ScriptTaskItem task = null;
            if (TaskExists(taskId))
            {
                task = _taskDefinitions[taskId];
            }

            if (task != null)
            {
                if (string.IsNullOrEmpty(scriptXml))
                {
                    task.SetScriptXml(scriptXml);
                    RemoveScriptTaskRunner(taskId);
                }
                else
                {
                    // TaskCanRun is read before the new script is stored, so it shows whether the
                    // task was already runnable: if it was, the requesters get an update; if not,
                    // the task is added for the first time.
                    if (task.TaskCanRun)
                    {
                        task.SetScriptXml(scriptXml);
                        UpdateScriptTaskRunner(task);
                    }
                    else
                    {
                        task.SetScriptXml(scriptXml);
                        AddScriptTaskRunner(task);
                    }
                }
            }
        }

        /// <summary>
        /// Re-sends to every requester each CommWatchOnTime task that watches at least one locator
        /// whose path ScriptTaskParser.LocatorHasSheetOffsetSettings accepts. Null locators are
        /// skipped, tasks in other run modes are left alone, and any exception ends the pass and is
        /// traced.
        /// </summary>
        public void ProcessUpdateApplicationSheetOffsets()
        {
            try
            {
                foreach (KeyValuePair<string, ScriptTaskItem> kv in _taskDefinitions.Where(kv => kv.Value != null && kv.Value.ScriptEvent != null))
                {
                    ScriptEvent scriptEvent = kv.Value.ScriptEvent;
                    if (scriptEvent.RunMode == ScriptRunMode.CommWatchOnTime)
                    {
                        var locators = kv.Value.ScriptEvent.WatchedLocators.ToArray();
                        var result = locators.Where(locator => locator != null).Select(loc => loc.Path).Any(ScriptTaskParser.LocatorHasSheetOffsetSettings);

                        if (result)
                        {
                            UpdateScriptTaskRunner(kv.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Failed toProcessUpdateApplicationSheetOffsets {0}", ex);
            }
        }

        private bool TaskExists(string taskId)
        {
            return _taskDefinitions.ContainsKey(taskId);
        }

        private void AddScriptTaskRunner(ScriptTaskItem task)
        {
            if (task != null)
            {
                try
                {
                    // Tasks in ManuallyRun or deleted mode stay stored as definitions but are
                    // never registered with requesters.
                    if (task.ScriptEvent.RunMode == ScriptRunMode.ManuallyRun || task.ScriptEvent.RunMode == ScriptRunMode.deleted)
                    {
                        return;
                    }

                    foreach (var request in _runRequesters)
                    {
                        // Each requester gets its own copy of the event, so no requester shares
                        // the item's instance.
                        var scriptEvent = new ScriptEvent();
                        ScriptEvent.CopyTo(task.ScriptEvent, scriptEvent);
                        request.AddScriptTask(new UnwrappedScriptTask(task.ScriptXml, task.TaskId, scriptEvent));
                    }
                }
                catch (Exception)
                {
                    System.Diagnostics.Trace.TraceError("Failed to Add Task [{0}]", task.TaskId);
                }
            }
        }

        private void UpdateScriptTaskRunner(ScriptTaskItem task)
        {
            if (task != null)
            {
                try
                {
                    foreach (var request in _runRequesters)
                    {
                        var scriptEvent = new ScriptEvent();
                        ScriptEvent.CopyTo(task.ScriptEvent, scriptEvent);
                        request.UpdateScriptTask(task.TaskId, new UnwrappedScriptTask(task.ScriptXml, task.TaskId, scriptEvent));
                    }
                }
                catch (Exception)
                {
                    System.Diagnostics.Trace.TraceError("Failed to update Task [{0}]", task.TaskId);
                }
            }
        }

        private void RemoveScriptTaskRunner(string taskId)
        {
            // A null or empty ID is ignored.
            if (!string.IsNullOrEmpty(taskId))
            {
                try
                {
                    foreach (var request in _runRequesters)
                    {
                        request.RemoveScriptTask(taskId);
                    }
                }
                catch (Exception)
                {
                    System.Diagnostics.Trace.TraceError("Failed to remove Task  [{0}]", taskId);
                }
            }
        }
    }
}
