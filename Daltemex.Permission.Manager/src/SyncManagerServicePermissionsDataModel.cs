/*
 * Tracks the sync-service applications in the connection's Applications dynamic list and keeps one
 * cached permissions object per service. Setting Connection detaches from the previous list and
 * clears the services. It then loads the new list, adds the folders already present and subscribes
 * to later adds and removes. Each added folder becomes a MoxieApplication whose name comes from
 * whichever of three observable sources produces a value first. A name change re-sorts the list
 * into a new collection. Polling timers run on the dispatcher through a DispatcherScheduler. Each
 * folder add, and each refresh, ensures a cache entry and asks the connection for all permissions
 * of the folder.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Threading;
using Daltemex.BackboneShared;
using Daltemex.Data;
using Daltemex.IdType.IdTypeConstants;

namespace Daltemex.Permission.Manager
{
    public class SyncManagerServicePermissionsDataModel : INotifyPropertyChanged
    {
        private const string ApplicationTypeMetadataName = "ApplicationType";

        /// <summary>
        /// A folder counts as a sync service only when its ApplicationType metadata is a Guid equal
        /// to this value.
        /// </summary>
        private static readonly Guid SyncServiceApplicationGuid = new Guid("F0C39229-4DD5-4364-B0F7-A6AB6609C538");
        private PropertyChangedEventHandler _PropertyChanged;
        /// <summary>
        /// Holds the DataFolders collection currently subscribed to, so the handler can be removed
        /// when the connection changes.
        /// </summary>
        private INotifyCollectionChanged collection;

        private ObservableCollection<ItemPermissionByGroup> _AllSyncServicesPermissions = new ObservableCollection<ItemPermissionByGroup>();
        private GetPermissionsConverter permConverter;
        private BackboneDynamicList _AllApplications;
        private BackboneConnection _Connection;
        private Dispatcher _Dispatcher;
        private ObservableCollection<Identity> _PermissionedIdentityList = new ObservableCollection<Identity>();
        private IScheduler _Scheduler;
        private ObservableCollection<MoxieApplication> _SyncServiceList = new ObservableCollection<MoxieApplication>();
        private ObservableCollection<DataItemPermissions> _SyncServicesCachedPermissions = new ObservableCollection<DataItemPermissions>();
        
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged += value;
            }
            remove
            {
                _PropertyChanged -= value;
            }
        }

        public ObservableCollection<ItemPermissionByGroup> AllSyncServicesPermissions
        {
            get
            {
                return this._AllSyncServicesPermissions;
            }
        }

        public BackboneConnection Connection
        {
            get
            {
                return this._Connection;
            }
            set
            {
                // OnConnectionChanging must detach before the field changes. OnConnectionChanged
                // reads the new value through the Connection property, so the field must be set
                // before it runs.
                this.OnConnectionChanging(value);
                this._Connection = value;
                this.OnConnectionChanged(value);
            }
        }

        public bool Initialized { get; private set; }

        public ObservableCollection<Identity> PermissionedIdentityList
        {
            get
            {
                return this._PermissionedIdentityList;
            }
        }

        public ObservableCollection<MoxieApplication> SyncServiceList
        {
            get
            {
                return this._SyncServiceList;
            }
        }

        public ObservableCollection<DataItemPermissions> SyncServicesCachedPermissions
        {
            get
            {
                return this._SyncServicesCachedPermissions;
            }
        }

        public SyncManagerServicePermissionsDataModel(Dispatcher dispatcher)
        {
            this._Dispatcher = dispatcher;
            // With this scheduler, the one-second Interval in GetData ticks on the dispatcher
            // thread.
            this._Scheduler = new DispatcherScheduler(dispatcher);
        }

        public void RefreshCachedPermissions()
        {
            // Clears the whole cache and rebuilds it from the current service list.
            this.RefreshCachedPermissionsInternal();
        }

        public void RefreshPermissions(BackboneDataPointer pointer)
        {
            // Without a connection, nothing is requested.
            if (this.Connection != null)
            {
                this.Connection.RequestAllPermissions(pointer, pointer.Guid);
            }
        }

        private void AddFolderToSyncServicesList(BackboneDataFolder applicationFolder)
        {
            // Builds a path suffix such as "|Data|Name|" and appends it to the folder's full path
            // inside GetData.
            var name = this.GetData(applicationFolder, string.Format("|{0}|{1}|", "Data", "Name"));
            var title = this.GetMetadata(applicationFolder, "Name");
            var settingsName = this.GetData(applicationFolder, string.Format("|{0}|{1}|", "Settings", "Name"));

            // Merge followed by Take(1) keeps the first value from any of the three sources. A
            // Name already present in metadata arrives at once; otherwise the first poll that
            // finds a path wins.
            var column = Observable.Take(name.Merge(title).Merge(settingsName), 1);
            var metadataItem = new MoxieApplication(applicationFolder, column);
            metadataItem.PropertyChanged += this.SyncServiceName_PropertyChanged;
            _SyncServiceList.Add(metadataItem);
            // Creates the cache entry for this one folder if it is missing, and requests its
            // permissions.
            this.RefreshCachedPermissionsInternal(metadataItem.Folder.Pointer);
        }

        private void collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Only Remove and Add are handled, so Reset, Replace and Move change nothing here.
                // The cached permissions entry for a removed folder is kept.
                foreach (BackboneDataFolder dataFolderItem in e.OldItems)
                {
                    if (IsSyncServiceFolder(dataFolderItem))
                    {
                        foreach (MoxieApplication item in this._SyncServiceList)
                        {
                            if (item.Folder == dataFolderItem)
                            {
                                this._SyncServiceList.Remove(item);
                                // The break is needed because removing inside foreach would make
                                // the next MoveNext throw.
                                break;
                            }
                        }
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                this.ProcessDynamicListApplications(e.NewItems);
            }
        }

        private IObservable<BackboneData> GetData(BackboneDataFolder folder, string propertyPath)
        {
            // Each one-second tick queries GetDataFromPath and drops null results. Take(1) ends
            // the timer after the first non-null result; a path that never resolves keeps polling.
            // _Connection is read at each tick, not when the observable is built.
            return Observable.Take(
                Observable.Where(
                    Observable.SelectMany(
                        Observable.Interval(
                            TimeSpan.FromSeconds(1),
                            this._Scheduler),
                        l =>
                        this._Connection.GetDataFromPath(folder.Pointer.FullPath + propertyPath)),
                    d => d != null), 1);
        }

        private IObservable<BackboneData> GetMetadata(BackboneDataFolder folder, string name)
        {
            MetaDataField title;
            if (folder.SystemMetadata.TryGetValue(name, out title) == true)
            {
                // Present metadata completes at once; absent metadata returns Never, which adds
                // nothing to the Merge and never completes it.
                return Observable.Return((BackboneData)title);
            }

            return Observable.Never<BackboneData>();
        }

        private void GetSyncServiceFolders()
        {
            this._AllApplications = Connection.GetDynamicList(IdTypeConstant.Applications);
            // Existing folders are processed before subscribing. The Any check in
            // ProcessDynamicListApplications keeps a folder that shows up again from being added
            // twice.
            if (this._AllApplications.DataFolders.Count() > 0)
            {
                this.ProcessDynamicListApplications(this._AllApplications.DataFolders);
            }
            
            this.collection = this._AllApplications.DataFolders;
            this.collection.CollectionChanged += this.collection_CollectionChanged;
        }

        private static bool IsSyncServiceFolder(BackboneDataFolder dataFolder)
        {
            if (dataFolder.SystemMetadata.ContainsKey(ApplicationTypeMetadataName))
            {
                var metadata = dataFolder.SystemMetadata[ApplicationTypeMetadataName];
                // A non-Guid value is rejected even when the metadata key exists.
                return (metadata.Value is Guid) && ((Guid)metadata.Value == SyncServiceApplicationGuid);
            }

            return false;
        }
        
        private void NotifyPropertyChanged(string property)
        {
            PropertyChangedEventHandler handler = _PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(property));
            }
        }

        private void OnConnectionChanged(BackboneConnection connection)
        {
            this.GetSyncServiceFolders();
        }

        private void OnConnectionChanging(BackboneConnection connection)
        {
            if (this.collection != null)
            {
                this.collection.CollectionChanged -= this.collection_CollectionChanged;
                this.collection = null;
            }

            if (this._SyncServiceList.Count > 0)
            {
                // Only the service list is cleared here; cached permissions stay until
                // RefreshCachedPermissions runs.
                this._SyncServiceList.Clear();
            }
        }

        private void ProcessDynamicListApplications(IList applicationFolders)
        {
            if (applicationFolders != null && applicationFolders.Count > 0)
            {
                foreach (BackboneDataFolder applicationFolder in applicationFolders)
                {
                    // The Any check skips folders already in the list, for example one seen in the
                    // initial list and again in an Add event.
                    if (IsSyncServiceFolder(applicationFolder) && !this._SyncServiceList.Any(p => p.Folder == applicationFolder))
                    {
                        this.AddFolderToSyncServicesList(applicationFolder);
                    }
                }
            }
        }

        private void RefreshCachedPermissionsInternal()
        {
            // Because the cache is emptied first, the lookup below finds only entries added
            // earlier in this same loop, so services sharing a Guid share one entry.
            this._SyncServicesCachedPermissions.Clear();
            DataItemPermissions perms;
            foreach (MoxieApplication item in this._SyncServiceList)
            {
                perms = this._SyncServicesCachedPermissions.Where(permList => permList.ItemGuid == item.Folder.Pointer.Guid).FirstOrDefault();
                if (perms == null)
                {
                    perms = DataItemPermissions.GetPermissions(item.Folder.Pointer);
                    this._SyncServicesCachedPermissions.Add(perms);
                    this.NotifyPropertyChanged(property: "SyncServicesCachedPermissions");
                }
                
                // Permissions are requested for every service, even when its cache entry already
                // existed.
                this.Connection.RequestAllPermissions(item.Folder.Pointer, item.Folder.Pointer.Guid);
            }
        }

        private void RefreshCachedPermissionsInternal(BackboneDataPointer pointer)
        {
            // Entries are keyed by pointer Guid; an existing entry is reused rather than replaced.
            var perms = this._SyncServicesCachedPermissions.Where(permList => permList.ItemGuid == pointer.Guid).FirstOrDefault();
            if (perms == null)
            {
                perms = DataItemPermissions.GetPermissions(pointer);
                this._SyncServicesCachedPermissions.Add(perms);
                this.NotifyPropertyChanged(property: "SyncServicesCachedPermissions");
            }

            this.Connection.RequestAllPermissions(pointer, pointer.Guid);
        }

        private void SyncServiceName_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new sorted collection replaces the old one instead of reordering it. Anyone
            // holding the old reference sees no later adds or clears, so bindings rely on the
            // SyncServiceList notification to pick up the new instance.
            this._SyncServiceList = new ObservableCollection<MoxieApplication>(from p in this._SyncServiceList orderby p.Name select p);
            this.NotifyPropertyChanged(property: "SyncServiceList");
        }
    }
}
