using Daltemex.Script.RunRequests;

namespace Daltemex.ScriptClientExtension
{
    /// <summary>
    /// Entry point for the script engine on the client: sources, logs, status and request intake.
    /// </summary>
    public interface IClientScriptComponent
    {
        /// <summary>
        /// Enables script execution capability.
        /// </summary>
        void EnableScriptExecution();

        /// <summary>
        /// Disable script execution capability.
        /// </summary>
        void DisableScriptExecution();

        /// <summary>
        /// Shutdown all running scripts and deactivate.
        /// </summary>
        void Shutdown();

        void AddScriptSource(IMoxieScriptTaskSource source);

        IMoxieScriptTaskSource GetDefaultSource();

        IScriptExecutionLogsManager ExecutionLogManager { get; }

        ITasksStatusManager ExecutionTaskStatusManager { get; }

        bool IsScriptExecutionEnabled { get; }

        bool IsShutdown { get; }

        /// <summary>
        /// Queues a script run from an action, identified by its path.
        /// </summary>
        void AddScriptActionRequest(string requester, string scriptPath, string scriptText);

        /// <summary>
        /// Queues a manually triggered script described by the command info.
        /// </summary>
        void AddManualScriptRequest(string requester, ScriptCommandInfo scriptCommandInfo, string scriptText);
    }
}
