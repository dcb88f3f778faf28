using System.Reflection;

namespace Daltemex.Script.Decorators
{
    using Collections;
    using Common;
    using Data;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Timers;

    /// <summary>
    ///   The ApplicationBackboneDataFolder class.
    /// </summary>
    [Switch("Application Folder", typeof (SourceSwitch))]
    public class ApplicationBackboneDataFolderDecorator : INotifyPropertyChanged
    {
        /// <summary>
        /// Includes non-public instance properties so that names can refer to them. Static
        /// properties never match.
        /// </summary>
        private const BindingFlags _BindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Tracing stays off unless the application configuration sets a level for the source named
        /// "Application Folder".
        /// </summary>
        private static readonly TraceSource _TraceSource = new TraceSource("Application Folder", SourceLevels.Off);


        /// <summary>
        /// The column order must match the argument order used by FindCreateItem.
        /// </summary>
        private readonly DataList _ItemsFindCreateList = new DataList("ParentFolderProperty", "ItemName", "ItemProperty",
            "DefaultValue", "TimeoutBeforeCreate",
            "RequestDateTime");

        /// <summary>
        /// This is the polling interval for pending requests. Elapsed runs on a thread pool thread,
        /// so every event and property change raised while processing requests comes from that
        /// thread.
        /// </summary>
        private readonly Timer _FindCreateTimer = new Timer(250);


        /// <summary>
        /// The column order must match the argument order used by FindCreateSubFolder.
        /// </summary>
        private readonly DataList _SubFoldersFindCreateList = new DataList("ParentFolderProperty", "SubFolderName",
            "SubFolderProperty", "TimeoutBeforeCreate",
            "RequestDateTime");

        /// <summary>
        /// Starts empty so that HostName is never null when the host lookup fails.
        /// </summary>
        private string _HostName = string.Empty;

        /// <summary>
        ///   Initialize a instance of the <see cref="ApplicationBackboneDataFolderDecorator" /> class.
        /// </summary>
        /// <param name="connection">The <see cref="BackboneConnection" /> that is the source of the data.</param>
        /// <param name="applicationFolder">The application backbone folder.</param>
        /// <param name="createSubFolders">If true, this object will try to create subfolders that do not already exist.</param>
        public ApplicationBackboneDataFolderDecorator(BackboneConnection connection, BackboneDataFolder applicationFolder,
            bool createSubFolders)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            if (applicationFolder == null)
                throw new ArgumentNullException("backboneDataFolder", "The backboneDataFolder argument cannot be null.");


            // These setters raise PropertyChanged and their own events, but no handler can be
            // attached to this instance yet.
            Connection = connection;
            BackboneDataFolder = applicationFolder;
            // This is set before any request is queued, so the first tick already sees it.
            CreateFoldersAndItems = createSubFolders;

            /* start off by figuring out if we have a settings and data folder available */
            if (DataFolder == null || SettingsFolder == null)
                BackboneDataFolder.ChildrenChanged += BackboneDataFolder_ChildrenChanged;

            // If the pointer is not a DataPointer, or the path is not a Locator with two parents,
            // HostName keeps its empty value and HostNameChanged is not raised.
            try
            {
                // The full path of the folder's pointer is a Locator
                var connectionLocator = (Locator) ((DataPointer) BackboneDataFolder.Pointer).FullPath;

                // Convert connection locator into a host locator
                HostName = connectionLocator.Parent.Parent.Name; // Connection --> Domian --> Host --> Name
            }
            catch (Exception)
            {
                // ignore any problem here.
            }

            ;
            // The handler is attached before the first request turns the timer on, so the first
            // tick is never missed.
            _FindCreateTimer.Elapsed += _FindCreateTimer_Elapsed;
            // Both folders may be found straight away, or created only after 5000 ms of
            // unsuccessful lookups.
            FindCreateSubFolder
                ("BackboneDataFolder", "Settings", "SettingsFolder", 5000);
            FindCreateSubFolder
                ("BackboneDataFolder", "Data", "DataFolder", 5000);
        }

