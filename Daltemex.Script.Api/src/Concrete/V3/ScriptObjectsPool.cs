/*
 * Caches script items, folders and application sets in three case-insensitive dictionaries, each
 * with its own ReaderWriterLockSlim. Every lock attempt waits at most MaxLockTime; lookups and
 * adds throw TimeoutException when it runs out. The constructor puts the master application set
 * under MoxieApplicationType.All. GetItem and GetFolder re-key an entry whose Locator has changed
 * since it was added and report a miss for that call. Dispose disposes items, then folders, then
 * application sets, passes the item and folder locators to the release callback, and disposes the
 * locks last.
 */
namespace Daltemex.Script.Api.Concrete.V3
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;

    internal sealed class ScriptObjectsPool : IDisposable
    {
        /// <summary>
        /// Upper bound for every TryEnter on the three gates; the disposal helpers trace an error
        /// instead of throwing when it is exceeded.
        /// </summary>
        private static readonly TimeSpan MaxLockTime = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Keyed by each item's Locator at the time it was added; OrdinalIgnoreCase makes "Loc|A"
        /// and "loc|a" the same key.
        /// </summary>
        private Dictionary<string, MoxieItem> _dataItems = new Dictionary<string, MoxieItem>(StringComparer.OrdinalIgnoreCase);

        private Dictionary<string, MoxieFolder> _dataFolders = new Dictionary<string, MoxieFolder>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Keyed by application set Type. The constructor seeds "All", so adding another set of
        /// type All later fails.
        /// </summary>
        private Dictionary<string, MoxieApplicationSet> _applicationSets = new Dictionary<string, MoxieApplicationSet>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// With one gate per dictionary, a long hold on one map does not block lookups in the other
        /// two.
        /// </summary>
        private ReaderWriterLockSlim _dataItemsGate = new ReaderWriterLockSlim();

        private ReaderWriterLockSlim _dataFoldersGate = new ReaderWriterLockSlim();

        private ReaderWriterLockSlim _applicationsGate = new ReaderWriterLockSlim();

        /// <summary>
        /// Called during Dispose with the locators of the disposed items and folders, then set to
        /// null.
        /// </summary>
        private Action<string[], string[]> _releaseReferencesAction;

        public ScriptObjectsPool(Action<string[], string[]> releaseReferencesAction, MoxieApplicationSet masterAppSet)
        {
            if (releaseReferencesAction == null)
            {
                throw new ArgumentNullException("releaseReferencesAction");
            }

            if (masterAppSet == null)
            {
                throw new ArgumentNullException("masterAppSet");
            }

            this._releaseReferencesAction = releaseReferencesAction;
            // Dictionary.Add on an empty map, so this first entry cannot collide.
            this._applicationSets.Add(MoxieApplicationType.All, masterAppSet);
        }

        /// <summary>
        /// Defines the Dispose method 
        /// </summary>
        public void Dispose()
        {
            // Exceptions other than OutOfMemoryException are traced here and not propagated, so a
            // failure part way leaves later steps, such as disposing the locks, undone.
            try
            {
                // Either array is null when its lock could not be taken, and the callback then
                // receives null for it.
                string[] deleteItems = this.DisposeItems();

                string[] deleteFolders = this.DisposeFolders();

                this.DisposeApplications();

                // The field is cleared after the call, so a later Dispose that reaches this point
                // skips the callback.
                Action<string[], string[]> releaseReferencesAction = this._releaseReferencesAction;
                if (releaseReferencesAction != null)
                {
                    releaseReferencesAction(deleteItems, deleteFolders);
                    this._releaseReferencesAction = null;
                }

                // The locks go last because the disposal helpers above still need them. Any Get or
                // Add on the pool afterwards fails when it tries to take a disposed lock.
                this._dataItemsGate.Dispose();
                this._dataFoldersGate.Dispose();
                this._applicationsGate.Dispose();
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException)
                {
                    // unable to recover
                    throw;
                }

                Trace.TraceError("Failed to dispose:{0}", e);
            }
        }

        /// <summary>
        /// Get item by locator from item pool.
        /// </summary>
        /// <param name="locator">Item locator</param>
        /// <returns>Item with input locator. Null if the item doesn't exist.</returns>
        public IMoxieItem GetItem(string locator)
        {
            // A null locator is answered with null here, because the dictionary would throw on a
            // null key.
            if (locator == null)
            {
                return null;
            }

            MoxieItem dataItem = null;

            // Upgradeable mode can move to write without releasing first. Only one thread holds it
            // at a time, so GetItem calls run one after another, while GetItem and the read-only
            // GetApplications use different gates.
            if (this._dataItemsGate.TryEnterUpgradeableReadLock(MaxLockTime))
            {
                try
                {
                    // script item exist
                    if (this._dataItems.TryGetValue(locator, out dataItem))
                    {
                        // but locator might have changed
                        string actualLocator = dataItem.Locator;
                        // Example: an item stored under "Loc|A" whose Locator now reads "Loc|B" is
                        // removed from "Loc|A", stored under "Loc|B" and reported as a miss. A
                        // change of letter case alone compares equal, so the entry is left in
                        // place.
                        if (string.Compare(locator, actualLocator, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            // Waits without a timeout, because this thread already holds the
                            // upgradeable lock.
                            this._dataItemsGate.EnterWriteLock();
                            try
                            {
                                // remove old item
                                this._dataItems.Remove(locator);

                                // add new reference for actual locator
                                MoxieItem testItem = null;
                                if (!this._dataItems.TryGetValue(actualLocator, out testItem))
                                {
                                    // An entry already under the new locator is kept, and the
                                    // moved item is then dropped from the map.
                                    this._dataItems[actualLocator] = dataItem;
                                }

                                // we don't have a script item to return
                                return null;
                            }
                            finally
                            {
                                this._dataItemsGate.ExitWriteLock();
                            }
                        }
                    }
                }
                finally
                {
                    this._dataItemsGate.ExitUpgradeableReadLock();
                }
            }
            else
            {
                throw new TimeoutException("GetItem lock timeout");
            }

            // This is the found item when its locator still matches, or null when TryGetValue
            // missed.
            return dataItem;
        }

        /// <summary>
        /// Get folder by locator from folder pool.
        /// </summary>
        /// <param name="locator">Folder locator</param>
        /// <returns>Folder with input locator. Null if the folder doesn't exist.</returns>
        public IMoxieFolder GetFolder(string locator)
        {
            if (locator == null)
            {
                return null;
            }

            MoxieFolder dataFolder = null;

            // Folders use the same upgrade-and-rekey scheme as GetItem, with their own gate.
            if (this._dataFoldersGate.TryEnterUpgradeableReadLock(MaxLockTime))
            {
                try
                {
                    // script item exist
                    if (this._dataFolders.TryGetValue(locator, out dataFolder))
                    {
                        // but locator might have changed
                        string actualLocator = dataFolder.Locator;
                        if (string.Compare(locator, actualLocator, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            this._dataFoldersGate.EnterWriteLock();
                            try
                            {
                                // remove old item
                                this._dataFolders.Remove(locator);

                                // add new reference for actual locator
                                MoxieFolder testFolder = null;
                                if (!this._dataFolders.TryGetValue(actualLocator, out testFolder))
                                {
                                    // As for items, an existing folder under the new locator is
                                    // not overwritten.
                                    this._dataFolders[actualLocator] = dataFolder;
                                }

                                // we don't have a script item to return
                                return null;
                            }
                            finally
                            {
                                this._dataFoldersGate.ExitWriteLock();
                            }
                        }
                    }
                }
                finally
                {
                    this._dataFoldersGate.ExitUpgradeableReadLock();
                }
            }
            else
            {
                throw new TimeoutException("GetFolder lock timeout");
            }

            return dataFolder;
        }

        /// <summary>
        /// Get application set by type from application pool.
        /// </summary>
        /// <param name="type">Application set type</param>
        /// <returns>Application set with input type. Null if the application set doesn't exist.</returns>
        public MoxieApplicationSet GetApplications(string type)
        {
            if (type == null)
            {
                return null;
            }

            MoxieApplicationSet appSet = null;

            // Application sets are never re-keyed, so a shared read lock is enough and readers can
            // run in parallel.
            if (this._applicationsGate.TryEnterReadLock(MaxLockTime))
            {
                try
                {
                    this._applicationSets.TryGetValue(type, out appSet);
                }
                finally
                {
                    this._applicationsGate.ExitReadLock();
                }
            }
            else
            {
                throw new TimeoutException("Applications lock timeout");
            }

            return appSet;
        }

        /// <summary>
        /// Add an item to data item pool.
        /// </summary>
        /// <param name="dataItem">item to be added</param>
        public void AddObject(MoxieItem dataItem)
        {
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            if (this._dataItemsGate.TryEnterWriteLock(MaxLockTime))
            {
                try
                {
                    // Indexer assignment replaces any entry with the same locator in any letter
                    // case; a second add for one locator keeps the newer item.
                    this._dataItems[dataItem.Locator] = dataItem;
                }
                finally
                {
                    this._dataItemsGate.ExitWriteLock();
                }
            }
            else
            {
                throw new TimeoutException("Add data item lock timeout");
            }
        }

        /// <summary>
        /// Add a folder to a data folder pool.
        /// </summary>
        /// <param name="dataFolder">folder to be added</param>
        public void AddObject(MoxieFolder dataFolder)
        {
            if (dataFolder == null)
            {
                throw new ArgumentNullException("dataFolder");
            }

            if (this._dataFoldersGate.TryEnterWriteLock(MaxLockTime))
            {
                try
                {
                    // Same replace-on-duplicate rule as for items.
                    this._dataFolders[dataFolder.Locator] = dataFolder;
                }
                finally
                {
                    this._dataFoldersGate.ExitWriteLock();
                }
            }
            else
            {
                throw new TimeoutException("Add data folder lock timeout");
            }
        }

        /// <summary>
        /// Add an application set to application pool.
        /// </summary>
        /// <param name="applicationSet">
        /// Application set to be added. The set cannot contain applications.
        /// </param>
        public void AddObject(MoxieApplicationSet applicationSet)
        {
            if (applicationSet == null)
            {
                throw new ArgumentNullException("applicationSet");
            }

            if (this._applicationsGate.TryEnterWriteLock(MaxLockTime))
            {
                try
                {
                    // Add throws ArgumentException for a Type that is already present, including
                    // "All" from the constructor. The exception still passes through finally, so
                    // the lock is released.
                    this._applicationSets.Add(applicationSet.Type, applicationSet);
                }
                finally
                {
                    this._applicationsGate.ExitWriteLock();
                }
            }
            else
            {
                throw new TimeoutException("Add application lock timeout");
            }
        }

        /// <summary>
        /// Dispose of the script data items.
        /// </summary>
        private string[] DisposeItems()
        {
            string[] deleteItems = null;

            // On timeout the items remain in the map undisposed and null is returned.
            if (this._dataItemsGate.TryEnterWriteLock(MaxLockTime))
            {
                try
                {
                    foreach (MoxieItem item in this._dataItems.Values)
                    {
                        item.Dispose();
                    }

                    // Locators are read after each item is disposed, so Locator must stay readable
                    // on a disposed item. Clear then makes later lookups miss.
                    deleteItems = this._dataItems.Values.Select(mi => mi.Locator).ToArray();

                    this._dataItems.Clear();
                }
                finally
                {
                    this._dataItemsGate.ExitWriteLock();
                }
            }
            else
            {
                System.Diagnostics.Trace.TraceError("Fail to dispose script items. Memory impact");
            }

            return deleteItems;
        }

        /// <summary>
        /// Dispose of the script folder items.
        /// </summary>
        private string[] DisposeFolders()
        {
            string[] deleteFolders = null;

            if (this._dataFoldersGate.TryEnterWriteLock(MaxLockTime))
            {
                try
                {
                    foreach (MoxieFolder folder in this._dataFolders.Values)
                    {
                        folder.Dispose();
                    }

                    // Same order as for items: dispose, collect locators, then clear.
                    deleteFolders = this._dataFolders.Values.Select(fi => fi.Locator).ToArray();

                    this._dataFolders.Clear();
                }
                finally
                {
                    this._dataFoldersGate.ExitWriteLock();
                }
            }
            else
            {
                System.Diagnostics.Trace.TraceError("Fail to dispose script folder. Memory impact");
            }

            return deleteFolders;
        }

        /// <summary>
        /// Dispose of the script applications.
        /// </summary>
        private void DisposeApplications()
        {
            if (this._applicationsGate.TryEnterWriteLock(MaxLockTime))
            {
                try
                {
                    // Application sets are disposed in place. Unlike items and folders, they stay
                    // in the map and are not passed to the release callback.
                    foreach (MoxieApplicationSet item in this._applicationSets.Values)
                    {
                        item.Dispose();
                    }
                }
                finally
                {
                    this._applicationsGate.ExitWriteLock();
                }
            }
            else
            {
                System.Diagnostics.Trace.TraceError("Fail to dispose script application. Memory impact");
            }
        }
    }
}
