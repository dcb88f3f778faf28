using System;

using Daltemex.Script.RunRequests;

namespace Daltemex.ScriptClientExtension
{
    /// <summary>
    /// Individual debug message. 
    /// </summary>
    internal class ScriptTaskDebugMessageRecord
    {

        /// <summary>
        /// Gets or sets the debug message.
        /// </summary>
        /// <value>
        /// The debug message.
        /// </value>
        public string DebugMessage { get; set; }
        /// <summary>
        /// Gets or sets the debug message time stamp.
        /// </summary>
        /// <value>
        /// The debug message time stamp.
        /// </value>
        public DateTime DebugMessageTimeStamp { get; set; }
        /// <summary>
        /// Gets or sets the script's manual mode, if any, that led to its execution.
        /// </summary>
        /// <value>
        /// The manual mode.
        /// </value>
        public ScriptManualModeType ManualMode { get; set; }
        /// <summary>
        /// Gets or sets the script run mode that led to this script's execution.
        /// </summary>
        /// <value>
        /// The type of the run.
        /// </value>
        public ScriptRunMode RunMode { get; set; }
        /// <summary>
        /// Gets or sets the script task id, to allow for correlation with information in monitors.
        /// </summary>
        /// <value>
        /// The script path.
        /// </value>
        public string ScriptTaskId { get; set; }

        /// <summary>
        /// Gets the id of the task that executed this script, in a readable format.
        /// </summary>
        /// <value>
        /// The task identifier.
        /// </value>
        public string TaskId { get { return GetTaskId(ScriptTaskId); } }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptTaskDebugMessageRecord" /> class.
        /// </summary>
        /// <param name="scriptInfo">The script information.</param>
        public ScriptTaskDebugMessageRecord(ScriptRunRequest scriptInfo)
        {
            this.ScriptTaskId = scriptInfo.TaskId;
            this.RunMode = scriptInfo.RunMode;
            this.ManualMode = scriptInfo.ManualMode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptTaskDebugMessageRecord"/> class.
        /// </summary>
        public ScriptTaskDebugMessageRecord()
        {
        }

        /// <summary>
        /// Gets the formatted debug message.
        /// </summary>
        /// <returns></returns>
        public string GetFormattedDebugMessage()
        {
            // Example output: "2024-01-02 03:04:05 UTC\t[Player Manager->X]\tmsg" for the Player
            // mode, and "...\t[X]\tmsg" otherwise. The time is printed without a zone conversion.
            return ManualMode == ScriptManualModeType.Player?string.Format("{0} UTC{1}[Player Manager->{2}]{3}{4}", DebugMessageTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"), "\t", TaskId, "\t", this.DebugMessage):string.Format("{0} UTC{1}[{2}]{3}{4}", DebugMessageTimeStamp.ToString("yyyy-MM-dd HH:mm:ss"), "\t", TaskId, "\t", this.DebugMessage);
        }

        /// <summary>
        /// Determines whether the task path contains a guid.
        /// </summary>
        /// <param name="taskPath">The task path.</param>
        /// <returns></returns>
        private static bool ContainsGuid(string taskPath)
        {
            return taskPath.Contains("=GUID=");
        }

        /// <summary>
        /// Gets the readable task identifier.
        /// </summary>
        /// <param name="scriptTaskId">The script task identifier.</param>
        /// <returns></returns>
        private string GetTaskId(string scriptTaskId)
        {
            var taskId = scriptTaskId;

            // Example: "a|b|Task=:Btn=INVOKER=...=GUID=z" has the id "Task", the text before
            // "=INVOKER=" after its last '|'. The invoker is the text after the first "=:" and up
            // to "=GUID=".
            if (scriptTaskId.Contains("=INVOKER="))
            {
                taskId = taskId.Substring(0, taskId.IndexOf("=INVOKER="));
                taskId = taskId.Substring(taskId.LastIndexOf("|") + 1);
                var invoker = scriptTaskId.Substring(scriptTaskId.IndexOf("=:") + 2);
                // This throws if an id with "=INVOKER=" has no "=GUID=" after the "=:" mark.
                invoker = invoker.Substring(0, invoker.IndexOf("=GUID="));
                return string.Format("Action->{0}: {1}",invoker, taskId);
            }
            if (scriptTaskId.Contains("=GUID="))
            {
                taskId = scriptTaskId.Substring(0, scriptTaskId.IndexOf("=GUID="));
            }
            // Example: "a|b|Task=GUID=z" becomes "Task". An id with no '|' is returned whole,
            // because LastIndexOf returns -1 and +1 gives 0.
            return taskId.Substring(taskId.LastIndexOf("|") + 1);

        }

    }

    /// <summary>
    /// Results of a script execution.
    /// </summary>
    public class ScriptExecutionOutput
    {

        /// <summary>
        /// The information that the player produces by default
        /// </summary>
        public string[] Debug { get; set; }
        /// <summary>
        /// User Debug messages from a script task 
        /// </summary>
        public string DebugMessage { get; set; }
        /// <summary>
        /// Final outcome of a script task
        /// </summary>
        public string TaskStatus { get; set; }
        /// <summary>
        /// What commands attempted to change what variables
        /// </summary>
        public string[] Variables { get; set; }
        /// <summary>
        /// Errors from script task
        /// </summary>
        public string[] Errors { get; set; }

    }
}
