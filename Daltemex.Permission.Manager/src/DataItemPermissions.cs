/*
 * Keeps one permission object per data item, keyed by the item's GUID and held through weak
 * references so that instances nothing uses can be garbage collected. GetPermissions is the lookup
 * path: it returns the live instance for a pointer, or builds and registers a new one. Each
 * instance relays changes to its PermissionList as a PropertyChanged notification. The static
 * identity lists are shared by every instance in the process.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

using Daltemex.BackboneShared;
using Daltemex.Common;

using Daltemex.Data;


namespace Daltemex.Permission.Manager
{
    // Giving every data object on the overall server  a reference to 
    // permissions. Notice that the permissions rarely changes so it makes
    // sense to cache them.

    public class DataItemPermissions : INotifyPropertyChanged
    {
        private static Dictionary<Guid, DataItemPermissions> _CachedPermissionSets = new Dictionary<Guid, DataItemPermissions>();

        /// <summary>
        /// Exposes the weak-reference map that GetPermissions reads and fills. Callers get the live
        /// dictionary itself, so writing through it changes the cache.
        /// </summary>
        public static Dictionary<Guid, WeakReference> CachedPermissionSets
        {
            get { return _InternalPermissionList; }

        }
        
        private static Dictionary<Guid, WeakReference> _InternalPermissionList = new Dictionary<Guid, WeakReference>();
        private static List<Daltemex.BackboneShared.Identity> _AllLKnownIdentities = new List<Daltemex.BackboneShared.Identity>();

        public static List<Daltemex.BackboneShared.Identity> AllLKnownIdentities 
        {
            get { return _AllLKnownIdentities; } 
            set { _AllLKnownIdentities = value; }
        }
        private static List<Daltemex.BackboneShared.IIdentity> _LoggedUserGroupMembership = new List<Daltemex.BackboneShared.IIdentity>();

        public static List<Daltemex.BackboneShared.IIdentity> LoggedUserGroupMembership 
        { 
            get { return _LoggedUserGroupMembership; }
            set { _LoggedUserGroupMembership = value; }
        }

        public ObservableCollection<IdentityAccessHolder> PermissionList { get; private set; }
        

        public BackboneDataPointer Pointer { get; private set; }

        public Guid ItemGuid { get; private set; }

        /// <summary>
        /// Leaves Pointer null and ItemGuid as Guid.Empty; only the pointer overload ties the
        /// instance to a data item.
        /// </summary>
        public DataItemPermissions()
        {
            this.PermissionList = new ObservableCollection<IdentityAccessHolder>();

            this.PermissionList.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(PermissionList_CollectionChanged);
        }

        public DataItemPermissions(BackboneDataPointer pointer)
        {
            this.PermissionList = new ObservableCollection<IdentityAccessHolder>();

            this.PermissionList.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(PermissionList_CollectionChanged);


            this.Pointer = pointer;
            this.ItemGuid = pointer.Guid;
        }

        /// <summary>
        /// Example: the first call for GUID G creates an instance and stores a weak reference to it
        /// under G. Later calls return that same instance while something still holds it. Once it
        /// has been collected, IsAlive is false and a fresh instance overwrites the entry. Entries
        /// are never removed here, so a dead reference stays until the same GUID is requested
        /// again.
        /// </summary>
        public static DataItemPermissions GetPermissions(BackboneDataPointer pointer)
        {
            WeakReference existingPermissions;
            DataItemPermissions dataItem;

            if (_InternalPermissionList.TryGetValue(pointer.Guid, out existingPermissions) && existingPermissions.IsAlive)
            {
                dataItem = existingPermissions.Target as DataItemPermissions;
                return dataItem;
            }

            dataItem =  new DataItemPermissions(pointer);
            _InternalPermissionList[pointer.Guid] = new WeakReference(dataItem);

            return dataItem;
        }

        /// <summary>
        /// Any add, remove or replace in PermissionList is raised as a PermissionList property
        /// change, with this object as sender.
        /// </summary>
        void PermissionList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("PermissionList"));
        }

        #region INotifyPropertyChanged interface


        public event PropertyChangedEventHandler PropertyChanged;
#endregion

    }
}
