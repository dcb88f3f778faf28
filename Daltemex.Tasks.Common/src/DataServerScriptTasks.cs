using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections.ObjectModel;
using Daltemex.Data;

namespace Daltemex.Tasks.Common
{
    /// <summary>
    /// Holds one process-wide task collection. Initialize fills it once per open/close cycle, and
    /// Close empties it and drops the server subscriptions.
    /// </summary>
    public static class DataServerScriptTasks
    {
        #region ***** Public Methods *****

        /// <summary>
        /// Retrieve a copy of the global player manager tasks.
        /// </summary>
        /// <returns></returns>
        public static List<ScriptTask> AllPlayerManagerTasks()
        {
            // Builds a new list on every call, so callers can change it without touching the
            // shared collection. The tasks inside are the shared instances.
            List<ScriptTask> playerManagerTasks = new List<ScriptTask>();
            _tasksReaderWriterLock.EnterReadLock();
            try
            {
                foreach (ScriptTask task in AllScriptTasks())
                {
                    // Only CommandEvent tasks count as player-manager tasks. Every other run mode is
                    // left out.
                    if (task.RunMode == Daltemex.Script.RunRequests.ScriptRunMode.CommandEvent)
                    {
                        playerManagerTasks.Add(task);
                    }
                }
            }
            finally
            {
                _tasksReaderWriterLock.ExitReadLock();
            }

            return playerManagerTasks;
        }

        /// <summary>
        /// Retrieve a copy of the global collection of script tasks.
        /// </summary>
        /// <returns></returns>
        public static ObservableCollection<ScriptTask> AllScriptTasks()
        {
            // Returns the live shared collection rather than a copy, so changes from server events
            // show up here. It is null before initialization and after Close.
            return _allScriptTasks;
        }

        public static void CloseScriptTaskCollections()
        {
            _tasksReaderWriterLock.EnterWriteLock();
            try
            {
                if (_allScriptTasks != null)
                {
                    // Handlers are detached before the collection is cleared and set to null.
                    // Otherwise a late server event could reach UpdateScriptTask and enumerate a null
                    // collection.
                    ClearTaskSubscriptions();

                    if (_globalTasksDataItem != null)
                        _globalTasksDataItem.ValueChanged -= GlobalTasksDataItemOnValueChanged;
                    _allScriptTasks.Clear();
                    // Setting this to null lets a later Initialize call build the collection again.
                    // Initialize checks for null to decide whether to run.
                    _allScriptTasks = null;

                    if (_taskXml != null)
                        _taskXml.Clear();
                }
            }
            finally
            {
                _tasksReaderWriterLock.ExitWriteLock();
            }
        }

        public static void InitializeDataServerScriptTaskCollection(BackboneConnection dataServer)
        {
            // A second call while the collection exists does nothing, even if a different
            // connection is passed in.
            if (_allScriptTasks == null)
            {
                _dataServer = dataServer;

                _allScriptTasks = new ObservableCollection<ScriptTask>();

                RetrieveGlobalTasks();
            }
        }

