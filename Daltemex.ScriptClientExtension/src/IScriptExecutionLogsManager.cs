/*
 * Contract for recording execution logs per run request. The AddExecutionLogs overloads take a
 * message, a timestamp of a given kind, or a status with a run or manual mode. Callers can switch
 * log requests on or off, clear, update or read the logs as a string, count running instances and
 * listen for new logs.
 */
using System;
using Daltemex.Script.Decorators;
using Daltemex.Script.RunRequests;

namespace Daltemex.ScriptClientExtension
{
    public interface IScriptExecutionLogsManager
    {
        void AddExecutionLogs(ScriptRunRequest scriptTask, ScriptLogMessageType messageType, string message);

        void AddExecutionLogs(ScriptRunRequest scriptTask, ScriptLogTimeType scriptLogTimeType, DateTime scriptLogTime);

        void AddExecutionLogs(ScriptRunRequest scriptTask, ScriptEventStatus status, ScriptRunMode taskType);

        void AddExecutionLogs(ScriptRunRequest scriptTask, ScriptEventStatus status, ScriptManualModeType manualMode);

        void RequestExecutionLogs(bool enable);

        void ClearExecutionLogs();

        void UpdateExecutionLogs();

        string GetExecutionLogs();

        void UpdateScriptTaskInfo(string scriptTaskId, ScriptRunMode runMode, ScriptManualModeType modeType);

        int InstancesRunning { get; }

        event EventHandler ExecutionLogsAvailable;
    }
}
