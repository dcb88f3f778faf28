using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using System.Xml.Linq;
using Daltemex.Common;
using Daltemex.Data.Protocol;
using Daltemex.IdType.IdTypeConstants;

namespace Daltemex.Data
{
    /// <summary>
    /// A connection to one data server, made by LocalBackboneServer.Connect. It loads the server's
    /// tree, keeps it up to date with the changes other clients make, and writes the changes made
    /// through it. Its events are raised on the dispatcher of the thread that made the local
    /// server (Dispatcher), so they never arrive before a handler attached in the same turn.
    /// </summary>
    public partial class BackboneConnection : IDataStore, IDataSource
    {
        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(10);

        /// <summary>The system metadata of an application's folder holding the application's Guid.</summary>
        public const string ApplicationTypeMetadataName = "ApplicationType";

        private readonly List<BackboneDataPointer> _WaitingPointers = new List<BackboneDataPointer>();
        private readonly Dictionary<IdTypeConstant, BackboneDynamicList> _DynamicLists = new Dictionary<IdTypeConstant, BackboneDynamicList>();
        private readonly DataServerChannel _Channel = new DataServerChannel();
        private BackboneDataFolder _Root;
        private ConnectionState _State;
        private volatile bool _Disconnecting;
        private readonly System.Collections.Concurrent.ConcurrentQueue<string[]> _Events = new System.Collections.Concurrent.ConcurrentQueue<string[]>();

        internal BackboneConnection(LocalBackboneServer localServer, BackboneServerIdentifier serverIdentifier, Dispatcher dispatcher)
        {
            LocalServer = localServer;
            ServerIdentifier = serverIdentifier;
            Dispatcher = dispatcher;
            // The changes are applied in the order they came: Mono's dispatcher may run posted work out of order
            // while a frame is pushed, so each post applies what is queued.
            _Channel.EventReceived += fields =>
            {
                _Events.Enqueue(fields);
                Post(ApplyEvents);
            };
            _Channel.Closed += (s, e) => Post(() => OnLost());
        }

        public event EventHandler<StateEventArgs> StateChanged;

        public event EventHandler Initialized;

        public event EventHandler<OperationResultEventArgs<bool>> IsLatestQueryCompleted;

        public Dispatcher Dispatcher { get; private set; }

        public LocalBackboneServer LocalServer { get; private set; }

        public BackboneServerIdentifier ServerIdentifier { get; private set; }

        public ConnectionState State
        {
            get { return _State; }
        }

        public bool IsInitialized { get; private set; }

        public bool IsConnected
        {
            get { return _Channel.IsOpen; }
        }

        /// <summary>The name the data server gave of itself.</summary>
        public string ServerName { get; private set; }

        /// <summary>The root folder ("||") of the server's tree; null until initialized.</summary>
        public BackboneDataFolder Root
        {
            get { return _Root; }
        }

        /// <summary>The path of the folder this application keeps its own items in on the server.</summary>
        public string ApplicationRemoteFolderLocator
        {
            get
            {
                var name = LocalServer.ApplicationName;
                return string.IsNullOrEmpty(name) ? null : "||System|Installed|" + name;
            }
        }

        public BackboneDataFolder ApplicationRemoteFolder
        {
            get
            {
                var locator = ApplicationRemoteFolderLocator;
                return locator == null ? null : DataTree.Find(_Root, new BackboneDataPointer(locator)) as BackboneDataFolder;
            }
        }

        /// <summary>
        /// The folder, item, cell or range a resolved pointer points at; null when it points at nothing of this server
        /// (its callers take the data "as" a folder or an item and check for null, as after a failed resolution).
        /// </summary>
        public BackboneData this[BackboneDataPointer pointer]
        {
            get { return pointer == null ? null : DataTree.Find(_Root, pointer); }
        }

        public BackboneData this[string path]
        {
            get { return this[new BackboneDataPointer(path)]; }
        }

        /// <summary>
        /// A pointer for the path: valid at once when its target exists; otherwise it raises
        /// PointerResolved once without a target when its folder is there (the server's answer), and
        /// again when the target appears. A found target also raises PointerResolved on the dispatcher, for handlers
        /// attached after this call.
        /// </summary>
        public BackboneDataPointer ResolvePointer(string path)
        {
            return ResolvePointer(path, false, true, true);
        }

