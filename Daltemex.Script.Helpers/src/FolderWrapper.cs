/*
 * Binds the child folders and items of a wrapped folder to properties of a derived class. At
 * construction, reflection collects the properties marked with ChildFolderAttribute or
 * ChildItemAttribute whose types fit. A 250 ms timer then retries each pending property: it is
 * filled when the folder already holds the named child, and in Create mode a missing child is
 * published through the connection once a five-second grace period has passed. Filled properties
 * leave the pending lists, and the timer stops once both lists are empty. Child folder wrappers
 * get the same connection and mode, so each repeats the process on its own folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Timers;
using Daltemex.Data;

namespace Daltemex.Script.Helpers
{
    /// <summary>
    /// Marked properties need a setter, because values are assigned by reflection. A derived
    /// wrapper used as a child needs a public constructor taking (BackboneConnection,
    /// BackboneDataFolder, Mode).
    /// </summary>
    public abstract class FolderWrapper : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event EventHandler ConnectionChanged;
        protected void OnConnectionChanged()
        {
            if (ConnectionChanged != null)
            {
                ConnectionChanged(this, new EventArgs());
            }
        }

        public event EventHandler FolderChanged;
        protected void OnFolderChanged()
        {
            if (FolderChanged != null)
            {
                FolderChanged(this, new EventArgs());
            }
        }

        public event EventHandler modeChanged;
        protected void OnmodeChanged()
        {
            if (modeChanged != null)
            {
                modeChanged(this, new EventArgs());
            }
        }

        public event EventHandler<FolderEventArgs> FindingFolder
        {
            add
            {
                _FindingFolder += value;
            }
            remove
            {
                _FindingFolder -= value;
            }
        }
        private EventHandler<FolderEventArgs> _FindingFolder;
        private void OnFindingFolder(string folderName)
        {
            if (_FindingFolder != null)
            {
                _FindingFolder(this, new FolderEventArgs(folderName));
            }
        }


        /// <summary>
        /// Raised from the timer callback, so handlers run on a thread-pool thread. An exception
        /// from a handler is swallowed in FindCreateFolders after the property has already left the
        /// pending list.
        /// </summary>
        public event EventHandler<FolderEventArgs> FolderFound
        {
            add
            {
                _FolderFound += value;
            }
            remove
            {
                _FolderFound -= value;
            }
        }
        private EventHandler<FolderEventArgs> _FolderFound;
        private void OnFolderFound(string folderName)
        {
            if (_FolderFound != null)
            {
                _FolderFound(this, new FolderEventArgs(folderName));
            }
        }

        public event EventHandler<FolderEventArgs> CreatingFolder
        {
            add
            {
                _CreatingFolder += value;
            }
            remove
            {
                _CreatingFolder -= value;
            }
        }
        private EventHandler<FolderEventArgs> _CreatingFolder;
        private void OnCreatingFolder(string folderName)
        {
            if(_CreatingFolder != null)
            {
                _CreatingFolder(this, new FolderEventArgs(folderName));
            }
        }

        /// <summary>
        /// Raised as soon as a missing folder is published and configured, before the property is
        /// assigned and before FolderFound for the same name.
        /// </summary>
        public event EventHandler<FolderEventArgs> FolderCreated
        {
            add
            {
                _FolderCreated += value;
            }
            remove
            {
                _FolderCreated -= value;
            }
        }
        private EventHandler<FolderEventArgs> _FolderCreated;
        private void OnFolderCreated(string folderName)
        {
            if (_FolderCreated != null)
            {
                _FolderCreated(this, new FolderEventArgs(folderName));
            }
        }

        public event EventHandler<ItemEventArgs> FindingItem
        {
            add
            {
                _FindingItem += value;
            }
            remove
            {
                _FindingItem -= value;
            }
        }
        private EventHandler<ItemEventArgs> _FindingItem;
        private void OnFindingItem(string itemName)
        {
            if (_FindingItem != null)
            {
                _FindingItem(this, new ItemEventArgs(itemName));
            }
        }


        /// <summary>
        /// Raised on the timer's thread-pool thread once the property is filled and removed from
        /// the pending list; handler exceptions are swallowed.
        /// </summary>
        public event EventHandler<ItemEventArgs> ItemFound
        {
            add
            {
                _ItemFound += value;
            }
            remove
            {
                _ItemFound -= value;
            }
        }
        private EventHandler<ItemEventArgs> _ItemFound;
        private void OnItemFound(string itemName)
        {
            if (_ItemFound != null)
            {
                _ItemFound(this, new ItemEventArgs(itemName));
            }
        }

        public event EventHandler<ItemEventArgs> CreatingItem
        {
            add
            {
                _CreatingItem += value;
            }
            remove
            {
                _CreatingItem -= value;
            }
        }
        private EventHandler<ItemEventArgs> _CreatingItem;
        private void OnCreatingItem(string itemName)
        {
            if (_CreatingItem != null)
            {
                _CreatingItem(this, new ItemEventArgs(itemName));
            }
        }

        /// <summary>
        /// Raised after the new item is published and its access attributes are set, before the
        /// property is assigned.
        /// </summary>
        public event EventHandler<ItemEventArgs> ItemCreated
        {
            add
            {
                _ItemCreated += value;
            }
            remove
            {
                _ItemCreated -= value;
            }
        }
        private EventHandler<ItemEventArgs> _ItemCreated;
        private void OnItemCreated(string itemName)
        {
            if (_ItemCreated != null)
            {
                _ItemCreated(this, new ItemEventArgs(itemName));
            }
        }

        /// <summary>
        /// Set only in the constructor. No handler can be attached that early, so the notifications
        /// raised here reach nobody.
        /// </summary>
        public BackboneConnection Connection
        {
            get
            {
                return _Connection;
            }
            private set
            {
                _Connection = value;
                OnPropertyChanged("Connection");
                OnConnectionChanged();
            }
        }
        private BackboneConnection _Connection;

        public BackboneDataFolder Folder
        {
            get
            {
                return _Folder;
            }
            private set
            {
                _Folder = value;
                OnPropertyChanged("Folder");
                OnFolderChanged();
            }
        }
        private BackboneDataFolder _Folder;
  
        /// <summary>
        /// Tested with HasFlag(Mode.Create): Create (3) passes, while Find (1) fails because 1
        /// &amp; 3 is not 3.
        /// </summary>
        public Mode Mode
        {
            get
            {
                return _Mode;
            }
            private set
            {
                _Mode = value;
                OnPropertyChanged("Mode");
                OnmodeChanged();
            }
        }
        /// <summary>
        /// Until this UTC deadline, missing children are only searched for and never created.
        /// </summary>
        private DateTime? _CreateDateTime = null;
        /// <summary>
        /// Fires every 250 ms while enabled; the elapsed handler switches it off during each pass.
        /// </summary>
        private readonly System.Timers.Timer _FindCreateTimer = new System.Timers.Timer(250);
        private Mode _Mode = Mode.Find;

        /// <summary>
        /// Both lists are built before the timer is enabled, because the first tick reads them.
        /// Example: the deadline is 5000 ms after construction, so roughly the first twenty ticks,
        /// 250 ms apart, only search, and the first tick after the deadline creates whatever is
        /// still missing.
        /// </summary>
        public FolderWrapper(BackboneConnection connection, BackboneDataFolder folder, Mode mode)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            Connection = connection;
            Folder = folder;
            Mode = mode;

            BuildFolderFindCreateList();
            BuildItemFindCreateList();

            _CreateDateTime = DateTime.UtcNow.AddMilliseconds(MillisecondsBeforeCreate);
            _FindCreateTimer.Elapsed += _FindCreateTimer_Elapsed;
            _FindCreateTimer.Enabled = true;
        }

        /// <summary>
        /// Runs on a thread-pool thread and handles folders before items. The timer is switched off
        /// at the start of the pass and switched on again in finally only while either list still
        /// holds properties, so once both lists are empty no further ticks occur.
        /// </summary>
        private void _FindCreateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _FindCreateTimer.Enabled = false;
            try
            {
                FindCreateFolders();
                FindCreateItems();
            }
            finally
            {
                if (_ItemFindCreateList.Count > 0 || _FolderFindCreateList.Count > 0)
                {
                    _FindCreateTimer.Enabled = true;
                }
            }
        }

        private const int MillisecondsBeforeCreate = 5000;
        /// <summary>
        /// NonPublic lets non-public properties of the runtime type be marked as well.
        /// </summary>
        private const BindingFlags _BindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly List<PropertyInfo> _ItemFindCreateList = new List<PropertyInfo>();
        private readonly List<PropertyInfo> _FolderFindCreateList = new List<PropertyInfo>();

        /// <summary>
        /// Only properties whose type derives from ItemWrapper or is exactly BackboneDataItem are
        /// kept. Other properties carrying the attribute are never filled.
        /// </summary>
        private void BuildItemFindCreateList()
        {
            var itemChildProperties = this.GetType().GetProperties(_BindingFlags).Where(p =>
                {
                    
                    return p.GetCustomAttributes(typeof(ChildItemAttribute), true).Length > 0
                       && (p.PropertyType.IsSubclassOf(typeof(ItemWrapper)) || p.PropertyType == typeof(BackboneDataItem));
                });
            _ItemFindCreateList.AddRange(itemChildProperties);
        }

        /// <summary>
        /// Walks the list backwards so that RemoveAt(i) shifts only entries already visited. Any
        /// exception leaves the current entry pending for the next tick, and the loop moves on to
        /// the next property.
        /// </summary>
        private void FindCreateItems()
        {
            for (int i = _ItemFindCreateList.Count - 1; i >= 0; i--)
            {
                try
                {
                    var p = _ItemFindCreateList[i];

                    bool foundItem = false;
                    var attribute = p.GetCustomAttributes(typeof(ChildItemAttribute), true)
                        .Select(a => (ChildItemAttribute)a).First();
                    var itemName = attribute.ItemName;

                    // A value already assigned by other code counts as found, so nothing is looked
                    // up or created for that property.
                    if (p.GetValue(this, null) != null)
                    {
                        foundItem = true;
                    }
                    else
                    {

                        var item = Folder.FindItem(itemName);
                        if (item != null)
                        {
                            if (TrySetItemProperty(p, item))
                            {
                                foundItem = true;
                            }
                        }
                        else if (Mode.HasFlag(Mode.Create))
                        {
                            // Creation waits until the deadline has passed. The comparison is
                            // strict, so a tick that lands exactly on the deadline still only
                            // searches.
                            if (_CreateDateTime.HasValue)
                            {
                                if (_CreateDateTime.Value < DateTime.UtcNow)
                                {
                                    // New items start with an empty string value and the string
                                    // data type.
                                    var backboneItem = new BackboneDataItem(itemName, string.Empty, BackboneDataType.StringDataType);

                                    Connection.AppendPublishItem(Folder, backboneItem);
                                    backboneItem.SetAccessAttributes(Daltemex.Common.AccessAttributes.All);
                                    OnItemCreated(itemName);

                                    if (TrySetItemProperty(p, backboneItem))
                                    {
                                        foundItem = true;
                                    }
                                }
                            }
                        }
                    }

                    // An item that was created but could not be assigned stays pending and is
                    // searched for again on the next tick.
                    if (foundItem)
                    {
                        _ItemFindCreateList.RemoveAt(i);
                        OnItemFound(itemName);
                    }
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Wraps the item through the property type's constructor that takes a BackboneDataItem, or
        /// assigns the item directly. Any other property type returns false and the entry stays
        /// pending.
        /// </summary>
        private bool TrySetItemProperty(PropertyInfo property, BackboneDataItem value)
        {
            if (property.PropertyType == typeof(ItemWrapper)
                 || property.PropertyType.IsSubclassOf(typeof(ItemWrapper)))
            {
                // Child is an ItemWrapper
                object wrapper = Activator.CreateInstance(property.PropertyType, value);
                property.SetValue(this, wrapper, null);
                return true;
            }
            else if (property.PropertyType == typeof(BackboneDataItem))
            {
                // Child is an item
                property.SetValue(this, value, null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps only properties whose type derives from FolderWrapper or is exactly
        /// BackboneDataFolder.
        /// </summary>
        private void BuildFolderFindCreateList()
        {
            var folderChildProperties = this.GetType().GetProperties(_BindingFlags).Where(p =>
                p.GetCustomAttributes(typeof(ChildFolderAttribute), true).Length > 0
                && (p.PropertyType.IsSubclassOf(typeof(FolderWrapper)) || p.PropertyType == typeof(BackboneDataFolder)));
            _FolderFindCreateList.AddRange(folderChildProperties);
        }

        /// <summary>
        /// Follows the same steps as FindCreateItems, but locates the child with FindChild and
        /// creates it with AppendPublishFolder. Exceptions, including a failed wrapper
        /// construction, leave the entry pending for the next tick.
        /// </summary>
        private void FindCreateFolders()
        {
            for (int i = _FolderFindCreateList.Count - 1; i >= 0; i--)
            {
                try
                {
                    var p = _FolderFindCreateList[i];

                    bool foundChildFolder = false;
                    var folderName = p.GetCustomAttributes(typeof(ChildFolderAttribute), true)
                        .Select(a => ((ChildFolderAttribute)a).FolderName).First();

                    if (p.GetValue(this, null) != null)
                    {
                        foundChildFolder = true;
                    }
                    else
                    {
                        var folder = Folder.FindChild(folderName);
                        if (folder != null)
                        {
                            if (TrySetFolderProperty(p, folder))
                            {
                                foundChildFolder = true;
                            }
                        }
                        else if (Mode.HasFlag(Mode.Create))
                        {

                            if (_CreateDateTime.HasValue)
                            {
                                if (_CreateDateTime.Value < DateTime.UtcNow)
                                {
                                    // Unlike items, the connection returns the new folder, which
                                    // is then configured and assigned.
                                    var backboneFolder = Connection.AppendPublishFolder(Folder, folderName);

                                    backboneFolder.SetAccessAttributes(Daltemex.Common.AccessAttributes.All);
                                    OnFolderCreated(folderName);

                                    if (TrySetFolderProperty(p, backboneFolder))
                                    {
                                        foundChildFolder = true;
                                    }
                                }
                            }
                        }
                    }



                    if (foundChildFolder)
                    {
                        _FolderFindCreateList.RemoveAt(i);
                        OnFolderFound(folderName);
                    }
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// A child wrapper gets this wrapper's Connection and Mode. Its own constructor starts a
        /// separate timer and a new five-second deadline counted from its creation.
        /// </summary>
        private bool TrySetFolderProperty(PropertyInfo property, BackboneDataFolder value)
        {
            if (property.PropertyType.IsSubclassOf(typeof(FolderWrapper)))
            {
                // Child is a folder wrapper
                object wrapper = Activator.CreateInstance(property.PropertyType, Connection, value, Mode);
                property.SetValue(this, wrapper, null);
                return true;
            }
            else if (property.PropertyType == typeof(BackboneDataFolder))
            {
                // Child is a folder
                property.SetValue(this, value, null);
                return true;
            }
            return false;
        }
    }
}
