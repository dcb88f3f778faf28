/*
 * Prunes a status report's task entries whose names are no longer keys in a client configuration's
 * task list. It changes and returns the same CurrentStatusData instance, or returns null when
 * either argument is null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Daltemex.Configuration
{
    public static class TaskStatusHelper
    {
        /// <summary>
        /// Remove any status entries that dont exist in the clientconfig object
        /// </summary>
        /// <param name="status"></param>
        /// <param name="clientConfig"></param>
        /// <returns></returns>
        public static CurrentStatusData RemoveOldDeletedTaskStatusEntries(CurrentStatusData status, ClientConfigData clientConfig)
        {
            if (status == null || clientConfig == null)
            {
                return null;
            }
            // Keys are copied first, so the collection is changed only while this copy is
            // iterated. The lookup below uses the configuration dictionary's default
            // case-sensitive comparer.
            List<string> removals = new List<string>();
            foreach (KeyValuePair<string, TaskStatus> item in status.CurrentTasksStatus.TaskStatusCollection)
            {
                removals.Add(item.Key);
            }
            foreach (var item in removals)
            {
                if (!clientConfig.Tasks.ContainsKey(item))
                {
                    status.CurrentTasksStatus.TaskStatusCollection.Remove(item);
                }
            }
            return status;
        }
    }
}