        /// <summary>
        /// When false, folders and items are only looked up, never created.
        /// </summary>
        public bool CreateFoldersAndItems
        {
            get { return _CreateFoldersAndItems; }
            private set
            {
                _CreateFoldersAndItems = value;
                OnPropertyChanged("CreateFoldersAndItems");
                OnCreateFoldersAndItemsChanged();
            }
        }

        /// <summary>
        ///   Gets a value indicating the <see cref="BackboneConnection" /> that is the source of the data.
        /// </summary>
        public BackboneConnection Connection
        {
            get { return _Connection; }
            private set
            {
                _Connection = value;
                OnPropertyChanged("Connection");
                OnConnectionChanged();
            }
        }

        /// <summary>
        ///   Gets a value indicating the <see cref="BackboneDataFolder" /> for the application.
        /// </summary>
        public BackboneDataFolder BackboneDataFolder
        {
            get { return _BackboneDataFolder; }
            private set
            {
                _BackboneDataFolder = value;
                OnPropertyChanged("BackboneDataFolder");
                OnBackboneDataFolderChanged();
            }
        }

        /// <summary>
        ///   Gets a value indicating the name of the host.
        /// </summary>
        public string HostName
        {
            get { return _HostName; }
            private set
            {
                _HostName = value;
                OnPropertyChanged("HostName");
                OnHostNameChanged();
            }
        }


        /// <summary>
        ///   Gets the Data folder.
        /// </summary>
        public BackboneDataFolder DataFolder
        {
            get { return _DataFolder; }
            protected set
            {
                _DataFolder = value;
                OnPropertyChanged("DataFolder");
                OnDataFolderChanged();
            }
        }

        /// <summary>
        ///   Gets the Setting folder.
        /// </summary>
        public BackboneDataFolder SettingsFolder
        {
            get { return _SettingsFolder; }
            protected set
            {
                _SettingsFolder = value;
                OnPropertyChanged("SettingsFolder");
                OnSettingsFolderChanged();
            }
        }


        /// <summary>
        ///   Fires when a subfolder is being located.
        /// </summary>
        public event EventHandler<FolderEventArgs> FindingFolder
        {
            add { _FindingFolder += value; }
            remove { _FindingFolder -= value; }
        }


        /// <summary>
        ///   Raises the FindingFolder event.
        /// </summary>
        private void OnFindingFolder(string folderName)
        {
            // The delegate is copied first, so a handler removed on another thread between the
            // check and the call cannot leave a null to invoke.
            var handler = _FindingFolder;
            if (handler != null)
                handler(this, new FolderEventArgs(folderName));
        }


        /// <summary>
        ///   Fires when a subfolder is found.
        /// </summary>
        public event EventHandler<FolderEventArgs> FolderFound
        {
            add { _FolderFound += value; }
            remove { _FolderFound -= value; }
        }


        /// <summary>
        ///   Raises the FolderFound event.
        /// </summary>
        private void OnFolderFound(string folderName)
        {
            var handler = _FolderFound;
            if (handler != null)
                handler(this, new FolderEventArgs(folderName));
        }


        /// <summary>
        ///   Fires when about to create a folder.
        /// </summary>
        public event EventHandler<FolderEventArgs> CreatingFolder
        {
            add { _CreatingFolder += value; }
            remove { _CreatingFolder -= value; }
        }


        /// <summary>
        ///   Raises the CreatingFolder event.
        /// </summary>
        private void OnCreatingFolder(string folderName)
        {
            var handler = _CreatingFolder;
            if (handler != null)
                handler(this, new FolderEventArgs(folderName));
        }


        /// <summary>
        ///   Fires when a folder is created.
        /// </summary>
        public event EventHandler<FolderEventArgs> FolderCreated
        {
            add { _FolderCreated += value; }
            remove { _FolderCreated -= value; }
        }


        /// <summary>
        ///   Raises the FolderCreated event.
        /// </summary>
        private void OnFolderCreated(string folderName)
        {
            var handler = _FolderCreated;
            if (handler != null)
                handler(this, new FolderEventArgs(folderName));
        }


