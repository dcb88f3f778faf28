/*
 * Tracks player applications on a BackboneConnection and caches their permissions, and builds a
 * display name for one application. Setting PlayersPermissionsDataModel.Connection clears
 * PlayerList, fetches the application dynamic list, keeps folders whose ApplicationType metadata
 * equals the player GUID, and follows the list's CollectionChanged for later adds and removes. A
 * player folder joins PlayerList once its name metadata exists, either at once or on a later
 * PropertyChanged, and then gets a DataItemPermissions cache entry and a RequestAllPermissions
 * call. MoxieApplication takes the first BackboneData from an observable and shows its value with
 * a computer name parsed from the folder path.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using Daltemex.Data;
using Daltemex.IdType.IdTypeConstants;

namespace Daltemex.Permission.Manager
{
    /// <summary>
    /// Name starts as placeholder text and is replaced once the observable passed in delivers the
    /// name item. From then on, every ValueChanged of that item recomputes it.
    /// </summary>
    public class MoxieApplication : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Handlers are kept in the private _PropertyChanged event, which NotifyPropertyChanged
        /// reads and raises.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._PropertyChanged += value; }
            remove { this._PropertyChanged -= value; }
        }

        private event PropertyChangedEventHandler _PropertyChanged;

        #endregion ;

        public BackboneDataFolder Folder { get; private set; }

        private string _name = "Requesting Permissions...";

        public string Name
        {
            get
            {
                return _name;
            }
            // Stores the text as given and notifies. Unlike the data item path, it does not append
            // the computer name, and the next value change of the item overwrites it.
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Raw value of the name data item: String.Empty before the item arrives, and null if its
        /// value is not a string. The setter writes back to the item and needs the item to have
        /// arrived.
        /// </summary>
        public string OldName
        {
            get
            {
                if (_NameDataItem != null)
                {
                    return _NameDataItem.Value as string;
                }
                return String.Empty;
            }
            set
            {
                _NameDataItem.Value = value;
            }
        }

        private BackboneData _NameDataItem;
        private IDisposable _NameProviderSt;
        private IObservable<BackboneData> _PlayerNameObservable;

        /// <summary>
        /// If the observable emits during Subscribe, the name item is stored and Name is computed
        /// before the constructor returns.
        /// </summary>
        public MoxieApplication(BackboneDataFolder folder, IObservable<BackboneData> playerNameObservable)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }
            if (playerNameObservable == null)
            {
                throw new ArgumentNullException("playerNameObservable");
            }

            Folder = folder;
            Folder.ChildrenChanged += OnFolderChildrenChanged;

            _PlayerNameObservable = playerNameObservable;

            GetName();
        }

        public void Dispose()
        {
            if (_NameProviderSt != null)
            {
                _NameProviderSt.Dispose();
            }
            if (Folder != null)
            {
                Folder.ChildrenChanged -= OnFolderChildrenChanged;
            }
        }

        /// <summary>
        /// Appends the computer name in brackets after four spaces. For a computer token "HOST01
        /// (primary)", LastIndexOf("(") is 7, so Substring(0, 6) gives "HOST01", and "Player"
        /// becomes "Player    [HOST01]"; the character before "(" is dropped along with it. Without
        /// a folder or pointer the old name is returned as is, and an unparsable path gives "Player
        /// []".
        /// </summary>
        private string ComputeNewName(string oldName, BackboneDataFolder playerFolder)
        {
            string result = oldName;
            if (playerFolder != null && playerFolder.Pointer != null)
            {
                String computerName = GetComputerName(playerFolder.Pointer.FullPath);

                if (computerName.Contains("("))
                {
                    computerName = computerName.Substring(0, computerName.LastIndexOf("(") - 1);
                }

                string newName = String.Format(CultureInfo.InvariantCulture, "{0}    [{1}]", oldName, computerName);
                result = newName;
            }
            return result;
        }

        /// <summary>
        /// Runs on each ValueChanged of the name item. It rebuilds _name from the item's current
        /// value and raises the change under propertyName.
        /// </summary>
        private void DataItemValueChanged(string propertyName, object value)
        {
            _name = ComputeNewName(OldName, Folder);
            NotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// Needs more than three tokens and takes the third from the end: with five tokens, that is
        /// index 2. Blank locators, short paths and any parse exception other than
        /// OutOfMemoryException give String.Empty; OutOfMemoryException is rethrown.
        /// </summary>
        private static string GetComputerName(string locator)
        {
            string computerName = string.Empty;
            if (!String.IsNullOrWhiteSpace(locator))
            {
                try
                {
                    LocatorTokenCollection tokens = LocatorTokenizer.Parse(locator);
                    if (tokens != null && tokens.Count > 3)
                    {
                        computerName = tokens[tokens.Count - 3].Name;
                    }
                }
                catch (Exception e)
                {
                    if (e is OutOfMemoryException)
                        throw;
                    else
                        return computerName;
                }
            }

            return computerName;
        }

        private void GetName()
        {
            // Take(1) handles only the first item the observable yields, and UpdateDataItem writes
            // it into _NameDataItem through the ref parameter.
            _NameProviderSt = _PlayerNameObservable.Take(1).Subscribe(d => UpdateDataItem(ref _NameDataItem, d, "Name"));
        }

        private void NotifyPropertyChanged(string property)
        {
            PropertyChangedEventHandler e = this._PropertyChanged;
            if (e != null) e(this, new PropertyChangedEventArgs(property));
        }

        private void OnFolderChildrenChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A null item clears the stored reference and leaves Name unchanged. Otherwise the item
        /// must implement IDataItem for the cast. Its ValueChanged is subscribed, then the name is
        /// computed once right away so it does not wait for the first change.
        /// </summary>
        private void UpdateDataItem(ref BackboneData dataPlaceHolder, BackboneData dataItem, string propertyName)
        {
            dataPlaceHolder = dataItem;
            if (dataItem != null)
            {
                var o = Observable.FromEventPattern(h => ((IDataItem)dataItem).ValueChanged += h, h => ((IDataItem)dataItem).ValueChanged -= h);
                o.Subscribe(e => DataItemValueChanged(propertyName, dataItem.Value));
                _name = ComputeNewName(OldName, Folder);
                NotifyPropertyChanged(propertyName);
            }
        }
    }

    public class PlayersPermissionsDataModel : INotifyPropertyChanged
    {
        private const string ApplicationTypeMetadataName = "ApplicationType";

        /// <summary>
        /// Value that ApplicationType metadata must hold, as a boxed Guid, for IsFolderAPlayer to
        /// treat a folder as a player.
        /// </summary>
        private static readonly Guid PlayerApplicationGuid = new Guid("{91ACE87D-FD67-437b-A409-54E58FDEC39E}");

        public static string MetadataFieldKeyForPlayerMachine = "OriginComputer";

        public static string PlayerSettingsFolderName = "Settings";

        /// <summary>
        /// Item name looked up in the Settings folder. The metadata checks in
        /// ResolveNameItemAddToList and playerFolder_PropertyChanged use
        /// PermissionPanelPlayers.PlayerNameDataItemName instead.
        /// </summary>
        public static string PlayerNameDataItemName = "Name";

        private Daltemex.Controls.StandardGrid.StandardGridControl sg;

        private readonly ObservableCollection<BackboneDataFolder> _PlayerList = new ObservableCollection<BackboneDataFolder>();

        public ObservableCollection<BackboneDataFolder> PlayerList
        {
            get { return _PlayerList; }
        }

        private readonly ObservableCollection<ItemPermissionByGroup> _AllPlayersPermissions = new ObservableCollection<ItemPermissionByGroup>();

        public ObservableCollection<ItemPermissionByGroup> AllPlayersPermissions
        {
            get { return _AllPlayersPermissions; }
        }

        private readonly ObservableCollection<DataItemPermissions> _PlayersCachedPermissions = new ObservableCollection<DataItemPermissions>();

        public ObservableCollection<DataItemPermissions> PlayersCachedPermissions
        {
            get { return _PlayersCachedPermissions; }
        }

        private readonly ObservableCollection<Daltemex.BackboneShared.Identity> _PermissionedIdentityList = new ObservableCollection<Daltemex.BackboneShared.Identity>();

        public ObservableCollection<Daltemex.BackboneShared.Identity> PermissionedIdentityList
        {
            get { return _PermissionedIdentityList; }
        }

        private BackboneDynamicList _AllApplications;

        private GetPermissionsConverter permConverter;

        /// <summary>
        /// DataFolders list currently observed, kept so its CollectionChanged handler can be
        /// detached when another connection is set.
        /// </summary>
        INotifyCollectionChanged collection;

        private BackboneConnection _Connection;

        public BackboneConnection Connection
        {
            get { return _Connection; }
            // Clears PlayerList, stores the connection, then loads players; GetPlayerFolders reads
            // Connection, so the store must come first. PlayersCachedPermissions is not cleared
            // here and keeps earlier entries until a full refresh.
            set
            {
                OnConnectionChanging(value);
                _Connection = value;
                OnConnectionChanged(value);
            }
        }

        public bool Initialized
        {
            get;
            private set;
        }

        public void RefreshCachedPermissions()
        {
            RefreshCachedPermissionsInternal();
        }

        private void OnConnectionChanging(BackboneConnection connection)
        {
            if (_PlayerList.Count > 0)
            {
                _PlayerList.Clear();
            }
        }

        private void OnConnectionChanged(BackboneConnection connection)
        {
            GetPlayerFolders();
        }

        private void GetPlayerFolders()
        {
            // Requires a non-null Connection; setting Connection to null throws here. Each
            // assignment moves the CollectionChanged handler from the earlier list to the new one.
            _AllApplications = Connection.GetDynamicList(IdTypeConstant.AnImApplication);
            ProcessDynamicListApplications(_AllApplications.DataFolders);

            if (collection != null)
            {
                collection.CollectionChanged -= collection_CollectionChanged;
            }
            collection = _AllApplications.DataFolders;
            collection.CollectionChanged += collection_CollectionChanged;

            foreach (BackboneDataFolder applicationFolder in _AllApplications.DataFolders)
            {
                if (IsFolderAPlayer(applicationFolder) && !_PlayerList.Any(p => p == applicationFolder))
                {
                    ResolveNameItemAddToList(applicationFolder);
                }
            }
        }

        /// <summary>
        /// Remove drops each removed player folder from PlayerList and detaches
        /// PlayerFolderChildrenChanged. The break matters because removing from the collection
        /// being enumerated would make the next MoveNext throw. Add runs the same filter as the
        /// initial load. Other actions such as Reset or Replace are ignored, and cached permissions
        /// of removed players stay.
        /// </summary>
        private void collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (BackboneDataFolder app in e.OldItems)
                {
                    if (IsFolderAPlayer(app))
                    {
                        foreach (BackboneDataFolder b in _PlayerList)
                        {
                            if (b == app)
                            {
                                _PlayerList.Remove(b);
                                b.ChildrenChanged -= PlayerFolderChildrenChanged;
                                break;
                            }
                        }
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                ProcessDynamicListApplications(e.NewItems);
            }
        }

        /// <summary>
        /// A null or empty list does nothing, and non-player folders and folders already in
        /// PlayerList are skipped.
        /// </summary>
        private void ProcessDynamicListApplications(IList applicationFolders)
        {
            if (applicationFolders != null && applicationFolders.Count > 0)
            {
                foreach (BackboneDataFolder applicationFolder in applicationFolders)
                {
                    if (IsFolderAPlayer(applicationFolder) && !_PlayerList.Any(p => p == applicationFolder))
                    {
                        ResolveNameItemAddToList(applicationFolder);
                    }
                }
            }
        }

        /// <summary>
        /// With name metadata present and non-null, the folder is listed and its permissions cached
        /// at once. With the key absent, the folder waits for a PropertyChanged. A key present with
        /// a null value adds nothing and subscribes nothing.
        /// </summary>
        private void ResolveNameItemAddToList(BackboneDataFolder playerFolder)
        {
            if (playerFolder.SystemMetadata.TryGetValue(PermissionPanelPlayers.PlayerNameDataItemName, out MetaDataField nameMetaDataField))
            {
                if (nameMetaDataField != null)
                {
                    _PlayerList.Add(playerFolder);
                    RefreshCachedPermissionsInternal(playerFolder.Pointer);
                }
            }
            else
            {
                //subscribe to the propertyChanged event
                playerFolder.PropertyChanged += playerFolder_PropertyChanged;
            }
        }

        /// <summary>
        /// Detaches the handlers HookEventsForNameDataItem can attach to the player folder and its
        /// Settings child.
        /// </summary>
        private void UnHookEventsForNameDataItem(BackboneDataFolder playerFolder)
        {
            playerFolder.ChildrenChanged -= PlayerFolderChildrenChanged;
            playerFolder.ChildrenChanged -= OnPlayerFolder_ChildrenChanged;
            BackboneDataFolder settings = playerFolder.FindChild(PlayerSettingsFolderName);
            if (settings != null)
                settings.ItemsChanged -= OnSettingsFolder_ItemsChanged;
        }

        /// <summary>
        /// The player joins PlayerList once Settings holds the Name item. It waits on the folder's
        /// ChildrenChanged for Settings and on Settings' ItemsChanged for the item. This path adds
        /// settings.Parent without requesting permissions.
        /// </summary>
        private void HookEventsForNameDataItem(BackboneDataFolder playerFolder)
        {
            BackboneDataFolder settings = playerFolder.FindChild(PlayerSettingsFolderName);
            playerFolder.ChildrenChanged += PlayerFolderChildrenChanged;

            if (settings == null)
            {
                playerFolder.ChildrenChanged += OnPlayerFolder_ChildrenChanged;
            }
            else
            {
                BackboneDataItem nameDataItem = settings.FindItem(PlayerNameDataItemName);
                if (nameDataItem != null)
                {
                    _PlayerList.Add(settings.Parent);
                }
                else
                {
                    settings.ItemsChanged += OnSettingsFolder_ItemsChanged;
                }
            }
        }

        /// <summary>
        /// Rechecks on every property change until name metadata appears. The Contains check keeps
        /// a folder from being listed or refreshed twice.
        /// </summary>
        private void playerFolder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            BackboneDataFolder bdf = sender as BackboneDataFolder;
            if (bdf.SystemMetadata.TryGetValue(PermissionPanelPlayers.PlayerNameDataItemName, out MetaDataField nameMetaDataField) && nameMetaDataField != null)
            {
                if (!_PlayerList.Contains(bdf))
                {
                    _PlayerList.Add(bdf);
                    RefreshCachedPermissionsInternal(bdf.Pointer);

                    bdf.PropertyChanged -= playerFolder_PropertyChanged;
                }

                //if you just added the player to the list, still call
                UnHookEventsForNameDataItem(bdf);
            }
        }

        private void PlayerFolderChildrenChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Once Settings exists this handler detaches itself, so later child changes are not
        /// rechecked. The Name item is then either found or awaited through ItemsChanged.
        /// </summary>
        private void OnPlayerFolder_ChildrenChanged(object sender, EventArgs e)
        {
            BackboneDataFolder playerFolder = sender as BackboneDataFolder;
            BackboneDataFolder settings = playerFolder.FindChild(PlayerSettingsFolderName);
            if (settings != null)
            {
                playerFolder.ChildrenChanged -= OnPlayerFolder_ChildrenChanged;
                BackboneDataItem nameDataItem = settings.FindItem(PlayerNameDataItemName);
                if (nameDataItem != null)
                {
                    _PlayerList.Add(settings.Parent);
                }
                else
                {
                    settings.ItemsChanged += OnSettingsFolder_ItemsChanged;
                }
            }
        }

        private void OnSettingsFolder_ItemsChanged(object sender, EventArgs e)
        {
            BackboneDataFolder settings = sender as BackboneDataFolder;
            BackboneDataItem nameDataItem = settings.FindItem(PlayerNameDataItemName);
            if (nameDataItem != null)
            {
                // Detaching before Add means this path lists a folder once even if ItemsChanged
                // fires again.
                settings.ItemsChanged -= OnSettingsFolder_ItemsChanged;
                _PlayerList.Add(settings.Parent);
            }
        }

        /// <summary>
        /// True only when the metadata value is a boxed Guid equal to PlayerApplicationGuid. A
        /// string holding the same GUID, a missing key or any other type gives false.
        /// </summary>
        private static bool IsFolderAPlayer(BackboneDataFolder dataFolder)
        {
            if (dataFolder.SystemMetadata.ContainsKey(ApplicationTypeMetadataName))
            {
                MetaDataField metadataField = dataFolder.SystemMetadata[ApplicationTypeMetadataName];
                return metadataField.Value is Guid && ((Guid)metadataField.Value == PlayerApplicationGuid);
            }
            return false;
        }

        private void OnInstalledFolderItemsChanged(object sender, EventArgs e)
        {
            RefreshCachedPermissionsInternal();
        }

        private void RefreshCachedPermissionsInternal()
        {
            // The cache is emptied first, so the lookup below only finds entries added earlier in
            // this same loop: two players sharing a pointer GUID get one entry but two requests.
            // Each new entry raises a change of PlayersCachedPermissions.
            _PlayersCachedPermissions.Clear();

            foreach (var item in _PlayerList)
            {
                DataItemPermissions permissionList = _PlayersCachedPermissions.Where(permList => permList.ItemGuid == item.Pointer.Guid).FirstOrDefault();
                if (permissionList == null)
                {
                    permissionList = DataItemPermissions.GetPermissions(item.Pointer);
                    _PlayersCachedPermissions.Add(permissionList);
                    OnPropertyChanged("PlayersCachedPermissions");
                }

                // The request is sent for every player, whether or not its cache entry was just
                // created.
                this.Connection.RequestAllPermissions(item.Pointer, item.Pointer.Guid);
            }
        }

        /// <summary>
        /// Adds a cache entry for this pointer only if none has its GUID, then requests permissions
        /// regardless. Calling it again for a listed player re-requests without duplicating the
        /// entry.
        /// </summary>
        private void RefreshCachedPermissionsInternal(BackboneDataPointer pointer)
        {
            DataItemPermissions permissionList = _PlayersCachedPermissions.Where(permList => permList.ItemGuid == pointer.Guid).FirstOrDefault();
            if (permissionList == null)
            {
                permissionList = DataItemPermissions.GetPermissions(pointer);
                _PlayersCachedPermissions.Add(permissionList);
                OnPropertyChanged("PlayersCachedPermissions");
            }

            Connection.RequestAllPermissions(pointer, pointer.Guid);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler to a local so a concurrent unsubscribe between the null check and the
        /// call cannot null it.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
