using System;

namespace Daltemex.Sync.Manager.Shared
{
    /// <summary>A task of one direction, with its two ends typed; it is saved through the general definition.</summary>
    public abstract class SyncTaskDefinitionAdapter
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public abstract TaskType SyncTaskType { get; }

        public SyncTaskDefinitionCore ToDefinition()
        {
            var definition = new SyncTaskDefinitionCore { Id = Id, Name = Name, SyncTaskType = SyncTaskType };
            CopyEnds(definition);
            return definition;
        }

        /// <summary>The XML the task is saved as.</summary>
        public static string GenerateXml(SyncTaskDefinitionAdapter task)
        {
            return task.ToDefinition().ToXml();
        }

        protected abstract void CopyEnds(SyncTaskDefinitionCore definition);
    }

    /// <summary>Files of a file-system folder copied into a data-server folder.</summary>
    public class FileToDSSyncTaskDefinitionCore : SyncTaskDefinitionAdapter
    {
        public FileSystemFolder Source { get; set; }

        public SourceDataServer Target { get; set; }

        public override TaskType SyncTaskType { get { return TaskType.FileSystemToDataServer; } }

        protected override void CopyEnds(SyncTaskDefinitionCore definition)
        {
            definition.SourceFileSystem = Source;
            definition.SourceDataServer = Target;
        }
    }

    /// <summary>Items of a data-server folder copied into a file-system folder.</summary>
    public class DSToFileSystemTaskDefinitionCore : SyncTaskDefinitionAdapter
    {
        public SourceDataServer Source { get; set; }

        public FileSystemFolder Target { get; set; }

        public override TaskType SyncTaskType { get { return TaskType.DataServerToFileSystem; } }

        protected override void CopyEnds(SyncTaskDefinitionCore definition)
        {
            definition.SourceDataServer = Source;
            definition.SourceFileSystem = Target;
        }
    }

    /// <summary>A file-system folder and a data-server folder kept the same both ways.</summary>
    public class TwoWaySyncTaskDefinitionCore : SyncTaskDefinitionAdapter
    {
        public FileSystemFolder Source { get; set; }

        public SourceDataServer Target { get; set; }

        public override TaskType SyncTaskType { get { return TaskType.TwoWaySync; } }

        protected override void CopyEnds(SyncTaskDefinitionCore definition)
        {
            definition.SourceFileSystem = Source;
            definition.SourceDataServer = Target;
        }
    }

    /// <summary>The pictures of an Ink gallery copied into a data-server folder.</summary>
    public class InkToDSSyncTaskDefinitionCore : SyncTaskDefinitionAdapter
    {
        public InkGalleryInfo Source { get; set; }

        public SourceDataServer Target { get; set; }

        public override TaskType SyncTaskType { get { return TaskType.InkToDataServer; } }

        protected override void CopyEnds(SyncTaskDefinitionCore definition)
        {
            definition.InkSourceGallery = Source;
            definition.SourceDataServer = Target;
        }
    }

    /// <summary>The files of an Ink folder copied into a data-server folder.</summary>
    public class InkFolderToDSSyncTaskDefinitionCore : SyncTaskDefinitionAdapter
    {
        public InkFolderInfo InkFolderInfo { get; set; }

        public SourceDataServer Target { get; set; }

        public override TaskType SyncTaskType { get { return TaskType.InkFolderToDataServer; } }

        protected override void CopyEnds(SyncTaskDefinitionCore definition)
        {
            definition.InkFolderInfo = InkFolderInfo;
            definition.SourceDataServer = Target;
        }
    }

    /// <summary>Files of a file-system folder copied into an Ink folder.</summary>
    public class FileSystemToInkSyncTaskDefinitionCore : SyncTaskDefinitionAdapter
    {
        public FileSystemFolder Source { get; set; }

        public InkFolderInfo InkFolderInfo { get; set; }

        public override TaskType SyncTaskType { get { return TaskType.FileSystemToInk; } }

        protected override void CopyEnds(SyncTaskDefinitionCore definition)
        {
            definition.SourceFileSystem = Source;
            definition.InkFolderInfo = InkFolderInfo;
        }
    }

    /// <summary>Items of a data-server folder copied into an Ink folder.</summary>
    public class DSToInkFolderTaskDefinitionCore : SyncTaskDefinitionAdapter
    {
        public SourceDataServer Source { get; set; }

        public InkFolderInfo Target { get; set; }

        public override TaskType SyncTaskType { get { return TaskType.DataServerToInkFolder; } }

        protected override void CopyEnds(SyncTaskDefinitionCore definition)
        {
            definition.SourceDataServer = Source;
            definition.InkFolderInfo = Target;
        }
    }
}
