/*
 * Watches the installed-modules folder on a backbone connection. It exposes that folder's modules
 * as a read-only list, leaving out those whose names start with the log viewer prefix, and keeps a
 * permissions cache per module plus a list of every identity found in those permissions. Setting
 * Connection unhooks from the old connection and folder, clears the list, hooks the new
 * connection's permissions-completed event and calls Initialize. Initialize resolves the folder
 * pointer; if the pointer is not yet valid, it finishes the same steps when the pointer resolves.
 * Each refresh rebuilds the cache and requests every module's permissions asynchronously, tagging
 * each request with the module Guid so the completion handler can match it.
 */
using Daltemex.BackboneShared;
using Daltemex.Data;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Daltemex.Permission.Manager
{
    /// <summary>
    /// Data model class which works as the datasource for bindings, including module list for left panel,
    /// and various adapters on top of the backbone
    /// </summary>
    public class ModulesPermissionsDataModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Name prefix of modules hidden from both the module list and the permission cache;
        /// _KeepModuleFunc compares it without regard to case.
        /// </summary>
        private const string LogViewerModuleName = "Daltemex.Log.Viewer.Module.";

        /// <summary>
        /// Installed folder for modules
        /// </summary>
        private BackboneDataFolder _InstalledFolder;
        /// <summary>
        /// Pointer to the installed modules folder
        /// </summary>
        private BackboneDataPointer _InstalledFolderPointer;
        /// <summary>
        /// List of modules known to this module
        /// </summary>
        private ReadOnlyObservableCollection<BackboneDataItem> _ModulesList;
        /// <summary>
        /// Cache of modules permissions
        /// </summary>
        private ObservableCollection<DataItemPermissions> _ModulesCachedPermissions = new ObservableCollection<DataItemPermissions>();
        /// <summary>
        /// Collection of permissioned identities
        /// </summary>
        private ObservableCollection<Identity> _PermissionedIdentityList = new ObservableCollection<Identity>();
        /// <summary>
        /// The backbone connection instance
        /// </summary>
        private BackboneConnection _Connection;

        /// <summary>
        /// PropertyChangedEventHandler backer.
        /// </summary>
        private PropertyChangedEventHandler _PropertyChanged;

        /// <summary>
        /// Collection of available permissions locally cached on the client
        /// </summary>
        public ObservableCollection<DataItemPermissions> ModulesCachedPermissions
        {
            get
            {
                return _ModulesCachedPermissions;
            }
        }

        /// <summary>
        /// Collection of all identities which have permissions on the modules
        /// </summary>
        public ObservableCollection<Identity> PermissionedIdentityList
        {
            get
            {
                return _PermissionedIdentityList;
            }
        }

        /// <summary>
        /// Provides an up to date list of the modules classified in the backbone at path ||System\Installed
        /// </summary>
        public ReadOnlyObservableCollection<BackboneDataItem> ModulesList
        {
            get
            {
                return _ModulesList;
            }
            // Raises change notification because the list is replaced as a whole collection
            // instance rather than edited in place.
            private set
            {
                _ModulesList = value;
                OnPropertyChanged(nameof(ModulesList));
            }
        }

        /// <summary>
        /// The connection to the backbone itself, both when and after it changes
        /// </summary>
        public BackboneConnection Connection
        {
            get
            {
                return _Connection;
            }
            // Order matters: OnConnectionChanging unhooks from the old _Connection before the
            // field is overwritten, then OnConnectionChanged hooks up and initializes against the
            // new value.
            set
            {
                OnConnectionChanging(value);
                _Connection = value;
                OnConnectionChanged(value);
            }
        }

        /// <summary>
        /// Indicates that the data model has initialized and will provide valid data
        /// </summary>
        public bool Initialized { get; private set; }

        /// <summary>
        /// Filter shared by the module list and the permission refresh: drops null items, items
        /// with a null name, and names starting with the log viewer prefix; for example
        /// "daltemex.log.viewer.module.x" is dropped because case is ignored.
        /// </summary>
        private Func<BackboneDataItem, bool> _KeepModuleFunc = (m) => { return m != null && m.Name != null && !m.Name.StartsWith(LogViewerModuleName, StringComparison.OrdinalIgnoreCase); };
        private static readonly string InstalledFolderPathSuffix = @"||System|Installed";

        public ModulesPermissionsDataModel()
        {
        }

        /// <summary>
        /// Re-requests permissions for all kept modules; it reads the installed folder, so it
        /// depends on Initialize having obtained it.
        /// </summary>
        public void RefreshCachedPermissions()
        {
            RefreshCachedPermissionsInternal();
        }

        /// <summary>
        /// Detaches all three handlers from objects tied to the previous connection so their events
        /// stop reaching this model, and clears ModulesList so bindings show nothing until the new
        /// folder loads. The argument is not used.
        /// </summary>
        private void OnConnectionChanging(BackboneConnection connection)
        {
            if (_Connection != null)
            {
                _Connection.RequestPermissionsCompleted -= Connection_RequestPermissionsCompleted;
            }
            if (_InstalledFolder != null)
            {
                _InstalledFolder.ItemsChanged -= OnInstalledFolderItemsChanged;
            }
            if (_InstalledFolderPointer != null)
            {
                _InstalledFolderPointer.PointerResolved -= OnInstalledFolderPointerResolved;
            }
            ModulesList = null;
        }

        /// <summary>
        /// Reads the field, which the setter has already set to the same value; a null connection
        /// throws at this subscription.
        /// </summary>
        private void OnConnectionChanged(BackboneConnection connection)
        {
            _Connection.RequestPermissionsCompleted += Connection_RequestPermissionsCompleted;

            Initialize();
        }

        /// <summary>
        /// Requests carry the module Guid as user state, so completions with any other user state
        /// are dropped, as are those whose Guid is no longer in the cache, for example after a
        /// refresh cleared it.
        /// </summary>
        private void Connection_RequestPermissionsCompleted(object sender, PermissionEventArgs e)
        {
            Guid itemGuid;
            if (e.UserState is Guid)
            {
                itemGuid = (Guid)e.UserState;
            }
            else
            {
                return;
            }

            var cachedPermse = _ModulesCachedPermissions.Where(p => p.ItemGuid == itemGuid).FirstOrDefault();
            if (cachedPermse != null)
            {
                // Adds each identity not already listed; two identities match only when name,
                // identity type, forest and domain are all equal. Within this class identities are
                // only added, never removed, so the list builds up across refreshes.
                foreach (PermissionEntry permEntry in e.Permissions)
                {
                    var permseEx = PermissionedIdentityList.Where(id => (id.Name == permEntry.Identity.Name &&
                                                                         id.TypeOfIdentity == permEntry.Identity.TypeOfIdentity &&
                                                                         id.Forest == permEntry.Identity.Forest &&
                                                                         id.Domain == permEntry.Identity.Domain)).FirstOrDefault();
                    if (permseEx == null)
                    {
                        PermissionedIdentityList.Add(permEntry.Identity);
                        OnPropertyChanged(nameof(PermissionedIdentityList));
                    }
                }
            }
        }

        /// <summary>
        /// If the pointer is not yet valid, subscribes to PointerResolved and returns with
        /// Initialized still false; OnInstalledFolderPointerResolved then runs the remaining steps.
        /// The folder subscription comes after the list is built and before the first refresh.
        /// </summary>
        private void Initialize()
        {
            _InstalledFolderPointer = Connection.ResolvePointer(InstalledFolderPathSuffix);
            if (_InstalledFolderPointer.IsValid)
            {
                _InstalledFolder = Connection.GetFolder(_InstalledFolderPointer);
            }
            else
            {
                _InstalledFolderPointer.PointerResolved += OnInstalledFolderPointerResolved;
                return;
            }

            if (_InstalledFolder != null)
            {
                ModulesList = CreateModuleListCollection(_InstalledFolder.Items);
                _InstalledFolder.ItemsChanged += OnInstalledFolderItemsChanged;
                RefreshCachedPermissionsInternal();
                Initialized = true;
            }
        }

        /// <summary>
        /// Unsubscribes first so this runs once per pointer; a pointer other than the current
        /// _InstalledFolderPointer, such as one left from an earlier connection, is then ignored.
        /// </summary>
        private void OnInstalledFolderPointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer pointer = sender as BackboneDataPointer;
            pointer.PointerResolved -= OnInstalledFolderPointerResolved;
            if (!pointer.Equals(_InstalledFolderPointer))
            {
                return;
            }
            if (pointer != null && pointer.IsValid)
            {
                _InstalledFolder = Connection.GetFolder(pointer);
                if (_InstalledFolder != null)
                {
                    ModulesList = CreateModuleListCollection(_InstalledFolder.Items);
                    _InstalledFolder.ItemsChanged += OnInstalledFolderItemsChanged;
                    RefreshCachedPermissionsInternal();
                    Initialized = true;
                }
            }
        }

        /// <summary>
        /// Any change to the folder's items re-requests permissions for all kept modules, but
        /// ModulesList is not rebuilt here, so it keeps the earlier snapshot.
        /// </summary>
        private void OnInstalledFolderItemsChanged(object sender, EventArgs e)
        {
            RefreshCachedPermissionsInternal();
        }

        /// <summary>
        /// Clears the cache, then for each kept item adds a permissions entry and requests that
        /// item's full permissions with its Guid as user state. Because of the clear, the lookup
        /// only matches an item with the same Guid seen earlier in this pass; such a duplicate adds
        /// no second cache entry but still sends its own request.
        /// </summary>
        private void RefreshCachedPermissionsInternal()
        {
            _ModulesCachedPermissions.Clear();
            foreach (BackboneDataItem item in _InstalledFolder.Items.Where(m => _KeepModuleFunc.Invoke(m)))
            {
                DataItemPermissions permissionList = _ModulesCachedPermissions.Where(permList => permList.ItemGuid == item.Pointer.Guid).FirstOrDefault();
                if (permissionList == null)
                {
                    permissionList = DataItemPermissions.GetPermissions(item.Pointer);
                    _ModulesCachedPermissions.Add(permissionList);
                    OnPropertyChanged(nameof(ModulesCachedPermissions));
                }

                Connection.RequestAllPermissions(item.Pointer, item.Pointer.Guid);
            }
        }

        /// <summary>
        /// Returns a snapshot: a read-only wrapper over a filtered copy, so later changes to the
        /// folder's items do not show in it. A null input yields an empty collection rather than
        /// null.
        /// </summary>
        private ReadOnlyObservableCollection<BackboneDataItem> CreateModuleListCollection(ReadOnlyObservableCollection<BackboneDataItem> moduleList)
        {
            ObservableCollection<BackboneDataItem> exModList = new ObservableCollection<BackboneDataItem>();
            ReadOnlyObservableCollection<BackboneDataItem> ex = new ReadOnlyObservableCollection<BackboneDataItem>(exModList);

            if (moduleList != null)
            {
                BackboneDataItem[] modules = moduleList.Where(m => _KeepModuleFunc.Invoke(m)).ToArray();

                exModList = new ObservableCollection<BackboneDataItem>(modules);
                ex = new ReadOnlyObservableCollection<BackboneDataItem>(exModList);
            }
            return ex;
        }

        /// <summary>
        /// Property changed event.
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

        /// <summary>
        /// Copies the handler to a local before the null check, so a handler removed between the
        /// check and the call cannot cause a null reference.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propChanged = _PropertyChanged;
            if (propChanged != null)
            {
                propChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