        /// <summary>
        ///   Fires when an item is being located.
        /// </summary>
        public event EventHandler<ItemEventArgs> FindingItem
        {
            add { _FindingItem += value; }
            remove { _FindingItem -= value; }
        }


        /// <summary>
        ///   Raises the FindingItem event.
        /// </summary>
        private void OnFindingItem(string itemName)
        {
            var handler = _FindingItem;
            if (handler != null)
                handler(this, new ItemEventArgs(itemName));
        }


        /// <summary>
        ///   Fires when an item is found.
        /// </summary>
        public event EventHandler<ItemEventArgs> ItemFound
        {
            add { _ItemFound += value; }
            remove { _ItemFound -= value; }
        }


        /// <summary>
        ///   Raises the ItemFound event.
        /// </summary>
        private void OnItemFound(string itemName)
        {
            var handler = _ItemFound;
            if (handler != null)
                handler(this, new ItemEventArgs(itemName));
        }


        /// <summary>
        ///   Fires when about to create a item.
        /// </summary>
        public event EventHandler<ItemEventArgs> CreatingItem
        {
            add { _CreatingItem += value; }
            remove { _CreatingItem -= value; }
        }


        /// <summary>
        ///   Raises the CreatingItem event.
        /// </summary>
        private void OnCreatingItem(string itemName)
        {
            var handler = _CreatingItem;
            if (handler != null)
                handler(this, new ItemEventArgs(itemName));
        }


        /// <summary>
        ///   Fires when a item is created.
        /// </summary>
        public event EventHandler<ItemEventArgs> ItemCreated
        {
            add { _ItemCreated += value; }
            remove { _ItemCreated -= value; }
        }


        /// <summary>
        ///   Raises the ItemCreated event.
        /// </summary>
        private void OnItemCreated(string itemName)
        {
            var handler = _ItemCreated;
            if (handler != null)
                handler(this, new ItemEventArgs(itemName));
        }


        #region INotifyPropertyChanged Members

        /// <summary>
        ///   Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        ///   Notifies clients that a property value has changed.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


        #region Events

        /// <summary>
        ///   Occurs when the IsLocalApplicationMode changes.
        /// </summary>
        public event EventHandler IsLocalApplicationModeChanged;


        /// <summary>
        ///   Called when the IsLocalApplicationMode changes
        /// </summary>
        protected void OnIsLocalApplicationModeChanged()
        {
            var handler = IsLocalApplicationModeChanged;
            if (handler != null)
                handler(this, new EventArgs());
        }


        /// <summary>
        ///   Occurs when the host name changes.
        /// </summary>
        public event EventHandler HostNameChanged;


        /// <summary>
        ///   Called when the host name changes
        /// </summary>
        protected void OnHostNameChanged()
        {
            var handler = HostNameChanged;
            if (handler != null)
                handler(this, new EventArgs());
        }


        /// <summary>
        ///   Occurs when the Connection changes.
        /// </summary>
        public event EventHandler ConnectionChanged;


        /// <summary>
        ///   Called when the Connection changes
        /// </summary>
        protected void OnConnectionChanged()
        {
            var handler = ConnectionChanged;
            if (handler != null)
                handler(this, new EventArgs());
        }


        /// <summary>
        ///   Occurs when the BackboneDataFolder changes.
        /// </summary>
        public event EventHandler BackboneDataFolderChanged;


        /// <summary>
        ///   Called when the BackboneDataFolder changes
        /// </summary>
        protected void OnBackboneDataFolderChanged()
        {
            var handler = BackboneDataFolderChanged;
            if (handler != null)
                handler(this, new EventArgs());
        }


        /// <summary>
        ///   Occurs when the CreateFoldersAndItems changes.
        /// </summary>
        public event EventHandler CreateFoldersAndItemsChanged;


        /// <summary>
        ///   Called when the CreateFoldersAndItems changes
        /// </summary>
        protected void OnCreateFoldersAndItemsChanged()
        {
            var handler = CreateFoldersAndItemsChanged;
            if (handler != null)
                handler(this, new EventArgs());
        }


