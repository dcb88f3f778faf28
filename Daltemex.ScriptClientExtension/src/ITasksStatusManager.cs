/*
 * Contract for setting and removing a status message per script task.
 */
namespace Daltemex.ScriptClientExtension
{
    public interface ITasksStatusManager
    {
        void AddTaskStatus(string scriptTaskId, string message);
        void RemoveTaskStatus(string scriptTaskId);
    }
}
