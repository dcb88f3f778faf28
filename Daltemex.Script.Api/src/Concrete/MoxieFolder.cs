namespace Daltemex.Script.Api.Concrete
{
    using Daltemex.Data;
    using Daltemex.Script.Api.Concrete.V3;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Subjects;
    using System.Threading;

    /// <summary>
    /// Script view of a data folder. It lazily caches its sub-folders and items and re-queries the
    /// backbone after the folder reports a change.
    /// </summary>
    public sealed class MoxieFolder : IMoxieFolder
    {
        /// <summary>
        /// Static hooks supplied by the host. Backbone reads and folder deletion always go through
        /// them.
        /// </summary>
        internal static Func<Func<object>, object> DataFolderAccessor = null;
        internal static Func<Func<BackboneDataFolder>, bool> DeleteFolderAccessor = null;
        internal static Func<ISupportsMetadata, string> MetadataRaw = null;

        /// <summary>
        /// The metadata backed folder
        /// </summary>
        private BackboneDataFolder _folder;

        /// <summary>
        /// Is not null when this is a folder from a child query
        /// </summary>
        private Application _app;
        private string _type;
        #region properties

        public string Name => _folder.Name;
        public string Type => _type;

        /// <summary>
        /// Full qualified backbone data item pointer
        /// </summary>
        public string Locator => _folder.Pointer.FullPath;
        public BackboneDataPointer Pointer => _folder.Pointer;

        /// <summary>
        /// Guid as known in the system
        /// </summary>
        public Guid Guid => _folder.Pointer.Guid;

        /// <summary>
        /// was this item deleted
        /// </summary>
        public bool IsDeleted => _folder.IsDeleted;

        /// <summary>
        /// state that the folder has to refresh the list of subfolders lazily
        /// </summary>
        private int _subFolderNeedRefresh = 1; //initial, explore immediatly

        /// <summary>
        /// state that the folder has to refresh the list of sub-items lazily
        /// </summary>
        private int _itemsNeedRefresh = 1; //initial, explore immediatly

        /// <summary>
        /// cached list of sub-folders
        /// </summary>
        private readonly List<MoxieFolder> _subFolders = new List<MoxieFolder>();

        /// <summary>
        /// cached list of items
        /// </summary>
        private readonly List<MoxieItem> _items = new List<MoxieItem>();

        /// <summary>
        /// dedicated metadata-lite handler instance for the given meta data item on this folder
        /// </summary>
        private MetadataLiteHandler _metadataHandler;
        /// <summary>
        /// creation gate because we try to implement double locking in case of non-emitted handler
        /// </summary>
        private readonly object _handlerCreationGate = new object();

        /// <summary>
        /// When this is true, GetSubFolders and GetItems throw NotSupportedException.
        /// </summary>
        private readonly bool _hasApp;

        #endregion

        #region ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="MoxieFolder"/> class.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="app">The application.</param>
        /// <param name="_appType">The application type.</param>
        /// <exception cref="ArgumentNullException">folder</exception>
        internal MoxieFolder(BackboneDataFolder folder, Application app, string _appType)
        {
            if (folder == null)
            {
                throw new ArgumentNullException(nameof(folder));
            }

            this._folder = folder;
            if (_app != null)
                _hasApp = true;
            this._app = app;
            this._type = _appType;
            // These subscriptions only mark the caches as stale. The data is fetched again on the
            // next Get call.
            this._folder.ItemsChanged += this._folder_ItemsChanged;
            this._folder.ChildrenChanged += this._folder_ChildrenChanged;
        }

        #endregion
        /// <summary>
        /// Gets a collection of all metadata property names for this item.
        /// </summary>
        /// <returns></returns>
        public string[] GetMetadataFieldNames()
        {
            EnsureMetadataHandler();
            return _metadataHandler.GetMetadataFieldNames();
        }

        /// <summary>
        /// Determines whether the specified metadata field name exist.
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public bool ExistsMetadataField(string fieldName)
        {
            EnsureMetadataHandler();
            return _metadataHandler.ExistsMetadataField(fieldName);
        }

        /// <summary>
        /// Gets the metadata field specifed with the given field name.
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public object GetMetadataFieldValue(string fieldName)
        {
            EnsureMetadataHandler();
            return _metadataHandler.GetMetadataFieldValue(fieldName);
        }

        /// <summary>
        /// Adds a new field value, overwrite not allowed.
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="value"></param>
        public void AddMetadataFieldValue(string fieldName, object value)
        {
            EnsureMetadataHandler();
            _metadataHandler.AddMetadataFieldValue(fieldName, value);
        }

        /// <summary>
        /// Removes an existing metadata field. No-op when field does not yet exist.
        /// </summary>
        /// <param name="fieldName"></param>
        public void RemoveMetadataFieldValue(string fieldName)
        {
            EnsureMetadataHandler();
            _metadataHandler.RemoveMetadataFieldValue(fieldName);
        }

        /// <summary>
        /// Sets a new metadata field value, overwrite IS allowed. If value is null it will Remove the field if not already removed.
        /// </summary>
        /// <param name="fieldName"></param>
        public void SetMetadataFieldValue(string fieldName, object value)
        {
            EnsureMetadataHandler();
            _metadataHandler.SetMetadataFieldValue(fieldName, value);
        }

        /// <summary>
        /// Sets the change handler invoked when a metadata changes
        /// </summary>
        /// <param name="handler"></param>
        public void SetOnMetadataChangedHandler(Action<object, string[], string[], string[]> handler)
        {
            EnsureMetadataHandler();
            _metadataHandler.SetOnMetadataChangedHandler(handler);
        }

        /// <summary>
        /// Gets the sub folders for this folder.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<MoxieFolder> GetSubFolders()
        {
            if (_hasApp)
                throw new NotSupportedException();

            if (_app == null && _hasApp)
                throw new ObjectDisposedException(nameof(_app));

            return GetSubFoldersInteral();
        }

        /// <summary>
        /// Gets the sub items for this folder.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IMoxieItem> GetItems()
        {
            if (_hasApp)
                throw new NotSupportedException();

            if (_app == null && _hasApp)
                throw new ObjectDisposedException(nameof(_app));

            return GetItemsInternal();
        }

        /// <summary>
        /// Cleans up this folder instance.
        /// </summary>
        internal void Dispose()
        {
            _app = null;
            this._folder.ItemsChanged -= this._folder_ItemsChanged;
            this._folder.ChildrenChanged -= this._folder_ChildrenChanged;

            //clean up metadata handler if exists
            if (_metadataHandler != null)
            {
                _metadataHandler.Dispose();
            }
        }
        /// <summary>
        /// Gets the sub folders for this folder.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<MoxieFolder> GetSubFoldersInteral()
        {
            MoxieFolder[] result = null;
            //check if we need to query the backbone
            //if so, get the strings and cast them onto moxie folders
            //if result is null we don't need to refresh from the backbone
            //with x64 architechture builds that only works with an explicit cast
            if (Interlocked.CompareExchange(ref _subFolderNeedRefresh, 0, 1) == 1)
            {
                // Child paths are read through DataFolderAccessor, and its result is cast to
                // string[]. A result of any other type is treated like an empty list.
                var data = DataFolderAccessor(() =>
                {
                    return _folder.Children.Select(f => f.Pointer.FullPath).ToArray();
                }) as string[];
                // No children clears the cache, and an empty array is returned.
                if (data == null || data.Length == 0)
                {
                    result = null;
                }
                else
                {
                    // A local copy is taken so a concurrent Dispose setting _app to null can't
                    // intervene between the check and the call. Without an application the cache
                    // is emptied.
                    var application = _app;
                    if (application != null)
                        result = application.GetMoxieFolders(data).Cast<MoxieFolder>().ToArray();
                }

                // The cache is replaced under its lock, so readers in the else branch never see a
                // half-filled list.
                lock (_subFolders)
                {
                    _subFolders.Clear();
                    if (result != null)
                    {
                        _subFolders.AddRange(result);
                    }
                }
            }
            else
            {
                // Callers get a copy, so later refreshes don't change arrays already returned.
                lock (_subFolders)
                {
                    result = _subFolders.ToArray();
                }
            }

            if (result == null)
            {
                // Never returns null. No children yields an empty array.
                result = new MoxieFolder[] { };
            }

            return result;

        }

        /// <summary>
        /// Gets the sub items for this folder.
        /// </summary>
        private IEnumerable<MoxieItem> GetItemsInternal()
        {
            MoxieItem[] result = null;
            //check if need to query the backbone
            //if so, get the strings and cast them onto moxie items
            //if result is null we don't need to refresh from the backbone

            //this ugly circumstance is only here to make it compile as x64 sdk.
            //we could have an ambiguous call to _app.GetMoxieItems() if trying to implicitly use enumerable cast.
            //with x64 architechture builds that only works with an explicit cast
            if (Interlocked.CompareExchange(ref _itemsNeedRefresh, 0, 1) == 1)
            {
                // Same refresh scheme as the sub-folders, applied to the folder's items.
                var data = DataFolderAccessor(() =>
                {
                    return _folder.Items.Select(f => f.Pointer.FullPath).ToArray();
                }) as string[];
                if (data == null || data.Length == 0)
                {
                    result = null;
                }
                else if (_app != null)
                {
                    result = _app.GetMoxieItems(data).Cast<MoxieItem>().ToArray();
                }

                //we need to update the items now
                lock (_items)
                {
                    _items.Clear();
                    if (result != null)
                    {
                        _items.AddRange(result);
                    }
                }
            }
            else
            {
                lock (_items)
                {
                    result = _items.ToArray();
                }
            }

            if (result == null)
            {
                result = new MoxieItem[] { };
            }

            return result;
        }

        /// <summary>
        /// The flag is cleared before a query starts. A change during the query sets it again, so
        /// the next call queries once more.
        /// </summary>
        private void _folder_ChildrenChanged(object sender, EventArgs e)
        {
            Interlocked.Exchange(ref _subFolderNeedRefresh, 1);
        }

        private void _folder_ItemsChanged(object sender, EventArgs e)
        {
            Interlocked.Exchange(ref _itemsNeedRefresh, 1);
        }

        /// <summary>
        /// Ensures the metadata handler instance is not null.
        /// </summary>
        private void EnsureMetadataHandler()
        {
            if (_metadataHandler == null)
            {
                lock (_handlerCreationGate)
                {
                    if (_metadataHandler == null)
                    {
                        //create new metadata handler for root items.
                        _metadataHandler = new MetadataLiteHandler(_folder, MetadataRaw, null, this);
                    }
                }
            }
        }

        /// <summary>
        /// Deletion is done entirely by the host hook, and its result is returned unchanged.
        /// </summary>
        public bool DeleteFolder()
        {
            return DeleteFolderAccessor(() => _folder);
        }
    }
}