        /// <summary>
        /// A pointer for the path. createPath first creates the folders of the path that are
        /// missing (all its names are taken as folders); waitForTarget keeps a pointer whose
        /// target is missing waiting for it (PointerResolved when it appears), otherwise it stays invalid.
        /// </summary>
        public BackboneDataPointer ResolvePointer(string path, bool createPath, bool waitForTarget)
        {
            return ResolvePointer(path, createPath, waitForTarget, false);
        }

        private BackboneDataPointer ResolvePointer(string path, bool createPath, bool waitForTarget, bool answerNotFound)
        {
            var pointer = BackboneDataPointer.Create(path);
            if (createPath && pointer.IsWellFormed && pointer.CellPart == null && _Root != null)
            {
                EnsureFullPath(path);
            }
            if (!pointer.IsWellFormed)
            {
                return pointer;
            }
            var data = DataTree.Find(_Root, pointer);
            if (data != null)
            {
                Post(() => pointer.Resolve(data));
                pointer.SetTarget(data);
            }
            else
            {
                if (waitForTarget)
                {
                    lock (_WaitingPointers)
                    {
                        _WaitingPointers.Add(pointer);
                    }
                }
                // The server's answer that the folder (or sheet) holds no such target yet (e.Successful false);
                // a path whose folder is not there either is only waited for.
                if (answerNotFound && DataTree.Find(_Root, BackboneDataPointer.Create(pointer.Path)) != null)
                {
                    Post(() =>
                    {
                        if (!pointer.IsValid)
                        {
                            pointer.OnNotFound();
                        }
                    });
                }
            }
            return pointer;
        }

        IDataPointer IDataSource.ResolvePointer(string path)
        {
            return ResolvePointer(path);
        }

        object IDataSource.this[IDataPointer pointer]
        {
            get { return pointer == null ? null : DataTree.Find(_Root, pointer as BackboneDataPointer ?? new BackboneDataPointer(pointer.FullPath)); }
        }

        /// <summary>
        /// A pointer for the first count tokens of a locator; null when they point at nothing
        /// of this server.
        /// </summary>
        public BackboneDataPointer ResolveTokens(LocatorTokenCollection tokens, int count)
        {
            if (tokens == null || count <= 0 || count > tokens.Count)
            {
                return null;
            }
            var pointer = ResolvePointer(tokens.Subset(0, count).ToString(), false, false);
            return pointer.IsValid ? pointer : null;
        }

        /// <summary>The folder the pointer points at, or null.</summary>
        public BackboneDataFolder GetFolder(BackboneDataPointer pointer)
        {
            return DataTree.Find(_Root, pointer) as BackboneDataFolder;
        }

        /// <summary>
        /// Creates the folders of the path that are missing; gives the last one (for the path of
        /// an existing item, the folder holding it).
        /// </summary>
        /// <exception cref="ArgumentException">The path is not a folder path, or names an item on the way.</exception>
        public BackboneDataFolder EnsureFullPath(string path)
        {
            var pointer = new BackboneDataPointer(path);
            if (!pointer.IsWellFormed || pointer.CellPart != null)
            {
                throw new ArgumentException("'" + path + "' is not a folder path.", "path");
            }
            var folder = _Root;
            foreach (var name in pointer.Names)
            {
                if (folder.FindItem(name) != null && name == pointer.Names[pointer.Names.Length - 1])
                {
                    return folder;
                }
                if (folder.FindItem(name) != null)
                {
                    throw new ArgumentException("'" + path + "' passes through the item '" + name + "'.", "path");
                }
                folder = AppendPublishFolder(folder, name);
            }
            return folder;
        }

        /// <summary>
        /// The live list of the tree's folders of the kind (one list per kind and connection);
        /// it fills once the connection is initialized.
        /// </summary>
        public BackboneDynamicList GetDynamicList(IdTypeConstant idType)
        {
            BackboneDynamicList list;
            if (!_DynamicLists.TryGetValue(idType, out list))
            {
                list = new BackboneDynamicList(idType);
                _DynamicLists.Add(idType, list);
                if (_Root != null)
                {
                    list.Attach(_Root);
                }
            }
            return list;
        }