        public static void UpdateItemsAssignedTasks(ObservableCollection<ScriptTask> assignedTasks, List<ITaskAssignable> selectedItems, bool playerManager)
        {
            if (assignedTasks == null)
                return;

            assignedTasks.Clear();

            if (selectedItems != null && selectedItems.Count > 0)
            {
                // Create a list that contains all of the tasks assigned to the supplied collection of assignable items: players or triggers.
                // Player example 1: All of the selected players have the "Sample_clock_sync" task assigned.
                // Player example 2: Some of the selected players have the "Sample_clock_sync" task assigned.
                Dictionary<string, int> itemTasks = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                // These three dictionaries are keyed without regard to case, so "A" and "a" from
                // different items count as the same task.
                Dictionary<string, TaskActiveState> itemTaskActiveState = new Dictionary<string, TaskActiveState>(StringComparer.OrdinalIgnoreCase);
                Dictionary<string, string> itemTaskCurrentStatus = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (ITaskAssignable itemSelected in selectedItems)
                {
                    Configuration.ClientConfigData config = itemSelected.GetConfig();
                    if (config != null)
                    {
                        foreach (KeyValuePair<string, bool> pair in config.Tasks)
                        {
                            if (itemTasks.ContainsKey(pair.Key))
                            {
                                itemTasks[pair.Key]++;

                                // Folds this item's active flag into the running state. For
                                // example, True followed by false becomes TrueFalse, and TrueFalse
                                // stays TrueFalse.
                                itemTaskActiveState[pair.Key] = GetTaskCombinedState(itemTaskActiveState[pair.Key], pair.Value);

                                // Only allow the task path to be retrieved when a player or SmartFanel is selected. Does not work for Player Trigger Assignment- only for Player Assignment.
                                itemTaskCurrentStatus[pair.Key] = (selectedItems.Count == 1) ? itemSelected.GetCurrentTaskStatus(pair.Key) : string.Empty;
                            }
                            else
                            {
                                itemTasks.Add(pair.Key, 1);
                                itemTaskActiveState.Add(pair.Key, pair.Value ? TaskActiveState.True : TaskActiveState.False);

                                // Only allow the task path to be retrieved when a player or SmartFanel is selected. Does not work for Player Trigger Assignment- only for Player Assignment.
                                itemTaskCurrentStatus[pair.Key] = (selectedItems.Count == 1) ? itemSelected.GetCurrentTaskStatus(pair.Key) : string.Empty;
                            }
                        }
                    }
                }

                // Counting the items with a null config means such an item lowers the shared set.
                // No task can reach a count equal to this number, so the result is empty.
                int itemsSelectedCount = selectedItems.Count;
                // Run through all selected items contributed tasks and add those tasks to the assigned tasks collection.
                foreach (KeyValuePair<string, int> pair in itemTasks)
                {
                    // Only tasks assigned to every selected item are kept. With 3 items selected,
                    // a task counted 2 times is dropped.
                    if (pair.Value == itemsSelectedCount)
                    {
                        // All items have this task.
                        ScriptTask script = GetScript(pair.Key);
                        if (script != null)
                        {
                            // This writes onto the shared ScriptTask instance, so every other view
                            // of the same task sees the new state.
                            script.ActiveState = itemTaskActiveState[pair.Key];
                            // All items have this task assigned but they may have different task status, so only
                            // when a player is selected, do we want to show how this task is processing (what part).
                            if (pair.Value == 1)
                            {
                                // A count of 1 happens only when exactly one item is selected.
                                // That is the only case where a per-item status was collected.
                                script.TaskCurrentStatus = itemTaskCurrentStatus[pair.Key];
                            }
                            else
                            {
                                script.TaskCurrentStatus = TaskResources.MultipleSelected;
                            }
                            if (!playerManager)
                            {
                                assignedTasks.Add(script);
                            }
                            else
                            {
                                if (script.RunMode == Daltemex.Script.RunRequests.ScriptRunMode.CommandEvent)
                                {
                                    assignedTasks.Add(script);
                                }
                            }
                        }
                        else
                        {
                            // A task that is assigned but not in the global list shows up as a
                            // Missing placeholder. This happens even in player-manager mode, where
                            // no run mode is checked.
                            assignedTasks.Add(new ScriptTask(TaskActiveState.Missing, pair.Key));
                        }
                    }
                }
            }
        }

        public static void UpdateItemsAssignedTasks(ObservableCollection<ScriptTask> assignedTasks, List<ITaskAssignable> selectedItems)
        {
            UpdateItemsAssignedTasks(assignedTasks, selectedItems, false);
        }

        #endregion

        #region ***** Private Data Members *****

        #region ***** Datascript Datapointer Support *****

        // The collection of currently subscribed ScriptTask data values.
        private static readonly List<BackboneDataItem> _allTasksDataItems = new List<BackboneDataItem>();

        /// <summary>
        /// Guards _allScriptTasks and _allTasksDataItems against server callbacks that may arrive
        /// on other threads. Recursion is allowed because a handler of the collection's changes,
        /// raised under the write lock, may read the tasks again on the same thread.
        /// </summary>
        private static readonly ReaderWriterLockSlim _tasksReaderWriterLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        /// <summary>
        /// The collection of all script tasks references via the Assignable Items
        /// MoxieClientConfig.xml file.
        /// </summary>
        private static readonly List<string> _taskXml = new List<string>();

        #endregion

        #region ***** Collection Of ScriptTasks *****

        /// <summary>
        /// The ScriptTask collection from the Global Defaults - System Global task list.
        /// </summary>
        private static ObservableCollection<ScriptTask> _allScriptTasks;

        /// <summary>
        /// The server connection to script data requests from.
        /// </summary>
        private static BackboneConnection _dataServer;

