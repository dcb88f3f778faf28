using Daltemex.BackboneShared;
using Daltemex.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Threading;

namespace Daltemex.Script.Common.Synchronous {
    /// <summary>
    /// Helps provide synchronous access to data through the <see cref="BackboneConnection"/>.
    /// </summary>
    public sealed class SynchronousDataHelper {

        #region Fields
        /// <summary>
        /// Guards the cache during adds and reads in the private helpers; the public members read
        /// the dictionary without it.
        /// </summary>
        private static readonly object CacheGate = new object();
        /// <summary>
        /// Static, so every helper instance shares one sheet cache. Keys compare without case.
        /// </summary>
        private static readonly Dictionary<string, BackboneDataSheet> _DataPipeSheetsUsed = new Dictionary<string, BackboneDataSheet>(StringComparer.OrdinalIgnoreCase);

        private IObservable<BackboneConnection> _Connection;
        private BackboneConnection _DataServer;

        /// <summary>
        /// Applies to every blocking server call made by this class.
        /// </summary>
        private static TimeSpan Timeout = TimeSpan.FromSeconds(30d);

        private delegate void UpdateCellValueDelegate(BackboneDataSheet sheet, CellUpdate cellUpdate);
        #endregion Fields

        #region Constructors
        public SynchronousDataHelper(BackboneConnection connection) {
            _DataServer = connection;

            // Must be detached through CleanUp, or the connection keeps this instance alive.
            connection.IsLatestQueryCompleted += Connection_IsLatestQueryCompleted;
            // Every query is started on the connection's dispatcher thread.
            _Connection = Observable.Return(connection, new ConnectionDispatcherScheduler(connection.Dispatcher));
        }
        #endregion Contrructors

        #region Public Functions
        public void CleanUp() {
            if (_DataServer != null) {
                _DataServer.IsLatestQueryCompleted -= Connection_IsLatestQueryCompleted;
            }
        }

