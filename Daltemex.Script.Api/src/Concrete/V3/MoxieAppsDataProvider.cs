using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.IdType.IdTypeConstants;

namespace Daltemex.Script.Api.Concrete.V3
{
    /// <summary>
    /// DataProvider class for Moxie Apps. This class manages general Moxie Applications that support global
    /// properties such as Data Server, Player, Script Engine, Studio, and other fully trusted Moxie roles.
    /// </summary>
    internal sealed class MoxieAppsDataProvider
    {
        private const string NetworkLocator = "||Network";
        private static MoxieAppsDataProvider _Instance = null;
        private BackboneConnection _connection;
        private BackboneDynamicList _dynamicList;
        private INotifyCollectionChanged _applicationFoldersList;
        private static List<Guid> _allValidTypes;
        private static readonly MoxieCoreAppData[] EmptyCoreApplicationList = new MoxieCoreAppData[0];
        private EventHandler<MoxieAppCoreListChangeArgs> _applicationListChanged;
        private DispatcherTimer _dynamicIncominAppsTimer;
        private static List<BackboneDataFolder> incomingApps = new List<BackboneDataFolder>();


        /// <summary>
        /// Gets instance of type MoxieAppsDataProvider.
        /// </summary>
        public static MoxieAppsDataProvider Instance => _Instance;

        /// <summary>
        /// Occurs when a new application is added to or a pre-existing application is removed from the Moxie Dynamic Application List.
        /// </summary>
        internal event EventHandler<MoxieAppCoreListChangeArgs> ApplicationListChanged
        {
            add { this._applicationListChanged += value; }
            remove { this._applicationListChanged -= value; }
        }

        /// <summary>
        /// Raise external facing event which is dispatched when items are added to or removed from the dynamic moxie applicaiton list
        /// held in the Moxie CMS.
        /// </summary>
        /// <param name="action">action (see NotifyCollectionChangedAction.Add or NotifyCollectionChangedAction.Remove).</param>
        /// <param name="addedMoxieApps">List of MoxieCoreAppData which were added to the dynamic application list..</param>
        /// <param name="removedMoxieApps">List of MoxieCoreAppData which were removed from the dynamic application list..</param>
        private void RaiseApplicationListChanged(NotifyCollectionChangedAction action, IList<MoxieCoreAppData> addedMoxieApps, IList<MoxieCoreAppData> removedMoxieApps)
        {
            MoxieAppCoreListChangeArgs args = new MoxieAppCoreListChangeArgs(action, addedMoxieApps, removedMoxieApps);
            EventHandler<MoxieAppCoreListChangeArgs> handler = this._applicationListChanged;
            handler?.Invoke(this, args);
        }

        private Dictionary<string, MoxieCoreAppData> _appStorage = new Dictionary<string, MoxieCoreAppData>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<Guid, DataProviderWorkUnit> _pendingWork = new Dictionary<Guid, DataProviderWorkUnit>();
        private string[] _playerPropertyUnionList = MoxieAppPropertyMap.DefaultPlayerProperties;
        private string[] _scritpEnginePropertyUnionList = MoxieAppPropertyMap.DefaultScriptEngineProperties;
        private object _incomingAppsLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="MoxieAppsDataProvider" /> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <exception cref="ArgumentNullException">connection</exception>
        public MoxieAppsDataProvider(BackboneConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            this._connection = connection;
        }

        /// <summary>
        /// Gets the folder known application type.
        /// </summary>
        /// <param name="dataFolder">Moxie CMS DataFolder representing a MoxieApplication.</param>
        /// <returns>KnownMoxieApp enum which matches MoxieApplication GUID.</returns>
        public static KnownMoxieFullTrustApps.KnownMoxieApp GetFolderKnownApplicationType(BackboneDataFolder dataFolder)
        {
            MetaDataField field;
            // The folder has to carry ApplicationType as a boxed Guid; any other form, or a folder
            // without it, gives Uknown.
            if (dataFolder != null
                && dataFolder.SystemMetadata.TryGetValue("ApplicationType", out field) && field != null && field.Value is Guid)
            {
                return KnownMoxieFullTrustApps.GetApplicationTypeFromGuid(field.Value.ToString());
            }

            return KnownMoxieFullTrustApps.KnownMoxieApp.Unknown;
        }

        /// <summary>
        /// Supplies a singleton of MoxieAppsDataProvider.
        /// </summary>
        /// <param name="connection">MoxieCMS Connection Object.</param>
        /// <returns>Singleton of MoxieAppsDataProvider.</returns>
        public static MoxieAppsDataProvider Build(BackboneConnection connection)
        {
            // The check is not locked, so two threads that call Build for the first time at the
            // same moment can each create an instance. After the first call the connection
            // argument is ignored.
            if (_Instance == null)
            {
                _Instance = new MoxieAppsDataProvider(connection);
            }

            return _Instance;
        }

        /// <summary>
        /// Starts application list monitor.This method subscribes to the internal dynamic application list
        /// and provides detection on Moxie Application List Modifications.
        /// </summary>
        public void StartApplicationListMonitor()
        {
            // If current thread is not on the shared Dispatcher of BackboneConnection we'll BeginInvoke this method
            // onto the UI thread. This ensures the Backbone data is not crossthreaded.
            if (!this._connection.Dispatcher.CheckAccess())
            {
                // The call is posted again on the connection's Dispatcher and this call returns,
                // so the subscription happens later.
                this._connection.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(StartApplicationListMonitor));
                return;
            }

            EnsureDynamicListSubscription();
        }

