/*
 * Gives scripts access to data sheets and buffers their cell writes, which are sent in batches
 * through Application.SynchronousDataHelper.SetCellValues. GetSheet resolves a path and reuses a
 * sheet already handed out. Otherwise it validates the path, subscribes to the sheet when it is
 * not yet available, and keeps the subscription until disposal. UpdateCell stores one entry per
 * cell in _PendingUpdates. The buffer is flushed when it holds more than 10000 entries, when a 250
 * ms one-shot timer fires outside a BeginUpdate block, on FlushUpdates or EndUpdate, and when the
 * Disposer raises DisposeRequested. _PendingUpdates is also the lock object for every access to
 * the buffer.
 */
using Daltemex.Backbone;
using Daltemex.Data;
using Daltemex.Script.Api.Concrete;
using Daltemex.Script.Common;
using Daltemex.Script.Common.Synchronous;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Daltemex.Script.Api.Concrete
{
    public class Data : IData
    {
        #region Internal
        
        internal Application Application 
        { 
            get 
            { 
                return _Application; 
            }
        }
        
        /// <summary>
        /// While this is true, UpdateCell does not start the flush timer, so writes accumulate
        /// until EndUpdate, FlushUpdates or the 10000-entry threshold.
        /// </summary>
        internal bool IsCachingUpdates 
        {
            get
            {
                return _IsCachingUpdates;
            }

            private set
            {
                _IsCachingUpdates = value;
            }
        }        
        #endregion
        #region Private
        
        private readonly List<IDisposable> _Disposables = new List<IDisposable>();
        
        private readonly Application _Application;
        
        private readonly Disposer _Disposer;
        
        private readonly Environment _Environment = new Environment();
        
        private readonly Locator _Locator = new Locator();
        
        /// <summary>
        /// Keys are "locator,column,row". For example, column 2, row 5 of
        /// "||Data|Sources|Local|Sheet 1" uses the key "||Data|Sources|Local|Sheet 1,2,5". Each key
        /// holds the latest value written to that cell.
        /// </summary>
        private readonly Dictionary<string, CellUpdate> _PendingUpdates = new Dictionary<string, CellUpdate>();
        
        /// <summary>
        /// GetSheet searches this list by full path. Sheets are added but never removed.
        /// </summary>
        private readonly List<ISheet> _SheetsInUse = new List<ISheet>();
        
        private readonly TimeSpan _Timeout = new TimeSpan(0, 0, 5);
        
        private readonly List<Action> _UpdateActions = new List<Action>();
        
        private readonly List<BackboneData> _ValueChangedSubscribedItems = new List<BackboneData>();
        
        private string _currentWorkspacePath;
        
        /// <summary>
        /// Created on first use by StartDataPipeFlushTimer, reused afterwards, and stopped when
        /// disposal is requested.
        /// </summary>
        private System.Timers.Timer _dataPipeFlushTimer;
        
        /// <summary>
        /// Set when the timer starts and cleared when it fires, so a burst of writes schedules only
        /// one timed flush.
        /// </summary>
        private bool _dataPipeFlushTimerRunning;
        
        private bool _IsCachingUpdates;

        #endregion
        #region Construction
        
        public Data(Application application, Disposer disposer, string currentWorkspacePath)
        {
            _Application = application;
            _Disposer = disposer;
            // Hooks the shared disposer so that buffered writes are sent and subscriptions are
            // released when disposal is requested.
            _Disposer.DisposeRequested += _Disposer_DisposeRequested;
            _currentWorkspacePath = currentWorkspacePath;
        }
        
        #endregion
        #region IData Members
        
        /// <summary>
        /// Calls do not nest: one EndUpdate or CancelUpdate ends caching, however many BeginUpdate
        /// calls came before it.
        /// </summary>
        public void BeginUpdate()
        {
            if (IsCachingUpdates == false)
            {
                IsCachingUpdates = true;
            }
        }
        
        /// <summary>
        /// Discards every buffered write, including any made before BeginUpdate that the timer had
        /// not yet sent.
        /// </summary>
        public void CancelUpdate()
        {
            if (IsCachingUpdates)
            {
                lock (_PendingUpdates)
                {
                    _PendingUpdates.Clear();
                }
                IsCachingUpdates = false;
            }
        }
        
        /// <summary>
        /// Flushes whether or not caching is on, and leaves the caching state unchanged.
        /// </summary>
        public void FlushUpdates()
        {
            FlushAllPendingUpdates();
        }
        
        /// <summary>
        /// Does nothing when caching is off, leaving outstanding writes to the timer.
        /// </summary>
        public void EndUpdate()
        {
            if (IsCachingUpdates)
            {
                FlushAllPendingUpdates();
                IsCachingUpdates = false;
            }
        }
        
        /// <summary>
        /// Paths starting with "*|" are first expanded against the workspace path. Sheets already
        /// in use are matched with Locator.Compare and returned before any validation or
        /// subscription.
        /// </summary>
        public ISheet GetSheet(string fullPath)
        {
            if (string.IsNullOrWhiteSpace(fullPath))
                throw new ArgumentException("path is null or empty");

            // Ensure the relative path is resolved correctly

            string sheetFullPath = TranformRelativePathIfRequired(fullPath);

            // See if we've already got this sheet ready for use.

            var existingSheet = _SheetsInUse
                .Where(s => new Locator().Compare(s.FullPath, sheetFullPath) == 0)
                .FirstOrDefault();

            if (existingSheet != null)
            {
                return existingSheet;
            }

            if (!Application.SynchronousDataHelper.IsValidSheet(sheetFullPath))
            {
                throw new ArgumentException("The path '" + sheetFullPath + "' does not point to a Data Sheet.");
            }

            // Inform the Data Server that we'd like this sheet's variables if
            // the sheet is not already available.

            BackboneDataSheet sheetWithVariables;
            // Each subscription is kept in _Disposables until DisposeRequested, which disposes
            // them in reverse order of creation.
            if (!Application.SynchronousDataHelper.SheetIsAvailable(sheetFullPath, out sheetWithVariables))
            {
                var threadName = Thread.CurrentThread.Name;

                var subscriber = Application.SynchronousDataHelper.SubscribeToSheet(sheetFullPath);
                _Disposables.Add(subscriber);
            }

            // The sheet name is the text after the last '|'. For example,
            // "||Data|Sources|Local|Sheet 1" gives "Sheet 1". A path with no '|' gives the whole
            // path, because LastIndexOf returns -1.
            string sheetName = sheetFullPath.Substring(sheetFullPath.LastIndexOf('|') + 1);
            // This throws when no integer index can be found, so the sheet is neither created nor
            // recorded in that case.
            int sheetIndex = GetCurrentSheetIndex(sheetFullPath, sheetName);

            ISheet sheet = new Sheet(this, sheetFullPath, sheetName) { Index = sheetIndex };

            if (!_SheetsInUse.Contains(sheet))
            {
                _SheetsInUse.Add(sheet);
            }

            return sheet;
        }
        
        public ISheet GetSheet(string location, string sheetName)
        {
            var locator = new Locator();
            return GetSheet(locator.Combine(location, sheetName));
        }
        
        /// <summary>
        /// Only indexes 1 to 20 are accepted. For the global and local data pipe locations, matched
        /// ordinally and ignoring case, the name comes from the Application's lookups. Any other
        /// location uses "Sheet N", so index 3 gives "Sheet 3".
        /// </summary>
        public ISheet GetSheet(string location, int sheetIndex)
        {
            if (sheetIndex < 1 || sheetIndex > 20)
            {
                throw new ArgumentOutOfRangeException("sheetIndex", "supported values between 1 and 20 inclusive");
            }

            const string baseSheetName = "Sheet";

            string sheetName = null;

            if (string.Compare(location, _Environment.GlobalDataPipePath, StringComparison.OrdinalIgnoreCase) == 0)
            {
                sheetName = Application.GetGlobalSheetNameForIndex(sheetIndex);
            }
            else if (string.Compare(location, _Environment.LocalDataPipePath, StringComparison.OrdinalIgnoreCase) == 0)
            {
                sheetName = Application.GetLocalSheetNameForIndex(sheetIndex);
            }
            else
            {
                sheetName = string.Format("{0} {1}", baseSheetName, sheetIndex);
            }

            // An empty or missing name from the Application lookup makes this overload return null
            // instead of throwing.
            if (string.IsNullOrEmpty(sheetName))
            {
                return null;
            }

            return GetSheet(location, sheetName);
        }
        
        /// <summary>
        /// Returns null for blank arguments. Otherwise it returns the Application lookup's result
        /// as an object, which GetCurrentSheetIndex requires to be a boxed int.
        /// </summary>
        public object GetSheetIndex(string location, string sheetName)
        {
            object sheetIndex = null;

            if (string.IsNullOrWhiteSpace(location) || string.IsNullOrWhiteSpace(sheetName))
            {
                return null;
            }

            if (string.Compare(location, _Environment.GlobalDataPipePath, StringComparison.OrdinalIgnoreCase) == 0)
            {
                sheetIndex = Application.GetSheetIndexForGlobalSheetName(sheetName);
            }
            else if (string.Compare(location, _Environment.LocalDataPipePath, StringComparison.OrdinalIgnoreCase) == 0)
            {
                sheetIndex = Application.GetSheetIndexForLocalSheetName(sheetName);
            }
            else
            {
                sheetIndex = Application.GetSheetIndexForWorkspaceSheet(sheetName);
            }

            return sheetIndex;
        }

        /// <summary>
        /// Unlike GetSheet, this does not expand the "*|" prefix or consult _SheetsInUse; it asks
        /// the helper directly.
        /// </summary>
        public bool IsSheetLoaded(string fullPath)
        {
            if (string.IsNullOrWhiteSpace(fullPath))
                throw new ArgumentException("path is null or empty");

            return Application.SynchronousDataHelper.IsSheetLoaded(fullPath);
        }

        public bool IsSheetLoaded(string location, string sheetName)
        {
            var locator = new Locator();
            return IsSheetLoaded(locator.Combine(location, sheetName));
        }

        /// <summary>
        /// Maps the index to a name exactly as GetSheet(location, sheetIndex) does, but answers
        /// false where that method returns null.
        /// </summary>
        public bool IsSheetLoaded(string location, int sheetIndex)
        {
            if (sheetIndex < 1 || sheetIndex > 20)
            {
                throw new ArgumentOutOfRangeException("sheetIndex", "supported values between 1 and 20 inclusive");
            }

            const string baseSheetName = "Sheet";

            string sheetName = null;

            if (string.Compare(location, _Environment.GlobalDataPipePath, StringComparison.OrdinalIgnoreCase) == 0)
            {
                sheetName = Application.GetGlobalSheetNameForIndex(sheetIndex);
            }
            else if (string.Compare(location, _Environment.LocalDataPipePath, StringComparison.OrdinalIgnoreCase) == 0)
            {
                sheetName = Application.GetLocalSheetNameForIndex(sheetIndex);
            }
            else
            {
                sheetName = string.Format("{0} {1}", baseSheetName, sheetIndex);
            }

            if (string.IsNullOrEmpty(sheetName))
            {
                return false;
            }

            return IsSheetLoaded(location, sheetName);
        }

        #endregion

        #region Internal

        /// <summary>
        /// Returns the buffered, not yet flushed value for a cell, or null if there is none. The
        /// key format must stay identical to the one UpdateCell builds.
        /// </summary>
        internal string GetPendingUpdates(string sheetLocator, int column, int row)
        {
            lock (_PendingUpdates)
            {
                if (_PendingUpdates.Count > 0)
                {
                    var key = string.Format(@"{0},{1},{2}", sheetLocator, column, row);
                    if (_PendingUpdates.ContainsKey(key))
                    {
                        return _PendingUpdates[key].Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A later write to the same cell replaces the earlier entry, so only the last value per
        /// cell reaches SetCellValues.
        /// </summary>
        internal void UpdateCell(string sheetLocator, int column, int row, string value)
        {
            lock (_PendingUpdates)
            {
                var cellUpdate = new CellUpdate(sheetLocator, column, row, value);

                var key = string.Format(@"{0},{1},{2}", sheetLocator, column, row);
                if (_PendingUpdates.ContainsKey(key))
                {
                    _PendingUpdates[key] = cellUpdate;
                }
                else
                {
                    _PendingUpdates.Add(key, cellUpdate);
                }
            }

            // If the pending updates exceeds 10000, flush the data.

            if (_PendingUpdates.Count > 10000)
            {
                // This flush runs even while caching, so a BeginUpdate block touching 10001
                // distinct cells is sent before EndUpdate.
                FlushAllPendingUpdates();
            }

            // If we're not caching updates and the timer is not already 
            // ready to kick off, then start the timer (which will cause 
            // channel data to be written if not cancelled due to more 
            // data changes in-between).

            if (!IsCachingUpdates && !_dataPipeFlushTimerRunning)
            {
                // The timer fires once after 250 ms. Writes arriving in that window join the same
                // flush, so a burst is sent as one batch.
                StartDataPipeFlushTimer();
            }
        }
        #endregion
        #region Timer event handling methods

        /// <summary>
        /// Runs on a thread-pool thread from System.Timers; the flag is cleared before the
        /// flush, so writes made during the flush start a new timer.
        /// </summary>
        private void DataPipeFlushTimerOnElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            _dataPipeFlushTimerRunning = false;
            FlushAllPendingUpdates();
        }
                
        /// <summary>
        /// Copies and clears the buffer, then calls SetCellValues while still holding the lock, so
        /// concurrent writers wait until the helper returns. When nothing is pending, an empty list
        /// is still passed.
        /// </summary>
        private void FlushAllPendingUpdates()
        {
            lock (_PendingUpdates)
            {
                var updates = new List<CellUpdate>();
                foreach (var cellUpdate in _PendingUpdates.Values)
                {
                    updates.Add(cellUpdate);
                }
                _PendingUpdates.Clear();
                Application.SynchronousDataHelper.SetCellValues(updates);
            }
        }

        #endregion
        #region Implementation methods

        /// <summary>
        /// The location is everything before "|sheetName", found from the last case-insensitive
        /// occurrence of the name. For example, "||Data|Sources|Local|Sheet 1" with "Sheet 1" gives
        /// "||Data|Sources|Local".
        /// </summary>
        private int GetCurrentSheetIndex(string sheetFullPath, string sheetName)
        {
            var sheetIndex = 0;

            // Figure out the location.
            string location = sheetFullPath.Substring(0, sheetFullPath.LastIndexOf(sheetName, StringComparison.OrdinalIgnoreCase) - 1);
            var currentIndex = GetSheetIndex(location, sheetName);

            if (currentIndex is int)
            {
                sheetIndex = (int)GetSheetIndex(location, sheetName);
            }
            else
            {
                var message = string.Format("Could not determine sheet index for {0}", sheetFullPath);
                throw new Exception(message);
            }

            return sheetIndex;
        }

        /// <summary>
        /// The timer's settings are applied only when it is first created; later calls restart the
        /// same instance.
        /// </summary>
        private void StartDataPipeFlushTimer()
        {
            _dataPipeFlushTimerRunning = true;
            if (_dataPipeFlushTimer == null)
            {
                _dataPipeFlushTimer = new System.Timers.Timer();
                // With AutoReset off, each Start produces a single Elapsed event, and the next
                // write after a flush starts the timer again.
                _dataPipeFlushTimer.AutoReset = false;
                _dataPipeFlushTimer.Elapsed += DataPipeFlushTimerOnElapsed;
                _dataPipeFlushTimer.Interval = 250;
            }
            _dataPipeFlushTimer.Start();
        }

        /// <summary>
        /// Transforms a relative path starting with '*|' into an absolute path
        /// using the workspace path given in the constructor.
        /// Other paths are returned unchanged.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private string TranformRelativePathIfRequired(string path)
        {
            string sheetFullPath = path;
            if (path.StartsWith("*|"))
            {
                // TrimStart removes all leading '*' and '|' characters. With workspace "W",
                // "*|Sheets|Sheet 1" becomes "W|Sheets|Sheet 1".
                sheetFullPath = string.Format("{0}|{1}", _currentWorkspacePath, path.TrimStart('*', '|'));
            }
            return sheetFullPath;
        }
                
        /// <summary>
        /// EndUpdate sends a cached batch. Stopping the timer prevents a later timed flush, and the
        /// final flush sends anything written outside caching. Subscriptions are disposed last,
        /// newest first, and removed from the list so a repeated request finds none.
        /// </summary>
        private void _Disposer_DisposeRequested(object sender, EventArgs e)
        {
            EndUpdate();
            if (_dataPipeFlushTimer != null)
            {
                _dataPipeFlushTimer.Stop();
            }
            FlushAllPendingUpdates();

            for (int i = _Disposables.Count - 1; i >= 0; i--)
            {
                var disposable = _Disposables[i];
                disposable.Dispose();
                _Disposables.RemoveAt(i);
            }
        }

        #endregion
    }

}