        /// <summary>Stops keeping the list of the kind up to date and forgets it.</summary>
        public void RemoveDynamicList(IdTypeConstant idType)
        {
            BackboneDynamicList list;
            if (_DynamicLists.TryGetValue(idType, out list))
            {
                list.Detach();
                _DynamicLists.Remove(idType);
            }
        }

        /// <summary>
        /// The data at the path, given once to the subscriber (null when there is none), then
        /// completed.
        /// </summary>
        /// <exception cref="ArgumentException">The path is null or empty.</exception>
        public IObservable<BackboneData> GetDataFromPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("A path is needed.", "path");
            }
            return new SingleValueObservable<BackboneData>(() => DataTree.Find(_Root, new BackboneDataPointer(path)));
        }

        /// <summary>
        /// The data-sheet item at the path (null when the path holds no sheet), once, then
        /// completed.
        /// </summary>
        public IObservable<BackboneData> GetSheetDataFromDataServer(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("A path is needed.", "path");
            }
            return new SingleValueObservable<BackboneData>(() =>
            {
                var item = DataTree.Find(_Root, new BackboneDataPointer(path)) as BackboneDataItem;
                return item != null && item.Value is BackboneDataSheet ? item : null;
            });
        }

        /// <summary>
        /// Asks the server whether the local copy of the item is the latest (a file item's copy is its file: one whose
        /// file is not on this computer is not); the answer comes as IsLatestQueryCompleted with the user state.
        /// </summary>
        public void IsLatest(BackboneData data, object userState)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                bool result = false;
                Exception error = null;
                try
                {
                    var answer = _Channel.Request("GET", data.FullPath);
                    var item = data as BackboneDataItem;
                    result = item != null && answer.Length > 0 && answer[0] == item.ValueText
                        && (item.DataType.StorageType != StorageType.File || LocalFile(item) != null);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                Post(() =>
                {
                    var item = data as BackboneDataItem;
                    if (item != null && error == null)
                    {
                        item.IsValueLatest = result;
                    }
                    IsLatestQueryCompleted?.Invoke(this, new OperationResultEventArgs<bool>(result, error, userState));
                });
            });
        }

        /// <summary>Creates the folder under the parent on the server (or gives the one there).</summary>
        public BackboneDataFolder AppendPublishFolder(BackboneDataFolder parent, string name)
        {
            var existing = parent.FindChild(name);
            if (existing != null)
            {
                return existing;
            }
            var folder = new BackboneDataFolder(name);
            parent.AddChild(folder);
            CreateFolder(folder);
            OnAdded(folder);
            return folder;
        }

        /// <summary>Adds the item to the folder and creates it on the server.</summary>
        public void AppendPublishItem(BackboneDataFolder folder, BackboneDataItem item)
        {
            item.IsUnpublished = true;
            folder.AddItem(item);
            CreateItem(item);
            OnAdded(item);
        }

        /// <summary>Deletes the folder or item from the tree and the server.</summary>
        public void Delete(BackboneData data)
        {
            if (data.Parent != null && data.Parent.Remove(data))
            {
                ((IDataStore)this).Delete(data);
            }
        }

        /// <summary>
        /// Asks the data server for the licence; the stand-in of this suite always refuses, so
        /// this raises DataServerRefusedException.
        /// </summary>
        public LicenseInformation RequestLicenseInformation()
        {
            _Channel.Request("LICENSE", LocalServer.ApplicationName ?? string.Empty);
            return null;
        }

        /// <summary>
        /// Asks the data server to register the licence for the computer and queue; gives its
        /// answer. The stand-in of this suite always refuses (DataServerRefusedException).
        /// </summary>
        public string RequestRegistration(string computer, string queue)
        {
            var answer = _Channel.Request("REGISTER", computer ?? string.Empty, queue ?? string.Empty);
            return answer.Length > 0 ? answer[0] : string.Empty;
        }

        public void Disconnect()
        {
            _Disconnecting = true;
            _Channel.Dispose();
            Post(() =>
            {
                SetState(ConnectionState.Disconnected);
                LocalServer.OnServerStatus(null);
            });
        }

        /// <summary>Connects, loads the tree and initializes, on a worker thread.</summary>
        internal void Start()
        {
            var thread = new Thread(Run) { IsBackground = true, Name = "Data server connect" };
            thread.Start();
        }

        private void Run()
        {
            var state = ConnectionState.Connecting;
            Post(() => SetState(ConnectionState.Connecting));
            try
            {
                _Channel.Open(ServerIdentifier.Name, ServerIdentifier.Port, ConnectTimeout);
                state |= ConnectionState.Connected;
                var connected = state;
                Post(() => SetState(connected));

                state |= ConnectionState.Pairing;
                var pairing = state;
                Post(() => SetState(pairing));
                var hello = _Channel.Request("HELLO", LocalServer.ApplicationName ?? string.Empty, Environment.MachineName);
                ServerName = hello.Length > 0 ? hello[0] : ServerIdentifier.Name;
                var status = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                foreach (var field in hello.Skip(1))
                {
                    var equals = field.IndexOf('=');
                    if (equals > 0)
                    {
                        status[field.Substring(0, equals)] = field.Substring(equals + 1) == "1";
                    }
                }
                Post(() => LocalServer.OnServerStatus(status));
                state |= ConnectionState.Paired;
                var paired = state;
                Post(() => SetState(paired));

                state |= ConnectionState.Initializing;
                var tree = XElement.Parse(_Channel.Request("TREE")[0]);
                var root = new BackboneDataFolder(string.Empty) { Store = this };
                DataTree.Load(root, tree);
                var initializing = state;
                Post(() => Initialize(root, initializing));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning("Connection to data server {0} failed: {1}", ServerIdentifier, ex.Message);
                _Channel.Dispose();
                Post(() => SetState(ConnectionState.Disconnected));
            }
        }

        private void Initialize(BackboneDataFolder root, ConnectionState state)
        {
            _Root = root;
            SetState(state);
            var locator = ApplicationRemoteFolderLocator;
            if (locator != null)
            {
                var folder = _Root;
                foreach (var name in new BackboneDataPointer(locator).Names)
                {
                    folder = AppendPublishFolder(folder, name);
                }
                if (BackboneDynamicList.KindOf(folder) == IdTypeConstant.None)
                {
                    folder.SystemMetadata[IdTypeConstants.MetadataName] = new MetaDataField(IdTypeConstants.MetadataName, (int)IdTypeConstant.ApplicationId, BackboneDataType.IntegerDataType);
                }
                // The application's kind, which the modules listing applications read (010, 048, 057).
                if (LocalServer.ApplicationGuid != Guid.Empty && !folder.SystemMetadata.ContainsKey(ApplicationTypeMetadataName))
                {
                    folder.SystemMetadata[ApplicationTypeMetadataName] = new MetaDataField(ApplicationTypeMetadataName, LocalServer.ApplicationGuid, BackboneDataType.GuidDataType);
                }
            }
            foreach (var list in _DynamicLists.Values)
            {
                list.Attach(_Root);
            }
            ResolveWaiting(_Root);
            IsInitialized = true;
            Initialized?.Invoke(this, EventArgs.Empty);
            LocalServer.OnConnectionInitialized(this);
        }

        private void SetState(ConnectionState state)
        {
            if (_State == state && state != ConnectionState.Connecting)
            {
                return;
            }
            _State = state;
            StateChanged?.Invoke(this, new StateEventArgs(state));
        }

        private void OnLost()
        {
            if (!_Disconnecting)
            {
                SetState(ConnectionState.Disconnected);
                LocalServer.OnServerStatus(null);
            }
        }

        private void Post(Action action)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }

        private void ApplyEvents()
        {
            string[] fields;
            while (_Events.TryDequeue(out fields))
            {
                ApplyEvent(fields);
            }
        }

        /// <summary>A change made by another client, applied to the tree without writing it back.</summary>
        private void ApplyEvent(string[] fields)
        {
            if (_Root == null || fields.Length < 2)
            {
                return;
            }
            var pointer = new BackboneDataPointer(fields[1]);
            if (!pointer.IsWellFormed || pointer.Names.Length == 0)
            {
                return;
            }
            var data = DataTree.Find(_Root, pointer);
            var parent = _Root.Find(pointer.Names.Take(pointer.Names.Length - 1).ToArray()) as BackboneDataFolder;
            switch (fields[0])
            {
                case "MKDIR":
                    if (data == null && parent != null)
                    {
                        var folder = new BackboneDataFolder(pointer.Name);
                        parent.AddChild(folder);
                        OnAdded(folder);
                    }
                    break;
                case "PUT":
                    if (data == null && parent != null)
                    {
                        var type = BackboneDataType.GetDataType(int.Parse(fields[2]));
                        var item = new BackboneDataItem(pointer.Name, type.ConvertFromString(fields[3]), type);
                        parent.AddItem(item);
                        OnAdded(item);
                    }
                    break;
                case "SET":
                    var changed = data as BackboneDataItem;
                    if (changed != null)
                    {
                        changed.SetValueFromStore(fields[2]);
                    }
                    break;
                case "META":
                    if (data != null)
                    {
                        data.IsLoading = true;
                        try
                        {
                            (fields[2] == "user" ? data.UserMetadata : data.SystemMetadata).LoadXml(fields[3]);
                        }
                        finally
                        {
                            data.IsLoading = false;
                        }
                        data.OnMetadataLoaded(fields[2] == "user");
                    }
                    break;
                case "CMD":
                    OnCommand(fields);
                    break;
                case "DEL":
                    if (data != null && data.Parent != null)
                    {
                        data.Parent.Remove(data);
                    }
                    break;
                case "FILE":
                    var fileItem = data as BackboneDataItem;
                    if (fileItem != null)
                    {
                        fileItem.FileIsOnDataServer = "1";
                    }
                    break;
                case "REN":
                    if (data != null)
                    {
                        data.IsLoading = true;
                        try
                        {
                            data.Name = fields[2];
                        }
                        finally
                        {
                            data.IsLoading = false;
                        }
                    }
                    break;
            }
        }

        private void ResolveWaiting(BackboneData added)
        {
            List<Tuple<BackboneDataPointer, BackboneData>> resolved = new List<Tuple<BackboneDataPointer, BackboneData>>();
            lock (_WaitingPointers)
            {
                for (int i = _WaitingPointers.Count - 1; i >= 0; i--)
                {
                    var data = DataTree.Find(_Root, _WaitingPointers[i]);
                    if (data != null)
                    {
                        resolved.Add(Tuple.Create(_WaitingPointers[i], data));
                        _WaitingPointers.RemoveAt(i);
                    }
                }
            }
            foreach (var pair in resolved)
            {
                pair.Item1.Resolve(pair.Item2);
            }
        }

        #region IDataStore

        private void CreateFolder(BackboneDataFolder folder)
        {
            _Channel.Request("MKDIR", folder.FullPath);
            if (folder.SystemMetadata.Count > 0 || folder.UserMetadata.Count > 0)
            {
                WriteMetadata(folder);
            }
        }

        internal void CreateItem(BackboneDataItem item)
        {
            _Channel.Request("PUT", item.FullPath, item.DataType.Id.ToString(), item.ValueText);
            if (item.SystemMetadata.Count > 0 || item.UserMetadata.Count > 0)
            {
                WriteMetadata(item);
            }
            SendFile(item);
        }

        void IDataStore.CreateFolder(BackboneDataFolder folder)
        {
            CreateFolder(folder);
        }

        void IDataStore.CreateItem(BackboneDataItem item)
        {
            CreateItem(item);
        }

        void IDataStore.WriteValue(BackboneDataItem item)
        {
            _Channel.Request("SET", item.FullPath, item.ValueText);
            SendFile(item);
        }

        void IDataStore.WriteMetadata(BackboneData data)
        {
            WriteMetadata(data);
        }

        private void WriteMetadata(BackboneData data)
        {
            _Channel.Request("META", data.FullPath, "system", data.SystemMetadata.ToXml());
            _Channel.Request("META", data.FullPath, "user", data.UserMetadata.ToXml());
        }

        void IDataStore.Delete(BackboneData data)
        {
            _Channel.Request("DEL", data.FullPath);
        }

        void IDataStore.OnAdded(BackboneData data)
        {
            OnAdded(data);
        }

        void IDataStore.Rename(BackboneData data, string oldPath)
        {
            _Channel.Request("REN", oldPath, data.Name);
        }

        private void OnAdded(BackboneData data)
        {
            ResolveWaiting(data);
        }

        #endregion
    }
}