        /// <summary>
        /// Stops application list monitor.
        /// </summary>
        public void StopApplicationListMonitor()
        {
            if (this._applicationFoldersList != null)
            {
                // A new delegate built from the same method removes the earlier subscription,
                // because delegates that point to the same method on the same instance compare as
                // equal.
                this._applicationFoldersList.CollectionChanged -= new NotifyCollectionChangedEventHandler(_applicationFoldersList_CollectionChanged);
            }

            // Neither _dynamicList nor _applicationFoldersList is reset here, so
            // EnsureDynamicListSubscription will not subscribe again afterwards.
            _connection.RemoveDynamicList(IdTypeConstants.DynamicApplicationListConstant);
        }

        /// <summary>
        /// Cancel the executing MoxieProperty pointer work.
        /// </summary>
        /// <param name="operationId">MoxieProperty pointer identifier.</param>
        public void CancelDataRequest(Guid operationId)
        {
            // If current thread is not on the shared Dispatcher of BackboneConnection we'll BeginInvoke this method
            // onto the UI thread. This ensures the Backbone data is not crossthreaded.
            if (!this._connection.Dispatcher.CheckAccess())
            {
                this._connection.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<Guid>(CancelDataRequest), operationId);
                return;
            }

            DataProviderWorkUnit workUnit;
            // An unknown or already finished id is ignored.
            if (_pendingWork.TryGetValue(operationId, out workUnit) && workUnit != null)
            {
                _pendingWork.Remove(operationId);

                // if any pointers in the pending work item had property pointer resolved subscriptions that
                // had not been made yet, we need to remove these event subscriptions.
                foreach (BackboneDataPointer pointer in workUnit.ResolvingPointers)
                {
                    pointer.PointerResolved -= AppPropertyField_PointerResolved;
                }
            }
        }

        /// <summary>
        /// Gets a list of properties from MoxieProperty pointers by locator.
        /// Note: The work required to fetch properties by locator is very different from
        /// the work required to resolve an entire MoxieApplication based on properties.
        /// </summary>
        /// <param name="locators">MoxieProperty locator list.</param>
        /// <param name="applicationPropertyList">List of properties to aggregate. The property values are null if they are not resolved before the request completes.</param>
        /// <param name="completion">Result block - Contains List of MoxieProperty: List of MoxieProperty or Exception if there was work which failed.</param>
        /// <param name="opId">Operation id of the work required to execute this request.</param>
        public void GetApplicationsByLocators(string[] locators, string[] applicationPropertyList, Action<object> completion, Guid opId)
        {
            // If current thread is not on the shared Dispatcher of BackboneConnection we'll BeginInvoke this method
            // onto the UI thread. This ensures the Backbone data is not crossthreaded.
            if (!this._connection.Dispatcher.CheckAccess())
            {
                this._connection.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<string[], string[], Action<object>, Guid>(GetApplicationsByLocators),
                    locators, applicationPropertyList, completion, opId);
                return;
            }

            List<string> propertyLocators = new List<string>();
            BuildLocatorListForApplicationProperties(locators, applicationPropertyList, propertyLocators);

            DataProviderWorkUnit request = new DataProviderWorkUnit(propertyLocators.ToArray(), DataProviderWorkType.Application, completion, opId);

            // This list is empty, so at this point Apps gets nothing. Applications are added to it
            // only when the request completes.
            List<MoxieCoreAppData> coreApps = new List<MoxieCoreAppData>(locators.Length);
            request.Apps.AddRange(coreApps);

            // Work units are keyed by the caller's opId. When an id is reused, the earlier unit is
            // kept in _pendingWork, and the new unit still runs but is never added.
            if (!_pendingWork.Keys.Contains(request.Id))
            {
                _pendingWork.Add(request.Id, request);
            }

            // The folder slots are preset to null so HandleAsFolderLocator can tell that this
            // request is waiting on that path.
            foreach (string locator in locators)
            {
                request.Folders[locator] = null;
            }

            ProcessAppPropertyRequest(request);
            CheckIfRequestCanBeCompleted(request);
        }

        /// <summary>
        /// Gets a list of properties from MoxieApplications via a moxie application type e.g. Player, and Data Server,
        /// Script Engine, and a subset of MoxieProperties.
        /// </summary>
        /// <param name="typeName"> Moxie application type, supported types: Player, Data Server, Script Engine, Studio, Application, All. </param>
        /// <param name="applicationPropertyList"> List of properties to aggregate. The property values are null if they are not resolved before the request completes. </param>
        /// <param name="completion"> Result block - Contains a list of MoxieCoreApp: List of MoxieCoreApp or Exception if the was work which failed. </param>
        /// <param name="opId"> Operation id of the work required to execute this request. </param>
        public void GetApplications(string typeName, string[] applicationPropertyList, Action<object> completion, Guid opId)
        {
            // If current thread is not on the shared Dispatcher of BackboneConnection we'll BeginInvoke this method
            // onto the UI thread. This ensures the Backbone data is not crossthreaded.
            if (!this._connection.Dispatcher.CheckAccess())
            {
                this._connection.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<string, string[], Action<object>, Guid>(GetApplications), typeName, applicationPropertyList, completion, opId);
                return;
            }

            // The first request also starts the dynamic list subscription, so the cache may still
            // be empty and this call may return no applications.
            EnsureDynamicListSubscription();

            // Add all moxie player folders to the work item.
            List<MoxieCoreAppData> coreApps = new List<MoxieCoreAppData>(this._appStorage.Count);
            foreach (MoxieCoreAppData appData in _appStorage.Values)
            {
                KnownMoxieFullTrustApps.KnownMoxieApp appType = GetFolderKnownApplicationType(appData.Folder);
                // Any type name that none of these branches match selects nothing, which gives an
                // empty result.
                if (typeName == MoxieApplicationType.All)
                {
                    coreApps.Add(appData);
                }
                else if (typeName == MoxieApplicationType.Instance.Player && appType == KnownMoxieFullTrustApps.KnownMoxieApp.PlayerApplication)
                {
                    coreApps.Add(appData);
                }
                else if (typeName == MoxieApplicationType.Instance.Studio && appType == KnownMoxieFullTrustApps.KnownMoxieApp.StudioApplication)
                {
                    coreApps.Add(appData);
                }
                else if (typeName == MoxieApplicationType.Instance.ScriptEngine && appType == KnownMoxieFullTrustApps.KnownMoxieApp.ScriptEngineService)
                {
                    coreApps.Add(appData);
                }
                else if (typeName == MoxieApplicationType.Instance.SyncService && appType == KnownMoxieFullTrustApps.KnownMoxieApp.SyncService)
                {
                    coreApps.Add(appData);
                }
                else if (typeName == MoxieApplicationType.Instance.LogServer && appType == KnownMoxieFullTrustApps.KnownMoxieApp.LogServerService)
                {
                    coreApps.Add(appData);
                }
                else if (typeName == MoxieApplicationType.Instance.DataServer && appType == KnownMoxieFullTrustApps.KnownMoxieApp.DataServerService)
                {
                    coreApps.Add(appData);
                }
            }

            List<string> appPropertyLocators = new List<string>();
            foreach (MoxieCoreAppData coreApp in coreApps)
            {
                BuildLocatorListForApplicationProperties(coreApp, applicationPropertyList, appPropertyLocators);
            }

            // The requested player properties are merged into the union list, so later player
            // arrivals fetch these properties as well.
            if (typeName == MoxieApplicationType.Instance.Player)
            {
                UpdatePlayerPropertyListSuperSet(applicationPropertyList);
            }

            if (typeName == MoxieApplicationType.Instance.ScriptEngine)
            {
                UpdateScriptEnginePropertyListSuperSet(applicationPropertyList);
            }

            DataProviderWorkUnit request = new DataProviderWorkUnit(appPropertyLocators.ToArray(), DataProviderWorkType.Application, completion, opId);
            request.Apps.AddRange(coreApps);

            if (!_pendingWork.Keys.Contains(request.Id))
            {
                _pendingWork.Add(request.Id, request);
            }

            ProcessAppPropertyRequest(request);
            CheckIfRequestCanBeCompleted(request);
        }

        /// <summary>
        /// Handles the CollectionChanged event of the _applicationFoldersList control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
        private void _applicationFoldersList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                IEnumerable<BackboneDataFolder> newFolders = e.NewItems.Cast<BackboneDataFolder>();
                ProcessApplicationAdd(newFolders);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Reset)
            {
                // This filter keeps only removed folders of a known type; null entries are left
                // out. A Reset carries no old items: the cached applications whose folders are no
                // longer in the list are the removed ones.
                BackboneDataFolder[] removedFolders = (e.OldItems != null ? e.OldItems.Cast<BackboneDataFolder>()
                    : _appStorage.Values.Select(a => a.Folder).Where(f => !_dynamicList.DataFolders.Contains(f))).Where(f => f != null
                    && GetFolderKnownApplicationType(f) != KnownMoxieFullTrustApps.KnownMoxieApp.Unknown).ToArray<BackboneDataFolder>();
                if (removedFolders.Length > 0)
                {
                    ProcessApplicationRemove(removedFolders, e.Action);
                }
            }
        }

        /// <summary>
        /// Adds the application initialize valid type.
        /// </summary>
        /// <param name="appGuid">The application unique identifier.</param>
        private static void AddApplicationValidType(Guid appGuid)
        {
            if (!_allValidTypes.Contains(appGuid))
            {
                _allValidTypes.Add(appGuid);
            }
        }

        /// <summary>
        /// Initializes the valid types.
        /// </summary>
        private static void InitializeValidTypes()
        {
            // _allValidTypes is a static list that is filled on first use and shared by every
            // instance.
            if (_allValidTypes == null)
            {
                _allValidTypes = new List<Guid>();

                // Well known moxie application types.
                AddApplicationValidType(new Guid("91ACE87D-FD67-437b-A409-54E58FDEC39E"));
                AddApplicationValidType(new Guid("6cfcba83-416e-4ab8-99a3-12b19b8d7a4c"));
                AddApplicationValidType(new Guid("0DEB67C2-7D5C-4d4a-BBB4-125E4D0371DE"));
                AddApplicationValidType(new Guid("FAA6B876-50F1-40ec-9D90-C070E0BD5923"));
                AddApplicationValidType(new Guid("F0C39229-4DD5-4364-B0F7-A6AB6609C538"));
                AddApplicationValidType(new Guid("80C2B798-02EF-4CCF-93D2-BF18042F669D"));
            }
        }

        /// <summary>
        /// Determines whether folder is of a valid Moxie application type.
        /// </summary>
        /// <param name="dataFolder">Moxie data folder.</param>
        /// <returns>
        ///   <c>true</c> if folder is of a valid Moxie application type; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsFolderValidType(BackboneDataFolder dataFolder)
        {
            InitializeValidTypes();
            MetaDataField field;
            if (dataFolder.SystemMetadata.TryGetValue("ApplicationType", out field))
            {
                // The type must be one of the GUIDs listed in InitializeValidTypes, and it must be
                // stored as a Guid, not as its text.
                return field.Value is Guid && _allValidTypes.Contains((Guid)field.Value);
            }

            return false;
        }

        /// <summary>
        /// Processes the application remove.
        /// </summary>
        /// <param name="removedMoxieFolders">Removed moxie folders.</param>
        /// <param name="action">Change Action.</param>
        private void ProcessApplicationRemove(IEnumerable<BackboneDataFolder> removedMoxieFolders, NotifyCollectionChangedAction action)
        {
            List<MoxieCoreAppData> removedApps = new List<MoxieCoreAppData>();
            foreach (BackboneDataFolder folder in removedMoxieFolders)
            {
                // Matching is done by pointer Guid rather than by path, so the cache key does not
                // need to be known.
                KeyValuePair<string, MoxieCoreAppData> kvp = _appStorage.FirstOrDefault(p => p.Value.Folder.Pointer.Guid == folder.Pointer.Guid);
                if (kvp.Value != null)
                {
                    if (!removedApps.Contains(kvp.Value))
                    {
                        removedApps.Add(kvp.Value);
                    }

                    _appStorage.Remove(kvp.Key);
                }
            }

            if (removedApps.Count > 0)
            {
                RaiseApplicationListChanged(action, EmptyCoreApplicationList, removedApps.ToArray());
            }
        }

        /// <summary>
        /// Service the dynamic incoming apps timer.
        /// This method aggregates incoming Moxie applications over a 2s dynamic incoming apps timer
        /// for better throughput, to facilitate any batching thats possible.
        ///
        /// First: We Build up batches of incoming new apps
        /// Second: We pass build up the left over work and dispatch off to some internal methods to manage66 it.
        /// </summary>
        private void RestartStartDynamicIncomingAppsTimer()
        {
            ShutdownStartDynamicIncomingAppsTimer();

            _dynamicIncominAppsTimer = new DispatcherTimer();
            _dynamicIncominAppsTimer.Interval = new TimeSpan(0, 0, 2);
            _dynamicIncominAppsTimer.Tick += new EventHandler(_dynamicIncominAppsTimer_Tick);
            _dynamicIncominAppsTimer.Start();
        }

        private void ShutdownStartDynamicIncomingAppsTimer()
        {
            if (_dynamicIncominAppsTimer != null)
            {
                _dynamicIncominAppsTimer.Stop();
                _dynamicIncominAppsTimer.Tick -= _dynamicIncominAppsTimer_Tick;
                _dynamicIncominAppsTimer = null;
            }
        }

        /// <summary>
        /// Handles the Tick event of the _dynamicIncominAppsTimer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void _dynamicIncominAppsTimer_Tick(object sender, EventArgs e)
        {
            // The timer ticks on the Dispatcher thread, and the lock keeps ProcessApplicationAdd
            // from adding to incomingApps while this batch is being drained.
            lock (_incomingAppsLock)
            {
                // The timer is single-shot. It is stopped at once, and a new batch starts it again
                // through ProcessApplicationAdd.
                ShutdownStartDynamicIncomingAppsTimer();

                // Prepare a new outoiming apps, a locator list for pointers that need to be processed
                // and an efficiently query-able set of folders to query.
                //
                //  - These are the moxie apps that are about to have property pointer work processed against them.
                //  - This is used to pass to the outgoing action call back so those subscribed to ApplicationAdded callbacks
                //    know which applications that are now available to query against.
                //  - This method collects the new works properties the everytime a new array entry is appended.
                List<MoxieCoreAppData> outgoingCoreApps = new List<MoxieCoreAppData>();

                // In case of new incoming apps - we have new pointers that need to be processed over. Get these
                // pointers to the incoming apps and quickly dispatch the work required to complete the incomng workload.
                //
                //  - This collects a locator list of strings of all of the new properties in the queue which are unresolved.
                //  - This collects a locator list for all of the new pointers that need processing.
                //  - This list is then passed al the way up to the dependent data structure "DataProviderWorkUnit", so we
                //    can track when property pointers are totally resolved against the work item. This is only concerned
                //    with the incoming pointer locators. Not loaded pointers.
                List<string> outgoingLocatorList = new List<string>();

                // -- Running ledger of the current outgoing properties stored against incoming moxie applications.
                string[] applicationProperties = MoxieAppPropertyMap.DefaultAllApplicationProperties;

                // 1. - Handle and prepare all new incoming applications to be emitted out to subscribers.
                foreach (BackboneDataFolder incomingApp in incomingApps)
                {
                    // Applications that are already cached come back from
                    // BuildMoxieCoreAppToSource unchanged, so an application that arrives again
                    // does not create a second cache entry.
                    KnownMoxieFullTrustApps.KnownMoxieApp type = GetFolderKnownApplicationType(incomingApp);
                    MoxieCoreAppData coreApp = BuildMoxieCoreAppToSource(incomingApp, type);
                    if (coreApp != null && !outgoingCoreApps.Contains(coreApp))
                    {
                        outgoingCoreApps.Add(coreApp);
                        // applicationProperties is not reset inside the loop, so a later
                        // application that is neither a player nor a script engine keeps the
                        // previous list. For example, after a player, a data server also uses the
                        // player union list.
                        if (type == KnownMoxieFullTrustApps.KnownMoxieApp.PlayerApplication)
                        {
                            applicationProperties = this._playerPropertyUnionList;
                        }

                        if (type == KnownMoxieFullTrustApps.KnownMoxieApp.ScriptEngineService)
                        {
                            applicationProperties = this._scritpEnginePropertyUnionList;
                        }

                        // 2. Before emitting outgoing moxie applications to completion callback, we need to prepare the handling of
                        // properties that need resolution on each coreApp supplied by the new incoming apps.
                        BuildLocatorListForApplicationProperties(coreApp, applicationProperties, outgoingLocatorList);
                    }
                }

                // If no valid folders were processed early exit.
                if (outgoingCoreApps.Count == 0)
                {
                    // This early return happens before incomingApps.Clear(), so folders that built
                    // no application stay queued and are handled again by the next tick.
                    return;
                }

                // 3. Created emition block work
                Action<object> completion =
                (object a) =>
                {
                    // This casts the result to MoxieCoreAppData[]; a different result type makes
                    // the cast give null, and subscribers then get a null added list.
                    RaiseApplicationListChanged(action: NotifyCollectionChangedAction.Add, addedMoxieApps: a as MoxieCoreAppData[], removedMoxieApps: EmptyCoreApplicationList);
                };

                // 4. Create ad-hoc work queue for ProcessAppRequest
                Guid workGuid = Guid.NewGuid();

                // Prepare processing pipeline that link together and set up the queueing machinary together to deliver moxie apps back to
                // the roderer
                var work = new DataProviderWorkUnit(outgoingLocatorList.ToArray(), DataProviderWorkType.Application, completion, workGuid);
                work.Apps.AddRange(outgoingCoreApps);

                // The Guid is new, so Add cannot meet a key that is already there.
                _pendingWork.Add(work.Id, work);

                ProcessAppPropertyRequest(work);
                CheckIfRequestCanBeCompleted(work);
                incomingApps.Clear();
            }
        }

        /// <summary>
        /// Processes application lists as they are added to the Dynamic Application List.
        /// </summary>
        /// <param name="folders">The incoming moxie folders.</param>
        private void ProcessApplicationAdd(IEnumerable<BackboneDataFolder> folders)
        {
            // The lock protects incomingApps, which is a static list and so is shared by every
            // instance.
            lock (_incomingAppsLock)
            {
                bool added = false;
                foreach (BackboneDataFolder folder in folders)
                {
                    if (IsFolderValidType(folder))
                    {
                        incomingApps.Add(folder);
                        added = true;
                    }
                }

                if (added)
                {
                    // Each valid arrival restarts the 2 second interval, so a steady stream of
                    // arrivals delays the tick until the stream has been quiet for 2 seconds.
                    RestartStartDynamicIncomingAppsTimer();
                }
            }
        }

        /// <summary>
        /// Processes the MoxieProperty request, either fetches the folder/application for the property from the cache, or begins the
        /// pointer resolution process for the request.
        /// </summary>
        /// <param name="request">App request.</param>
        private void ProcessAppPropertyRequest(DataProviderWorkUnit request)
        {
            // Each locator in the request is resolved, and the result is sorted three ways: a
            // folder is stored at once, an item is stored at once, and a pointer that is not yet
            // valid is recorded and waited on through PointerResolved.
            List<BackboneDataPointer> pointers = this._connection.ResolvePointersViaBatchV2(request.Locators.ToList());

            foreach (BackboneDataPointer p in pointers)
            {
                if (p == null)
                {
                    // ResolvePointersViaBatchV2 is expected to return one non-null pointer for
                    // every locator, and a null entry aborts the whole request with an exception.
                    throw new Exception("this should never happen");
                }

                if (p.IsValid && p.Type == PointerType.Folder)
                {
                    BackboneDataFolder folder = this._connection.GetFolder(p);
                    KnownMoxieFullTrustApps.KnownMoxieApp appType = GetFolderKnownApplicationType(folder);
                    if (appType != KnownMoxieFullTrustApps.KnownMoxieApp.Unknown)
                    {
                        // Folders of an unknown type are not stored, so an entry that
                        // GetApplicationsByLocators set up for such a locator stays null.
                        request.Folders[p.FullPath] = folder;
                    }
                }
                else if (p.IsValid)
                {
                    BackboneDataItem item = this._connection[p] as BackboneDataItem;
                    if (item != null)
                    {
                        request.Items[item.Pointer.FullPath] = item;
                    }
                }
                else
                {
                    request.ResolvingPointers.Add(p);
                    p.PointerResolved += AppPropertyField_PointerResolved;
                }
            }

            // Subscriptions are made only when the unit reports CanBatchSubscribe; otherwise they
            // wait for the resolve handlers to collect the unit later.
            if (request.CanBatchSubscribe())
            {
                EnsureBatchSubscribe(new DataProviderWorkUnit[] { request });
            }
        }

        /// <summary>
        /// Gets the parent locator for data item.
        /// </summary>
        /// <param name="applicationPropertyDataItem">The application property data item.</param>
        /// <returns> Parent locator data item >locator supports |Network only</returns>
        private string GetParentLocatorForDataItem(BackboneDataItem applicationPropertyDataItem)
        {
            string locator = applicationPropertyDataItem.Pointer.FullPath;
            if (!locator.StartsWith(NetworkLocator, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            string propertyName = applicationPropertyDataItem.Name;
            return MoxieAppPropertyMap.GetParentLocatorForDataItem(locator, propertyName);
        }

        /// <summary>
        /// Property locator pointer resolved event listener.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PointerResolvedEventArgs" /> instance containing the event data.</param>
        private void AppPropertyField_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer pointer = sender as BackboneDataPointer;
            // The handler detaches itself first, so each pointer is handled exactly once per
            // subscription.
            pointer.PointerResolved -= AppPropertyField_PointerResolved;

            var subscribeList = new List<DataProviderWorkUnit>();
            // Folder handling runs first. If no pending unit had this path as a folder entry, the
            // pointer is treated as a property instead.
            bool isFolder = HandleAsFolderLocator(pointer, subscribeList);

            if (!isFolder)
            {
                HandleAsPropertyPointer(pointer, subscribeList);
            }
        }

        /// <summary>
        /// Handle a property pointer resolved event.
        /// </summary>
        /// <param name="pointer">BackboneDataPointer whose situation as a folder pointer is being handled.</param>
        /// <param name="subscribeBatchList">Passed in object used to collect which DataProviderWorkerUnit</param>
        private void HandleAsPropertyPointer(BackboneDataPointer pointer, List<DataProviderWorkUnit> subscribeBatchList)
        {
            // A pointer that resolved as invalid, or as something other than an item, is only
            // dropped from the waiting units, so the property stays missing.
            if (!pointer.IsItem || !pointer.IsValid)
            {
                // ToArray takes a snapshot because CheckIfRequestCanBeCompleted removes finished
                // units from _pendingWork while the loop is running.
                DataProviderWorkUnit[] matches = _pendingWork.Values.Where(w => w.WorkType == DataProviderWorkType.Application).ToArray();
                foreach (DataProviderWorkUnit workItem in matches)
                {
                    if (workItem.Locators.Contains(pointer.FullPath, StringComparer.OrdinalIgnoreCase))
                    {
                        BackboneDataPointer[] toRemove = workItem.ResolvingPointers.Where(p => (string.Compare(p.FullPath, pointer.FullPath, StringComparison.OrdinalIgnoreCase) == 0)).ToArray();
                        foreach (BackboneDataPointer p in toRemove)
                        {
                            workItem.ResolvingPointers.Remove(p);
                            p.PointerResolved -= AppPropertyField_PointerResolved;
                        }

                        if (workItem.CanBatchSubscribe())
                        {
                            subscribeBatchList.Add(workItem);
                        }

                        CheckIfRequestCanBeCompleted(workItem);
                    }
                }
            }
            else
            {
                BackboneDataItem dataItem = this._connection[pointer] as BackboneDataItem;
                DataProviderWorkUnit[] matches = _pendingWork.Values.Where(w => w.WorkType == DataProviderWorkType.Application).ToArray();
                foreach (DataProviderWorkUnit workItem in matches)
                {
                    if (workItem.Locators.Contains(pointer.FullPath, StringComparer.OrdinalIgnoreCase))
                    {
                        // this workitem is trying to resolve our data item.
                        workItem.Items[pointer.FullPath] = dataItem;

                        var toRemove = workItem.ResolvingPointers.Where(p => (string.Compare(p.FullPath, pointer.FullPath, StringComparison.OrdinalIgnoreCase) == 0)).ToArray();
                        foreach (BackboneDataPointer p in toRemove)
                        {
                            workItem.ResolvingPointers.Remove(p);
                            p.PointerResolved -= AppPropertyField_PointerResolved;
                        }

                        if (workItem.CanBatchSubscribe())
                        {
                            subscribeBatchList.Add(workItem);
                        }

                        CheckIfRequestCanBeCompleted(workItem);
                    }
                }
            }

            if (subscribeBatchList.Count > 0)
            {
                EnsureBatchSubscribe(subscribeBatchList);
            }
        }

        /// <summary>
        /// Handle a folder pointer resolved event.
        /// </summary>
        /// <param name="pointer">BackboneDataPointer whose situation as a folder pointer is being handled.</param>
        /// <param name="subscribeBatchList">Passed in object used to collect which DataProviderWorkerUnit</param>
        private bool HandleAsFolderLocator(BackboneDataPointer pointer, List<DataProviderWorkUnit> subscribeBatchList)
        {
            BackboneDataFolder folder = null;
            bool isFolder = false;
            // A valid pointer that is not a folder leaves at once so that HandleAsPropertyPointer
            // can deal with it. An invalid pointer goes on, and units that wait on it as a folder
            // get null.
            if (pointer.IsValid && pointer.Type != PointerType.Folder)
            {
                isFolder = false;
                return isFolder;
            }

            if (pointer.IsValid && pointer.Type == PointerType.Folder)
            {
                folder = this._connection.GetFolder(pointer);
            }

            DataProviderWorkUnit[] matches = _pendingWork.Values.Where(w => w.WorkType == DataProviderWorkType.Application).ToArray();
            foreach (DataProviderWorkUnit workItem in matches)
            {
                BackboneDataFolder existing = null;
                // Only units that already have the path as a key are updated, so folders that no
                // unit asked for are never added.
                if (workItem.Folders.TryGetValue(pointer.FullPath, out existing))
                {
                    workItem.Folders[pointer.FullPath] = folder;
                    isFolder = true;
                }

                var toRemove = workItem.ResolvingPointers.Where(p => (string.Compare(p.FullPath, pointer.FullPath, StringComparison.OrdinalIgnoreCase) == 0)).ToArray();
                foreach (BackboneDataPointer p in toRemove)
                {
                    workItem.ResolvingPointers.Remove(p);
                    p.PointerResolved -= AppPropertyField_PointerResolved;
                }

                if (workItem.CanBatchSubscribe())
                {
                    subscribeBatchList.Add(workItem);
                }

                // Every Application unit is checked here, not only the ones that match, so a unit
                // can complete during this call. Because of that the loop works on a snapshot
                // array rather than on the live values.
                CheckIfRequestCanBeCompleted(workItem);
            }

            return isFolder;
        }

        /// <summary>
        /// Ensure we are subscribed via batch. This method protects against segement faults that can
        /// occur in large sets of pointer subscriptions.
        /// </summary>
        /// <param name="list">Work units whose items are subscribed.</param>
        private void EnsureBatchSubscribe(IEnumerable<DataProviderWorkUnit> list)
        {
            // pointerList only removes duplicate locators within this one call, so the same item
            // can still be subscribed again by a later call. The check is case-insensitive, which
            // matches the way work units compare locators elsewhere.
            List<string> pointerList = new List<string>(5000);
            // The using block disposes the deferred connection even if Subscribe throws partway
            // through a batch.
            using (IDeferredConnection deferred = this._connection.CreateDeferredConnection())
            {
                int counter = 0;
                deferred.Begin();
                foreach (DataProviderWorkUnit request in list.Where(w => w.WorkType == DataProviderWorkType.Application))
                {
                    // Items named like the Computer property are skipped, because that item is
                    // built locally by BuildComputerDataItem and has no pointer to subscribe.
                    foreach (BackboneDataItem item in request.Items.Values.Where(d => d != null
                        && string.Compare(d.Name, MoxieApplicationProperty.Instance.Computer, StringComparison.OrdinalIgnoreCase) != 0))
                    {
                        string itemLocator = item.Pointer.FullPath;

                        // if this pointer does'nt exist in our temp storage, subscribe to the file
                        if (pointerList.Contains(itemLocator, StringComparer.OrdinalIgnoreCase) == false)
                        {
                            pointerList.Add(itemLocator);

                            deferred.Subscribe(item.Pointer);
                            counter++;

                            // Determine when to break to another batch and call begin which handles that work,
                            // in the case of a request which is over 5000 pointers.
                            if (counter > 5000)
                            {
                                deferred.Begin();
                                counter = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a locators for the app core properties missing from the specified appCoreData.
        /// Append and resolve computer property locator if it does not exist.
        /// </summary>
        /// <param name="appCoreData">The application core data.</param>
        /// <param name="appProperties"> List of properties to aggregate.</param>
        /// <param name="applicationPropertiesLocators">The application properties locators.</param>
        private void BuildLocatorListForApplicationProperties(MoxieCoreAppData appCoreData, string[] appProperties, List<string> applicationPropertiesLocators)
        {
            // Create a list of locators to resolve, all other available applications.
            // need properties.
            string pointerLocation;
            foreach (string propertyName in appProperties)
            {
                if (!appCoreData.HasProperty(propertyName))
                {
                    // Only properties that the application does not have yet are asked for, so an
                    // application that already has every requested property adds no locators.
                    pointerLocation = MoxieAppPropertyMap.BuildLocatorForItem(appCoreData.FolderLocator, propertyName);
                    if (pointerLocation != null)
                    {
                        applicationPropertiesLocators.Add(pointerLocation);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a locators for the app properties.
        /// </summary>
        /// <param name="locatorList">The folder locator list.</param>
        /// <param name="appProperties"> List of properties to aggregate.</param>
        /// <param name="applicationPropertiesLocators">The application properties locators.</param>
        private void BuildLocatorListForApplicationProperties(string[] locatorList, string[] appProperties, List<string> applicationPropertiesLocators)
        {
            // Create a list of locators to resolve, all other available applications.
            // need properties.
            string pointerLocation;
            foreach (string locator in locatorList)
            {
                // Only locators under "||Network" are used; any other locator is silently skipped
                // and gets no folder or property lookups.
                if (locator.StartsWith(NetworkLocator, StringComparison.OrdinalIgnoreCase))
                {
                    applicationPropertiesLocators.Add(locator);
                    foreach (string propertyName in appProperties)
                    {
                        pointerLocation = MoxieAppPropertyMap.BuildLocatorForItem(locator, propertyName);
                        if (pointerLocation != null && !applicationPropertiesLocators.Contains(pointerLocation))
                        {
                            applicationPropertiesLocators.Add(pointerLocation);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks if there are no longer any outstanding pointers on a given work item, if this is the case we trigger
        /// the completion callback stored on the work item.
        /// This path is triggered by a work item which resolves, or a executing app property
        /// request.
        /// </summary>
        /// <param name="request">Backbone Data Pointer</param>
        private void CheckIfRequestCanBeCompleted(DataProviderWorkUnit request)
        {
            // A unit counts as complete only once no pointer is left in ResolvingPointers.
            // Everything found so far is then sent out, and folders or items that never resolved
            // stay as the null values already stored for them.
            bool inclusiveCompleted = request.ResolvingPointers.Count == 0;
            request.RequestCompleted = inclusiveCompleted;

            if (inclusiveCompleted)
            {
                // Folders that resolved to null, or to a folder of an unknown type, make
                // BuildMoxieCoreAppToSource return null, and that null is still appended to Apps.
                foreach (BackboneDataFolder folder in request.Folders.Values)
                {
                    KnownMoxieFullTrustApps.KnownMoxieApp type = GetFolderKnownApplicationType(folder);
                    MoxieCoreAppData app = BuildMoxieCoreAppToSource(folder, type);
                    request.Apps.Add(app);
                }

                // A property item is attached only when its parent application is already cached
                // in _appStorage. Items under locators that do not start with "||Network" give no
                // parent and are dropped.
                foreach (BackboneDataItem dataItem in request.Items.Values)
                {
                    string parentLocator = GetParentLocatorForDataItem(dataItem);
                    if (parentLocator != null)
                    {
                        MoxieCoreAppData app = null;
                        if (_appStorage.TryGetValue(parentLocator, out app) && app != null)
                        {
                            app.AddProperty(dataItem);
                        }
                    }
                }

                // The unit is removed from _pendingWork before CompleteWork runs, so a completion
                // callback that issues new requests does not find this unit still pending.
                _pendingWork.Remove(request.Id);
                request.CompleteWork();
            }
        }

        /// <summary>
        /// Builds the computer data item.
        /// </summary>
        /// <param name="app">Moxie core application.</param>
        /// <returns>Computer BackboneDataItem.</returns>
        private BackboneDataItem BuildComputerDataItem(MoxieCoreAppData app)
        {
            if (app.HasProperty(MoxieApplicationProperty.Instance.Computer))
            {
                return app.GetAppProperty(MoxieApplicationProperty.Instance.Computer);
            }

            string folderLocator = app.FolderLocator;
            // Walks back over the last three '|' separators of the folder locator, assuming at
            // least three exist. With "||Network|Lib|PC1|Apps|Player1", for example, the pipes
            // before "Player1", "Apps" and "PC1" are found, and the text between the last two of
            // them, "PC1", is taken as the computer name. With fewer separators an index goes
            // negative and LastIndexOf or Substring throws.
            int playerLastLeftPipe = folderLocator.LastIndexOf("|", folderLocator.Length - 1);
            int computerLastleftPipe = folderLocator.LastIndexOf("|", playerLastLeftPipe - 1);
            int computerSecondToLastLeftPipe = folderLocator.LastIndexOf("|", computerLastleftPipe - 1);

            // Navigate to the computer name (sans computer name moxie library)
            string computerName = folderLocator.Substring(
                computerSecondToLastLeftPipe + 1,
                (computerLastleftPipe - computerSecondToLastLeftPipe) - 1);

            // Build and add to data provider cache the computer system property immediately.
            var computerDataItem = new BackboneDataItem(MoxieApplicationProperty.Instance.Computer, computerName);
            app.AddProperty(computerDataItem);

            return computerDataItem;
        }

        /// <summary>
        /// Builds the moxie core application to source.
        /// </summary>
        /// <param name="folder">BackboneDataFolder for MoxieApplication.</param>
        /// <param name="type">MoxieCoreAppData type.</param>
        /// <returns>MoxieCoreAppData or null if invalid type</returns>
        private MoxieCoreAppData BuildMoxieCoreAppToSource(BackboneDataFolder folder, KnownMoxieFullTrustApps.KnownMoxieApp type)
        {
            if (type == KnownMoxieFullTrustApps.KnownMoxieApp.Unknown)
            {
                return null;
            }

            try
            {
                MoxieCoreAppData builtApp;

                // Add a new application type to cache
                if (!this._appStorage.TryGetValue(folder.Pointer.FullPath, out builtApp))
                {
                    string moxieAppType = TranslateApplicationType(type);
                    if (moxieAppType != null)
                    {
                        builtApp = new MoxieCoreAppData(folder, moxieAppType);
                        // The Computer item is built from the folder path rather than fetched, so
                        // it is there even before any properties resolve.
                        builtApp.AddProperty(BuildComputerDataItem(builtApp));
                        this._appStorage.Add(folder.Pointer.FullPath, builtApp);
                    }
                }

                return builtApp;
            }
            catch (ArgumentException)
            {
                // A second folder with the same path makes Dictionary.Add throw. The error is
                // traced and the exception thrown again.
                Trace.TraceError("Dynamic list is corrupt. Found 2 folders with the same pointer path...");
                throw;
            }
        }

        /// <summary>
        /// Updates the player property superset.
        /// </summary>
        /// <param name="applicationPropertyList">The application property list.</param>
        private void UpdatePlayerPropertyListSuperSet(string[] applicationPropertyList)
        {
            List<string> newPlayerProperties = MoxieAppPropertyMap.ComputeDiff(this._playerPropertyUnionList, applicationPropertyList);
            if (newPlayerProperties.Count > 0)
            {
                // Prepend/prefix to list to ensure the original order
                newPlayerProperties.AddRange(this._playerPropertyUnionList);
                this._playerPropertyUnionList = newPlayerProperties.ToArray();
            }
        }

        /// <summary>
        /// Updates the script engine property list super set.
        /// </summary>
        /// <param name="applicationPropertyList">The application property list.</param>
        private void UpdateScriptEnginePropertyListSuperSet(string[] applicationPropertyList)
        {
            List<string> newScriptEngineProperties = MoxieAppPropertyMap.ComputeDiff(this._scritpEnginePropertyUnionList, applicationPropertyList);
            if (newScriptEngineProperties.Count > 0)
            {
                // Prepend/prefix to list to ensure the original order
                newScriptEngineProperties.AddRange(this._scritpEnginePropertyUnionList);
                this._scritpEnginePropertyUnionList = newScriptEngineProperties.ToArray();
            }
        }

        /// <summary>
        /// Ensures the dynamic list subscription.
        /// </summary>
        private void EnsureDynamicListSubscription()
        {
            if (_dynamicList == null)
            {
                _dynamicList = _connection.GetDynamicList(IdTypeConstants.DynamicApplicationListConstant);
                _applicationFoldersList = _dynamicList.DataFolders;
                _applicationFoldersList.CollectionChanged += new NotifyCollectionChangedEventHandler(_applicationFoldersList_CollectionChanged);
                // Folders that were already in the list when the subscription was made are queued
                // like new arrivals, so they are reported through the same 2 second batch.
                if (_dynamicList.DataFolders.Count > 0)
                {
                    ProcessApplicationAdd(_dynamicList.DataFolders);
                }
            }
        }

        /// <summary>
        /// Translates known moxie fulltrust application type to object type.
        /// </summary>
        /// <param name="appType">The application type.</param>
        /// <returns>
        /// String MoxieApplicationType <see cref="MoxieApplicationType.Instance"/> class.
        /// </returns>
        public static string TranslateApplicationType(KnownMoxieFullTrustApps.KnownMoxieApp appType)
        {
            string targetObjectType = null;
            switch (appType)
            {
                case KnownMoxieFullTrustApps.KnownMoxieApp.DataServerService:
                    targetObjectType = MoxieApplicationType.Instance.DataServer;
                    break;

                case KnownMoxieFullTrustApps.KnownMoxieApp.ScriptEngineService:
                    targetObjectType = MoxieApplicationType.Instance.ScriptEngine;
                    break;

                case KnownMoxieFullTrustApps.KnownMoxieApp.SyncService:
                    targetObjectType = MoxieApplicationType.Instance.SyncService;
                    break;

                case KnownMoxieFullTrustApps.KnownMoxieApp.LogServerService:
                    targetObjectType = MoxieApplicationType.Instance.LogServer;
                    break;

                case KnownMoxieFullTrustApps.KnownMoxieApp.StudioApplication:
                    targetObjectType = MoxieApplicationType.Instance.Studio;
                    break;

                case KnownMoxieFullTrustApps.KnownMoxieApp.PlayerApplication:
                    targetObjectType = MoxieApplicationType.Instance.Player;
                    break;

                default:
                    targetObjectType = MoxieApplicationType.Instance.Unknown;
                    break;
            }

            return targetObjectType;
        }
    }
}
