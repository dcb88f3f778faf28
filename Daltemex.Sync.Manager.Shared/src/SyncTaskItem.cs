using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Daltemex.Data;

namespace Daltemex.Sync.Manager.Shared
{
    /// <summary>
    /// A sync task of a Sync Service: its definition, kept as XML in a data item of the service's folder (named by the
    /// task's id), and its state as the service reports it in that item's system metadata ("Status": 1 active, 0
    /// not; "QueueLength": the items waiting) and in its log records. The item follows its data item's changes.
    /// </summary>
    public abstract class SyncTaskItem : INotifyPropertyChanged
    {
        public const string StatusMetadataName = "Status";
        public const string QueueLengthMetadataName = "QueueLength";

        private SyncTaskRunningStatusValue _RunningStatus;
        private ClientSyncTaskStatusValue _ClientSideTaskStatus;
        private string _LastAction = string.Empty;
        private int _QueueLength;

        protected SyncTaskItem()
        {
            Status = new SyncTaskStatus(((int)SyncTaskStatusValue.Inactive).ToString());
            ActionHistory = new ObservableCollection<string>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The data item the task is kept in; null until it was saved.</summary>
        public BackboneDataItem DataStore { get; private set; }

        /// <summary>The task in its direction's typed form.</summary>
        public abstract SyncTaskDefinitionAdapter Definition { get; }

        public Guid Id
        {
            get { return Definition.Id; }
        }

        public string Name
        {
            get { return Definition.Name; }
        }

        public TaskType SyncTaskType
        {
            get { return Definition.SyncTaskType; }
        }

        public SyncTaskStatus Status { get; private set; }

        public SyncTaskRunningStatusValue RunningStatus
        {
            get { return _RunningStatus; }
            set { _RunningStatus = value; OnPropertyChanged("RunningStatus"); }
        }

        /// <summary>The status last asked of the service from here.</summary>
        public ClientSyncTaskStatusValue ClientSideTaskStatus
        {
            get { return _ClientSideTaskStatus; }
            set { _ClientSideTaskStatus = value; OnPropertyChanged("ClientSideTaskStatus"); }
        }

        public int QueueLength
        {
            get { return _QueueLength; }
            private set { _QueueLength = value; OnPropertyChanged("QueueLength"); }
        }

        /// <summary>The last action the service logged for the task.</summary>
        public string LastAction
        {
            get { return _LastAction; }
            private set { _LastAction = value; OnPropertyChanged("LastAction"); }
        }

        /// <summary>The actions logged while the history is kept (see StartRedirectLastActionChanges).</summary>
        public ObservableCollection<string> ActionHistory { get; private set; }

        public bool IsKeepingLastActionHistory { get; private set; }

        /// <summary>The XML of the task (the task given, which may be another than this one).</summary>
        public string GenerateXml(SyncTaskItem task)
        {
            return SyncTaskDefinitionAdapter.GenerateXml(task.Definition);
        }

        /// <summary>Saves the task as a new data item of the service's folder, and follows it from then on.</summary>
        public void Save(BackboneConnection connection, BackboneDataFolder folder)
        {
            var item = new BackboneDataItem(Id.ToString(), GenerateXml(this), BackboneDataType.StringDataType);
            connection.AppendPublishItem(folder, item);
            Attach(item);
        }

        public void StartRedirectLastActionChanges()
        {
            IsKeepingLastActionHistory = true;
            OnPropertyChanged("IsKeepingLastActionHistory");
        }

        public void StopRedirectLastActionChanges()
        {
            IsKeepingLastActionHistory = false;
            OnPropertyChanged("IsKeepingLastActionHistory");
        }

        public void ClearActionHistory()
        {
            ActionHistory.Clear();
        }

        /// <summary>Takes a log record's action as the last one, and keeps it in the history while the history is kept.</summary>
        public void ProcessLastActionNotification(string lastAction)
        {
            LastAction = lastAction;
            if (IsKeepingLastActionHistory)
            {
                ActionHistory.Add(lastAction);
            }
        }

        /// <summary>Stops following the data item.</summary>
        public void Uninitialize()
        {
            if (DataStore != null)
            {
                DataStore.ValueChanged -= DataStore_ValueChanged;
                DataStore.PropertyChanged -= DataStore_PropertyChanged;
            }
        }

        internal void Attach(BackboneDataItem dataStore)
        {
            DataStore = dataStore;
            dataStore.ValueChanged += DataStore_ValueChanged;
            dataStore.PropertyChanged += DataStore_PropertyChanged;
            ReadState();
        }

        /// <summary>Takes the definition the data item holds now.</summary>
        protected abstract void Load(SyncTaskDefinitionCore definition);

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void DataStore_ValueChanged(object sender, EventArgs e)
        {
            SyncTaskDefinitionCore definition;
            try
            {
                definition = SyncTaskDefinitionCore.CreateInstance(DataStore.Value as string);
            }
            catch (FormatException)
            {
                return;
            }
            if (definition.SyncTaskType == SyncTaskType)
            {
                Load(definition);
                OnPropertyChanged("Definition");
                OnPropertyChanged("Name");
            }
        }

        private void DataStore_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SystemMetadata")
            {
                ReadState();
            }
        }