        /// <summary>
        ///   Occurs when the DataFolder changes.
        /// </summary>
        public event EventHandler DataFolderChanged;


        /// <summary>
        ///   Called when the DataFolder changes
        /// </summary>
        protected void OnDataFolderChanged()
        {
            var handler = DataFolderChanged;
            if (handler != null)
                handler(this, new EventArgs());
        }


        /// <summary>
        ///   Occurs when the SettingsFolder changes.
        /// </summary>
        public event EventHandler SettingsFolderChanged;


        /// <summary>
        ///   Called when the SettingsFolder changes
        /// </summary>
        protected void OnSettingsFolderChanged()
        {
            var handler = SettingsFolderChanged;
            if (handler != null)
                handler(this, new EventArgs());
        }

        #endregion

        #region Nested type: NoArgsDelegate

        /// <summary>
        ///   Defines a method signature that returns void and accepts no arguments.
        /// </summary>
        public delegate void NoArgsDelegate();

        #endregion Nested type: NoArgsDelegate

        #region private properties

        /// <summary>
        ///   Sets up the Data folder.
        /// </summary>
        private void SetupDataFolder()
        {
            // Event handlers are attached here only when this method itself finds the folder.
            // Folders resolved by the timer get their handlers in FindCreateSubFolders.
            if (DataFolder == null)
            {
                /* now assign the DataFolder if we have the data folder */
                DataFolder = BackboneDataFolder.FindChild("Data");
                if (DataFolder != null)
                {
                    /* add the listening objects here */
                    DataFolder.ChildrenChanged += DataFolder_ChildrenChanged;
                    DataFolder.ItemsChanged += DataFolder_ItemsChanged;
                }
            }
        }


        /// <summary>
        ///   Called when the DataFolder's Children collection changes.
        /// </summary>
        private void DataFolder_ChildrenChanged(object sender, EventArgs e)
        {
        }


        /// <summary>
        ///   Called when the DataFolder's Items collection changes.
        /// </summary>
        private void DataFolder_ItemsChanged(object sender, EventArgs e)
        {
        }


        /// <summary>
        ///   Sets up the Settings folder.
        /// </summary>
        private void SetupSettingsFolder()
        {
            if (SettingsFolder == null)
            {
                /* now assign the SettingsFolder if we have the settings folder */
                SettingsFolder = BackboneDataFolder.FindChild("Settings");
                if (SettingsFolder != null)
                {
                    /* add the listening objects here */
                    SettingsFolder.ChildrenChanged += SettingsFolder_ChildrenChanged;
                    SettingsFolder.ItemsChanged += SettingsFolder_ItemsChanged;
                }
            }
        }


        /// <summary>
        ///   Called when the SettingsFolder's Children collection changes.
        /// </summary>
        private void SettingsFolder_ChildrenChanged(object sender, EventArgs e)
        {
        }


        /// <summary>
        ///   Called when the SettingsFolder's Items collection changes.
        /// </summary>
        private void SettingsFolder_ItemsChanged(object sender, EventArgs e)
        {
        }


        /// <summary>
        ///   Called when the BackboneDataFolder's Children collection changes.
        /// </summary>
        private void BackboneDataFolder_ChildrenChanged(object sender, EventArgs e)
        {
            // Either folder may already have been set by the timer path. Each setup step only
            // fills a property that is still null.
            if (SettingsFolder == null)
                SetupSettingsFolder();

            if (DataFolder == null)
                SetupDataFolder();

            /* remove the handler if we have all the folder */
            if (SettingsFolder != null && DataFolder != null)
                BackboneDataFolder.ChildrenChanged -= BackboneDataFolder_ChildrenChanged;
        }

        #endregion


        #region folders and items