        /// <summary>
        /// The global tasks listing that maintains that versions of all the script tasks.
        /// </summary>
        private static BackboneDataItem _globalTasksDataItem;

        #endregion

        #endregion

        #region ***** DataServer ScriptTask XML Processing *****

        /// <summary>
        /// Remove the value change subscriptions from all the subscribed task DataItems.
        /// </summary>
        private static void ClearTaskSubscriptions()
        {
            if (_allTasksDataItems != null)
            {
                foreach (BackboneDataItem dataItem in _allTasksDataItems)
                {
                    dataItem.ValueChanged -= TaskOnValueChanged;
                }

                _allTasksDataItems.Clear();
            }
        }

        /// <summary>
        /// Retrieve the latest task version history to changes the data value stored at the supplied
        /// DataServer pointer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointerResolvedEventArgs"></param>
        private static void GlobalTaskPointerResolved(object sender, PointerResolvedEventArgs pointerResolvedEventArgs)
        {
            // The handler is detached as soon as it fires, so the pointer triggers processing only
            // once.
            BackboneDataPointer dataPointer = sender as BackboneDataPointer;
            if (dataPointer != null)
            {
                dataPointer.PointerResolved -= GlobalTaskPointerResolved;

                ProcessGlobalTaskDataItem(dataPointer);
            }
        }

        /// <summary>
        /// When the Global Tasks collection changes, tell all the tasks that are subscribed
        /// via the Assignable Items (.XML) files to recheck for the presence of a version history
        /// to reload their "ScriptTask" event- all triggered by the global tasks event change subscription.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private static void GlobalTasksDataItemOnValueChanged(object sender, EventArgs eventArgs)
        {
            RebuildGlobalTasks();
        }

        /// <summary>
        /// Retrieve the DataItem that the pointer leads to and updates the
        /// script task with the new ScriptEvent- or lack thereof (deleted).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pointerResolvedEventArgs"></param>
        private static void OnScriptTaskPointerResolved(object sender, PointerResolvedEventArgs pointerResolvedEventArgs)
        {
            BackboneDataPointer dataPointer = sender as BackboneDataPointer;
            if (dataPointer != null)
            {
                dataPointer.PointerResolved -= OnScriptTaskPointerResolved;

                if (pointerResolvedEventArgs.Successful)
                {
                    ProcessTaskDataItem(dataPointer);
                }
                else
                {
                    // Failed to resolve a Datapointer for a script.
                    SignalMissingScript(dataPointer);
                }
            }
        }

        /// <summary>
        /// Using the pointer, fetch the Global Tasks collection from the DataServer. Once fetched and loaded start resolving
        /// pointers for items that were previously unknown.
        /// </summary>
        /// <param name="pointer"></param>
        private static void ProcessGlobalTaskDataItem(BackboneDataPointer pointer)
        {
            // A missing item or a null value leaves the global list unsubscribed. No tasks load
            // until RetrieveGlobalTasks runs again.
            _globalTasksDataItem = _dataServer[pointer] as BackboneDataItem;
            if (_globalTasksDataItem != null && _globalTasksDataItem.Value != null)
            {
                _globalTasksDataItem.ValueChanged += GlobalTasksDataItemOnValueChanged;

                RebuildGlobalTasks();
            }
        }

        /// <summary>
        /// When the MoxieGlobalTasks.xml network path pointer has been resolved- load the data item
        /// and process the XML from it.
        /// 
        /// When the Daltemex DataScript data item value is set, this event handler kicks off
        /// </summary>
        /// <param name="pointer">A DataScript DataPointer to the DataServer resource response.</param>
        private static void ProcessTaskDataItem(BackboneDataPointer pointer)
        {
            // The data item is subscribed only once, no matter how many times its pointer
            // resolves.
            BackboneDataItem dataItem = _dataServer[pointer] as BackboneDataItem;
            if (dataItem != null)
            {
                _tasksReaderWriterLock.EnterWriteLock();
                try
                {
                    if (_allScriptTasks != null && !_allTasksDataItems.Contains(dataItem))
                    {
                        _allTasksDataItems.Add(dataItem);

                        dataItem.ValueChanged += TaskOnValueChanged;
                    }
                }
                finally
                {
                    _tasksReaderWriterLock.ExitWriteLock();
                }

                // Some tasks may be missing to be valid they must have a name, path
                // and schedule. Well, to be scheduled- no it means that there are no tasks that have values.
                if (dataItem.Value != null)
                {
                    string value = dataItem.Value as string;
                    Daltemex.Script.RunRequests.ScriptEvent scriptTask = Daltemex.Script.RunRequests.ScriptEventProcessor.GetScriptTask(
                        dataItem.Pointer.FullPath, value);

                    // Matching uses the pointer's path. The event itself is parsed with the data
                    // item's own path.
                    UpdateScriptTask(pointer.FullPath, scriptTask);
                }
            }
        }

