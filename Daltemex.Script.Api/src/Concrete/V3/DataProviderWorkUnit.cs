using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;

using Daltemex.Data;

namespace Daltemex.Script.Api.Concrete.V3
{
    /// <summary>
    /// A class to represent a unit of work for the data provide e.g a request for media as a text or item string.
    /// </summary>
    internal sealed class DataProviderWorkUnit
    {
        #region Properties
        /// <summary>
        /// Work Unit Id
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// locators
        /// </summary>
        public string[] Locators { get; private set; }

        /// <summary>
        /// Scribe execution callback method (i.e. the script execution VM)
        /// </summary>
        public Action<object> SignalScriptExecution { get; private set; }

        /// <summary>
        /// Work request type.
        /// </summary>
        public DataProviderWorkType WorkType { get; private set; }

        /// <summary>
        /// Gets the collection of items associated with a script engine request.
        /// </summary>
        public Dictionary<string, BackboneDataItem> Items { get; private set; }

        /// <summary>
        /// Gets the collection of folders associated with a script engine request.
        /// </summary>
        public Dictionary<string, BackboneDataFolder> Folders { get; private set; }

        /// <summary>
        /// Gets the collection of applications associated with a script engine request.
        /// </summary>
        public List<MoxieCoreAppData> Apps { get; private set; }

        /// <summary>
        /// Gets a list of pointers waiting to be resolved.
        /// </summary>
        public List<BackboneDataPointer> ResolvingPointers { get; private set; }

        /// <summary>
        /// Query is latest folder list
        /// </summary>
        public List<string> IsLatestFolders { get; private set; }

        /// <summary>
        /// Gets a value indicating is the request is completed.
        /// </summary>
        public bool RequestCompleted { get; internal set; }

        /// <summary>
        /// Holds the server count subscriptions. It is disposed just before the script callback.
        /// </summary>
        public CompositeDisposable FolderCountSearch;
        #endregion

        #region Constructor
        /// <summary>
        /// The id is supplied by the caller and doubles as the key in the provider's pending work
        /// map.
        /// </summary>
        public DataProviderWorkUnit(string[] locators, DataProviderWorkType workType, Action<object> scriptExecCallBack, Guid id)
        {
            // Check for bad args
            if (scriptExecCallBack == null)
                throw new ArgumentNullException("scriptExecCallBack");

            if (locators == null)
                throw new ArgumentNullException("locators");


            WorkType = workType;
            Locators = locators;
            Id = id;
            SignalScriptExecution = scriptExecCallBack;

            // Keys ignore case, so lookups by locator match resolved paths that differ only in
            // case.
            Items = new Dictionary<string, BackboneDataItem>(StringComparer.OrdinalIgnoreCase);
            Folders = new Dictionary<string, BackboneDataFolder>(StringComparer.OrdinalIgnoreCase);
            FolderCountSearch = new CompositeDisposable();

            // Apps exists only for Application units. For other types it stays null.
            if (workType == DataProviderWorkType.Application)
                Apps = new List<MoxieCoreAppData>(); 

            ResolvingPointers = new List<BackboneDataPointer>();
            IsLatestFolders = new List<string>();
        }
        #endregion

        #region public methods
        /// <summary>
        /// Subscription waits until nothing is left to resolve and no is-latest query is
        /// outstanding.
        /// </summary>
        public bool CanBatchSubscribe()
        {
            return (ResolvingPointers.Count == 0) && (IsLatestFolders.Count == 0);
        }


        public void CompleteWork()
        {
            // The callback fires only after CheckIfRequestCanBeCompleted has set RequestCompleted,
            // which keeps early calls from reporting partial results.
            if (RequestCompleted)
            {
                object ret = default(object);

                if (WorkType == DataProviderWorkType.Item)
                {
                    // The result is positional: slot i answers Locators[i], and is null where the
                    // locator did not resolve to an item.
                    BackboneDataItem[] v = new BackboneDataItem[Locators.Length];

                    for (int i=0; i < Locators.Length; i++)
                    {
                        BackboneDataItem itm;
                        Items.TryGetValue(Locators[i], out itm);
                        v[i] = itm;
                    }

                    ret = v;
                }
                else if (WorkType == DataProviderWorkType.Folder || WorkType == DataProviderWorkType.FolderIsLatest)
                {
                    BackboneDataFolder[] v = new BackboneDataFolder[Locators.Length];
                    for (int i = 0; i < Locators.Length; i++)
                    {
                        BackboneDataFolder fo;
                        Folders.TryGetValue(Locators[i], out fo);
                        v[i] = fo;
                    }

                    ret = v;
                }
                else if (WorkType == DataProviderWorkType.Application)
                {
                    ret = Apps.ToArray();
                }

                try
                {
                    if (FolderCountSearch != null)
                        FolderCountSearch.Dispose();

                    // An exception thrown by the script callback is swallowed, except
                    // out-of-memory, so it never reaches the provider.
                    SignalScriptExecution(ret);
                }
                catch (Exception ex)
                {
                    if (ex is OutOfMemoryException)
                        throw;
                }
            }
        }
        #endregion
    }
}