        /// <summary>
        ///   Tries to locate the subfolder specified by "subFolderName" of the folder specified by
        ///   "parentFolderPropertyName". If "subFolderName" does not exist, it is created and appended to the
        ///   folder specified by "parentFolderPropertyName". The new folder's pointer is then stored in the property
        ///   specified by "subFolderPropertyName".
        /// </summary>
        /// <param name="parentFolderPropertyName">The name of the property that stores the parent folder.</param>
        /// <param name="subFolderName">The name of the folder to locate or create.</param>
        /// <param name="subFolderPropertyName">The name of the property that stores the subfolder.</param>
        /// <param name="timeoutBeforeCreate">An integer value indicating the number of milliseconds to wait before trying to create the folder.</param>
        protected void FindCreateSubFolder(string parentFolderPropertyName, string subFolderName,
            string subFolderPropertyName, int timeoutBeforeCreate)
        {
            // Names are looked up on the runtime type, so properties declared by a derived class
            // can be named. A name that matches no instance property gives null here, and the
            // queued entry then cannot be read.
            PropertyInfo parentFolderProperty = GetType().GetProperty(parentFolderPropertyName, _BindingFlags);
            PropertyInfo subFolderPropery = GetType().GetProperty(subFolderPropertyName, _BindingFlags);

            FindCreateSubFolder(parentFolderProperty, subFolderName, subFolderPropery, timeoutBeforeCreate);
        }

        /// <summary>
        ///   Tries to locate the subfolder specified by "subFolderName" of the folder specified by
        ///   "parentFolderProperty". If "subFolderName" does not exist, it is created and appended to the
        ///   folder specified by "parentFolderProperty". The new folder's pointer is then stored in the property
        ///   specified by "subFolderProperty".
        /// </summary>
        /// <param name="parentFolderProperty">The property that stores the parent folder.</param>
        /// <param name="subFolderName">The name of the folder to locate or create.</param>
        /// <param name="subFolderProperty">The property that stores the subfolder.</param>
        /// <param name="timeoutBeforeCreate">An integer value indicating the number of milliseconds to wait before trying to create the folder.</param>
        protected void FindCreateSubFolder(PropertyInfo parentFolderProperty, string subFolderName,
            PropertyInfo subFolderProperty, int timeoutBeforeCreate)
        {
            // The delay starts at this call and is measured with DateTime.Now, so a change of the
            // local clock moves the time of creation.
            DateTime requestDateTime = DateTime.Now;


            // Values must be given in the column order of _SubFoldersFindCreateList, because
            // FindCreateSubFolders reads them back by those column names.
            _SubFoldersFindCreateList.Add
                (parentFolderProperty, subFolderName, subFolderProperty, timeoutBeforeCreate, requestDateTime);

            // Setting Enabled under the same lock as the Elapsed handler means this waits for a
            // run in progress to finish. The timer is then restarted, so a request added during a
            // run is picked up on a later tick.
            lock (_FindCreateTimer) _FindCreateTimer.Enabled = true;
        }


        /// <summary>
        ///   Tries to locate the item specified by "itemName" of the folder specified by
        ///   "parentFolderPropertyName". If "itemName" does not exist, it is created and appended to the
        ///   folder specified by "parentFolderPropertyName". The new item's pointer is then stored in the property
        ///   specified by "itemPropertyName".
        /// </summary>
        /// <param name="parentFolderPropertyName">The name of the property that stores the parent folder.</param>
        /// <param name="itemName">The name of the item to locate or create.</param>
        /// <param name="itemPropertyName">The name of the property that stores the item.</param>
        /// <param name="defaultValue">The default value of the item to create.</param>
        /// <param name="timeoutBeforeCreate">An integer value indicating the number of milliseconds to wait before trying to create the folder.</param>
        protected void FindCreateItem(string parentFolderPropertyName, string itemName, string itemPropertyName,
            string defaultValue, int timeoutBeforeCreate)
        {
            PropertyInfo parentFolderProperty = GetType().GetProperty(parentFolderPropertyName, _BindingFlags);
            PropertyInfo itemProperty = GetType().GetProperty(itemPropertyName, _BindingFlags);

            FindCreateItem(parentFolderProperty, itemName, itemProperty, defaultValue, timeoutBeforeCreate);
        }