        /// <summary>
        /// Return an item from the data server.
        /// </summary>
        /// <returns>A <see cref="BackboneDataItem"/> if it exists, or null if an item was specified but it was not found.</returns>
        /// <exception cref="ArgumentException">Thrown when the specified location is empty or null.</exception>
        /// <exception cref="TimeoutException">Thrown when the observable timout has ellapsed.</exception>
        /// <exception cref="Exception">Other backbone exceptions.</exception>
        public BackboneDataItem GetItem(string location) {
            try {
                // FirstOrDefault blocks until the first value arrives or the timeout fires. A
                // value that is not a BackboneDataItem gives null.
                var bdItem = _Connection.SelectMany(c => c.GetDataFromPath(location).Select(d => d))
                        .Timeout(Timeout).FirstOrDefault();

                return bdItem as BackboneDataItem;
            } catch (TimeoutException te) {
                throw new TimeoutException("The operation has timed out while trying to get the item at '" + location + "'.", te);
            } catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Subscribes to a sheet at a BackboneDataSheet location.
        /// </summary>
        /// <returns>The disposable object to cleanup the subscription.</returns>
        /// <exception cref="ArgumentException">Thrown when the specified location is empty or null.</exception>
        /// <exception cref="TimeoutException">Thrown when the observable timout has ellapsed.</exception>
        /// <exception cref="Exception">Other backbone exceptions.</exception>
        public IDisposable SubscribeToSheet(string location) {
            try {
                // The first item is taken and blocks as above; a null item yields null instead of
                // a subscription.
                var bdItem = _Connection.SelectMany(c => c.GetSheetDataFromDataServer(location).OfType<BackboneDataItem>()
                    .SelectMany(d => d != null ? Observable.Return(d) : Observable.Return<BackboneDataItem>(null))).Timeout(Timeout).FirstOrDefault();

                if (bdItem != null) {
                    // The sheet is cached only the first time a location is seen; later calls keep
                    // the existing entry.
                    AddItemToCache(location, bdItem);

                    // Disposing blocks until the connection observable completes; it does not
                    // remove the cache entry.
                    return System.Reactive.Disposables.Disposable.Create(() => {
                        _Connection.Run(c => { });
                    });
                }
                return null;
            } catch (TimeoutException te) {
                throw new TimeoutException("The operation has timed out while trying to get the value at '" + location + "'.", te);
            } catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Return the value of a cell at a specified sheet index, from the data server.
        /// </summary>
        /// <exception cref="ArgumentException">Thrown when the specified location does not point to a data sheet OR if it is empty or null.</exception>
        /// <exception cref="TimeoutException">Thrown when the observable timout has ellapsed.</exception>
        /// <exception cref="Exception">Other backbone exceptions.</exception>
        public string GetCellValue(string location, int row, int column) {
            try {
                BackboneDataSheet sheet;
                // Only cached sheets are read; an uncached location returns an empty string
                // without asking the server.
                _DataPipeSheetsUsed.TryGetValue(location, out sheet);
                if (sheet != null) {
                    var loc = new CellLocation(row, column);
                    // The cached cell is used first, then the server's pointer lookup, then a
                    // server query.
                    var data = sheet[loc];
                    if (data != null) {
                        // A cell holding a non-string value gives null here.
                        return data.Value as string;
                    }
                    // Cell address is the sheet location, "!", then the cell location text.
                    var pointer = _DataServer.ResolvePointer($"{location}!{loc.ToString()}");
                    if (pointer.IsValid && pointer.Type == PointerType.Item) {
                        var cell = _DataServer[pointer] as BackboneDataCell;
                        return cell.Value as string;
                    }
                    var o = _Connection.SelectMany(c => c.GetDataFromPath($"{location}!{loc.ToString()}").Select(d => d.Value))
                        .Timeout(Timeout).FirstOrDefault();
                    // Throws if the server query returns no value.
                    return o.ToString();
                }
                return string.Empty;

            } catch (TimeoutException te) {
                throw new TimeoutException("The operation has timed out while trying to get the value at '" + location + "'.", te);
            } catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Sets the cell value at the specified location.
        /// </summary>
        /// <param name="sheetLocator">The location of the sheet.</param>
        /// <param name="column">The column of the cell to set the value for.</param>
        /// <param name="row">The row of the cell to set the value for.</param>
        /// <param name="value">The value to set.</param>
        public void SetCellValue(string sheetLocator, int column, int row, string value) {
            // Null is written as an empty string, so the two cannot be told apart later.
            string convertedValue = value ?? string.Empty;

            try {
                BackboneDataSheet sheet;
                _DataPipeSheetsUsed.TryGetValue(sheetLocator, out sheet);
                if (sheet != null) {
                    var loc = new CellLocation(row, column);
                    // A zero row or column skips the cache and goes to the server path below.
                    if (loc.Column != 0 && loc.Row != 0) {
                        var data = sheet[loc];
                        if (data != null) {
                            // Unchanged values are not sent. The write is queued on the data
                            // server's dispatcher and this method returns before it is applied.
                            if (data != null && string.Compare(data.Value as string, convertedValue, StringComparison.Ordinal) != 0) {
                                var update = new CellUpdate(sheetLocator, column, row, convertedValue);
                                _DataServer.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UpdateCellValueDelegate(this.UpdateCellValueOnDataServerThread), sheet, update);
                            }
                            return;
                        }
                    }
                }

                // Set inside the callback and read after Run returns, since Run blocks until the
                // query ends.
                bool sheetNotFound = false;
                _Connection.SelectMany(c => c.GetDataFromPath(sheetLocator))
                    .Timeout(Timeout).Take(1).Run(item => {
                        if (item == null) {
                            sheetNotFound = true;
                            return;
                        }
                        UpdateCellValue(item, column, row, convertedValue);
                    });

                // A null result from the server means the path is not a data sheet.
                if (sheetNotFound) { throw new ArgumentException("The path '" + sheetLocator + "' does not point to a Data Sheet."); }
            } catch (TimeoutException te) {
                throw new TimeoutException("The operation has timed out while trying to set the value at sheet '" + sheetLocator + "' Column " + column + ", Row " + row + ".", te);
            } catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Checks whether sheet is already loaded in the local cache.
        /// </summary>
        /// <param name="sheetLocator">The location of the sheet.</param>
        /// <returns><c>true</c> if the sheet was already loaded, <c>false</c> otherwise.</returns>
        public bool IsSheetLoaded(string sheetLocator) {
            BackboneDataSheet sheet = null;
            // True only for a cached sheet that reports IsLoaded.
            return (_DataPipeSheetsUsed.TryGetValue(sheetLocator, out sheet) && sheet.IsLoaded == true);
        }

        /// <summary>
        /// Returns whether the specified item locator is valid, and actually points to a valid backbone data item on the data server.
        /// </summary>
        /// <param name="locator">The item locator to check whether its valid or not.</param>
        public bool IsValidItem(string locator) {
            try {
                // First throws if the query completes with no value.
                var isValid = _Connection.SelectMany(c => c.GetDataFromPath(locator))
                    .Select(d => d != null)
                    .Timeout(Timeout).First();

                return isValid;
            } catch (TimeoutException te) {
                throw new TimeoutException("The operation has timed out while trying to determine if the item location '" + locator + "' is valid.", te);
            } catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Returns whether the sheet is already loaded or the location specified valid (and actually points to a DataSheet).
        /// </summary>
        /// <param name="locator">The sheet locator to check the validity of.</param>
        public bool IsValidSheet(string locator) {
            // A cached location counts as valid without asking the server.
            if (_DataPipeSheetsUsed.Keys.Contains(locator)) {
                return true;
            }
            try {
                var isValid = _Connection.SelectMany(c => c.GetDataFromPath(locator))
                    .Select(d => d != null && d.Value as BackboneDataSheet != null)
                    .Timeout(Timeout).First();

                return isValid;
            } catch (TimeoutException te) {
                throw new TimeoutException("The operation has timed out while trying to determine if the sheet at '" + locator + "' is valid.", te);
            } catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Sets the cell values at the specified locations by sheet locator.
        /// </summary>
        /// <param name="cellUpdates">The cell updates to send.</param>
        public void SetCellValues(IEnumerable<CellUpdate> cellUpdates) {
            var pendingUpdates = new List<CellUpdate>();
            foreach (var item in cellUpdates) {
                BackboneDataSheet sheet;
                _DataPipeSheetsUsed.TryGetValue(item.SheetLocator, out sheet);

                // Copy so a null value can be replaced by an empty string without touching the
                // input.
                var i = item;

                if (item.Value == null) {
                    i = new CellUpdate(item.SheetLocator, item.Column, item.Row, string.Empty);
                }

                if (sheet != null) {
                    var loc = new CellLocation(i.Row, i.Column);
                    var data = sheet[loc];
                    // A cell with no value is always sent, and so is every update for an uncached
                    // sheet.
                    if (data != null && data.Value != null) {
                        if (string.Compare(data.Value.ToString(), i.Value, StringComparison.Ordinal) != 0) {
                            pendingUpdates.Add(i);
                        }
                    } else {
                        pendingUpdates.Add(i);
                    }
                } else {
                    pendingUpdates.Add(i);
                }
            }

            if (pendingUpdates.Count() > 0) {
                // All pending updates are requested together on the connection; the call blocks
                // until all are applied.
                _Connection.SelectMany(c => pendingUpdates.ToObservable()
                    .SelectMany(u => c.GetDataFromPath(u.SheetLocator)
                        .Do(item => {
                            UpdateCellValue(item, u.Column, u.Row, u.Value);
                        }))).Timeout(Timeout).Run();
            }
        }

        /// <summary>
        /// Loads a data sheet and provides a reference to it, and whether it was actually available (it may not be available if it's a newly created sheet).
        /// </summary>
        public bool SheetIsAvailable(string sheetLocator, out BackboneDataSheet sheet) {
            // Only reports the cache; it never loads from the server.
            return _DataPipeSheetsUsed.TryGetValue(sheetLocator, out sheet);
        }
        #endregion Public Functions

        #region Private Functions

        private void AddItemToCache(string location, BackboneDataItem item) {
            if (item != null) {
                lock (CacheGate) {
                    try {
                        if (!_DataPipeSheetsUsed.Keys.Contains(location)) {
                            // The location string is passed as the user state that
                            // Connection_IsLatestQueryCompleted reads back.
                            _DataServer.IsLatest(item, location);
                            // A value that is not a data sheet is cached as null, so later lookups
                            // treat the location as not cached.
                            _DataPipeSheetsUsed.Add(location, item.Value as BackboneDataSheet);

                            item.ValueChanged += item_ValueChanged;

                            item.SubscribeToFile();
                        }
                    } catch (Exception ex) {
                    }
                }
            }
        }

        private void Connection_IsLatestQueryCompleted(object sender, OperationResultEventArgs<bool> e) {
            // The looked-up sheet is not used further.
            if (e.UserState as string != null && _DataPipeSheetsUsed != null && e.UserState != null) {
                BackboneDataSheet sheet = null;
                _DataPipeSheetsUsed.TryGetValue(e.UserState as string, out sheet);
            }
        }

        private BackboneDataSheet GetCachedItem(string location) {
            BackboneDataSheet result = null;
            lock (CacheGate) {
                try {
                    _DataPipeSheetsUsed.TryGetValue(location, out result);
                } catch (Exception ex) {
                }
            }
            return result;
        }

        private void item_ValueChanged(object sender, EventArgs e) {

        }

        private static void UpdateCellValue(BackboneData item, int column, int row, string value) {
            if (item != null && item.Value != null) {
                var sheet = item.Value as BackboneDataSheet;
                if (sheet != null) {
                    var loc = new CellLocation(row, column);
                    var data = sheet[loc];
                    if (data != null) {
                        // An existing cell is updated in place; a missing cell is created.
                        data.Value = value;
                    } else {
                        sheet.CreateCell(loc, value, true);
                    }
                }
            }
        }

        private static void UpdateCellValue(BackboneDataSheet sheet, int column, int row, string value) {
            if (sheet != null) {
                var loc = new CellLocation(row, column);
                var data = sheet[loc];
                if (data != null) {
                    data.Value = value;
                } else {
                    sheet.CreateCell(loc, value, true);
                }

            }
        }

        /// <summary>
        /// Matches UpdateCellValueDelegate so it can be queued through the dispatcher.
        /// </summary>
        private void UpdateCellValueOnDataServerThread(BackboneDataSheet sheet, CellUpdate cellUpdate) {
            UpdateCellValue(sheet, cellUpdate.Column, cellUpdate.Row, cellUpdate.Value);
        }

        #endregion Private Functions
    }
}