        private void ReadState()
        {
            MetaDataField field;
            var status = DataStore.SystemMetadata.TryGetValue(StatusMetadataName, out field) && field.Value != null
                ? field.Value.ToString() : ((int)SyncTaskStatusValue.Inactive).ToString();
            if (status != Status.Value)
            {
                Status.Value = status;
                ClientSideTaskStatus = ClientSyncTaskStatusValue.None;
                OnPropertyChanged("Status");
            }
            int queueLength;
            int.TryParse(DataStore.SystemMetadata.TryGetValue(QueueLengthMetadataName, out field) && field.Value != null ? field.Value.ToString() : null, out queueLength);
            if (queueLength != QueueLength)
            {
                QueueLength = queueLength;
            }
        }
    }

    /// <summary>A task of one direction, with its typed definition.</summary>
    public abstract class SyncTaskItem<TDefinition> : SyncTaskItem where TDefinition : SyncTaskDefinitionAdapter
    {
        private readonly Func<SyncTaskDefinitionCore, TDefinition> _Adapt;

        protected SyncTaskItem(TDefinition definition, Func<SyncTaskDefinitionCore, TDefinition> adapt)
        {
            TaskDefinition = definition;
            _Adapt = adapt;
        }

        public TDefinition TaskDefinition { get; private set; }

        public override SyncTaskDefinitionAdapter Definition
        {
            get { return TaskDefinition; }
        }

        protected override void Load(SyncTaskDefinitionCore definition)
        {
            TaskDefinition = _Adapt(definition);
            OnPropertyChanged("TaskDefinition");
        }
    }

    public class FileToDSSyncTaskItem : SyncTaskItem<FileToDSSyncTaskDefinitionCore>
    {
        public FileToDSSyncTaskItem(FileToDSSyncTaskDefinitionCore definition)
            : base(definition, d => d.GetFSToDSAdapter())
        {
        }
    }

    public class DSToFileSystemTaskItem : SyncTaskItem<DSToFileSystemTaskDefinitionCore>
    {
        public DSToFileSystemTaskItem(DSToFileSystemTaskDefinitionCore definition)
            : base(definition, d => d.GetDSToFSAdapter())
        {
        }
    }

    public class TwoWaySyncTaskItem : SyncTaskItem<TwoWaySyncTaskDefinitionCore>
    {
        public TwoWaySyncTaskItem(TwoWaySyncTaskDefinitionCore definition)
            : base(definition, d => d.GetTwoWaySyncAdapter())
        {
        }
    }

    public class InkToDSSyncTaskItem : SyncTaskItem<InkToDSSyncTaskDefinitionCore>
    {
        public InkToDSSyncTaskItem(InkToDSSyncTaskDefinitionCore definition)
            : base(definition, d => d.GetInkGalleryToDSSyncAdapter())
        {
        }
    }

    public class InkFolderToDSSyncTaskItem : SyncTaskItem<InkFolderToDSSyncTaskDefinitionCore>
    {
        public InkFolderToDSSyncTaskItem(InkFolderToDSSyncTaskDefinitionCore definition)
            : base(definition, d => d.GetInkFolderToDSSyncAdapter())
        {
        }
    }

    public class FileSystemToInkTaskItem : SyncTaskItem<FileSystemToInkSyncTaskDefinitionCore>
    {
        public FileSystemToInkTaskItem(FileSystemToInkSyncTaskDefinitionCore definition)
            : base(definition, d => d.GetFSToInkFolderAdapter())
        {
        }
    }

    public class DSToInkFolderTaskItem : SyncTaskItem<DSToInkFolderTaskDefinitionCore>
    {
        public DSToInkFolderTaskItem(DSToInkFolderTaskDefinitionCore definition)
            : base(definition, d => d.GetDSToInkFolderAdapter())
        {
        }
    }
}