        /// <summary>
        /// Global Task listing removes all version history and contains the latest versions of each
        /// Global Task. Using it to load task files- as they are used in all locations that previously
        /// used versions (trigger assignments, task assignments).
        /// </summary>
        private static void RebuildGlobalTasks()
        {
            // Assumes _globalTasksDataItem is set. It is only called after
            // ProcessGlobalTaskDataItem has assigned it.
            string taskListXml = _globalTasksDataItem.Value as string;

            var globalTasksList = DataServerScriptTasksHelper.LoadGlobalTaskListFromXml(taskListXml);

            _tasksReaderWriterLock.EnterWriteLock();
            try
            {
                if (_allScriptTasks == null)
                    return;

                // Removal runs before additions, all under the write lock, so readers never see a
                // half-updated list.
                RemoveMissingScriptTasks(globalTasksList);

                // Because all tasks are now referenced from the Global Task listing first
                // check for tasks that aren't assigned/scripting.
                foreach (var task in globalTasksList)
                {
                    // New paths are added as placeholder tasks in the False state. Their script
                    // arrives later, when the pointer resolves.
                    if (!_allScriptTasks.Any(s => (String.Compare(s.TaskPath, task.Key, StringComparison.OrdinalIgnoreCase) == 0)))
                    {
                        ScriptTask missingScriptTask = new ScriptTask(TaskActiveState.False, task.Key);

                        // Add the task to the collection of all script tasks.
                        _allScriptTasks.Add(missingScriptTask);
                    }
                }
            }
            finally
            {
                _tasksReaderWriterLock.ExitWriteLock();
            }

            if (_dataServer != null)
            {
                // Resolve all the names- wait on this call.
                List<BackboneDataPointer> dataPointers = _dataServer.ResolvePointersViaBatch(globalTasksList.Keys.ToList(), true);

                // With the datapointers returned retrieve the script name/value for each one: also subscribe for updates.
                foreach (BackboneDataPointer pointer in dataPointers)
                {
                    // Pointers that have not resolved yet get a one-shot handler, and
                    // ProcessTaskDataItem runs once the handler fires.
                    if (!pointer.IsValid)
                    {
                        // Filename pointer that still isn't available so
                        // wait for the name to resolve before starting to listen for the event updates.
                        pointer.PointerResolved += OnScriptTaskPointerResolved;
                    }
                    else
                    {
                        ProcessTaskDataItem(pointer);
                    }
                }
            }
        }

        /// <summary>
        /// Removes any tasks from the AllScriptTask collection that no longer exists in the Global Tasks collection.
        /// Disposal of the task removes the data events and prevents the task from updating (updated from data events).
        /// </summary>
        /// <param name="serverGlobalTasks">A collection of all the global tasks from Daltemex Server.</param>
        private static void RemoveMissingScriptTasks(Dictionary<string, string> serverGlobalTasks)
        {
            List<ScriptTask> scriptTasksRemove = new List<ScriptTask>();

            foreach (ScriptTask task in _allScriptTasks)
            {
                // serverGlobalTasks compares keys without regard to case, so a task whose path
                // differs only in case is kept.
                if (!serverGlobalTasks.ContainsKey(task.TaskPath))
                    scriptTasksRemove.Add(task);
            }

            if (scriptTasksRemove.Count > 0)
            {
                foreach (ScriptTask scriptTask in scriptTasksRemove)
                {
                    // Remove the global task data change subscription.
                    RemoveTaskDataItem(scriptTask.TaskPath);

                    // Remove it from the global collection of tasks, and
                    // assignable items will switch to deleted state.
                    _allScriptTasks.Remove(scriptTask);
                }

            }
        }

