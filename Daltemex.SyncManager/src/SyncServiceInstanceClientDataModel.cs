/*
 * Keeps a WPF-bindable view of one sync service instance folder: the constructor records the
 * folder and connection, works out the machine name from the folder's pointer path, then
 * subscribes to the folder's item collection and processes the items already in it. Each incoming
 * item is routed by name: three fixed names feed the remote browser model, the stored network
 * credential and the remote status log, and any item whose name parses as a Guid becomes a
 * SyncTaskItem in SyncTasks. Initialization progress is kept as OR-ed flags, and IsInitialized
 * turns true once all four bits are set. Task property changes arrive through weak event listeners
 * and make the UI re-read the queue total and re-query commands. Activation checks, naming helpers
 * and save/update methods work over the same SyncTasks collection, and UnInitialize detaches
 * everything BeginInit attached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Daltemex.Data;
using Daltemex.Sync.Manager.Shared;

namespace Daltemex.SyncManager
{
    public class SyncServiceInstanceClientDataModel : INotifyPropertyChanged, IWeakEventListener
    {
        #region FIELDS

        /// <summary>
        /// Names of the fixed items in the service instance folder; ProcessNewDataItems matches
        /// them case-insensitively before trying to read an item name as a Guid.
        /// </summary>
        private const string RemoteBrowseItemName = "RemoteBrowse";
        private const string RequestMetadataFieldName = "Request";
        private const string NetworkAccessItemName = "NetworkAccessInfo";
        private const string RemoteStatusItemName = "RemoteStatus";
        
        /// <summary>
        /// Holds the exact collection instance whose CollectionChanged was subscribed in BeginInit,
        /// so UnInitialize can detach from that same object.
        /// </summary>
        private INotifyCollectionChanged _SubItems;

        private ObservableCollection<SyncTaskItem> _SyncTasks = new ObservableCollection<SyncTaskItem>();
        /// <summary>
        /// Bit set of DataModelInitStatus values; the constructor seeds it with FolderAssigned and
        /// UpdateDataModelStatus only ever ORs more bits in.
        /// </summary>
        private DataModelInitStatus _DataModelStatus;
        private RemoteBrowserClientModel _RemoteBrowserModel;

		private string _SerivceInstanceMachineName;
		private BackboneDataItem _NetworkAccessInfoDataItem;
        private BackboneDataItem _RemoteBrowseDataItem;
        private BackboneDataItem _RemoteStatusDataItem;
		private int _TotalItemsInQueues;
		private bool _IsIntialized;

	    private BackboneDataFolder _Folder;
        #endregion


        #region PROPERTIES
        
        // Remote browser singleton - per queue
        public RemoteBrowserClientModel RemoteBrowserModelInstance
        {
            get
            {
                return (_RemoteBrowserModel);
            }
            private set
            {
                _RemoteBrowserModel = value;
                OnPropertyChanged("RemoteBrowserModelInstance");
            }
        }

	    public string SerivceInstanceMachineName
	    {
			get { return _SerivceInstanceMachineName;}
			set
		    {
				_SerivceInstanceMachineName = value;
				OnPropertyChanged("SerivceInstanceMachineName");
			}
	    }
		
        private BackboneDataItem NetworkAccessInfoDataItem
        {
            get { return _NetworkAccessInfoDataItem; }
        }

        private BackboneDataItem RemoteBrowseDataItem
        {
            get { return _RemoteBrowseDataItem; }
        }

        private BackboneDataItem RemoteStatusDataItem
        {
            get { return _RemoteStatusDataItem; }
        }

        public ObservableCollection<SyncTaskItem> SyncTasks
        {
            get { return _SyncTasks; }
        }

		public int TotalItemsInQueues
		{
            get
            {
                // Recomputed on every read from the current tasks' QueueLength values, so an empty
                // SyncTasks gives 0; CalculateSum only raises the change notification and lets the
                // binding call back here for the fresh sum.
                _TotalItemsInQueues = _SyncTasks.Select(o => o.QueueLength).Sum();
			    return _TotalItemsInQueues;
            }
			private set
			{
				_TotalItemsInQueues = value;
				OnPropertyChanged("TotalItemsInQueues");
			}
		}

        public bool IsInitialized
        {
            get { return _IsIntialized; }
            private set
            {
                _IsIntialized = value;
                OnPropertyChanged("IsInitialized");
            }
        }

        public BackboneDataFolder Folder
        {
            get { return _Folder; }
            private set
            {
                _Folder = value;
            }
        }

        public BackboneConnection Connection { get; private set; }

        #endregion

        #region EVENTS

        /// <summary>
        /// Subscribers are forwarded to the private _PropertyChanged event, which OnPropertyChanged
        /// raises.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }
        #endregion

       #region CONSTRUCTORS

        /// <summary>
        /// Both arguments are required; Folder must be assigned before GetServiceManchineName runs
        /// because that method reads _Folder, and BeginInit comes last so that every item processed
        /// during it already sees the folder and connection.
        /// </summary>
        public SyncServiceInstanceClientDataModel(BackboneDataFolder folder, BackboneConnection connection)
        {
            if (folder == null) throw new ArgumentNullException("folder", "Sync Service Application Folder");
	        if (connection == null) throw new ArgumentNullException("connection", "BackboneConnection");
	        Folder = folder;
	        Connection = connection;
            _DataModelStatus = DataModelInitStatus.FolderAssigned;
            SerivceInstanceMachineName = GetServiceManchineName();
			BeginInit();
        }

        #endregion

        #region FUNCTIONS

        // remove the subscriptions
        public void UnInitialize()
        {
            // unsubscribe from the service instance folder item changes
            if (_Folder != null)
            {
                _Folder.ItemsChanged -= _Folder_ItemsChanged;
            }
            // unsubscribe from the service instance folder subitems changes
            if (_SubItems != null)
            {
                _SubItems.CollectionChanged -= SyncServiceInstance_CollectionChanged;
            }

            // clean up the sync tasks collection
            if (SyncTasks != null)
            {
                // Each task is told to uninitialize before the collection is cleared, because
                // Clear removes them without calling anything on them.
                foreach (var task in SyncTasks)
                {
                    task.Uninitialize();
                }
                SyncTasks.Clear();
            }

            if (_RemoteBrowserModel != null)
            {
                _RemoteBrowserModel.Uninitialize();
            }

            if (_NetworkAccessInfoDataItem != null)
            {
                _NetworkAccessInfoDataItem.ValueChanged -= _NetworkAccessInfoDataItem_ValueChanged;
            }
        }
       
        // returns true if the tasks can be activated without conflicts, otherwise false
        public bool CanActivateTask(List<SyncTaskItem> taskListToActivate)
        {
            // Collects one flag per check; any true in it means a conflict and makes the method
            // return false at the next checkpoint.
            List<bool> conflictsCheck = new List<bool>();

            // First the selected tasks are checked against each other: for example, two selected
            // tasks whose data server paths are both "X" stop activation before the existing tasks
            // are even looked at.
            conflictsCheck.Add(SelectedTasksContainADataServerPathConflict(taskListToActivate));
            conflictsCheck.Add(SelectedTasksContainAFileSystemPathConflict(taskListToActivate));

            if (conflictsCheck.Contains(true))
                return false;

            // A selected task that is already active counts as a conflict at once; otherwise its
            // data server path is compared with every other active task in SyncTasks.
            foreach (var taskToActivate in taskListToActivate)
            {
                if (GetSyncTaskActive(taskToActivate))
                {
                    conflictsCheck.Add(true);
                    break;
                }
                else
                {
                    conflictsCheck.Add(ContainsDataServerPathConflict(taskToActivate));
                }
            }

            if (conflictsCheck.Contains(true))
                return false;

            // The file system path is checked only after every data server path check has passed.
            foreach (var taskToActivate in taskListToActivate)
            {
                conflictsCheck.Add(ContainsFileSystemPathConflict(taskToActivate));
            }

            if (conflictsCheck.Contains(true))
                return false;

            return true;
        }

        /// <summary>
        /// Returns true when another active task in SyncTasks uses the same data server path,
        /// ignoring case; any exception thrown while reading paths or status is swallowed and
        /// reported as no conflict.
        /// </summary>
        private bool ContainsDataServerPathConflict(SyncTaskItem task)
        {
            string dataServerPath = GetSyncDataServerPath(task.SyncTaskType, task);
            
            try
            {
                foreach (SyncTaskItem t in SyncTasks)
                {
                    // The nested if is the body of this one, so the path is only compared for
                    // tasks that are a different object by Equals and are currently active.
                    if (!t.Equals(task) && GetSyncTaskActive(t))

                        if (GetSyncDataServerPath(t.SyncTaskType, t).Equals(dataServerPath, StringComparison.OrdinalIgnoreCase))
                            return true;
                }
            }
            catch (Exception) { }

            return false;
        }

        /// <summary>
        /// Uses List.Contains, so paths are compared exactly and with case; a task type that
        /// GetSyncDataServerPath does not recognise yields an empty string, and two such tasks in
        /// the selection match each other.
        /// </summary>
        private bool SelectedTasksContainADataServerPathConflict(List<SyncTaskItem> tasks)
        {
            List<string> taskDataPaths = new List<string>();

            foreach (var item in tasks)
            {
                string tempDataServerPath = GetSyncDataServerPath(item.SyncTaskType, item);

                if (!taskDataPaths.Contains(tempDataServerPath))
                    taskDataPaths.Add(tempDataServerPath);
                else
                    return true;
            }

            return false;
        }


        private bool SelectedTasksContainAFileSystemPathConflict(List<SyncTaskItem> tasks)
        {
            List<string> taskFileSystemPaths = new List<string>();

            foreach (var item in tasks)
            {
                string tempFileSystemPath = GetSyncFileSystemPath(item);

                if (!taskFileSystemPaths.Contains(tempFileSystemPath))
                    taskFileSystemPaths.Add(tempFileSystemPath);
                else
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Case-insensitive variant that reports whether any task in the list already has the given
        /// file system path.
        /// </summary>
        private bool SelectedTasksContainAFileSystemPathConflict(List<SyncTaskItem> tasks, string filePath)
        {
            foreach (SyncTaskItem t in tasks)
            {
                if (GetSyncFileSystemPath(t).Equals(filePath, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        private bool ContainsFileSystemPathConflict(SyncTaskItem task)
        {
            string fileSystemPath = GetSyncFileSystemPath(task);

            // Ink gallery and ink folder tasks with no file system name are never in conflict; any
            // other task type with an empty path still goes on to compare against active tasks.
            if (string.IsNullOrEmpty(fileSystemPath))
            {
                if (task is InkToDSSyncTaskItem)
                    return false;
                else if (task is InkFolderToDSSyncTaskItem)
                    return false;
            }

            foreach (SyncTaskItem t in SyncTasks)
            {
                if (!t.Equals(task) && GetSyncTaskActive(t))

                    if (GetSyncFileSystemPath(t).Equals(fileSystemPath, StringComparison.OrdinalIgnoreCase))
                        return true;
            }

            return false;
        }

        /// <summary>
        /// Maps each task type to the side of its definition that lives on the data server: Target
        /// for file-to-server, two-way and both ink types, Source for server-to-file-system, and
        /// the ink folder path for file-system-to-ink. The first matching type check wins, and an
        /// unknown type gives an empty string.
        /// </summary>
        private string GetSyncDataServerPath(TaskType syncTaskType, SyncTaskItem task)
        {
            FileToDSSyncTaskItem tempFileToDSSyncTask = task as FileToDSSyncTaskItem;
            if (tempFileToDSSyncTask != null)
            {
                return tempFileToDSSyncTask.TaskDefinition.Target.Path;
            }

            DSToFileSystemTaskItem tempDSToFileSystemTask = task as DSToFileSystemTaskItem;
            if (tempDSToFileSystemTask != null)
            {
                return tempDSToFileSystemTask.TaskDefinition.Source.Path;
            }

            TwoWaySyncTaskItem tempTwoWaySyncTask = task as TwoWaySyncTaskItem;
            if (tempTwoWaySyncTask != null)
            {
                return tempTwoWaySyncTask.TaskDefinition.Target.Path;
            }

            InkToDSSyncTaskItem tempInkSyncTask = task as InkToDSSyncTaskItem;
            if (tempInkSyncTask != null)
            {
                return tempInkSyncTask.TaskDefinition.Target.Path;
            }

            InkFolderToDSSyncTaskItem tempInkFolderSyncTask = task as InkFolderToDSSyncTaskItem;
            if (tempInkFolderSyncTask != null)
            {
                return tempInkFolderSyncTask.TaskDefinition.Target.Path;
            }

            FileSystemToInkTaskItem tempFileSystemToInkTask = task as FileSystemToInkTaskItem;
            if (tempFileSystemToInkTask != null)
            {
                return tempFileSystemToInkTask.TaskDefinition.InkFolderInfo.Path;
            }

            return string.Empty;
        }

        /// <summary>
        /// Mirror of GetSyncDataServerPath for the local side: Source or Target path for the
        /// file-based types, and the folder name or gallery name for the two ink types, which is
        /// why those can be empty; an unknown type gives an empty string.
        /// </summary>
        private string GetSyncFileSystemPath(SyncTaskItem task)
        {
            FileToDSSyncTaskItem tempFileToDSSyncTask = task as FileToDSSyncTaskItem;
            if (tempFileToDSSyncTask != null)
            {
                return tempFileToDSSyncTask.TaskDefinition.Source.Path;
            }
            DSToFileSystemTaskItem tempDSToFileSystemTask = task as DSToFileSystemTaskItem;
            if (tempDSToFileSystemTask != null)
            {
                return tempDSToFileSystemTask.TaskDefinition.Target.Path;
            }

            TwoWaySyncTaskItem tempTwoWaySyncTask = task as TwoWaySyncTaskItem;
            if (tempTwoWaySyncTask != null)
            {
                return tempTwoWaySyncTask.TaskDefinition.Source.Path;
            }

            FileSystemToInkTaskItem tempFileSystemToInkTask = task as FileSystemToInkTaskItem;
            if (tempFileSystemToInkTask != null)
            {
                return tempFileSystemToInkTask.TaskDefinition.Source.Path;
            }

            InkFolderToDSSyncTaskItem tempInkFolderSyncTask = task as InkFolderToDSSyncTaskItem;
            if (tempInkFolderSyncTask != null)
            {
                return tempInkFolderSyncTask.TaskDefinition.InkFolderInfo.FolderName;
            }

            InkToDSSyncTaskItem tempInkSyncTask = task as InkToDSSyncTaskItem;
            if (tempInkSyncTask != null)
            {
                return tempInkSyncTask.TaskDefinition.Source.GalleryName;
            }

            return string.Empty;
        }

        private bool GetSyncTaskActive(SyncTaskItem task)
        {
            // A task counts as active when the text of Status.Value equals "1", so both the number
            // 1 and the string "1" match and every other value means inactive.
            string active = 1.ToString(CultureInfo.InvariantCulture);
            string isTaskActive = task.Status.Value.ToString();

            if (string.Compare(isTaskActive, active, StringComparison.OrdinalIgnoreCase) == 0)
                return true;

            return false;
        }

        /// <summary>
        /// Only tasks held by this model are redirected; a task from elsewhere is ignored without
        /// error, and StopActionHistory follows the same rule.
        /// </summary>
        public void StartActionHistory(SyncTaskItem task)
        {
            if (!SyncTasks.Contains(task))
                return;

            task.StartRedirectLastActionChanges();
        }

        public void StopActionHistory(SyncTaskItem task)
        {
            if (!SyncTasks.Contains(task))
                return;

            task.StopRedirectLastActionChanges();
        }

        public void DeleteTasks(IList<SyncTaskItem> list)
        {
        }

        /// <summary>
        /// A task without a DataStore item is handed this model's connection and folder through
        /// task.Save; a task that already has one just gets its XML written back into that item's
        /// value.
        /// </summary>
        public void SaveTask(SyncTaskItem task)
        {
            if (task.DataStore == null)
            {
                task.Save(this.Connection, this.Folder);
                return;
            }

            task.DataStore.Value = task.GenerateXml(task);
        }

        /// <summary>
        /// Does nothing when the task has no DataStore yet. Otherwise newVersion is serialized with
        /// the generator that matches its SyncTaskType and written into the existing item; a type
        /// not listed here leaves the stored value unchanged.
        /// </summary>
        public void UpdateTask(SyncTaskItem task, SyncTaskDefinitionCore newVersion)
        {
            if (task.DataStore == null)
                return;

            if (newVersion.SyncTaskType == TaskType.DataServerTofileSystem)
            {
                task.DataStore.Value = DSToFileSystemTaskDefinitionCore.GenerateXml(newVersion.GetDSToFSAdapter());
            }
            if (newVersion.SyncTaskType == TaskType.FileSystemToDataServer)
            {
                task.DataStore.Value = FileToDSSyncTaskDefinitionCore.GenerateXml(newVersion.GetFSToDSAdapter());
            }
            if (newVersion.SyncTaskType == TaskType.TwoWaySync)
            {
                task.DataStore.Value = TwoWaySyncTaskDefinitionCore.GenerateXml(newVersion.GetTwoWaySyncAdapter());
            }
            if (newVersion.SyncTaskType == TaskType.InkToDataServer)
            {
                // For the ink types, the definition's SyncId is set to the data store item's name
                // before it is serialized, so the stored XML always names the item it lives in.
                if (newVersion.InkSourceGallery.SyncId != task.DataStore.Name)
                {
                    newVersion.InkSourceGallery.SyncId = task.DataStore.Name;
                }
                task.DataStore.Value = InkToDSSyncTaskDefinitionCore.GenerateXml(newVersion.GetInkGalleryToDSSyncAdapter());
            }
            if (newVersion.SyncTaskType == TaskType.InkFolderToDataServer)
            {
                if (newVersion.InkFolderInfo.SyncId != task.DataStore.Name)
                {
                    newVersion.InkFolderInfo.SyncId = task.DataStore.Name;
                }
                task.DataStore.Value = InkFolderToDSSyncTaskDefinitionCore.GenerateXml(newVersion.GetInkFolderToDSSyncAdapter());
            }
        }

        /// <summary>
        /// Never returns null: a missing item, an empty value or a parse failure all produce an
        /// empty NetworkCredential.
        /// </summary>
        public NetworkCredential GetNetworkAccessInfo()
        {
            NetworkCredential accInfo = null;

            if (_NetworkAccessInfoDataItem != null)
            {
                accInfo = GetNetworkCreadentialFromString(_NetworkAccessInfoDataItem.Value as string);
            }
            if (accInfo == null)
            {
                accInfo = new NetworkCredential();
            }

            return accInfo;
        }

        public void SaveNetworkAccessInfo(NetworkCredential nc)
        {
            if (nc != null)
            {
                // Stored as three lines in the order user name, domain, password, which is the
                // order GetNetworkCreadentialFromString reads them back; a null field is written
                // as an empty line, so a credential with a null domain comes back with an empty
                // domain. A null credential or a missing item stores nothing.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(nc.UserName);
                sb.AppendLine(nc.Domain);
                sb.AppendLine(nc.Password);

                string dataToEncrypt = sb.ToString();
                if (_NetworkAccessInfoDataItem != null)
                {
                    _NetworkAccessInfoDataItem.Value = SMEncryptDecryptFips.Encrypt(dataToEncrypt);
                }
            }
        }

        /// <summary>
        /// Both the empty-collection case and the no-matching-name case give the default prefix
        /// followed by " 1".
        /// </summary>
        public string GetNextTaskName()
        {
            if (SyncTasks.Count == 0)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0} {1}", MessageResources.TaskNameDefaultValue,"1");
            }

            // Only file-to-server, server-to-file-system and two-way task names are considered
            // here; Union also drops duplicate names.
            IEnumerable<string> tasksPullList = SyncTasks.Where(t => t is FileToDSSyncTaskItem).Select(t => ((FileToDSSyncTaskItem)t).TaskDefinition.Name);
            IEnumerable<string> tasksPushList = SyncTasks.Where(t => t is DSToFileSystemTaskItem).Select(t => ((DSToFileSystemTaskItem)t).TaskDefinition.Name);
            IEnumerable<string> tasksTwoWayList = SyncTasks.Where(t => t is TwoWaySyncTaskItem).Select(t => ((TwoWaySyncTaskItem)t).TaskDefinition.Name);

            IEnumerable<string> allTaskList = tasksPullList.Union(tasksPushList).Union(tasksTwoWayList);
            IEnumerable<string> newTaskList = allTaskList.Where(t => t.StartsWith(MessageResources.TaskNameDefaultValue, StringComparison.OrdinalIgnoreCase));

            if (newTaskList.Count() == 0)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0} {1}", MessageResources.TaskNameDefaultValue, "1");
            }

            return GenerateNameWithSpace(newTaskList.ToList(), MessageResources.TaskNameDefaultValue);
        }

        /// <summary>
        /// An empty or null name is never unique. The task whose DataStore pointer Guid equals
        /// taskId is left out, so a task keeps passing this check under its own name; the
        /// comparison ignores case.
        /// </summary>
        public bool IsTaskNameUnique(string taskName, Guid taskId)
        {
            if (string.IsNullOrEmpty(taskName))
            {
                return false;
            }
            IEnumerable<string> tasksPullList = SyncTasks.Where(t => t is FileToDSSyncTaskItem && !t.DataStore.Pointer.Guid.Equals(taskId)).Select(t => ((FileToDSSyncTaskItem)t).TaskDefinition.Name);
            IEnumerable<string> tasksPushList = SyncTasks.Where(t => t is DSToFileSystemTaskItem && !t.DataStore.Pointer.Guid.Equals(taskId)).Select(t => ((DSToFileSystemTaskItem)t).TaskDefinition.Name);
            IEnumerable<string> tasksTwoWayList = SyncTasks.Where(t => t is TwoWaySyncTaskItem && !t.DataStore.Pointer.Guid.Equals(taskId)).Select(t => ((TwoWaySyncTaskItem)t).TaskDefinition.Name);
            IEnumerable<string> allTaskList = tasksPullList.Union(tasksPushList).Union(tasksTwoWayList);
            int duplicateCount = allTaskList.Where(s => string.Compare(s, taskName, StringComparison.OrdinalIgnoreCase) == 0).Count();
            return duplicateCount == 0;
        }

        /// <summary>
        /// Sets the ParentFolderResolved bit, so after construction the status holds FolderAssigned
        /// and ParentFolderResolved; the other two bits can only come from the RemoteBrowse and
        /// NetworkAccessInfo items.
        /// </summary>
        private void BeginInit()
        {
            UpdateDataModelStatus(DataModelInitStatus.ParentFolderResolved);
            
            // subscribe for the folder item changes
            _Folder.ItemsChanged += _Folder_ItemsChanged;

            // subscribe for the folder subitems changes
            _SubItems = _Folder.Items;
            // The subscription is made before the existing items are processed, and the same
            // collection is then walked once to pick up items that are already there.
            _SubItems.CollectionChanged += SyncServiceInstance_CollectionChanged;

            // process the existing items in the service instance folder
            ProcessNewDataItems(_Folder.Items);
        }

        /// <summary>
        /// Move actions are not handled, since they only change positions within the folder.
        /// </summary>
        private void SyncServiceInstance_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // process items added to service instance folder
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                ProcessNewDataItems(e.NewItems);
            }

            // process items removed from to service instance folder
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                ProcessOldDataItems(e.OldItems);
            }

            // process items replaced in service instance folder
            if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                // process the old items in the service instance folder
                ProcessOldDataItems(e.OldItems);
                // process the new items in the service instance folder
                ProcessNewDataItems(e.NewItems);
            }

            // On Reset the event args normally carry null item lists; only non-null lists are
            // passed on to the process methods.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // process the old items in the service instance folder
                if (e.OldItems != null)
                    ProcessOldDataItems(e.OldItems);
                // process the new items in the service instance folder
                if (e.NewItems != null)
                    ProcessNewDataItems(e.NewItems);
            }
        }

        void _Folder_ItemsChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Removes every task whose DataStore equals a removed item and drops its QueueLength
        /// listener; removal of one of the fixed items leaves its field and handlers as they are.
        /// </summary>
        private void ProcessOldDataItems(IList oldItems)
        {
            foreach (var item in oldItems)
            {
                if (item is BackboneDataItem)
                {
                    // ToList copies the matches first, so _SyncTasks can be changed while the loop
                    // runs.
                    var droppedSyncTaskItems = _SyncTasks.Where(t => t.DataStore.Equals(item)).ToList();
                    foreach (SyncTaskItem stItem in droppedSyncTaskItems)
                    {
                        _SyncTasks.Remove(stItem);
                        PropertyChangedEventManager.RemoveListener(stItem, this, "QueueLength");
                    }
                }
            }
        }

        private void ProcessNewDataItems(IList newItems)
        {
            foreach (var item in newItems)
            {
                // RemoteBrowse, NetworkAccessInfo and RemoteStatus are permanent items;
                // any item named by a guid is considered a sync task item container.
                BackboneDataItem dItem = item as BackboneDataItem;
                if (dItem != null)
                {
                    if (string.Compare(dItem.Name, RemoteBrowseItemName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        CheckRemoteBrowseDataItem(dItem);
                        continue;
                    }
                    if (string.Compare(dItem.Name, NetworkAccessItemName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        CheckNetworkAccessDataItem(dItem);
                        continue;
                    }
                    if (string.Compare(dItem.Name, RemoteStatusItemName, StringComparison.OrdinalIgnoreCase)==0)
                    {
                        CheckRemoteStatusDataItem(dItem);
                        continue;
                    }
                    
                    // The Guid constructor throws for a name that is not a Guid, and such items
                    // are skipped.
                    Guid temp;
                    try
                    {
                        temp = new Guid(dItem.Name);
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    // The factory may return null, in which case nothing is added and no listener
                    // is registered.
                    SyncTaskItem task = SyncTaskItemFactory.CreateTaskInstance(dItem);
                    if (task != null)
                    {
                        // PropertyChangedEventManager holds these listeners weakly, so a task does
                        // not keep this model alive; every notification reaches ReceiveWeakEvent.
                        PropertyChangedEventManager.AddListener(task, this, "QueueLength");
                        PropertyChangedEventManager.AddListener(task, this, "Status.Value");
                        _SyncTasks.Add(task);
                    }
                }
            }
        }

        /// <summary>
        /// Detaches itself on the first call, so it runs only once per pointer, and sets
        /// ParentFolderResolved only when the pointer resolved to a valid target.
        /// </summary>
        private void _PointerToParent_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer p = sender as BackboneDataPointer;
            p.PointerResolved -= _PointerToParent_PointerResolved;

            if (p.IsValid)
            {
                UpdateDataModelStatus(DataModelInitStatus.ParentFolderResolved);
            }
        }

        /// <summary>
        /// Keeps the item, listens to its value changes and sets the NetworkAccessInfoResolved bit;
        /// the stored credential is read on demand by GetNetworkAccessInfo.
        /// </summary>
        private void CheckNetworkAccessDataItem(BackboneDataItem dItem)
        {
            if (string.Compare(dItem.Name,NetworkAccessItemName,StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }
            _NetworkAccessInfoDataItem = dItem;
            _NetworkAccessInfoDataItem.ValueChanged += _NetworkAccessInfoDataItem_ValueChanged;
            UpdateDataModelStatus(DataModelInitStatus.NetworkAccessInfoResolved);
        }

        /// <summary>
        /// Keeps the item and listens for value changes, which are forwarded to UpdateTaskProgress;
        /// unlike the other fixed items it sets no initialization bit.
        /// </summary>
        private void CheckRemoteStatusDataItem(BackboneDataItem dItem)
        {
            if (string.Compare(dItem.Name, RemoteStatusItemName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }
            _RemoteStatusDataItem = dItem;
            RemoteStatusDataItem.ValueChanged += RemoteStatusDataItem_ValueChanged;

        }

        /// <summary>
        /// Variant that takes the status item from a folder: the "Log" item inside its "Data" child
        /// folder.
        /// </summary>
        private void CheckRemoteStatusDataItem(BackboneDataFolder folder)
        {
            BackboneDataFolder dataFolder = folder.FindChild("Data");
            _RemoteStatusDataItem = dataFolder.FindItem("Log");
            RemoteStatusDataItem.ValueChanged += RemoteStatusDataItem_ValueChanged;
        }

        private void RemoteStatusDataItem_ValueChanged(object sender, EventArgs e)
        {
            // Status changes with no value are ignored; otherwise the value's text is parsed as a
            // log record.
            if (_RemoteStatusDataItem != null && _RemoteStatusDataItem.Value != null)
            {
                String data = _RemoteStatusDataItem.Value.ToString();
                UpdateTaskProgress(data);
            }
        }

        private NetworkCredential GetNetworkCreadentialFromString(string encryptedData)
        {
            NetworkCredential result = null;
            //<Encrypted accInfo as string>
            if (String.IsNullOrEmpty(encryptedData))
            {
                return result;
            }

            // Decryption runs outside the try block, so only the line reading and credential
            // construction are guarded.
            string dataToDecrypt = SMEncryptDecryptFips.Decrypt(encryptedData);
            try
            {
                string userName = null;
                string domain = null;
                string password = null;
                using (StringReader sr = new StringReader(dataToDecrypt))
                {
                    userName = sr.ReadLine();
                    domain = sr.ReadLine();
                    password = sr.ReadLine();
                }
                // ReadLine returns null for lines missing from the decrypted text, so a value with
                // fewer than three lines still produces a credential, with null for the absent
                // parts.
                result = new NetworkCredential(userName, password, domain);
            }
            catch (Exception)
            {
                return result;
            }
            return result;
        }

        /// <summary>
        /// Splits the folder pointer path on '|' and returns the second-to-last segment: "A|B|C"
        /// gives "B", while a path with two or fewer segments, such as "A|B", gives an empty
        /// string.
        /// </summary>
        private string GetServiceManchineName()
        {
            if (_Folder != null)
            {
                string pointerText = _Folder.Pointer.Path;
                string[] pathSegments = pointerText.Split('|');
                if (pathSegments.Length > 2)
                {
                    return pathSegments[pathSegments.Length - 2];
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Walks the names in list order and keeps v as the highest number seen, stopping as soon
        /// as "prefix v+1" is free; the result is v+1. With prefix "Task" and ["Task 1", "Task 2",
        /// "Task 5"], v becomes 1, "Task 2" is taken, v becomes 2, "Task 3" is free, so "Task 3" is
        /// returned. Because the walk stops early, order matters: ["Task 5", "Task 1"] gives "Task
        /// 6".
        /// </summary>
        private static string GenerateNameWithSpace(List<string> list, string prefixString)
        {
            char ch = ' ';
            string format = "{0}" + ch + "{1}";

            int v = 0;
            int prefixLength = prefixString.Length;

            foreach (string s in list)
            {
                if (prefixLength != s.Length)
                {
                    int number = 0;
                    // Skips the prefix plus one separator character; if what remains is not a
                    // whole number, for example "Task A", the name is ignored.
                    if (Int32.TryParse(s.Substring(prefixLength + 1), out number))
                    {
                        if (number > v)
                        {
                            v = number;
                        }

                        if (!list.Contains(string.Format(CultureInfo.InvariantCulture, format, prefixString, v + 1)))
                        {
                            break;
                        }
                    }
                }
            }
            v++;
            return string.Format(CultureInfo.InvariantCulture, format, prefixString, v);
        }

        #endregion

        #region HELPERS

        /// <summary>
        /// Single-bit flags combined with OR; Valid is all four bits together (1 | 2 | 4 | 8 = 15).
        /// </summary>
        [FlagsAttribute]
        private enum DataModelInitStatus
        {
            Invalid = 0,
            FolderAssigned = 1,
            ParentFolderResolved = 2,
            RemoteBrowserClientModelBuild = 4,
            NetworkAccessInfoResolved = 8,
            Valid = FolderAssigned | ParentFolderResolved | RemoteBrowserClientModelBuild | NetworkAccessInfoResolved
        }

        /// <summary>
        /// Bits are only added, never cleared, so once the status reaches Valid IsInitialized stays
        /// true through later calls; a change notification is raised on every call, even when the
        /// value stays the same.
        /// </summary>
        private void UpdateDataModelStatus(DataModelInitStatus newStatus)
        {
            _DataModelStatus |= newStatus;

            IsInitialized = (_DataModelStatus == DataModelInitStatus.Valid) ? (true) : (false);
        }


        void _NetworkAccessInfoDataItem_ValueChanged(object sender, EventArgs e)
        {
        }

        private void CheckRemoteBrowseDataItem(BackboneDataItem dItem)
        {
            // Repeats the name test with an exact, case-sensitive comparison, unlike the
            // case-insensitive match in ProcessNewDataItems.
            if (dItem.Name != RemoteBrowseItemName)
            {
                return;
            }
            _RemoteBrowseDataItem = dItem;
            if (_RemoteBrowserModel != null)
            {
                _RemoteBrowserModel.Uninitialize();
            }
            // Any earlier browser model is uninitialized and replaced; the field is written
            // directly, so no change notification for RemoteBrowserModelInstance is raised here.
            _RemoteBrowserModel = new RemoteBrowserClientModel(dItem);
            UpdateDataModelStatus(DataModelInitStatus.RemoteBrowserClientModelBuild);
        }
        #endregion

        #region Weak Events

        /// <summary>
        /// Runs for every weak PropertyChanged delivery; the TotalItemsInQueues notification makes
        /// bindings read the getter, which recomputes the sum, and InvalidateRequerySuggested makes
        /// WPF re-evaluate command CanExecute states.
        /// </summary>
        void CalculateSum(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("TotalItemsInQueues");
            CommandManager.InvalidateRequerySuggested();
        }


        /// <summary>
        /// Does nothing when there are no tasks or the text does not parse as a SyncTaskLogRecord.
        /// </summary>
        private void UpdateTaskProgress(string rawLastAction)
        {
            // Get log record log record and use it
            SyncTaskLogRecord logRec = null;
            if (SyncTasks != null && SyncTasks.Count > 0 &&
                SyncTaskLogRecord.TryCreate(rawLastAction, out logRec) && logRec != null)
            {

                string lastAction = logRec.RawMessageRecord;

                // A record whose SyncItemTaskId matches no task is ignored; RunningStatus is
                // updated only when the record carries one.
                SyncTaskItem syncTaskItem = SyncTasks.Where(s => s.Id == logRec.SyncItemTaskId).FirstOrDefault();
                if (syncTaskItem != null)
                {
                    syncTaskItem.ProcessLastActionNotification(lastAction);
                    if (logRec.RunningStatus != null)
                    {
                        syncTaskItem.RunningStatus = logRec.RunningStatus.Value;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Backing delegate for the public PropertyChanged event, whose add and remove accessors
        /// forward to it.
        /// </summary>
        private event PropertyChangedEventHandler _PropertyChanged;

        void OnPropertyChanged(String propertyName)
        {
            // Copying the delegate to a local first means a subscriber removed after the null
            // check cannot leave a null handler to be called.
            PropertyChangedEventHandler handler = this._PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
     
        /// <summary>
        /// IWeakEventListener entry point: only PropertyChangedEventManager deliveries are handled,
        /// and each one is reported as handled by returning true.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                CalculateSum(sender, e as PropertyChangedEventArgs);
                return (true);
            }
            return (false);
        }
    }
}
