
namespace Daltemex.ScriptClientExtension
{
    /// <summary>
    /// Keeps the collection of script tasks keyed by task id.
    /// </summary>
    public interface IScriptTaskManager
    {
        /// <summary>
        /// Add an action script task to the collection.
        /// </summary>
        void AddScriptActionTask(string requester, string scriptPath, string taskXml);

        /// <summary>
        /// Add a manual script task to the collection.
        /// </summary>
        void AddManualScriptTask(string requester, ScriptCommandInfo scriptCommandInfo, string taskXml);
        
        /// <summary>
        /// Update a script task.
        /// </summary>
        void UpdateScriptTask(string taskId, string taskXml);

        /// <summary>
        /// Update a script task with script data provided in <paramref name="scriptXml"/>.
        /// </summary>
        void UpdateScriptTaskScriptData(string taskId, string scriptXml);

        /// <summary>
        /// Remove a script task.
        /// </summary>
        void RemoveScriptTask(string taskId);

        /// <summary>
        /// Applies the offsets stored on the sources to the tasks.
        /// </summary>
        void ProcessUpdateApplicationSheetOffsets();
    }
}
