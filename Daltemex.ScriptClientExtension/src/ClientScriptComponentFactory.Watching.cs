using System.Collections.Generic;
using System.Diagnostics;
using Daltemex.Data;
using Daltemex.Script.Execution.Management;
using Daltemex.Script.Execution.Management.Watchers;

namespace Daltemex.ScriptClientExtension
{
    public static partial class ClientScriptComponentFactory
    {
        /// <summary>The connection of the script component, whose items the value watchers watch.</summary>
        private static BackboneConnection _watchedConnection;

        /// <summary>
        /// The value watcher of a ValueChanged task: it watches the task's locators (items, cells,
        /// ranges) on the component's connection and raises on that connection's dispatcher.
        /// </summary>
        private static ScriptEventLocatorWatcherDispatcherBound GetEventWatchingConfigForObjectLocator(UnwrappedScriptTask scriptTask, TraceSource traceSource)
        {
            var connection = _watchedConnection;
            if (connection == null || scriptTask == null || scriptTask.Event == null)
            {
                return null;
            }
            return new ScriptEventLocatorWatcherDispatcherBound(
                path => connection.GetTriggerIDataItem(path),
                traceSource,
                scriptTask.Event.WatchedLocators,
                new List<string>(),
                false,
                connection.Dispatcher,
                scriptTask.Id);
        }
    }
}
