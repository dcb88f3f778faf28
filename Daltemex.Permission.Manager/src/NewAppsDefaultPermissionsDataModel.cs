/*
 * Finds the placeholder folders under a fixed default-permissions root and keeps a cached
 * permission object for each one. Assigning Connection clears the placeholder list and resolves
 * the root pointer. Once the pointer is valid, either at once or after PointerResolved succeeds,
 * the root folder is fetched. If it has no children yet, it is snapshotted from the server; it is
 * then watched for ChildrenChanged. Each pass over the children rebuilds the placeholder list,
 * adds a DataItemPermissions entry for any folder not yet cached, and sends a full permission
 * request for that folder.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Daltemex.BackboneShared;
using Daltemex.Data;

namespace Daltemex.Permission.Manager
{
    public class NewAppsDefaultPermissionsDataModel
    {
        private const string ApplicationTypeMetadataName = "ApplicationType";
        /// <summary>
        /// Path resolved through the connection to find the folder whose children are the
        /// per-application placeholders.
        /// </summary>
        private const string DefaultPermissionRootFolder = "||Default Permissions";

        private ObservableCollection<BackboneDataFolder> _NewAppPlaceHolderList = new ObservableCollection<BackboneDataFolder>();
        /// <summary>
        /// Both refresh paths look up an item's Guid before adding, so entries are not duplicated
        /// per Guid within a pass.
        /// </summary>
        private ObservableCollection<DataItemPermissions> _NewAppsDefaultCachedPermissions = new ObservableCollection<DataItemPermissions>();
        private ObservableCollection<Identity> _PermissionedIdentityList = new ObservableCollection<Identity>();		 

        private BackboneDataPointer _DefaultPermissionRootPointer;
        private BackboneDataFolder _DefaultPermissionFolder;
        private BackboneConnection _Connection;
        private PropertyChangedEventHandler _PropertyChanged;

        public ObservableCollection<BackboneDataFolder> NewAppPlaceHolderList
        {
            get { return _NewAppPlaceHolderList; }
        }
        public ObservableCollection<DataItemPermissions> NewAppsDefaultCachedPermissions
        {
            get { return _NewAppsDefaultCachedPermissions; }
        }
        public ObservableCollection<Identity> PermissionedIdentityList
        {
            get { return _PermissionedIdentityList; }
        }
        /// <summary>
        /// Setting the connection clears the placeholder list, stores the new value, then starts
        /// locating the default root on it; the cached permissions are left as they are.
        /// </summary>
        public BackboneConnection Connection
        {
            get { return _Connection; }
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
        //=================== Constructor ===============================
        public NewAppsDefaultPermissionsDataModel()
        {
        }
        //====================== Public Methods =========================
        public void RefreshCachedPermissions()
        {
            RefreshCachedPermissionsInternal();
        }
        /// <summary>
        /// Asks the server for every permission on the pointer; it does nothing while no connection
        /// is set.
        /// </summary>
        public void RefreshPermissions(BackboneDataPointer pointer)
        {
            if (Connection != null)
            {
                Connection.RequestAllPermissions(pointer, pointer.Guid);
            }
        }
        //====================== Private Methods ========================
        private void OnConnectionChanging(BackboneConnection connection)
        {
            if (_NewAppPlaceHolderList.Count > 0)
            {
                _NewAppPlaceHolderList.Clear();
            }
        }
        private void OnConnectionChanged(BackboneConnection connection)
        {
            GetAllNewAppDefaultFolders(connection);
        }
        private void GetAllNewAppDefaultFolders(BackboneConnection connection)
        {
            // Detaching from a pointer still pending from an earlier assignment stops its later
            // resolution from running the root processing again.
            if(_DefaultPermissionRootPointer != null)
            {
                _DefaultPermissionRootPointer.PointerResolved -= _DefaultPermissionRoot_PointerResolved;
            }

            _DefaultPermissionRootPointer = connection.ResolvePointer(DefaultPermissionRootFolder);            
            // An already valid pointer is processed at once; otherwise processing waits for the
            // PointerResolved event.
            if(_DefaultPermissionRootPointer.IsValid)
            {
                DefaultPermissionRootFolderIsReady(_DefaultPermissionRootPointer);
            }
            else
            {
                _DefaultPermissionRootPointer.PointerResolved += _DefaultPermissionRoot_PointerResolved;
            }
        }		
        /// <summary>
        /// The cache is emptied first, so each placeholder gets a new entry unless an earlier
        /// placeholder in the list has the same Guid. A permission request is then sent for every
        /// placeholder.
        /// </summary>
        private void RefreshCachedPermissionsInternal()
        {
            _NewAppsDefaultCachedPermissions.Clear();
            foreach(var item in _NewAppPlaceHolderList)
            {
                DataItemPermissions cachedItem = _NewAppsDefaultCachedPermissions.Where(permList => permList.ItemGuid == item.Pointer.Guid).FirstOrDefault();
                if (cachedItem == null)
                {
                    _NewAppsDefaultCachedPermissions.Add(DataItemPermissions.GetPermissions(item.Pointer));
                    OnPropertyChanged("NewAppsDefaultCachedPermissions");
                }
                Connection.RequestAllPermissions(item.Pointer, item.Pointer.Guid);
            }
        }
        /// <summary>
        /// Per-folder variant used while processing the root's children. Unlike the parameterless
        /// one, it keeps existing entries, so an already cached folder keeps its object and only
        /// has its permissions requested again.
        /// </summary>
        private void RefreshCachedPermissionsInternal(BackboneDataPointer pointer)
        {
            DataItemPermissions cachedItem = _NewAppsDefaultCachedPermissions.Where(permList => permList.ItemGuid == pointer.Guid).FirstOrDefault();
            if (cachedItem == null)
            {
                _NewAppsDefaultCachedPermissions.Add(DataItemPermissions.GetPermissions(pointer));
                OnPropertyChanged("NewAppsDefaultCachedPermissions");
            }
            Connection.RequestAllPermissions(pointer, pointer.Guid);
        }
        private void _DefaultPermissionRoot_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            var pointer = sender as BackboneDataPointer;
            if(pointer != null)
            {
                // Unsubscribes on either outcome, so the handler runs at most once per pointer; a
                // failed resolution leaves the root unprocessed.
                pointer.PointerResolved -= _DefaultPermissionRoot_PointerResolved;
                if (e.Successful == true)
                {
                    DefaultPermissionRootFolderIsReady(pointer);
                }
            }
        }		
        private void DefaultPermissionRootFolderIsReady(BackboneDataPointer pointer)
        {
            _DefaultPermissionRootPointer = pointer;
            // Uses the field rather than a parameter; the Connection setter has already stored the
            // new connection before this runs.
            var defaultPermissionFolder = _Connection.GetFolder(pointer);
            // A folder that already has children is processed at once. An empty one is snapshotted
            // from the server and processed when ChildrenChanged reports children.
            if (defaultPermissionFolder.Children.Count > 0)
            {
                ProcessDefaultPermissionFolder(defaultPermissionFolder);
            }
            else
            {
                defaultPermissionFolder.ChildrenChanged += DefaultPermissionFolderChildrenChanged;
                _Connection.SnapShotServerFolderAndChildren(defaultPermissionFolder);
            }
        }
        private void DefaultPermissionFolderChildrenChanged(object sender, EventArgs e)
        {
			var parentFolder = sender as BackboneDataFolder;
			// Processing starts as soon as at least one child is present; an empty snapshot
			// is not shown.
			if(parentFolder != null && parentFolder.Children.Count > 0)
			{
				ProcessDefaultPermissionFolder(parentFolder);
			}
        }
        private void ProcessDefaultPermissionFolder(BackboneDataFolder parentFolder)
        {
			// Moves the ChildrenChanged subscription from the previous root to this one, so only
			// the current root triggers rebuilds. On the first call the field is null, and the
			// unsubscribe ignores it.
			UnsubscribeToDefaultPermission(_DefaultPermissionFolder);
            
            _DefaultPermissionFolder = parentFolder;

			SubscribeToDefaultPermission(parentFolder);
			ProcessDefaultPerms(parentFolder);
		}
		private void SubscribeToDefaultPermission(BackboneDataFolder permissionRoot)
		{
			if(permissionRoot != null)
			{
				permissionRoot.ChildrenChanged += permissionRoot_ChildrenChanged;
			}
		}
        private void UnsubscribeToDefaultPermission(BackboneDataFolder permissionRoot)
        {
            if (permissionRoot != null)
            {
                permissionRoot.ChildrenChanged -= permissionRoot_ChildrenChanged;
            }
        }
        private void permissionRoot_ChildrenChanged(object sender, EventArgs e)
        {
            // Rebuilds from the stored root rather than from the sender.
            ProcessDefaultPerms(_DefaultPermissionFolder);
        }

        private void ProcessDefaultPerms(BackboneDataFolder permissionRoot)
        {
            // The list is rebuilt from scratch on every change, so removed children disappear from
            // it. Their cache entries stay, because this path only adds entries.
            _NewAppPlaceHolderList.Clear();
            foreach (var child in permissionRoot.Children)
            {
                _NewAppPlaceHolderList.Add(child);
                RefreshCachedPermissionsInternal(child.Pointer);
            }
        }
        /// <summary>
        /// Explicit accessors around a private delegate field, which OnPropertyChanged copies and
        /// invokes.
        /// </summary>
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
        private void OnPropertyChanged(string propertyName)
        {
            var handlers = _PropertyChanged;
            if (handlers != null)
            {
                handlers(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
