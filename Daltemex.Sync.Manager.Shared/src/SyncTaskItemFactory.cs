using System;
using Daltemex.Data;

namespace Daltemex.Sync.Manager.Shared
{
    /// <summary>Makes the task of a definition's direction.</summary>
    public static class SyncTaskItemFactory
    {
        /// <summary>The task a data item of the service's folder holds, following the item; null when it holds none.</summary>
        public static SyncTaskItem CreateTaskInstance(BackboneDataItem dataItem)
        {
            SyncTaskItem task;
            try
            {
                task = CreateTaskInstance(SyncTaskDefinitionCore.CreateInstance(dataItem.Value as string));
            }
            catch (FormatException)
            {
                return null;
            }
            if (task != null)
            {
                task.Attach(dataItem);
            }
            return task;
        }

        /// <summary>A copy of a task given as XML (as copied to the clipboard), as a new task of its own id; null when it is none.</summary>
        public static SyncTaskItem CreateTaskInstance(string taskXml)
        {
            try
            {
                var definition = SyncTaskDefinitionCore.CreateInstance(taskXml);
                definition.Id = Guid.NewGuid();
                return CreateTaskInstance(definition);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>The new task of the definition; null for a definition of no direction.</summary>
        public static SyncTaskItem CreateTaskInstance(SyncTaskDefinitionCore definition)
        {
            switch (definition.SyncTaskType)
            {
                case TaskType.FileSystemToDataServer:
                    return new FileToDSSyncTaskItem(definition.GetFSToDSAdapter());
                case TaskType.DataServerToFileSystem:
                    return new DSToFileSystemTaskItem(definition.GetDSToFSAdapter());
                case TaskType.TwoWaySync:
                    return new TwoWaySyncTaskItem(definition.GetTwoWaySyncAdapter());
                case TaskType.InkToDataServer:
                    return new InkToDSSyncTaskItem(definition.GetInkGalleryToDSSyncAdapter());
                case TaskType.InkFolderToDataServer:
                    return new InkFolderToDSSyncTaskItem(definition.GetInkFolderToDSSyncAdapter());
                case TaskType.FileSystemToInk:
                    return new FileSystemToInkTaskItem(definition.GetFSToInkFolderAdapter());
                case TaskType.DataServerToInkFolder:
                    return new DSToInkFolderTaskItem(definition.GetDSToInkFolderAdapter());
                default:
                    return null;
            }
        }
    }
}