        /// <summary>
        ///   Tries to locate the item specified by "itemName" of the folder specified by
        ///   "parentFolderProperty". If "itemName" does not exist, it is created and appended to the
        ///   folder specified by "parentFolderProperty". The new item's pointer is then stored in the property
        ///   specified by "itemProperty".
        /// </summary>
        /// <param name="parentFolderProperty">The property that stores the parent folder.</param>
        /// <param name="itemName">The name of the item to locate or create.</param>
        /// <param name="itemProperty">The property that stores the item.</param>
        /// <param name="defaultValue">The default value of the item to create.</param>
        /// <param name="timeoutBeforeCreate">An integer value indicating the number of milliseconds to wait before trying to create the item.</param>
        protected void FindCreateItem(PropertyInfo parentFolderProperty, string itemName, PropertyInfo itemProperty,
            string defaultValue, int timeoutBeforeCreate)
        {
            DateTime requestDateTime = DateTime.Now;

            // Values must be given in the column order of _ItemsFindCreateList, because
            // FindCreateItems reads them back by those column names.
            _ItemsFindCreateList.Add
                (parentFolderProperty, itemName, itemProperty, defaultValue, timeoutBeforeCreate, requestDateTime);

            lock (_FindCreateTimer) _FindCreateTimer.Enabled = true;
        }


