/*
 * Declares what scripts can do with an application object: read its identity and name, keep named
 * metadata fields and react to their changes, and read status with its time and message. Status
 * comes at three levels: current, script-task and per-task. It also looks up named properties as
 * items, activates, deactivates or restarts tasks by identifier with a success flag, and deletes
 * the application.
 */
using System;


namespace Daltemex.Script.Api.Concrete
{
    public interface IMoxieApplication
    {
        Guid Guid { get; }
        bool IsDeleted { get; }
        string Locator { get; }
        string Name { get; }
        string Type { get; }
        void AddMetadataFieldValue(string fieldName, object value);
        bool ExistsMetadataField(string fieldName);
        string GetCurrentStatus();
        DateTime GetCurrentStatusDateTime();
        string GetCurrentStatusMessage();
        string GetCurrentScriptTasksStatus();
        DateTime GetCurrentScriptTasksStatusDateTime();
        string GetCurrentScriptTasksStatusMessage();
        string[] GetMetadataFieldNames();
        object GetMetadataFieldValue(string fieldName);
        IMoxieItem GetProperty(string propertyName);
        string GetTaskStatus(string taskIdentifier);
        DateTime GetTaskStatusDateTime(string taskIdentifier);
        string GetTaskStatusMessage(string taskIdentifier);
        bool MetadataFieldExists(string fieldName);
        void RemoveMetadataFieldValue(string fieldName);
        void SetMetadataFieldValue(string fieldName, object value);
        /// <summary>
        /// The handler receives an object and three string arrays; what each array holds is left to
        /// the implementation.
        /// </summary>
        void SetOnMetadataChangedHandler(Action<object, string[], string[], string[]> handler);
        bool TaskActivate(string taskIdentifier);
        bool TaskAssigned(string taskIdentifier);
        bool TaskDeactivate(string taskIdentifier);
        bool TaskRestart(string taskIdentifier);
        bool TaskStatusExists(string taskIdentifier);
        bool DeleteApplication();
    }
}
