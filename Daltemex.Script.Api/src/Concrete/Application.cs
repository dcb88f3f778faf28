/*
 * Implements the script-facing application object, which exposes host sheet offsets and sheet-name
 * lookups, screen and restart controls, and blocking lookups of applications, folders and items by
 * locator. Each lookup first tries the ScriptObjectsPool cache. On a miss it sends a request,
 * tagged with a fresh Guid, to a singleton data provider. The provider's callback fills the result
 * and sets a ManualResetEventSlim, and the calling script thread waits on it under the response
 * timeout and the script cancellation token. Applications are shared through a master set of type
 * All, so typed sets and list-change notifications reuse the same objects. CleanUpAPIObjects
 * disposes the pool and detaches from the provider's list-change event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

using static Daltemex.Common.KnownMoxieFullTrustApps;

using Daltemex.Data;
using Daltemex.IdType.IdTypeConstants;
using Daltemex.Script.Api.Concrete.V3;
using Daltemex.Script.Api.Properties;
using Daltemex.Script.Common;
using Daltemex.Script.Common.Synchronous;


namespace Daltemex.Script.Api.Concrete
{
    /// <summary>
    /// Each instance keeps its own object pool and registers its own list-change subscription on
    /// the shared provider singletons, so every instance must be cleaned up separately.
    /// </summary>
    public class Application : IApplication
    {
        /// <summary>
        /// Left null by the private constructor, which is why the screen helpers test it before
        /// using its dispatcher.
        /// </summary>
        private readonly BackboneConnection _Connection;
        private readonly IData _Data;
        private readonly Disposer _Disposer;
        private readonly int _kind;
        private readonly IMetadataDataProvider _metadata;
        private readonly SynchronousDataHelper _SynchronousDataHelper;
        /// <summary>
        /// Stays None unless a token is passed in or the host information carries one; WaitForData
        /// waits on this token.
        /// </summary>
        private CancellationToken _scriptCancellationToken = CancellationToken.None;
        /// <summary>
        /// Null only when the private constructor receives null; every member that uses it checks
        /// for null first and falls back to 0, an empty string, null or doing nothing.
        /// </summary>
        private HostExtendedContextInformation _extendedHostInformation;
        private MoxieItemsAndFolderDataProvider _moxieDataSource;
        private MoxieAppsDataProvider _moxieApplicationDataSource;
        /// <summary>
        /// Created by EnsureDataSourceLocalReference and seeded with the empty master All set, it
        /// caches items, folders and application sets across calls.
        /// </summary>
        private ScriptObjectsPool _moxieObjectsReferenced;
        /// <summary>
        /// Null means no script override, so GetDataRetrievalTimeOut falls back to
        /// DefaultDataRetrievalTimeout.
        /// </summary>
        private TimeSpan? _dataRetrievalTimeout;
        /// <summary>
        /// Set by the script and cleared by CleanUpAPIObjects; the list-change handler copies it to
        /// a local before invoking it.
        /// </summary>
        private Action<object, IMoxieApplication[], IMoxieApplication[]> _applicationListChangedHandler;
        public static readonly TimeSpan CrossThreadOperationTimeOut = new TimeSpan(0, 0, 10);
        /// <summary>
        /// Used for every blocking lookup until SetResponseTimeOut supplies a positive number of
        /// seconds.
        /// </summary>
        private static readonly TimeSpan DefaultDataRetrievalTimeout = TimeSpan.FromMinutes(3);

        /// <summary>
        /// Returns the index of the first entry equal to v, ignoring case ordinally, or -1 for a
        /// null array or no match; for {"A","b","B"} and "b" it returns 1.
        /// </summary>
        private Func<string[], string, int> indexOf = (arr, v) =>
        {
            if (arr == null) return -1;
            for (int i = 0; i < arr.Length; i++)
            {
                if (String.Compare(arr[i], v, StringComparison.OrdinalIgnoreCase) == 0) return i;
            }
            return -1;
        };

        /// <summary>
        /// Asks the host's offset provider on each read rather than caching, and returns 0 when
        /// there is no host information; RowOffset and SheetOffset follow the same rule.
        /// </summary>
        public int ColumnOffset
        {
            get
            {
                if (_extendedHostInformation != null)
                {
                    return _extendedHostInformation.SheetOffsetSettingsProvider.GetColumnOffset();
                }
                return 0;
            }
        }

        public IData Data
        {
            get { return _Data; }
        }

        /// <summary>
        /// Reads the process-wide ConnectivityStatus rather than anything tied to _Connection.
        /// </summary>
        public bool IsConnected
        {
            get { return ConnectivityStatus.Now.IsConnectedToDataServer; }
        }

        public int Kind
        {
            get { return _kind; }
        }

        public IMetadataDataProvider Metadata
        {
            get { return _metadata; }
        }

        public int RowOffset
        {
            get
            {
                if (_extendedHostInformation != null)
                {
                    return _extendedHostInformation.SheetOffsetSettingsProvider.GetRowOffset();
                }
                return 0;
            }
        }

        public CancellationToken ScriptCancellationToken
        {
            get { return _scriptCancellationToken; }
        }

        public int SheetOffset
        {
            get
            {
                if (_extendedHostInformation != null)
                {
                    return _extendedHostInformation.SheetOffsetSettingsProvider.GetSheetOffset();
                }
                return 0;
            }
        }

        internal BackboneConnection Connection
        {
            get { return _Connection; }
        }

        internal SynchronousDataHelper SynchronousDataHelper
        {
            get { return _SynchronousDataHelper; }
        }

        /// <summary>
        /// Builds a fresh HostExtendedContextInformation and takes the workspace path and
        /// cancellation token directly; unlike the other public constructor it does not check its
        /// arguments for null.
        /// </summary>
        public Application(BackboneConnection connection, Disposer disposer, string currentWorkspacePath, CancellationToken scriptCancellationToken)
        {
            _Connection = connection;
            _SynchronousDataHelper = new SynchronousDataHelper(connection);
            _Disposer = disposer;
            _Data = new Data(this, disposer, currentWorkspacePath);
            _scriptCancellationToken = scriptCancellationToken;
            _kind = HostExtendedContextInformation.GetApplicationKind();
            _extendedHostInformation = new HostExtendedContextInformation();
            // Wraps the local server's sheet-name mapper together with the connection's
            // dispatcher, so the sheet-name lookups further down go through this mapper.
            _extendedHostInformation.SetMapper(new ThreadedSnapshotDataPipeSheetNameToIndexMapper(_Connection.LocalServer.DataPipeSheetNameIndexMapper, _Connection.Dispatcher));
            _metadata = _extendedHostInformation.MetadataProvider;
            // Attaches to the provider singletons and creates the object pool; the lookup methods
            // depend on all three being set.
            EnsureDataSourceLocalReference();
        }

        /// <summary>
        /// Variant for callers that already hold host information; all three arguments are required
        /// and the workspace path is read from the host information.
        /// </summary>
        public Application(BackboneConnection connection, Disposer disposer, HostExtendedContextInformation extendedHostInformation)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            if (disposer == null)
            {
                throw new ArgumentNullException("disposer");
            }
            if (extendedHostInformation == null)
            {
                throw new ArgumentNullException("extendedHostInformation");
            }
            _Connection = connection;
            _SynchronousDataHelper = new SynchronousDataHelper(connection);
            _Disposer = disposer;
            _Data = new Data(this, disposer, extendedHostInformation.CurrentWorkspacePath);
            _kind = HostExtendedContextInformation.GetApplicationKind();
            _extendedHostInformation = extendedHostInformation;
            _extendedHostInformation.SetMapper(new ThreadedSnapshotDataPipeSheetNameToIndexMapper(_Connection.LocalServer.DataPipeSheetNameIndexMapper, _Connection.Dispatcher));
            // The host token is nullable, and when it is absent the field keeps
            // CancellationToken.None, so waits can then end only by timeout or by the signal.
            if (_extendedHostInformation.ScriptCancellationToken != null)
            {
                _scriptCancellationToken = _extendedHostInformation.ScriptCancellationToken.Value;
            }
            _metadata = _extendedHostInformation.MetadataProvider;
            EnsureDataSourceLocalReference();
        }

        /// <summary>
        /// Creates its own Disposer and sets neither the connection nor the data sources or pool,
        /// so only the parts guarded by null checks work on such an instance.
        /// </summary>
        private Application(HostExtendedContextInformation extendedHostInformation)
        {
            _Disposer = new Disposer();
            string path = null;
            if (extendedHostInformation != null)
            {
                path = extendedHostInformation.CurrentWorkspacePath;
            }
            _Data = new Data(this, _Disposer, path);
            _kind = HostExtendedContextInformation.GetApplicationKind();
            _extendedHostInformation = extendedHostInformation;
        }

        /// <summary>
        /// Silently does nothing when there is no host information; RebootHostComputer below
        /// behaves the same way.
        /// </summary>
        public void Restart()
        {
            if (_extendedHostInformation == null)
            {
                return;
            }
            _extendedHostInformation.InvokeApplicationRestart();
        }

        public void RebootHostComputer()
        {
            if (_extendedHostInformation == null)
            {
                return;
            }
            _extendedHostInformation.InvokeRebootHostComputer();
        }

        /// <summary>
        /// Posts the request without waiting, so the screen may change after this call has
        /// returned.
        /// </summary>
        public void ScreenOff()
        {
            InvokeScreenOff();
        }

        public void ScreenOn()
        {
            InvokeScreenOn();
        }

        /// <summary>
        /// Falls back to an empty string when there is no host information, never to null.
        /// </summary>
        internal string GetGlobalSheetNameForIndex(int sheetIndex)
        {
            if (_extendedHostInformation != null)
            {
                return _extendedHostInformation.GetGlobalSheetNameForIndex(sheetIndex);
            }
            else
            {
                return String.Empty;
            }
        }

        internal string GetLocalSheetNameForIndex(int sheetIndex)
        {
            if (_extendedHostInformation != null)
            {
                return _extendedHostInformation.GetLocalSheetNameForIndex(sheetIndex);
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Boxes the index so callers get null for anything outside 1 to 20, including when there
        /// is no host information.
        /// </summary>
        internal object GetSheetIndexForGlobalSheetName(string sheetName)
        {
            if (_extendedHostInformation == null)
            {
                return null;
            }
            int sheetindex = _extendedHostInformation.GetSheetIndexForGlobalSheetName(sheetName);
            // For example, a mapper result of 7 is returned as 7, while 0 or 21 becomes null.
            if (sheetindex > 0 && sheetindex <= 20)
                return sheetindex;
            return null;
        }

        internal object GetSheetIndexForLocalSheetName(string sheetName)
        {
            if (_extendedHostInformation == null)
            {
                return null;
            }
            int sheetindex = _extendedHostInformation.GetSheetIndexForLocalSheetName(sheetName);
            if (sheetindex > 0 && sheetindex <= 20)
                return sheetindex;
            return null;
        }

        /// <summary>
        /// Uses only the last character of the name as the index: "Sheet2" gives 2, while "Sheet4",
        /// "Sheetx" and the one-character "2" all give null.
        /// </summary>
        internal object GetSheetIndexForWorkspaceSheet(string sheetName)
        {
            int sheetIndex;
            if (sheetName != null && sheetName.Length > 1 && int.TryParse(sheetName.Substring(sheetName.Length - 1, 1), out sheetIndex) && sheetIndex > 0 && sheetIndex <= 3)
                return sheetIndex;
            return null;
        }

        /// <summary>
        /// The kind is read again at call time rather than taken from _kind. The screen is powered
        /// off only for the Player and Studio kinds, and the call is posted to the connection's
        /// dispatcher without waiting for it to finish.
        /// </summary>
        private void InvokeScreenOff()
        {
            int kind = HostExtendedContextInformation.GetApplicationKind();
            if (_Connection != null)
            {
                if (kind == (int)ApplicationKind.Player || kind == (int)ApplicationKind.Studio)
                {
                    _Connection.Dispatcher.BeginInvoke(
                        (Action)(() =>
                        {
                            ScreenControl.PowerOff();
                        }));
                }
            }
        }

        /// <summary>
        /// Same rules as InvokeScreenOff: the kind is read again at call time, and the power-on
        /// call is queued on the dispatcher only for the Player and Studio kinds.
        /// </summary>
        private void InvokeScreenOn()
        {
            int kind = HostExtendedContextInformation.GetApplicationKind();
            if (_Connection != null)
            {
                if (kind == (int)ApplicationKind.Player || kind == (int)ApplicationKind.Studio)
                {
                    _Connection.Dispatcher.BeginInvoke(
                        (Action)(() =>
                        {
                            ScreenControl.PowerOn();
                        }));
                }
            }
        }

        /// <summary>
        /// Unsubscribing from the singleton provider's event is needed so it no longer calls into
        /// this instance; the pool is disposed but the field keeps its reference.
        /// </summary>
        public void CleanUpAPIObjects()
        {
            if (_moxieObjectsReferenced != null)
            {
                _moxieObjectsReferenced.Dispose();
            }
            if (_moxieApplicationDataSource != null)
            {
                _moxieApplicationDataSource.ApplicationListChanged -= _moxieApplicationDataSource_ApplicationListChanged;
            }
            _applicationListChangedHandler = null;
            if (_SynchronousDataHelper != null)
            {
                _SynchronousDataHelper.CleanUp();
            }
        }

        /// <summary>
        /// Any positive value replaces the three-minute default, so 30 gives a 30-second wait per
        /// request; zero or a negative value throws and leaves the previous setting unchanged.
        /// </summary>
        public void SetResponseTimeOut(int seconds)
        {
            if (seconds <= 0)
            {
                string msg = String.Format(Resources.AEInvalidDataRetrievalTimeOutValue, seconds);
                throw new ArgumentException(msg, "seconds");
            }
            _dataRetrievalTimeout = TimeSpan.FromSeconds(seconds);
        }

        public void SetApplicationListChangedHandler(Action<object, IMoxieApplication[], IMoxieApplication[]> handler)
        {
            _applicationListChangedHandler = handler;
        }

        /// <summary>
        /// Requests every application type, using that type's default property list.
        /// </summary>
        public object GetMoxieApplications()
        {
            string type = MoxieApplicationType.All;
            string[] applicationList = MoxieAppPropertyMap.GetDefaultApplicationPropertiesForType(type);
            return GetMoxieApplications(type, applicationList, null, false);
        }

        /// <summary>
        /// Rejects unsupported types before any request is made, then uses that type's default
        /// properties.
        /// </summary>
        public object GetMoxieApplications(string applicationType)
        {
            if (!MoxieApplicationType.IsApplicationTypeSupported(applicationType))
            {
                throw new ArgumentException(Resources.AEInvalidApplicationType, applicationType);
            }
            string[] applicationList = MoxieAppPropertyMap.GetDefaultApplicationPropertiesForType(applicationType);
            return GetMoxieApplications(applicationType, applicationList, null, false);
        }

        /// <summary>
        /// Every property name is checked before any request is sent, so a single bad name fails
        /// the whole call; an empty array passes the check.
        /// </summary>
        public object GetMoxiePlayers(string[] applicationPropertyList)
        {
            if (applicationPropertyList == null)
            {
                throw new ArgumentNullException("applicationPropertyList");
            }
            foreach (string propertyName in applicationPropertyList)
            {
                if (!MoxieAppPropertyMap.IsValidPropertyName(propertyName))
                {
                    string msg = String.Format(Resources.AEInvalidApplicationPropertyName, propertyName);
                    throw new ArgumentException(msg, "applicationPropertyList");
                }
            }
            return GetMoxieApplications(MoxieApplicationType.Instance.Player, applicationPropertyList, null, false);
        }

        /// <summary>
        /// Returns an array aligned with locators: each slot holds the matching application or
        /// null. Null or empty locators are rejected first.
        /// </summary>
        public object GetMoxieApplicationArray(string[] locators, string[] applicationPropertyList)
        {
            if (locators == null)
            {
                throw new ArgumentNullException("locators");
            }
            bool bContainsEmpty = Array.Exists<string>(locators, l => { return String.IsNullOrEmpty(l); });
            if (bContainsEmpty)
            {
                throw new ArgumentException(Resources.AEInvalidLocator);
            }

            if (applicationPropertyList == null)
            {
                throw new ArgumentNullException("applicationPropertyList");
            }
            foreach (string propertyName in applicationPropertyList)
            {
                if (!MoxieAppPropertyMap.IsValidPropertyName(propertyName))
                {
                    string msg = String.Format(Resources.AEInvalidApplicationPropertyName, propertyName);
                    throw new ArgumentException(msg, "applicationPropertyList");
                }
            }
            return GetMoxieApplications(MoxieApplicationType.ApplicationByLocatorSet, applicationPropertyList, locators, true);
        }

        /// <summary>
        /// Serves from the pool when a cached set already covers the requested properties.
        /// Otherwise it sends a request to the apps provider and blocks the script thread until the
        /// callback runs, the timeout passes or the script is cancelled.
        /// </summary>
        internal object GetMoxieApplications(string type, string[] applicationPropertyList, string[] locators, bool useLocators)
        {
            bool needMoreFields = false;
            // needMoreFields stays true when nothing is cached, so only a cached set with enough
            // properties takes the fast path.
            MoxieApplicationSet appSet = FillApplicationSetFromObjectPool(type, applicationPropertyList, out needMoreFields);
            if (appSet != null && !needMoreFields)
            {
                if (useLocators)
                {
                    return BuildResponseFromApplicationSet(appSet, locators);
                }
                else
                {
                    return appSet.GetApps();
                }
            }

            // The callback captures signal, appSet and the locals above, so the result is handed
            // back to this thread through the captured appSet.
            var signal = new ManualResetEventSlim();
            var currentManagedThreadId = Thread.CurrentThread.ManagedThreadId;
            var guid = Guid.NewGuid();
            Action<object> continueWithGetApplications = (coreApps) =>
            {
                try
                {
                    var apps = coreApps as MoxieCoreAppData[];
                    // Runs in the provider's callback and turns the core app data into pooled
                    // MoxieApplication objects before releasing the waiting thread.
                    appSet = AddApplicationSetToObjectPool(apps, type, applicationPropertyList);
                    signal.Set();
                }
                catch (Exception)
                {
                    // The signal is not set on this path, so the waiting thread is released only
                    // by the timeout or by cancellation.
                    appSet = null;
                }
                Trace.TraceInformation("{0} Resuming execution of the script thread", currentManagedThreadId);
            };

            if (appSet != null)
            {
                // Use the existing one. since we need to change it's contents (property list). If we create a new one - the forever live masterAppSet.applicationSets pool list will be overgrown.
                continueWithGetApplications = (coreApps) =>
                {
                    try
                    {
                        appSet.UpdatePropertyList(applicationPropertyList);
                        signal.Set();
                    }
                    catch (Exception)
                    {
                        appSet = null;
                    }
                    Trace.TraceInformation("{0} Resuming execution of the script thread", currentManagedThreadId);
                };
            }

            Trace.TraceInformation("{0} Sending work to daltemex data dispatcher thread", currentManagedThreadId);

            // The same Guid is passed along so that WaitForData can cancel this exact request when
            // it times out.
            if (useLocators)
            {
                _moxieApplicationDataSource.GetApplicationsByLocators(locators, applicationPropertyList, continueWithGetApplications, guid);
            }
            else
            {
                _moxieApplicationDataSource.GetApplications(type, applicationPropertyList, continueWithGetApplications, guid);
            }
            Trace.TraceInformation("{0} Waiting for the work on daltemex data dispatcher to complete.", currentManagedThreadId);

            // On timeout the provider request is cancelled and a TimeoutException naming the
            // timeout is thrown; cancellation of the script propagates out of WaitForData as an
            // exception instead.
            if (!WaitForData(signal, currentManagedThreadId, guid))
            {
                appSet = null;
                string msg = String.Format(Resources.TETimeOutException, GetDataRetrievalTimeOut());
                throw new TimeoutException(msg);
            }

            // Reached only after the callback has set the signal, so appSet holds the set it
            // produced.
            if (useLocators)
            {
                return BuildResponseFromApplicationSet(appSet, locators);
            }
            else
            {
                return appSet.GetApps();
            }
        }

        /// <summary>
        /// Returns one folder per locator in the same order, serving cached folders from the pool
        /// and fetching the rest in a single request.
        /// </summary>
        public object[] GetMoxieFolders(string[] locators)
        {
            if (locators == null)
            {
                throw new ArgumentNullException("locators");
            }
            bool bContainsEmpty = Array.Exists<string>(locators, l => { return String.IsNullOrEmpty(l); });
            if (bContainsEmpty)
            {
                throw new ArgumentException(Resources.AEInvalidLocator);
            }

            // Filled in place by the pool lookup and then by the callback, so cached slots survive
            // and only the empty ones are fetched.
            IMoxieFolder[] actualFolders = new IMoxieFolder[locators.Length];
            // Returns true only when every locator was already pooled, in which case no request is
            // sent.
            if (FillFoldersFromObjectPool(actualFolders, locators))
            {
                return actualFolders;
            }

            var signal = new ManualResetEventSlim();
            var currentManagedThreadId = Thread.CurrentThread.ManagedThreadId;
            var guid = Guid.NewGuid();
            // The provider must return folders in the same order as locators, because the callback
            // pairs them by index.
            Action<object> continueWithGetFolders = (folders) =>
            {
                var actualDataFolders = folders as BackboneDataFolder[]; // IList<T> folders -  mandatory have ORDER
                try
                {
                    // A false result sets the signal with actualFolders cleared, so the caller
                    // returns null instead of throwing.
                    if (!AddFoldersToObjectPool(actualFolders, actualDataFolders))
                    {
                        actualFolders = null;
                    }
                    signal.Set();
                }
                catch (Exception)
                {
                    actualFolders = null;
                }
                Trace.TraceInformation("{0} Resuming execution of the script thread", currentManagedThreadId);
            };
            Trace.TraceInformation("{0} Sending work to daltemex data dispatcher thread", currentManagedThreadId);
            _moxieDataSource.GetFolders(locators, continueWithGetFolders, guid);
            Trace.TraceInformation("{0} Waiting for the work on daltemex data dispatcher to complete.", currentManagedThreadId);
            // On timeout actualFolders is cleared, so a callback that arrives late finds the array
            // null and adds nothing to the pool.
            if (!WaitForData(signal, currentManagedThreadId, guid))
            {
                actualFolders = null;
                string msg = String.Format(Resources.TETimeOutException, GetDataRetrievalTimeOut());
                throw new TimeoutException(msg);
            }
            return actualFolders;
        }

        /// <summary>
        /// Same flow as GetMoxieFolders, but for items: cached items are served from the pool, and
        /// the missing ones are fetched in one request whose results must follow the order of
        /// locators.
        /// </summary>
        public IMoxieItem[] GetMoxieItems(string[] locators)
        {
            if (locators == null)
            {
                throw new ArgumentNullException("locators");
            }
            bool bContainsEmpty = Array.Exists<string>(locators, l => { return String.IsNullOrEmpty(l); });
            if (bContainsEmpty)
            {
                throw new ArgumentException(Resources.AEInvalidLocator);
            }

            IMoxieItem[] actualItems = new IMoxieItem[locators.Length];
            if (FillItemsFromObjectPool(actualItems, locators))
            {
                return actualItems;
            }

            var signal = new ManualResetEventSlim(false);
            var currentManagedThreadId = Thread.CurrentThread.ManagedThreadId;
            var guid = Guid.NewGuid();
            Action<object> continueWithGetItems = (items) =>
            {
                var actualDataItems = items as BackboneDataItem[]; // IList<T> folders -  mandatory have ORDER
                try
                {
                    if (!AddItemsToObjectPool(actualItems, actualDataItems))
                    {
                        actualItems = null;
                    }
                    signal.Set();
                }
                catch (Exception)
                {
                    actualItems = null;
                }
                Trace.TraceInformation("{0} Resuming execution of the script thread", currentManagedThreadId);
            };
            Trace.TraceInformation("{0} Sending work to daltemex data dispatcher thread", currentManagedThreadId);
            _moxieDataSource.GetItems(locators, continueWithGetItems, guid);
            Trace.TraceInformation("{0} Waiting for the work on daltemex data dispatcher to complete.", currentManagedThreadId);
            if (!WaitForData(signal, currentManagedThreadId, guid))
            {
                actualItems = null;
                string msg = String.Format(Resources.TETimeOutException, GetDataRetrievalTimeOut());
                throw new TimeoutException(msg);
            }
            return actualItems;
        }

        /// <summary>
        /// Keeps going after a miss so that every cached slot is still filled; with three locators
        /// where only the second is missing, slots 0 and 2 are set and the method returns false.
        /// </summary>
        private bool FillItemsFromObjectPool(IMoxieItem[] result, string[] locators)
        {
            bool retval = false;
            for (int i = 0; i < locators.Length; i++)
            {
                result[i] = _moxieObjectsReferenced.GetItem(locators[i]);
                if (result[i] == null)
                {
                    retval = true;
                }
            }
            return !retval;
        }

        private bool FillFoldersFromObjectPool(IMoxieFolder[] result, string[] locators)
        {
            bool retval = false;
            for (int i = 0; i < locators.Length; i++)
            {
                result[i] = _moxieObjectsReferenced.GetFolder(locators[i]);
                if (result[i] == null)
                {
                    retval = true;
                }
            }
            return !retval;
        }

        /// <summary>
        /// Creates pooled MoxieFolder objects for the empty slots only and registers the new
        /// backbone folders with the provider. It returns false when the array was cleared by a
        /// timeout or when creation fails.
        /// </summary>
        private bool AddFoldersToObjectPool(IMoxieFolder[] actualFolders, BackboneDataFolder[] folders)
        {
            try
            {
                // A null array means WaitForData has already given up on this request and cleared
                // it.
                if (actualFolders == null)
                {
                    var msg = "Timeout occured.";
                    Trace.TraceError(msg);
                    return false;
                }

                List<BackboneDataFolder> referencedFolders = null;
                HashSet<MoxieFolder> latestFolders = new HashSet<MoxieFolder>();
                // Assumes folders has at least as many entries as actualFolders, index for index;
                // a null entry from the provider leaves that slot null.
                for (int i = 0; i < actualFolders.Length; i++)
                {
                    // we need to test everything because some values could be already cached
                    if (actualFolders[i] == null && folders[i] != null)
                    {
                        BackboneDataFolder dFolder = folders[i];
                        // Reuses a folder created earlier in this same batch when a locator
                        // repeats, ignoring case, so duplicates share one pooled object and are
                        // referenced only once.
                        var latest = latestFolders.FirstOrDefault(e => String.Compare(e.Locator, dFolder.Pointer.FullPath, StringComparison.OrdinalIgnoreCase) == 0);
                        if (latest == null)
                        {
                            var folderType = MoxieAppsDataProvider.GetFolderKnownApplicationType(dFolder);
                            string rVal = MoxieAppsDataProvider.TranslateApplicationType(folderType);
                            var folder = new MoxieFolder(dFolder, this, rVal);
                            latestFolders.Add(folder);
                            _moxieObjectsReferenced.AddObject(folder);
                            actualFolders[i] = folder;

                            if (referencedFolders == null)
                            {
                                referencedFolders = new List<BackboneDataFolder>();
                            }
                            referencedFolders.Add(dFolder);
                        }
                        else
                        {
                            actualFolders[i] = latest;
                        }
                    }
                }
                // referencedFolders is still null when no new folder was created in this batch.
                _moxieDataSource.AddReference(null, referencedFolders);
            }
            catch (Exception e)
            {
                // Out-of-memory errors are rethrown; any other failure is logged and reported as
                // false.
                if (e is OutOfMemoryException)
                {
                    throw;
                }
                Trace.TraceError("Critical failure {0}", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Item counterpart of AddFoldersToObjectPool, with the same null-array, duplicate-locator
        /// and failure rules; MoxieItem is built from the backbone item alone, with no application
        /// type.
        /// </summary>
        private bool AddItemsToObjectPool(IMoxieItem[] actualItems, BackboneDataItem[] items)
        {
            try
            {
                if (actualItems == null)
                {
                    var msg = "Timeout occured.";
                    Trace.TraceError(msg);
                    return false;
                }
                List<BackboneDataItem> referencedItems = null;
                HashSet<MoxieItem> latestItems = new HashSet<MoxieItem>();
                for (int i = 0; i < actualItems.Length; i++)
                {
                    // we need to test everything because other values 
                    // could be cached already
                    if (actualItems[i] == null && items[i] != null)
                    {
                        BackboneDataItem dItem = items[i];
                        // When two slots name the same locator, for example "X" and "x", both
                        // receive the same new MoxieItem.
                        var latest = latestItems.FirstOrDefault(e => String.Compare(e.Locator, dItem.Pointer.FullPath, StringComparison.OrdinalIgnoreCase) == 0);
                        if (latest == null)
                        {
                            var item = new MoxieItem(dItem);
                            latestItems.Add(item);
                            _moxieObjectsReferenced.AddObject(item);
                            actualItems[i] = item;
                            if (referencedItems == null)
                            {
                                referencedItems = new List<BackboneDataItem>();
                            }
                            referencedItems.Add(dItem);
                        }
                        else
                        {
                            actualItems[i] = latest;
                        }
                    }
                }
                // Only newly created items are registered, and the provider's release callback set
                // up in EnsureDataSourceLocalReference later releases them by locator.
                _moxieDataSource.AddReference(referencedItems, null);
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException)
                {
                    throw;
                }
                Trace.TraceError("Critical failure {0}", e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// We use a master object (type = "yy") to cache if values are final 
        /// and don't change very often.
        /// We use a sub object (type = e.g pp) to cache app values that change more often.
        /// We will always destroy the app objects (using the weak methods) when the 
        /// object pool is too large or since the app is disposed.
        /// </summary>
        private MoxieApplicationSet FillApplicationSetFromObjectPool(string type, string[] applicationPropertyList, out bool needMoreFields)
        {
            needMoreFields = true;
            MoxieApplicationSet appSet = _moxieObjectsReferenced.GetApplications(type);
            if (appSet != null)
            {
                // The master set exists from construction but stays empty until a full All fetch
                // marks it ready; returning null here forces that fetch.
                if (appSet.Type == MoxieApplicationType.All && !appSet.IsSetReady())
                {
                    return null;
                }
                // False means the cached set already carries every requested property, so it can
                // be returned without a request.
                needMoreFields = MoxieAppPropertyMap.ApplicationNeedsMoreProperties(appSet.ApplicationPropertyList, applicationPropertyList);
            }
            return appSet;
        }

        // return appset for the fields we actually return
        private MoxieApplicationSet AddApplicationSetToObjectPool(MoxieCoreAppData[] actualCoreApps, string type, string[] applicationPropertyList)
        {
            // Use the master app set so that all values can be reused later (master set supports all properties list)
            MoxieApplicationSet masterAppSet = _moxieObjectsReferenced.GetApplications(MoxieApplicationType.All);
            MoxieApplicationSet appSet = null;
            // A full fetch only fills and marks the master set, which is returned itself, so no
            // extra set is pooled for type All.
            if (type == MoxieApplicationType.All)
            {
                foreach (MoxieCoreAppData moxieCoreAppData in actualCoreApps)
                {
                    masterAppSet.EnsureAppInScriptMasterSet(moxieCoreAppData);
                }
                masterAppSet.UpdateMasterSetReady();
                return masterAppSet;
            }

            // Each core app is routed through the master set, so typed sets hold the same
            // MoxieApplication instances that the list-change handler updates.
            IEnumerable<MoxieApplication> moxieApps = actualCoreApps.Select((a) => { return masterAppSet.EnsureAppInScriptMasterSet(a); });
            appSet = new MoxieApplicationSet(type, applicationPropertyList, moxieApps);
            _moxieObjectsReferenced.AddObject(appSet);
            return appSet;
        }

        /// <summary>
        /// Slots whose locator has no live application stay null; a null appSet gives an empty
        /// array, not one sized to locators.
        /// </summary>
        private IMoxieApplication[] BuildResponseFromApplicationSet(MoxieApplicationSet appSet,string[] locators)
        {
            if (appSet == null)
            {
                return new IMoxieApplication[0];
            }
            // Applications flagged as deleted are skipped and leave their slot null.
            var response = new IMoxieApplication[locators.Length];
            foreach(var app in appSet.GetApps())
            {
                if (app != null && !app.IsDeleted)
                {
                    // With a repeated locator only its first position is filled: for {"A","B","a"}
                    // an app with locator "a" goes to index 0 only.
                    var actualIndex = indexOf(locators, app.Locator);
                    if (actualIndex >= 0)
                    {
                        response[actualIndex] = app;
                    }
                }
            }
            return response;
        }

        // This is a global event that will be raised 
        // when the core application list changes 
        // (e.g new apps added, apps removed)
        // Execution of the routine happens in context of the coreApps thread of execution 
        private void _moxieApplicationDataSource_ApplicationListChanged(object sender, Daltemex.Script.Api.Concrete.V3.MoxieAppCoreListChangeArgs e)
        {
            // idx is shared by both branches, but an event takes either the Add branch or the
            // Remove/Reset branch, so it starts at 0 in whichever one runs.
            MoxieApplicationSet masterAppSet = _moxieObjectsReferenced.GetApplications(MoxieApplicationType.All);
            int idx = 0;
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                // Add can alter JOINT Sets
                var addedMoxieApps = new List<IMoxieApplication>();
                foreach (var coreApp in e.AddedCoreApps)
                {
                    // Find and INCREASE reference count for app
                    var moxieApp = masterAppSet.EnsureAppInScriptMasterSet(coreApp);
                    addedMoxieApps.Add(moxieApp);
                    // Writes the script-level object back into the event arguments so that the
                    // handler call below can report it.
                    e.AddedMoxieApps[idx] = moxieApp;
                    ++idx;
                }
                // JOINT sets
                foreach (var moxieApp in addedMoxieApps)
                {
                    // Only the pooled set for the app's own type, if one exists, is updated; other
                    // typed sets are left untouched.
                    var jointSet = _moxieObjectsReferenced.GetApplications(moxieApp.Type);
                    if (jointSet != null)
                    {
                        jointSet.ProcessAddedApplication(moxieApp);
                    }
                }
            }
            // Core apps the master set does not know are skipped and leave their slot in
            // RemovedMoxieApps null.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                // Remove can alter JOINT Sets
                foreach (var coreApp in e.RemovedCoreApps)
                {
                    // Find and DECREASE reference count and remove from the list for the specific app
                    var moxieApp = masterAppSet.FindMoxieApp(coreApp);
                    if (moxieApp != null)
                    {
                        // JOINT sets
                        var jointSet = _moxieObjectsReferenced.GetApplications(moxieApp.Type);
                        if (jointSet != null)
                        {
                            jointSet.ProcessRemovedApplication(moxieApp);
                        }
                        // Master set
                        masterAppSet.ProcessRemovedApplication(moxieApp);
                        // The removed app is taken out of its typed set and the master set before
                        // being disposed, so neither set keeps holding a disposed object.
                        e.RemovedMoxieApps[idx] = moxieApp;
                        moxieApp.Dispose();
                        ++idx;
                    }
                }
            }
            // The handler is copied to a local first because CleanUpAPIObjects may null the field
            // at any time.
            var handler = _applicationListChangedHandler;
            if (handler != null)
            {
                var added = e.AddedMoxieApps.Where((a) => a != null).ToArray();
                var removed = e.RemovedMoxieApps.Where((a) => a != null).ToArray();
                // The handler runs on a thread-pool task with the action name as its first
                // argument, so the provider thread raising the event is not blocked by script
                // code; the null filters leave only reported apps.
                Task.Run(() =>
                {
                    var action = e.Action.ToString();
                    handler(action, added, removed);
                });
            }
        }

        private void EnsureDataSourceLocalReference()
        {
            if (_moxieDataSource == null)
            {
                // Both providers are process-wide singletons, and the null checks prevent a second
                // subscription or a second pool.
                _moxieDataSource = MoxieItemsAndFolderDataProvider.Instance;
            }

            if (_moxieApplicationDataSource == null)
            {
                // Subscribing here keeps the master and typed sets in step with the core
                // application list for the lifetime of this instance.
                _moxieApplicationDataSource = MoxieAppsDataProvider.Instance;
                // Register for changes  in the MoxieAppCore list
                _moxieApplicationDataSource.ApplicationListChanged += _moxieApplicationDataSource_ApplicationListChanged;
            }

            if (_moxieObjectsReferenced == null)
            {
                var allProperties = MoxieAppPropertyMap.GetDefaultApplicationPropertiesForType(MoxieApplicationType.All);
                // The initial master set has all default properties and no apps;
                // FillApplicationSetFromObjectPool treats it as not ready until a full fetch fills
                // it.
                var appSet = new MoxieApplicationSet(MoxieApplicationType.All, allProperties, new MoxieCoreAppData[0]);
                // When the pool drops items or folders, their locators are passed back so the
                // provider releases the references taken by AddReference.
                Action<string[], string[]> onReferencedObjectsPoolingDisappeared = ((itemLocators, folderLocators) =>
                {
                    _moxieDataSource.ReleaseReference(itemLocators, folderLocators);
                });
                _moxieObjectsReferenced = new ScriptObjectsPool(onReferencedObjectsPoolingDisappeared, appSet);
            }
        }

        private TimeSpan GetDataRetrievalTimeOut()
        {
            // A script-set value wins; otherwise the three-minute default is used.
            return _dataRetrievalTimeout == null ? DefaultDataRetrievalTimeout : _dataRetrievalTimeout.GetValueOrDefault();
        }

        /// <summary>
        /// Kept separate from the property so that the token WaitForData uses can be changed in one
        /// place.
        /// </summary>
        private CancellationToken GetCancellationToken()
        {
            // return the ScriptCancellationToken of the Executor
            return ScriptCancellationToken;
        }

        /// <summary>
        /// Returns true once the callback sets the signal and false on timeout. Cancellation,
        /// disposal and invalid-state errors are logged and rethrown, and the signal is disposed on
        /// every path.
        /// </summary>
        private bool WaitForData(ManualResetEventSlim signal, int currentManagedThreadId, Guid operationId)
        {
            try
            {
                try
                {
                    var timeOut = GetDataRetrievalTimeOut();
                    var cancellationToken = GetCancellationToken();
                    // Wait returns false on timeout and throws OperationCanceledException when the
                    // script token is cancelled.
                    var notTimedOut = signal.Wait(timeOut, cancellationToken);
                    if (notTimedOut)
                    {
                        Trace.TraceInformation("{0} Work on dispatcher is now complete.", currentManagedThreadId);
                    }
                    else
                    {
                        Trace.TraceError("{0} no data retrieved", currentManagedThreadId);
                        // Both providers are told to cancel because the same Guid may belong to
                        // either a folder/item request or an application request.
                        _moxieDataSource.CancelDataRequest(operationId);
                        _moxieApplicationDataSource.CancelDataRequest(operationId);
                        return false;
                    }
                }
                catch (OperationCanceledException ex)
                {
                    Trace.TraceError("{0} script cancelled. {1}", currentManagedThreadId, ex);
                    throw;
                }
                catch (ObjectDisposedException ex)
                {
                    Trace.TraceError("{0} signal object disposed script cancelled. {1}", currentManagedThreadId, ex);
                    throw;
                }
                catch (InvalidOperationException ex)
                {
                    Trace.TraceError("{0} script host invalid state- too many waiters. {1}", currentManagedThreadId, ex);
                    throw;
                }
            }
            finally
            {
                // Disposing here means the signal cannot be reused; a callback that arrives after
                // a timeout may then fail when it calls Set, which its catch block absorbs.
                DisposeMRS(signal, currentManagedThreadId);
            }
            return true;
        }

        /// <summary>
        /// Failures while disposing are logged and not thrown, so they never hide the result or
        /// exception of the wait.
        /// </summary>
        private void DisposeMRS(ManualResetEventSlim signal, int currentManagedThreadId)
        {
            try
            {
                signal.Dispose();
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0} Failed to dispose signaling object." +
                    "Potential memory impact. {1}",
                    currentManagedThreadId, ex);
            }
        }
    }
}