        /// <summary>
        ///   Called when the _FindCreateTimer fires its elapsed event.
        /// </summary>
        private void _FindCreateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_FindCreateTimer)
            {
                // Turning the timer off for the whole run stops further ticks from starting while
                // FindChild and publish calls are in progress. Setting it on again later restarts
                // the 250 ms interval.
                _FindCreateTimer.Enabled = false;

                // Folders are handled before items in the same tick. An items parent folder that
                // was found or created in this pass can then be used by FindCreateItems right
                // away.
                FindCreateSubFolders();

                FindCreateItems();

                // The timer stays off once both lists are empty, so polling ends when every
                // request is satisfied. Any new request turns it back on.
                if (_SubFoldersFindCreateList.Count > 0 || _ItemsFindCreateList.Count > 0)
                    _FindCreateTimer.Enabled = true;
            }
        }

        /// <summary>
        ///   Attempts to find or create each subfolder stored in the _SubFoldersFindCreateList.
        /// </summary>
        private void FindCreateSubFolders()
        {
            // The list is walked from the end so that RemoveAt below never shifts an entry that
            // has not been visited yet. The constructor queues Settings before Data, so Data is
            // looked at first on each tick.
            for (int iIndex = _SubFoldersFindCreateList.Count - 1; iIndex >= 0; iIndex--)
            {
                Dictionary<string, object> dataItem = _SubFoldersFindCreateList[iIndex];

                /* assign working variables */

                var parentFolderProperty = (PropertyInfo) dataItem["ParentFolderProperty"];
                var parentFolder = (BackboneDataFolder) parentFolderProperty.GetValue(this, null);
                var subFolderName = (string) dataItem["SubFolderName"];
                var subFolderProperty = (PropertyInfo) dataItem["SubFolderProperty"];
                var timeoutBeforeCreate = (int) dataItem["TimeoutBeforeCreate"];
                var requestDateTime = (DateTime) dataItem["RequestDateTime"];
                // Creation is held back until the delay has passed, measured from the request, not
                // from the first tick. For example, a request made at time t with 5000 ms may
                // create at t + 5 s at the earliest. Ticks every 250 ms give about 20 lookups
                // first.
                var bailDateTime = requestDateTime.AddMilliseconds(timeoutBeforeCreate);

                _TraceSource.TraceData(TraceEventType.Information, 0,
                    "Attempting to find or create folder " + subFolderName);

                // This is raised on every tick for every pending entry, even while the parent
                // folder is still null. Listeners can get it many times per folder.
                OnFindingFolder(subFolderName);

                BackboneDataFolder subFolder = null;

                // While the parent property is null, the entry stays queued and nothing is looked
                // up or created. It is tried again on the next tick.
                if (parentFolder != null)
                {
                    // The property may already be filled by BackboneDataFolder_ChildrenChanged.
                    // The entry is then only completed here.
                    if (subFolderProperty.GetValue(this, null) != null)
                    {
                        _TraceSource.TraceData(TraceEventType.Information, 0,
                            "Folder " + subFolderName + " already set");
                        subFolder = subFolderProperty.GetValue(this, null) as BackboneDataFolder;
                    }
                    else
                    {
                        _TraceSource.TraceData(TraceEventType.Information, 0,
                            "Attempting to find folder " + subFolderName);
                        BackboneDataFolder foundFolder = parentFolder.FindChild(subFolderName);

                        if (foundFolder != null)
                        {
                            _TraceSource.TraceData(TraceEventType.Information, 0,
                                "Folder " + subFolderName + " found");
                            subFolderProperty.SetValue(this, foundFolder, null);
                            subFolder = foundFolder;
                        }
                        else if (CreateFoldersAndItems
                                 && bailDateTime < DateTime.Now)
                        {
                            // This is reached only when CreateFoldersAndItems is true and the
                            // delay has passed. Otherwise a missing folder stays queued and is
                            // looked up on every tick with no end.
                            try
                            {
                                OnCreatingFolder(subFolderName);

                                _TraceSource.TraceData(TraceEventType.Information, 0,
                                    "Attempting to create folder " + subFolderName);

                                // Access attributes are set between appending the folder and
                                // publishing it.
                                BackboneDataFolder newFolder = Connection.AppendPublishFolder(parentFolder, subFolderName);
                                newFolder.SetAccessAttributes(Daltemex.Common.AccessAttributes.All);
                                Connection.PublishFolder(newFolder);
                                subFolder = newFolder;

                                // FolderCreated is raised before the property is set below, so its
                                // handlers still see the old, null value of that property.
                                OnFolderCreated(subFolderName);

                                _TraceSource.TraceData(TraceEventType.Information, 0,
                                    "Folder " + subFolderName + " created");

                                subFolderProperty.SetValue(this, newFolder, null);
                            }
                            catch (Exception ex)
                            {
                                // After a failure the entry stays queued. Every later tick tries
                                // creation again and raises CreatingFolder again.
                                _TraceSource.TraceData(TraceEventType.Error, 0,
                                    new object[] {"Error creating folder " + subFolderName, ex.Message});
                                subFolder = null;
                            }
                        }
                    }

                    if (subFolder != null)
                    {
                        // Removal by index is correct only because of the backward walk.
                        _SubFoldersFindCreateList.RemoveAt(iIndex);

                        // These handlers are attached once per folder, since the entry is removed
                        // in the same step.
                        subFolder.ChildrenChanged += foundFolder_ChildrenChanged;
                        subFolder.ItemsChanged += foundFolder_ItemsChanged;

                        // FolderFound is raised for folders that were found, were already set, or
                        // were just created. A created folder therefore raises FolderCreated, then
                        // FolderFound.
                        OnFolderFound(subFolderName);
                    }
                }
            }
        }


        private void foundFolder_ItemsChanged(object sender, EventArgs e)
        {
        }


        private void foundFolder_ChildrenChanged(object sender, EventArgs e)
        {
        }


        /// <summary>
        ///   Attempts to find or create each item stored in the _ItemsFindCreateList.
        /// </summary>
        private void FindCreateItems()
        {
            for (int iIndex = _ItemsFindCreateList.Count - 1; iIndex >= 0; iIndex--)
            {
                Dictionary<string, object> dataItem = _ItemsFindCreateList[iIndex];

                /* assign working variables */

                var parentFolderProperty = (PropertyInfo) dataItem["ParentFolderProperty"];
                // This is read on every tick. An item waits while its parent property, such as
                // SettingsFolder, is still null.
                var parentFolder = (BackboneDataFolder) parentFolderProperty.GetValue(this, null);
                var itemName = (string) dataItem["ItemName"];
                var itemProperty = (PropertyInfo) dataItem["ItemProperty"];
                var defaultValue = (string) dataItem["DefaultValue"];
                var timeoutBeforeCreate = (int) dataItem["TimeoutBeforeCreate"];
                var requestDateTime = (DateTime) dataItem["RequestDateTime"];
                var bailDateTime = requestDateTime.AddMilliseconds(timeoutBeforeCreate);

                _TraceSource.TraceData(TraceEventType.Information, 0,
                    "Attempting to find or create item " + itemName);

                OnFindingItem(itemName);

                BackboneDataItem item = null;

                if (parentFolder != null)
                {
                    // The property may have been set already, for example by an earlier tick or
                    // directly by a derived class.
                    if (itemProperty.GetValue(this, null) != null)
                    {
                        _TraceSource.TraceData(TraceEventType.Information, 0, "Item " + itemName + " already set");
                        item = itemProperty.GetValue(this, null) as BackboneDataItem;
                    }
                    else if (parentFolder != null)
                    {
                        _TraceSource.TraceData(TraceEventType.Information, 0,
                            "Attempting to find item " + itemName);
                        BackboneDataItem foundItem = parentFolder.FindItem(itemName);

                        if (foundItem != null)
                        {
                            _TraceSource.TraceData(TraceEventType.Information, 0, "Item " + itemName + " found");
                            itemProperty.SetValue(this, foundItem, null);
                            item = foundItem;
                        }
                        else if (CreateFoldersAndItems && BackboneDataFolder != null &&
                                 bailDateTime < DateTime.Now)
                        {
                            // Creation needs CreateFoldersAndItems, a non-null BackboneDataFolder
                            // and an elapsed delay. Until then a missing item is only looked up on
                            // every tick.
                            try
                            {
                                OnCreatingItem(itemName);

                                _TraceSource.TraceData(TraceEventType.Information, 0,
                                    "Attempting to create item " + itemName);

                                // Items are always created as string data, holding the given
                                // default value.
                                var newItem = new BackboneDataItem(itemName, defaultValue,
                                    BackboneDataType.StringDataType);
                                Connection.AppendPublishItem(parentFolder, newItem);
                                newItem.SetAccessAttributes(Daltemex.Common.AccessAttributes.All);
                                // The item is appended and given its access attributes, and then
                                // the parent folder is published.
                                Connection.PublishFolder(parentFolder);
                                _TraceSource.TraceData(TraceEventType.Information, 0, "Item " + itemName + " created");

                                // Unlike folders, the property is set before ItemCreated is
                                // raised, so handlers already see the new item.
                                itemProperty.SetValue(this, newItem, null);
                                OnItemCreated(itemName);
                                item = newItem;
                            }
                            catch (Exception ex)
                            {
                                // A failed creation leaves the entry queued, so creation is tried
                                // again on each later tick.
                                _TraceSource.TraceData(TraceEventType.Error, 0,
                                    new object[] {"Error creating item " + itemName, ex.Message});
                                item = null;
                            }
                        }
                    }

                    if (item != null)
                    {
                        // The entry is removed once, so ValueChanged is subscribed only once per
                        // item.
                        _ItemsFindCreateList.RemoveAt(iIndex);

                        item.ValueChanged += foundItem_ValueChanged;

                        // ItemFound is raised for found, already set and created items alike.
                        OnItemFound(itemName);
                    }
                }
            }
        }


        private void foundItem_ValueChanged(object sender, EventArgs e)
        {
        }

        #endregion


        #region Private Members

        private EventHandler<FolderEventArgs> _FindingFolder;
        private EventHandler<FolderEventArgs> _FolderFound;
        private EventHandler<FolderEventArgs> _CreatingFolder;
        private EventHandler<FolderEventArgs> _FolderCreated;

        private EventHandler<ItemEventArgs> _FindingItem;
        private EventHandler<ItemEventArgs> _ItemFound;
        private EventHandler<ItemEventArgs> _CreatingItem;
        private EventHandler<ItemEventArgs> _ItemCreated;


        private bool _CreateFoldersAndItems;
        private BackboneConnection _Connection;
        private BackboneDataFolder _BackboneDataFolder;
        private BackboneDataFolder _DataFolder;
        private BackboneDataFolder _SettingsFolder;

        #endregion Private Members
    }
}
