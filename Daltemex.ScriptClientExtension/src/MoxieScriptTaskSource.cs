/*
 * Keeps an IScriptTaskManager in step with the task list held in one configuration data item on a
 * BackboneConnection. StartMonitoring hooks that item and the connection's IsLatestQueryCompleted,
 * then parses the item into active task locators, drops tracked tasks no longer listed, and
 * resolves each listed locator. A resolved pointer is checked with IsLatest when the data server
 * is connected and its result arrives through IsLatestQueryCompleted; when offline it is processed
 * at once. An unresolved pointer waits for PointerResolved. Tracked tasks and the scripts they
 * reference carry PropertyChanged handlers that push value changes to the manager or drop deleted
 * and renamed items. StopMonitoring unhooks everything and clears both maps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics;
using Daltemex.Configuration;
using System.Threading.Tasks;
using Daltemex.Common.ScriptTask;
using Daltemex.Data;

namespace Daltemex.ScriptClientExtension
{
	/// <summary>
	/// Online and Offline
	/// </summary>
	public class MoxieScriptTaskSource : IMoxieScriptTaskSource
	{
		readonly BackboneConnection _connection;
		readonly IScriptTaskManager _scriptTaskManager;
		/// <summary>
		/// Tracked task items keyed by pointer full path, ignoring case. The manager gets
		/// UpdateScriptTask for a task when it is first added here.
		/// </summary>
		readonly Dictionary<string, BackboneDataItem> _currentActiveTasks = new Dictionary<string, BackboneDataItem>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Tracked script items keyed by pointer full path, ignoring case.
		/// </summary>
		readonly Dictionary<string, BackboneDataItem> _currentScripts = new Dictionary<string, BackboneDataItem>(StringComparer.OrdinalIgnoreCase);
		readonly BackboneDataItem _scriptTasksDataItem;
		/// <summary>
		/// Makes Start and Stop no-ops when already in the requested state, so handlers are never
		/// attached twice.
		/// </summary>
		bool _weAreMontoring = false;

		public MoxieScriptTaskSource(BackboneConnection connection, BackboneDataItem scriptTasksDataItem, IScriptTaskManager scriptTaskManager)
		{
			if (connection == null)
				throw new ArgumentNullException(nameof(connection));
			if (scriptTasksDataItem == null)
				throw new ArgumentNullException(nameof(scriptTasksDataItem));
			if (scriptTaskManager == null)
				throw new ArgumentNullException(nameof(scriptTaskManager));

			_connection = connection;
			_scriptTaskManager = scriptTaskManager;
			_scriptTasksDataItem = scriptTasksDataItem;
		}

		public void StartMonitoring()
		{
			if (!_weAreMontoring)
			{
				_weAreMontoring = true;
				// Subscribed only while monitoring, so latest-query results are ignored after
				// StopMonitoring.
				_connection.IsLatestQueryCompleted += DataServer_IsLatestQueryCompleted;
				_scriptTasksDataItem.ValueChanged += ClientTasksDataItemOnValueChanged;
				ResolveAndSubscribeToMoxieScriptTaskDefinitions();
			}
		}

		public void StopMonitoring()
		{
			if (_weAreMontoring)
			{
				_scriptTasksDataItem.ValueChanged -= ClientTasksDataItemOnValueChanged;
				_connection.IsLatestQueryCompleted -= DataServer_IsLatestQueryCompleted;
				// Also asks the manager to remove each tracked task that has a non-null item, so
				// stopping leaves none of them registered there.
				DisconnectAllSubscribedItems();
				_weAreMontoring = false;
			}
		}

		public void UpdateApplicationSheetOffsets(int sheetOffset, int columnOffset, int rowOffset)
		{
			if (_weAreMontoring)
			{
				Trace.TraceInformation("Application offsets have been updated. Sheet:{0} Column:{1} Row:{2}", sheetOffset, columnOffset, rowOffset);
				// The offsets are only traced. The manager is told to reprocess, and only while
				// monitoring.
				_scriptTaskManager.ProcessUpdateApplicationSheetOffsets();
			}
		}

		void ClientTasksDataItemOnValueChanged(object sender, EventArgs eventArgs)
		{
			if (_weAreMontoring)
			{
				ResolveAndSubscribeToMoxieScriptTaskDefinitions();
			}
		}

		void DataServer_IsLatestQueryCompleted(object sender, OperationResultEventArgs<bool> e)
		{
			// UserState is the item that ProcessResolvedDataItem passed to IsLatest. Any other
			// user state becomes null and is ignored downstream.
			var arg = e.UserState as BackboneDataItem;
			ProcessLatestScriptOrTaskDataItem(arg);
		}

		void DisconnectAllSubscribedItems()
		{
			foreach (var item in _currentActiveTasks)
			{
				var dataItem = item.Value;
				if (dataItem != null)
				{
					dataItem.PropertyChanged -= TaskDataItemPropertyChanged;
					_scriptTaskManager.RemoveScriptTask(item.Key);
				}
			}
			_currentActiveTasks.Clear();

			foreach (var item in _currentScripts)
			{
				var itemValue = item.Value;
				if (itemValue != null)
				{
					itemValue.PropertyChanged -= ScriptItemOnPropertyChanged;
				}
			}
			_currentScripts.Clear();
		}


		/// <summary>
		/// Parse errors are traced and yield an empty list, and the caller then drops every tracked
		/// task.
		/// </summary>
		static List<string> GetActiveScriptTasksLocators(string rawScriptExecutionTaskConfiguration)
		{
			var locators = new List<string>();
			try
			{
				var config = new ClientConfigData(rawScriptExecutionTaskConfiguration);
				if (config.ScriptTaskExecutionEnabled)
				{ 
					// With execution enabled, Tasks {A:true, B:false} gives [A]. With execution
					// disabled the result is empty.
					locators.AddRange(config.Tasks.Where(t=>t.Value).Select(activeTask => activeTask.Key));
				}
			}
			catch (Exception ex)
			{
				Trace.TraceError("MoxieScriptTaskSource parsing error {0}", ex);
			}
			return locators;
		}

		/// <summary>
		/// Parses each tracked task's current definition and returns the keys whose script locator
		/// equals scriptId, ignoring case. Definitions with no locator never match.
		/// </summary>
		IEnumerable<string> GetAllTasksUsingScript(string scriptId)
		{
			var ret = new List<string>();

			foreach (var task in _currentActiveTasks)
			{
				var dataItem = task.Value;
				if (dataItem != null)
				{
					var rawTask = dataItem.Value as string;
					var relatedScriptId = ScriptTaskParser.GetScriptLocator(rawTask);
					if (!string.IsNullOrEmpty(relatedScriptId) &&
						string.Compare(scriptId, relatedScriptId, StringComparison.OrdinalIgnoreCase) == 0)
					{
						ret.Add(task.Key);
					}
				}
			}
			return ret;
		}

		void ParseTheTaskAndResolveEmbeddedScript(string rawTaskDefinition)
		{
			var locator = ScriptTaskParser.GetScriptLocator(rawTaskDefinition);
			if (!string.IsNullOrEmpty(locator))
			{
				ResolveAndSubscribeToScript(locator);
			}
		}

		void ProcessLatestScriptOrTaskDataItem(BackboneDataItem item)
		{
			if (item != null)
			{
				if (item.DataType == BackboneDataType.ScriptTaskDataType)
				{
					ProcessLatestTaskValue(item.Pointer);
				}
				else if (item.DataType == BackboneDataType.ScriptDataType)
				{
					ProcessLatestScriptValue(item.Pointer);
				}
			}
		}

		void ProcessLatestScriptValue(BackboneDataPointer pointer)
		{
			// The item is fetched through the connection by pointer rather than taken from the
			// event argument.
			var scriptModel = _connection[pointer] as BackboneDataItem;

			if (scriptModel != null && pointer != null)
			{
				// The handler is attached only when the script is first seen, so repeated results
				// don't stack subscriptions. Every call still pushes the value to the tasks using
				// the script.
				if (!_currentScripts.ContainsKey(pointer.FullPath))
				{
					_currentScripts.Add(pointer.FullPath, scriptModel);
					scriptModel.PropertyChanged += ScriptItemOnPropertyChanged;
				}

				ScriptValueUpdate(pointer.FullPath, scriptModel.Value as string);
			}
		}

		void ProcessLatestTaskValue(BackboneDataPointer pointer)
		{
			var scriptTaskModel = _connection[pointer] as BackboneDataItem;

			if (scriptTaskModel != null && scriptTaskModel.Value != null)
			{
				var taskId = scriptTaskModel.Pointer.FullPath;

				// The first arrival registers the task with the manager. Every arrival re-resolves
				// the script the definition points to.
				if (!_currentActiveTasks.ContainsKey(taskId))
				{
					_currentActiveTasks.Add(taskId, scriptTaskModel);
					scriptTaskModel.PropertyChanged += TaskDataItemPropertyChanged;
					if (_scriptTaskManager != null)
					{
						_scriptTaskManager.UpdateScriptTask(taskId, scriptTaskModel.Value as string);
					}
				}

				ParseTheTaskAndResolveEmbeddedScript(scriptTaskModel.Value as string);
			}
			else
			{
				Trace.TraceError("Task data item definition for {0} is null.", pointer);
			}
		}

		void ProcessResolvedDataItem(BackboneDataPointer pointer)
		{
			if (pointer != null)
			{
				var item = _connection[pointer] as BackboneDataItem;
				if (item != null)
				{
					// When connected, the answer comes back through IsLatestQueryCompleted with
					// the item as user state. When offline, the local value is used right away.
					if (_connection.LocalServer.IsDataServerConnected)
					{
						_connection.IsLatest(item, item);
					}
					else
					{
						ProcessLatestScriptOrTaskDataItem(item);
					}
				}
			}
		}

		void RemoveDeletedAndInactiveTasksFromCurrentTasks(List<string> newTasks)
		{
			//Removes tasks that have been removed/disabled from the sys:scripttasks:execution data item, from the current tasks.
			//Removes scripts associated with tasks that has been removed/disabled from the current scripts if no other task
			//is reference that script.

			var taskIds = _currentActiveTasks.Keys.ToArray();

			// Iterates over a copied key array because the loop removes entries from the
			// dictionary.
			foreach (var taskId in taskIds)
			{
				var bRemoveTask = false;

				if (!newTasks.Contains(taskId, StringComparer.OrdinalIgnoreCase))
				{
					bRemoveTask = true;
				}

				if (bRemoveTask)
				{
					// The locator is read before the task is removed, and the task is removed
					// before counting the script's users so that it doesn't count itself. Example:
					// if T1 and T2 share script S, dropping T1 keeps S, and dropping T2 as well
					// releases S.
					var locator = ScriptTaskParser.GetScriptLocator(_currentActiveTasks[taskId].Value as string);

					_currentActiveTasks.Remove(taskId);

					var tasksUsingScript = GetAllTasksUsingScript(locator);
					
					if (!tasksUsingScript.Any())
					{
						BackboneDataItem scriptItem;

						if (_currentScripts.TryGetValue(locator, out scriptItem))
						{
							if (scriptItem != null)
							{
								scriptItem.PropertyChanged -= ScriptItemOnPropertyChanged;
								_currentScripts.Remove(locator);
							}
						}
					}

					_scriptTaskManager.RemoveScriptTask(taskId);
				}
			}
		}

		void ResolveAndSubscribeToMoxieScriptTaskDefinitions()
		{
			try	
			{
				if (_scriptTasksDataItem == null) { return; }

				string rawScriptExecutionTaskData = _scriptTasksDataItem.Value as string;

				// A missing or empty configuration returns early and leaves all tracked tasks in
				// place. A value that fails to parse instead clears them.
				if (string.IsNullOrEmpty(rawScriptExecutionTaskData)) { return; }

				List<string> newTasks = GetActiveScriptTasksLocators(rawScriptExecutionTaskData);	

				// Stale tasks are removed before the listed ones are resolved again.
				RemoveDeletedAndInactiveTasksFromCurrentTasks(newTasks);

				foreach (var taskLocator in newTasks)
				{
					ResolveAndSubscribeToTask(taskLocator);
				}
			}
			catch (Exception ex)
			{
				Trace.TraceError("ResolveAndSubscribeToMoxieScriptTaskDefinitions {0}", ex);
				// Out-of-memory is rethrown. Any other exception stops here after being traced.
				if (ex is OutOfMemoryException) { throw; }
			}
		}

		void ResolveAndSubscribeToScript(string locator)
		{
			if (_connection != null && !string.IsNullOrEmpty(locator))
			{
				var pointer = _connection.ResolvePointer(locator);
				// A valid pointer is processed now. Otherwise the handler waits and detaches
				// itself after a successful resolution.
				if (pointer.IsValid)
				{
					ProcessResolvedDataItem(pointer);
				}
				else
				{
					pointer.PointerResolved += ScriptPointerResolved;
				}
			}
		}

		void ResolveAndSubscribeToTask(string taskLocator)
		{
			if (_connection != null && !string.IsNullOrEmpty(taskLocator))
			{
                var pointer = _connection.ResolvePointer(taskLocator);
				if (pointer.IsValid)
				{
					ProcessResolvedDataItem(pointer);
				}
				else
				{
					pointer.PointerResolved += TaskPointerResolved;
				}
			}
		}

		void ScriptItemOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var scriptItem = sender as BackboneDataItem;
			if (scriptItem != null)
			{
				if (e.PropertyName == "Value")
				{
					// Only still-tracked scripts push their new text to the tasks that use them.
					if (_currentScripts.ContainsKey(scriptItem.Pointer.FullPath))
					{
						ScriptValueUpdate(scriptItem.Pointer.FullPath, scriptItem.Value as string);
					}
				}
				else if (e.PropertyName == "IsDeleted" || e.PropertyName == "Name")
				{
					// On delete or rename, every key mapped to this item sends null script data to
					// its tasks and loses its handler. The keys are removed after the loop,
					// because the dictionary can't change while it is being enumerated.
					var itemIdsToRemove = new List<string>();
					foreach (var currentScriptById in _currentScripts)
					{
						if (currentScriptById.Value == scriptItem)
						{
							var scriptId = currentScriptById.Key;
							ScriptValueUpdate(scriptId, null);
							scriptItem.PropertyChanged -= ScriptItemOnPropertyChanged;
							itemIdsToRemove.Add(scriptId);
						}
					}

					foreach (var itemId in itemIdsToRemove)
					{
						_currentScripts.Remove(itemId);	
					}

				}
			}
		}

		void ScriptPointerResolved(object sender, PointerResolvedEventArgs e)
		{
			// A failed resolution leaves the handler attached.
			if (e.Successful)
			{
				var pointer = sender as BackboneDataPointer;
				if (pointer != null)
				{
					pointer.PointerResolved -= ScriptPointerResolved;
					ProcessResolvedDataItem(pointer);
				}
			}
		}

		void ScriptValueUpdate(string scriptName, string scriptXmlValue)
		{
			var tasksWithScript = GetAllTasksUsingScript(scriptName);

			foreach (var taskName in tasksWithScript)
			{
				_scriptTaskManager.UpdateScriptTaskScriptData(taskName, scriptXmlValue);
			}
		}

		void TaskDataItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var scriptTaskItem = sender as BackboneDataItem;
			if (scriptTaskItem == null)
			{
				return;
			}

			// The definition is read once and used both for the update and, on delete or rename,
			// to find the script locator.
			var taskDefinition = scriptTaskItem.Value as string;
			if (e.PropertyName == "Value")
			{
				var taskId = scriptTaskItem.Pointer.FullPath;

				if (_currentActiveTasks.ContainsKey(taskId))
				{
					// Only tracked tasks reach the manager, but the script is resolved even for
					// untracked items.
					_scriptTaskManager.UpdateScriptTask(taskId, taskDefinition);
				}
				ParseTheTaskAndResolveEmbeddedScript(taskDefinition);
			}

			if (e.PropertyName == "IsDeleted" || e.PropertyName == "Name")
			{
				var itemsToRemove = new List<string>();
				var kvps = _currentActiveTasks;
				foreach (var vkp in kvps)
				{
					if (vkp.Value == scriptTaskItem)
					{
						var taskName = vkp.Key;
						itemsToRemove.Add(taskName);

						var scriptId = ScriptTaskParser.GetScriptLocator(taskDefinition);
						var tasksUsingScript = GetAllTasksUsingScript(scriptId);

						if (!tasksUsingScript.Any())
						{
							BackboneDataItem scriptItem;

							if (_currentScripts.TryGetValue(scriptId, out scriptItem))
							{
								if (scriptItem != null)
								{
									scriptItem.PropertyChanged -= ScriptItemOnPropertyChanged;
								}
							}

							_currentScripts.Remove(scriptId);
						}

						_scriptTaskManager.RemoveScriptTask(taskName);
						scriptTaskItem.PropertyChanged -= TaskDataItemPropertyChanged;
					}
				}

				// Removal happens after the loop, because the dictionary can't change while it is
				// being enumerated.
				foreach (var taskName in itemsToRemove)
				{
					_currentActiveTasks.Remove(taskName);
				}
			}
		}

		void TaskPointerResolved(object sender, PointerResolvedEventArgs pointerResolvedEventArgs)
		{
			if (pointerResolvedEventArgs.Successful)
			{
				var pointer = sender as BackboneDataPointer;
				if (pointer != null)
				{
					// Detached on success so that a pointer is processed only once through this
					// path.
					pointer.PointerResolved -= TaskPointerResolved;
					ProcessResolvedDataItem(pointer);
				}
			}
		}
	}
}