        /// <summary>
        /// Remove the specified DataItem from the list of DataItems currently subscribe for updates.
        /// </summary>
        /// <param name="taskPath"></param>
        private static void RemoveTaskDataItem(string taskPath)
        {
            BackboneDataItem dataItem = null;

            foreach (BackboneDataItem item in _allTasksDataItems)
            {
                // Called while RebuildGlobalTasks holds the write lock, which protects the list
                // this loop walks.
                if (String.Compare(taskPath, item.Pointer.FullPath, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    dataItem = item;
                    break;
                }
            }

            if (dataItem != null)
            {
                _allTasksDataItems.Remove(dataItem);

                dataItem.ValueChanged -= TaskOnValueChanged;
            }
        }

        /// <summary>
        /// Using the stored id/locator path retrieve the DataItem to be processes to
        /// retrieve the script task name and value.
        /// </summary>
        private static void RetrieveGlobalTasks()
        {
            // Replaces the collection Initialize just created. Anything bound to that earlier
            // instance will not see these tasks.
            _allScriptTasks = new ObservableCollection<ScriptTask>();

            if (_dataServer != null)
            {
                // Using a DataScript pointer resolve the path into a physical file network path/map.
                // Wait on it, we need it to process tasks.
                const string globalTasksName = @"||System|Global Defaults|GlobalTasks";
                // Passing true waits for the result. If the pointer is still invalid, loading
                // resumes later from GlobalTaskPointerResolved.
                BackboneDataPointer pointerGlobalTask = _dataServer.ResolvePointer(globalTasksName, false, true);
                if (pointerGlobalTask.IsValid)
                {
                    ProcessGlobalTaskDataItem(pointerGlobalTask);
                }
                else
                {
                    // Filename pointer that still isn't available so
                    // wait for the name to resolve before starting to listen for the event updates.
                    pointerGlobalTask.PointerResolved += GlobalTaskPointerResolved;
                }
            }
        }

        /// <summary>
        /// Pointer resolution function can return invalid pointers (or no path at all). Their
        /// OneGlanceEvent paths are ignored (nothing happens). This functions marks to missing
        /// OneGlanceEvent for deletion and then updates the models that they need to update (delete).
        /// </summary>
        /// <param name="pointer"></param>
        private static void SignalMissingScript(BackboneDataPointer pointer)
        {
            // A null event marks the task's script as deleted while keeping the task in the list.
            UpdateScriptTask(pointer.FullPath, null);
        }

        private static void StartProcessingTaskDataItemValues()
        {
            // Nothing is processed until every client config string has been supplied. A single
            // empty entry blocks the whole run.
            if (_taskXml.Count == 0)
                return;

            // Check if the client config xml files have been loaded.
            if (_taskXml.Exists(string.IsNullOrEmpty))
                return;

            Dictionary<string, TaskActiveState> finalTaskList = GetFinalListOfAllTasksToResolve();
            if (finalTaskList.Count > 0)
            {
                // Add the tasks regardless of the value- a paused/disabled task will still be included
                // in the listing.
                foreach (var pair in finalTaskList)
                {
                    ScriptTask scriptTask = new ScriptTask(pair.Value, pair.Key);

                    // Add the task to the collection of all script tasks.
                    _allScriptTasks.Add(scriptTask);
                }

                // Resolve all the names- wait on this call.
                if (_dataServer != null)
                {
                    List<BackboneDataPointer> dataPointers = _dataServer.ResolvePointersViaBatch(finalTaskList.Keys.ToList(),
                                                                                                 true);

                    // With the datapointers returned retrieve the script name/value for each one: also subscribe for updates.
                    foreach (BackboneDataPointer pointer in dataPointers)
                    {
                        if (!pointer.IsValid)
                        {
                            // Filename pointer that still isn't available so
                            // wait for the name to resolve before starting to listen for the event updates.
                            pointer.PointerResolved += OnScriptTaskPointerResolved;
                        }
                        else
                        {
                            ProcessTaskDataItem(pointer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merge the tasks of all the client XML configurations into a single listing without duplicates.
        /// </summary>
        /// <returns>Lists of the tasks Global and Client XML.</returns>
        private static Dictionary<string, TaskActiveState> GetFinalListOfAllTasksToResolve()
        {
            // Create a collection of all tasks to be loaded: without duplicates.
            Dictionary<string, TaskActiveState> allTasks = new Dictionary<string, TaskActiveState>();
            foreach (string clientXmlPair in _taskXml)
            {
                // Using the String element, load it into an Observable collection of string/elements.
                // Each task element that exists in the client xml collection is resolved.
                Configuration.ClientConfigData cfgData = new Configuration.ClientConfigData(clientXmlPair);

                // Merge the current client task collection to the global collection removing duplicates.
                foreach (var taskPair in cfgData.Tasks)
                {
                    // Unlike the dictionaries in UpdateItemsAssignedTasks, this one compares keys
                    // with case, so paths that differ only in case are merged separately.
                    if (!allTasks.ContainsKey(taskPair.Key))
                    {
                        allTasks.Add(taskPair.Key, taskPair.Value ? TaskActiveState.True : TaskActiveState.False);
                    }
                    else
                    {
                        TaskActiveState newState = taskPair.Value ? TaskActiveState.True : TaskActiveState.False;
                        TaskActiveState existingState;
                        allTasks.TryGetValue(taskPair.Key, out existingState);

                        // Differing states of the same task combine to a mixed state.
                        if (existingState != newState)
                            allTasks[taskPair.Key] = TaskActiveState.TrueFalse;
                    }
                }
            }

            return allTasks;
        }

        /// <summary>
        /// Find a script that matches the specified task path string- prevents assigning
        /// the same script multiple times from multiple clientconfig files.
        /// </summary>
        /// <param name="taskPath"></param>
        /// <returns>null if not found or a script task if found.</returns>
        private static ScriptTask GetScript(string taskPath)
        {
            _tasksReaderWriterLock.EnterReadLock();
            try
            {
                foreach (ScriptTask script in _allScriptTasks)
                {
                    if (String.Compare(taskPath, script.TaskPath, StringComparison.OrdinalIgnoreCase) == 0)
                        return script;
                }
            }
            finally
            {
                _tasksReaderWriterLock.ExitReadLock();
            }

            return null;
        }

        /// <summary>
        /// Merge two Player task states together to find the current true/false state of this player/trigger task.
        /// </summary>
        /// <param name="taskActiveState"></param>
        /// <param name="active"></param>
        /// <returns></returns>
        private static TaskActiveState GetTaskCombinedState(TaskActiveState taskActiveState, bool active)
        {
            // Once a state is TrueFalse it never changes back. Missing and other states pass
            // through unchanged.
            if (active)
            {
                if (taskActiveState == TaskActiveState.False)
                {
                    return TaskActiveState.TrueFalse;
                }
            }
            else
            {
                if (taskActiveState == TaskActiveState.True)
                {
                    return TaskActiveState.TrueFalse;
                }
            }

            return taskActiveState;

        }

        /// <summary>
        /// Retrieve the DataItem that the pointer leads to and updates the
        /// script task with the new ScriptEvent- or lack thereof (deleted).
        /// </summary>
        private static void TaskOnValueChanged(object sender, EventArgs eventArgs)
        {
            BackboneDataItem dataItem = sender as BackboneDataItem;
            if (dataItem != null)
            {
                string value = dataItem.Value as string;
                // An empty or null value is ignored here, so the task keeps its previous event.
                // Only a failed pointer resolve clears it.
                if (!string.IsNullOrEmpty(value))
                {
                    Daltemex.Script.RunRequests.ScriptEvent scriptTask = Daltemex.Script.RunRequests.ScriptEventProcessor.GetScriptTask(dataItem.Pointer.FullPath, value);

                    UpdateScriptTask(dataItem.Pointer.FullPath, scriptTask);
                }
            }
        }

        /// <summary>
        /// Update only a ScriptTask that matches the task path parameter. Use the taskPath to distinguish the ScriptTask
        /// to update.
        /// </summary>
        /// <param name="taskPath">A key value to find and update a matching ScriptTask</param>
        /// <param name="taskEvent">A script task event loaded from a dataitem</param>
        private static void UpdateScriptTask(string taskPath, Daltemex.Script.RunRequests.ScriptEvent taskEvent)
        {
            // Takes only the read lock because the collection itself is not changed, just one
            // task's property.
            _tasksReaderWriterLock.EnterReadLock();
            try
            {
                if (_allScriptTasks == null)
                    return;

                foreach (var scriptTask in _allScriptTasks)
                {
                    if (String.Compare(scriptTask.TaskPath, taskPath, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        scriptTask.Task = taskEvent;
                        break;
                    }
                }
            }
            finally
            {
                _tasksReaderWriterLock.ExitReadLock();
            }
        }

        #endregion
    }
}
