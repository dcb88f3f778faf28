/*
 * Turns script requests for items or folders, given as locator path strings, into pending work
 * units that finish only when every locator has been resolved and, for folder requests, checked as
 * latest against the server. Public entry points first re-post themselves to the connection's
 * dispatcher, then register a unit in _pendingWork keyed by the caller's operation id. Locators
 * that resolve at once are stored directly; the rest wait on pointer-resolution events, and
 * is-latest folders go on through an IsLatest query and a server item count. Each of these steps
 * removes its entry from the unit's ResolvingPointers or IsLatestFolders. When both are empty the
 * unit leaves _pendingWork and its callback gets the result, and the unit's items or folders are
 * batch-subscribed on the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Diagnostics;
using System.Threading;

using Daltemex.Script.Common;
using Daltemex.Data;
using System.Windows.Threading;

namespace Daltemex.Script.Api.Concrete.V3
{
    /// <summary>
    /// Provides data for the script engine.  Data based on a DataPointer
    /// (an unresolved pointer string path to a BackboneDataItem or BackboneDataFolder).
    /// </summary>
    internal sealed class MoxieItemsAndFolderDataProvider
    {
        #region Fields
        /// <summary>
        /// Requests still waiting for results, keyed by operation id. A unit leaves this map when
        /// it completes or is cancelled, and every event handler below only acts on units still
        /// present.
        /// </summary>
        private Dictionary<Guid, DataProviderWorkUnit> _pendingWork = new Dictionary<Guid, DataProviderWorkUnit>();
        private BackboneConnection _connection = null;

        /// <summary>
        /// Holds references to the items and folders handed out, and is also fed by
        /// AddItem/AddFolder during processing and batch subscription.
        /// </summary>
        private readonly MoxieObjectsReferenceManager _referenceManager;
        #endregion

        #region Singleton
        /// <summary>
        /// Set once by Build; Instance returns null until Build has been called.
        /// </summary>
        private static MoxieItemsAndFolderDataProvider _instance = null;

        public static MoxieItemsAndFolderDataProvider Instance
        {
            get { return _instance; }
        }
        #endregion

        #region IMoxieObjectsProvider
        /// <summary>
        /// Like every public entry point here, calls made off the dispatcher thread are queued with
        /// BeginInvoke and return at once. The real work then runs later on the dispatcher thread.
        /// </summary>
        public void AddReference(IEnumerable<BackboneDataItem> itemLocators, IEnumerable<BackboneDataFolder> folderLocators)
        {
            if (!_connection.Dispatcher.CheckAccess())
            {
                _connection.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<IEnumerable<BackboneDataItem>, IEnumerable<BackboneDataFolder>>(AddReference),
                                                   itemLocators, folderLocators);
                return;
            }

            _referenceManager.AddReference(itemLocators, folderLocators);
        }

        /// <summary>
        /// Releases references to items and folders (e.g. held by a script)
        /// </summary>
        /// <param name="itemLocators">Paths to the items</param>
        /// <param name="folderLocators">Paths to the folders</param>
        public void ReleaseReference(IEnumerable<string> itemLocators, IEnumerable<string> folderLocators)
        {
            // Same dispatcher re-posting as AddReference; unlike AddReference it takes path
            // strings rather than item and folder objects.
            if (!_connection.Dispatcher.CheckAccess())
            {
                _connection.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<IEnumerable<string>, IEnumerable<string>>(ReleaseReference),
                                                   itemLocators, folderLocators);
                return;
            }

            _referenceManager.ReleaseReference(itemLocators, folderLocators);
        }


        /// <summary>
        /// Gets data items (metadata and or essence) from the cloud, network or local servers from
        /// the data item locators (path).
        /// </summary>
        /// <param name="locators">Locators to the data items.</param>
        /// <param name="signalScriptExecution">Returns a response to the script engine.</param>
        public void GetItems(string[] locators, Action<object> signalScriptExecution, Guid operationId)
        {
            // Results arrive only through signalScriptExecution, never as a return value. Because
            // the call may be queued, it can run after this method returns.
            if (!_connection.Dispatcher.CheckAccess())
            {
                _connection.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<string[], Action<object>, Guid>(GetItems),
                                                   locators, signalScriptExecution, operationId);
                return;
            }

            CreateWorkUnit(locators, signalScriptExecution, operationId, DataProviderWorkType.Item);
        }


        /// <summary>
        /// Get data folders from the cloud, network or local servers from the data folder locators
        /// (path to a data folders).
        /// </summary>
        /// <param name="locators">Locators to the data folders.</param>
        /// <param name="signalScriptExecution">Returns a response to the script engine.</param>
        public void GetFolders(string[] locators, Action<object> signalScriptExecution, Guid operationId)
        {
            // Every folder request is created as FolderIsLatest, so results always wait for the
            // is-latest query and server item count of each folder, not just pointer resolution.
            if (!_connection.Dispatcher.CheckAccess())
            {
                _connection.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<string[], Action<object>, Guid>(GetFolders),
                                                   locators, signalScriptExecution, operationId);
                return;
            }

            // For media play viewer we need to do is latest on the folder to see if there are any children created or items added.
            CreateWorkUnit(locators, signalScriptExecution, operationId, DataProviderWorkType.FolderIsLatest);
        }


        /// <summary>
        /// Cancels a data request that has not returned to the script apiVM.
        /// (this is useful when the user changes screens and the work unit is not required)
        /// </summary>
        /// <param name="operationId">The request to cancel</param>
        public void CancelDataRequest(Guid operationId)
        {
            // Both this and the Get methods queue at Normal priority on the same dispatcher, so a
            // cancel issued after a request is processed after that request has been registered.
            if (!_connection.Dispatcher.CheckAccess())
            {
                _connection.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<Guid>(CancelDataRequest),
                                                   operationId);
                return;
            }

            DataProviderWorkUnit work;
            // An unknown or already completed id is a no-op. After removal no handler can find the
            // unit again, so its callback is never invoked.
            if (_pendingWork.TryGetValue(operationId, out work) && (work != null))
            {
                _pendingWork.Remove(operationId);
                // Only pointers still waiting are detached, using the handler that matches the
                // unit's type.
                foreach (var p in work.ResolvingPointers)
                {
                    if (work.WorkType == DataProviderWorkType.Item)
                        p.PointerResolved -= Item_PointerResolved;
                    else if (work.WorkType == DataProviderWorkType.Folder || work.WorkType == DataProviderWorkType.FolderIsLatest)
                        p.PointerResolved -= Folder_PointerResolved;
                }
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// cleanupDelayMinutes is only passed on to the reference manager.
        /// </summary>
        private MoxieItemsAndFolderDataProvider(BackboneConnection connection, int cleanupDelayMinutes)
        {
            _connection = connection;
            _referenceManager = new MoxieObjectsReferenceManager(cleanupDelayMinutes);
            // This handler receives completions of every IsLatest call on the connection. It
            // filters them by the folder passed as user state.
            _connection.IsLatestQueryCompleted += _connection_IsLatestQueryCompleted;
        }


        /// <summary>
        /// Only the first call creates the instance; later calls return it and ignore their
        /// arguments.
        /// </summary>
        public static MoxieItemsAndFolderDataProvider Build(BackboneConnection connection, int cleanupDelayMinutes)
        {
            if (_instance == null)
                _instance = new MoxieItemsAndFolderDataProvider(connection,cleanupDelayMinutes);

            return _instance;
        }
        #endregion

        #region Private members

        /// <summary>
        /// Any exception, including the ArgumentNullException from a null locators array or
        /// callback, is traced and swallowed. In that case the caller's callback is never invoked.
        /// </summary>
        private void CreateWorkUnit(string[] locators, Action<object> signalScriptExecution, Guid operationId, DataProviderWorkType workType)
        {
            try
            {
                DataProviderWorkUnit workUnit = new DataProviderWorkUnit(locators, workType, signalScriptExecution, operationId);
                // Dictionary.Add throws on a duplicate operation id, so reusing the id of a
                // request still pending is traced as an error and the new request is dropped.
                _pendingWork.Add(workUnit.Id, workUnit);

                if (workType == DataProviderWorkType.Item)
                {
                    ProcessDataItemWorkUnit(workUnit);
                }
                else if (workType == DataProviderWorkType.Folder)
                {
                    ProcessFolderWorkUnit(workUnit);
                }
                else if (workType == DataProviderWorkType.FolderIsLatest)
                {
                    // IsLatestFolders is filled before processing so CanBatchSubscribe returns
                    // false during processing. An is-latest unit is therefore subscribed only
                    // after its last folder is ready, and it cannot complete early.
                    foreach (var l in locators)
                        workUnit.IsLatestFolders.Add(l);

                    ProcessFolderWorkUnit(workUnit);
                }

                // Completes at once when nothing is left waiting. For example an Item request
                // whose locators all resolved synchronously, or any request with an empty locators
                // array, which returns an empty array.
                CheckIfRequestCanBeCompleted(workUnit);
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException)
                    throw;
                else
                    Trace.TraceError("CreateWorkUnit error {0} {1}", ex, ex.InnerException);
            }
        }


        /// <summary>
        /// Resolves all locators in one batch call. Folders available now are stored and, for
        /// is-latest units, sent for an IsLatest query; the rest wait for Folder_PointerResolved.
        /// </summary>
        private void ProcessFolderWorkUnit(DataProviderWorkUnit request)
        {
            List<BackboneDataPointer> pointers = _connection.ResolvePointersViaBatchV2(request.Locators.ToList());
            foreach (var vp in pointers)
            {
                // Null entries are skipped, so no result or waiting entry is recorded for that
                // locator.
                if (vp != null)
                {
                    if (vp.IsValid && vp.Type == PointerType.Folder)
                    {
                        BackboneDataFolder folder = _connection.GetFolder(vp);
                        // Keyed by the folder's own full path; the case-insensitive dictionary
                        // lets CompleteWork find it by a locator that differs only in case.
                        request.Folders[folder.Pointer.FullPath] = folder;
                        _referenceManager.AddFolder(folder);

                        if (request.WorkType == DataProviderWorkType.FolderIsLatest)
                        {
                            folder.ChildrenChanged += LocalFolder_ChildrenChanged;
                            folder.ItemsChanged += LocalFolder_ItemsChanged;

                            // The folder is passed as user state so
                            // _connection_IsLatestQueryCompleted can recover which folder
                            // finished. Its locator stays in IsLatestFolders until
                            // FolderIsReadyToGo.
                            _connection.IsLatest(folder, folder);
                        }
                    }
                    else
                    {
                        // Invalid or non-folder pointers are kept until the connection reports
                        // resolution.
                        request.ResolvingPointers.Add(vp);
                        vp.PointerResolved += Folder_PointerResolved;
                    }
                }
            }

            if (request.CanBatchSubscribe())
                EnsureBatchSubscribe(new DataProviderWorkUnit[] { request });
        }


        /// <summary>
        /// Handles resolution for both folder work types. A failed or item-typed result finishes
        /// that locator with a null slot, and a real folder is stored or sent on to the is-latest
        /// steps.
        /// </summary>
        private void Folder_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer p = sender as BackboneDataPointer;
            // Detaches this handler at once so a pointer is handled once per subscription.
            p.PointerResolved -= Folder_PointerResolved;

            var batchSubCollection = new List<DataProviderWorkUnit>();

            // An invalid pointer, or one that turned out to be an item, cannot supply a folder, so
            // each matching unit stops waiting for it.
            if (p.IsItem || !p.IsValid)
            {
                // Units of type Folder and FolderIsLatest are scanned here. Is-latest units also
                // drop the matching locator from their outstanding folders.
                foreach (DataProviderWorkUnit request in _pendingWork.Values.Where((x) => x.WorkType == DataProviderWorkType.Folder || x.WorkType == DataProviderWorkType.FolderIsLatest).ToArray())
                {
                    // Here the path is compared as given, without the root rewrite used in the
                    // valid-folder branch.
                    if (request.Locators.Contains(p.FullPath, StringComparer.OrdinalIgnoreCase))
                    {
                        request.ResolvingPointers.Remove(p);
                        p.PointerResolved -= Folder_PointerResolved;
                        string locator = FindIsLatestLocator(request, p.FullPath);
                        if (locator != null)
                            request.IsLatestFolders.Remove(locator);

                        // A Folder unit becomes eligible here once no pointers remain; an
                        // is-latest unit also needs all its folders checked.
                        if (request.CanBatchSubscribe())
                            batchSubCollection.Add(request);

                        // When the unit completes, CompleteWork puts null in this locator's slot
                        // because Folders has no entry for it.
                        CheckIfRequestCanBeCompleted(request);
                    }

                    if (batchSubCollection.Count > 0)
                        EnsureBatchSubscribe(batchSubCollection);
                }
            }
            else
            {
                // Snapshots with ToArray because CheckIfRequestCanBeCompleted removes completed
                // units from _pendingWork during the loop, which would break live enumeration of
                // the dictionary.
                foreach (DataProviderWorkUnit request in _pendingWork.Values.Where((x) => x.WorkType == DataProviderWorkType.Folder).ToArray())
                {
                    string v = p.FullPath;
                    // The root paths are rewritten before matching, so a pointer reporting "|Data"
                    // matches a locator written "||data", since the comparison ignores case.
                    if (v == "|Data") v = "||Data";
                    if (v == "|Network") v = "||Network";

                    if (request.Locators.Contains(v, StringComparer.OrdinalIgnoreCase))
                    {
                        BackboneDataFolder localFolder = _connection.GetFolder(p);
                        request.ResolvingPointers.Remove(p);
                        // Stored under the rewritten path so CompleteWork's lookup by that locator
                        // finds it.
                        request.Folders[v] = localFolder;

                        if (request.CanBatchSubscribe())
                            batchSubCollection.Add(request);

                        CheckIfRequestCanBeCompleted(request);
                    }

                    if (batchSubCollection.Count > 0)
                        EnsureBatchSubscribe(batchSubCollection);
                }

                // Is-latest units do not complete here when the folder exists. Their locator stays
                // in IsLatestFolders until the IsLatest query and item count finish.
                foreach (DataProviderWorkUnit request in _pendingWork.Values.Where((x) => x.WorkType == DataProviderWorkType.FolderIsLatest).ToArray())
                {
                    string v = p.FullPath;
                    if (v == "|Data") v = "||Data";
                    if (v == "|Network") v = "||Network";

                    if (request.Locators.Contains(v, StringComparer.OrdinalIgnoreCase))
                    {
                        BackboneDataFolder localFolder = _connection.GetFolder(p);
                        // A null folder is still removed from the awaited pointers, and its
                        // locator is dropped from IsLatestFolders.
                        if (localFolder != null)
                        {
                            request.ResolvingPointers.Remove(p);
                            localFolder.ChildrenChanged += LocalFolder_ChildrenChanged;
                            localFolder.ItemsChanged += LocalFolder_ItemsChanged;

                            // Starts the same is-latest chain as ProcessFolderWorkUnit, with the
                            // folder as user state.
                            _connection.IsLatest(localFolder, localFolder);
                        }
                        else
                        {
                            request.ResolvingPointers.Remove(p);
                            string locator = FindIsLatestLocator(request, v);
                            if (locator != null)
                                request.IsLatestFolders.Remove(locator);
                            CheckIfRequestCanBeCompleted(request);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Item counterpart of ProcessFolderWorkUnit. Items available now are stored and
        /// referenced, and everything else waits for Item_PointerResolved.
        /// </summary>
        private void ProcessDataItemWorkUnit(DataProviderWorkUnit request)
        {
            List<BackboneDataPointer> pointers = _connection.ResolvePointersViaBatchV2(request.Locators.ToList());

            foreach (var vp in pointers)
            {
                if (vp != null)
                {
                    if (vp.IsValid && vp.Type == PointerType.Item)
                    {
                        // A pointer's resolved object that is not a BackboneDataItem gives null
                        // here.
                        BackboneDataItem item = _connection[vp] as BackboneDataItem;
                        request.Items[item.Pointer.FullPath] = item;
                        _referenceManager.AddItem(item);
                    }
                    else
                    {
                        request.ResolvingPointers.Add(vp);
                        vp.PointerResolved += Item_PointerResolved;
                    }
                }
            }

            // Item units never use IsLatestFolders, so they batch-subscribe as soon as no pointers
            // are left waiting.
            if (request.CanBatchSubscribe())
                EnsureBatchSubscribe(new DataProviderWorkUnit[] { request });
        }


        /// <summary>
        /// Finishes every pending Item unit that lists the resolved path. A failed or non-item
        /// pointer leaves a null slot, and a resolved item is stored in each matching unit.
        /// </summary>
        private void Item_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer pointer = sender as BackboneDataPointer;
            pointer.PointerResolved -= Item_PointerResolved;

            var batchSubCollection = new List<DataProviderWorkUnit>();

            // This branch covers both an invalid pointer and a pointer that resolved to a folder;
            // either way no item can be returned.
            if (!pointer.IsItem || !pointer.IsValid)
            {
                foreach (DataProviderWorkUnit request in _pendingWork.Values.Where((x) => x.WorkType == DataProviderWorkType.Item).ToArray())
                {
                    if (request.Locators.Contains(pointer.FullPath, StringComparer.OrdinalIgnoreCase))
                    {
                        // Removes every waiting pointer with the same path, ignoring case, not
                        // just the sender. A path listed twice in one request is thus cleared by
                        // one event.
                        var workValues = (from p in request.ResolvingPointers
                                          where string.Compare(p.FullPath, pointer.FullPath, StringComparison.OrdinalIgnoreCase) == 0
                                          select p).ToArray();

                        foreach (BackboneDataPointer p in workValues)
                        {
                            request.ResolvingPointers.Remove(p);
                            p.PointerResolved -= Item_PointerResolved;
                        }

                        if (request.CanBatchSubscribe())
                            batchSubCollection.Add(request);

                        CheckIfRequestCanBeCompleted(request);
                    }
                }
            }
            else
            {
                // Fetched once and shared by all units that asked for this path.
                BackboneDataItem localItem = _connection[pointer] as BackboneDataItem;
                foreach (DataProviderWorkUnit request in _pendingWork.Values.Where((x) => x.WorkType == DataProviderWorkType.Item).ToArray())
                {
                    if (request.Locators.Contains(pointer.FullPath, StringComparer.OrdinalIgnoreCase))
                    {
                        // Keyed by the pointer's path, so CompleteWork finds it for any locator
                        // equal to it ignoring case.
                        request.Items[pointer.FullPath] = localItem;

                        var workValues = (from p in request.ResolvingPointers
                                          where string.Compare(p.FullPath, pointer.FullPath, StringComparison.OrdinalIgnoreCase) == 0
                                          select p).ToArray();

                        foreach (BackboneDataPointer p in workValues)
                        {
                            request.ResolvingPointers.Remove(p);
                            p.PointerResolved -= Item_PointerResolved;
                        }

                        if (request.CanBatchSubscribe())
                            batchSubCollection.Add(request);

                        CheckIfRequestCanBeCompleted(request);
                    }
                }
            }

            // Subscribes all units freed by this event in one batch after both loops finish.
            if (batchSubCollection.Count > 0)
                EnsureBatchSubscribe(batchSubCollection);
        }


        /// <summary>
        /// The only place units finish. Completion needs both ResolvingPointers and IsLatestFolders
        /// empty.
        /// </summary>
        private void CheckIfRequestCanBeCompleted(DataProviderWorkUnit request)
        {
            bool work = request.ResolvingPointers.Count == 0 && request.IsLatestFolders.Count == 0;
            // Must be set before CompleteWork, which builds and sends a result only when
            // RequestCompleted is true.
            request.RequestCompleted = work;

            if (work)
            {
                // Removed before the callback runs so no later event can complete the same unit
                // twice.
                _pendingWork.Remove(request.Id);
                request.CompleteWork();
            }
        }


        /// <summary>
        /// Subscribes on the connection to the items or folders of the given units inside one
        /// deferred connection. The connection is disposed when the using block ends.
        /// </summary>
        private void EnsureBatchSubscribe(IEnumerable<DataProviderWorkUnit> list)
        {
            // Collects paths subscribed during this call so a path shared by several units is
            // subscribed once; 5000 is only the starting capacity.
            List<string> subscribedFolders = new List<string>(5000);

            using (IDeferredConnection batch = _connection.CreateDeferredConnection())
            {
                int batchCounter = 0;
                batch.Begin();

                foreach (DataProviderWorkUnit r in list)
                {
                    if (r.WorkType == DataProviderWorkType.Item)
                    {
                        // Null entries, left by locators that never resolved, are skipped.
                        foreach (BackboneDataItem bi in r.Items.Values.Where((d) => d != null))
                        {
                            // Items whose storage type is XObject are neither subscribed nor
                            // referenced here.
                            if (bi.DataType.StorageType != StorageType.XObject)
                            {
                                string path = bi.Pointer.FullPath;
                                // Linear, case-insensitive search; "A|b" and "a|B" count as the
                                // same path.
                                if (!subscribedFolders.Contains(path, StringComparer.OrdinalIgnoreCase))
                                {
                                    subscribedFolders.Add(path);
                                    batch.Subscribe(bi.Pointer);
                                    _referenceManager.AddItem(bi);

                                    ++batchCounter;
                                    // Once more than 5000 subscriptions have been added since the
                                    // last Begin, Begin is called again and the counter restarts.
                                    // For example, the 5001st subscription triggers it.
                                    if (batchCounter > 5000)
                                    {
                                        batch.Begin();
                                        batchCounter = 0;
                                    }
                                }
                            }
                        } 
                    }
                    else
                    {
                        // Folder and FolderIsLatest units both use this branch.
                        foreach (BackboneDataFolder fo in r.Folders.Values.Where((f) => f != null))
                        {
                            string path = fo.Pointer.FullPath;
                            if (!subscribedFolders.Contains(path, StringComparer.OrdinalIgnoreCase))
                            {
                                subscribedFolders.Add(path);
                                batch.Subscribe(fo.Pointer);
                                _referenceManager.AddFolder(fo);

                                if (batchCounter > 5000)
                                {
                                    batch.Begin();
                                    batchCounter = 0;
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Called with the server's item count for a folder of an is-latest unit. It detaches the
        /// change handlers added when the is-latest check began, then decides whether the folder is
        /// ready.
        /// </summary>
        private void GalleryFolderResolvedWithCount(BackboneDataPointer vp, BackboneDataFolder folder, int childCount)
        {
            if (folder != null)
            {
                folder.ChildrenChanged -= LocalFolder_ChildrenChanged;
                folder.ItemsChanged -= LocalFolder_ItemsChanged;
                GalleryBeginResolvingChildItems(vp, folder, childCount);
            }
        }


        /// <summary>
        /// A failed count query is traced and treated as a count of 0, so the folder is declared
        /// ready at once rather than left waiting.
        /// </summary>
        private void GalleryFolderCountFailed(Exception e, BackboneDataPointer vp, BackboneDataFolder folder, int childCount)
        {
            Trace.WriteLine(string.Format("Gallery Folder Count call failed [{0}]", e.Message));
            GalleryFolderResolvedWithCount(vp, folder, 0);
        }


        /// <summary>
        /// Decides when an is-latest folder is ready. It is ready at once when the server count is
        /// 0 or equals the local item count; otherwise it waits for the folder's next item change.
        /// </summary>
        private void GalleryBeginResolvingChildItems(BackboneDataPointer pointer, BackboneDataFolder folder, int childCount)
        {
            if (folder == null)
                return;

            if (childCount != 0)
            {
                // For example, a server count of 12 with 12 local items is ready now, while 8
                // local items means waiting for the next ItemsChanged.
                if (long.Equals(folder.Items.Count, childCount))
                {
                    FolderIsReadyToGo(folder);
                }
                else
                {
                    // Registered per call; Folder_ItemsChanged removes it again after the first
                    // event.
                    folder.ItemsChanged += Folder_ItemsChanged;
                }
            }
            else
            {
                FolderIsReadyToGo(folder);
            }
        }


        /// <summary>
        /// Runs once per registration. The first item change marks the folder ready without
        /// rechecking the count.
        /// </summary>
        private void Folder_ItemsChanged(object sender, EventArgs e)
        {
            BackboneDataFolder folder = sender as BackboneDataFolder;
            if (folder != null)
            {
                folder.ItemsChanged -= Folder_ItemsChanged;
                FolderIsReadyToGo(folder);
            }
        }


        /// <summary>
        /// Final step of the is-latest chain. Drops the folder's locator from every pending
        /// is-latest unit and completes the units that have no folders left.
        /// </summary>
        private void FolderIsReadyToGo(BackboneDataFolder folder)
        {
            if (folder != null)
            {
                var batchSubCollection = new List<DataProviderWorkUnit>();

                foreach (DataProviderWorkUnit request in _pendingWork.Values.Where((x) => x.WorkType == DataProviderWorkType.FolderIsLatest).ToArray())
                {
                    // Paths are matched to locators ignoring case, with the root paths rewritten
                    // as in Folder_PointerResolved.
                    string locator = FindIsLatestLocator(request, folder.Pointer.FullPath);
                    if (locator != null)
                    {
                        request.IsLatestFolders.Remove(locator);
                        // Also requires no pointers still waiting, so a unit can finish its
                        // is-latest list yet still not be subscribed here.
                        if (request.CanBatchSubscribe())
                            batchSubCollection.Add(request);

                        // Each unit finishing here blocks the thread for the sleep, so three units
                        // finishing on the same folder add 60 ms.
                        if (request.IsLatestFolders.Count == 0)
                        {
                            // Add a short delay before the result is sent back to script
                            // so that the server has a chance to subscribe for change notifications
                            Thread.Sleep(20);
                            CheckIfRequestCanBeCompleted(request);
                        }
                    }
                }

                // Runs after the completed units' callbacks have been invoked. Those units are
                // already gone from _pendingWork but their folders are still subscribed.
                if (batchSubCollection.Count > 0)
                    EnsureBatchSubscribe(batchSubCollection);
            }
        }


        /// <summary>
        /// Uses only the user state of the completion; a value that is not a BackboneDataFolder is
        /// ignored.
        /// </summary>
        private void _connection_IsLatestQueryCompleted(object sender, OperationResultEventArgs<bool> e)
        {
            var localFolder = e.UserState as BackboneDataFolder;
            if (localFolder != null)
            {
                var batchSubCollection = new List<DataProviderWorkUnit>();
                foreach (DataProviderWorkUnit request in _pendingWork.Values.Where((x) => x.WorkType == DataProviderWorkType.FolderIsLatest).ToArray())
                {
                    // Matches only units still awaiting this folder's locator, after the root
                    // rewrite and ignoring case.
                    if (FindIsLatestLocator(request, localFolder.Pointer.FullPath) != null)
                    {
                        // The folder is stored under its own full path, so the result is there by
                        // the time the count completes.
                        request.Folders[localFolder.Pointer.FullPath] = localFolder;
                        // The count subscription goes into the unit's FolderCountSearch, which
                        // CompleteWork disposes before invoking the callback. Each matching unit
                        // starts its own count query.
                        request.FolderCountSearch.Add(_connection.GetServerFolderItemCount(localFolder)
                                                             .Subscribe((int childCount) => 
                                                                        {
                                                                            GalleryFolderResolvedWithCount(localFolder.Pointer, localFolder, childCount);
                                                                        },
                                                                        (ex) => 
                                                                        {
                                                                            // Errors pass a count of 0 on to
                                                                            // GalleryFolderCountFailed.
                                                                            GalleryFolderCountFailed(ex, localFolder.Pointer, localFolder, 0);
                                                                        }));
                    }
                }
            }
        }


        private void LocalFolder_ItemsChanged(object sender, EventArgs e)
        {
        }


        private void LocalFolder_ChildrenChanged(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Finds the entry in IsLatestFolders matching a folder path, or null if none. "|Data" and
        /// "|Network" are first rewritten to their "||" forms so they match locators written that
        /// way.
        /// </summary>
        private static string FindIsLatestLocator(DataProviderWorkUnit request, string fullPath)
        {
            string v = fullPath;
            if (v == "|Data") v = "||Data";
            if (v == "|Network") v = "||Network";
            // Returns the stored locator rather than the path so that List.Remove, which compares
            // exactly, removes the right entry even when case differs.
            return request.IsLatestFolders.FirstOrDefault((l) => string.Equals(l, v, StringComparison.OrdinalIgnoreCase));
        }
        #endregion
    }
}
