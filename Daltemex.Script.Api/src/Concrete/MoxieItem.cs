namespace Daltemex.Script.Api.Concrete
{
    using Daltemex.Data;
    using Daltemex.Script.Api.Concrete.V3;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Timers;

    /// <summary>
    /// Wraps a single data item for scripts. It reports value changes one by one, and sheet cell
    /// changes in short batches, to the handler set through SetOnValueChangeHandler.
    /// </summary>
    internal sealed class MoxieItem : IMoxieItem
    {
        #region fields

        /// <summary>
        /// Lock object for the cell updates mechanics
        /// </summary>
        private static object _cellUpdateLock = new object();

        /// <summary>
        /// Lock object for item value changes.
        /// </summary>
        private static object _itemValueUpdateLock = new object();

        /// <summary>
        /// the data item instance on whichs *changes* to observe
        /// </summary>
        private readonly BackboneDataItem _dataItem;

        /// <summary> 
        /// wheter the value can be updated or not
        /// </summary>
        private readonly bool _valueCanBeUpdated;

        #region handlers

        /// <summary>
        /// holds the account for all collected cell locators (for ListDataSheets)
        /// </summary>
        private List<string> _cellUpdatesLocators = new List<string>();

        /// <summary>
        /// holds the timer instance for consolidating all recieved cell change events
        /// </summary>
        private Timer _cellUpdatesTimer;

        /// <summary>
        /// handler to cell or item value change notification
        /// </summary>
        private Action<object, EventArgs> _dataItemValueChangedHandler;

        /// <summary>
        /// This is true only while UpdateItemValue is writing the value, so the ValueChanged event
        /// raised by the script's own write is not passed back to the script.
        /// </summary>
        private bool _isInDataItemUpdate;

        /// <summary>
        /// Serialises lazy creation of _metadataHandler for this instance.
        /// </summary>
        private readonly object _handlerCreationGate = new object();

        /// <summary>
        /// encapsulates the navigation and modifacation logic of fields are nore nested folders
        /// </summary>
        private MetadataLiteHandler _metadataHandler;

        #endregion

        /// <summary>
        /// application instance this item comes from (if any)
        /// </summary>
        private MoxieApplication _parentApplication;

        /// <summary>
        /// if the value is a sheet, its being cached here for comparing changes
        /// </summary>
        private BackboneDataSheet _sheetData;

        #endregion

        #region ctors

        /// <summary>
        /// Items made this way can't be updated and have no parent application.
        /// </summary>
        internal MoxieItem(BackboneDataItem dataItem) : this(dataItem, false, null) { }

        internal MoxieItem(BackboneDataItem dataItem, bool valueCanBeUpdated, MoxieApplication parentApplication)
        {
            if (dataItem == null)
            {
                throw new ArgumentNullException(nameof(dataItem));
            }

            _valueCanBeUpdated = valueCanBeUpdated;
            this._dataItem = dataItem;
            // List sheets are never updated directly and don't subscribe to ValueChanged. Their
            // changes reach the script only through the cell and collection events below.
            if (dataItem.DataType.StorageType != StorageType.ListSheet)
            {
                _dataItem.ValueChanged += this.OnDataItem_ValueChanged;
            }
            else
            {
                _valueCanBeUpdated = false;
            }

            // This is null unless the current value is a sheet. Only the value present at
            // construction is observed.
            this._sheetData = dataItem.Value as BackboneDataSheet;

            this._parentApplication = parentApplication;

            if (_sheetData != null)
            {
                _sheetData.CellValueChanged += SheetData_CellValueChanged;
                _sheetData.CollectionChanged += SheetData_CollectionChanged;
            }
        }

        #endregion

        #region IMoxieItem & IMoxieItem implementations

        public string Name => _dataItem.Name;

        public string Locator => _dataItem.Pointer.FullPath;

        public Guid Guid => _dataItem.Pointer.Guid;

        public bool IsDeleted => _dataItem.IsDeleted;

        public object Value => _dataItem.Value;

        /// <summary>
        /// Gets the parent application associated with this item, if any is associated with this item.
        /// </summary>
        public MoxieApplication ParentApplication => _parentApplication;

        /// <summary>
        /// Updates this items root data item to the given value.
        /// </summary>
        /// <param name="value"></param>
        public void UpdateItemValue(object value)
        {
            if (!_valueCanBeUpdated)
            {
                throw new System.NotSupportedException(Properties.Resources.NSItemValueUpdateNotSupported);
            }
            else
            {
                // The write runs through DataItemUpdateDispatcherAction, which the host must set
                // before any update, otherwise invoking it throws NullReferenceException.
                DataItemUpdateDispatcherAction(() =>
                {
                    var tmpval = value;
                    this._isInDataItemUpdate = true;
                    try
                    {
                    //to cast double value content as string value into double type
                    if (this._dataItem.DataType == BackboneDataType.DoubleDataType)
                    {
                        // Double items accept numeric text, so "3.5" is stored as the double 3.5;
                        // text in the machine's own format is tried next. Text that doesn't parse
                        // is assigned as given.
                        if (double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out double dval)
                            || double.TryParse(Convert.ToString(value), out dval))
                        {
                            this._dataItem.Value = dval;
                        }
                        else
                        {
                            this._dataItem.Value = tmpval;
                        }
                    }
                    else
                    {
                        this._dataItem.Value = tmpval;
                    }
                    }
                    finally
                    {
                    this._isInDataItemUpdate = false;
                    }
                });
            }
        }

        /// <summary>
        /// Determines whether the given property name exist on this item's metadata.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public bool ExistsProperty(string propertyName)
        {
            EnsureMetadataHandler();
            return _metadataHandler.ExistsProperty(propertyName);
        }

        /// <summary>
        /// Gets the value of the specified named property.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public object GetProperty(string propertyName)
        {
            EnsureMetadataHandler();
            return _metadataHandler.GetProperty(propertyName);
        }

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
        /// Sets the on value change handler.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void SetOnValueChangeHandler(Action<object, EventArgs> handler)
        {
            // This replaces any earlier handler, and null stops notifications. Each event reads
            // the field again, so the change applies to the next event.
            this._dataItemValueChangedHandler = handler;
        }

        #endregion

        #region internal methods

        /// <summary>
        /// clean up all handlers associated with
        /// </summary>
        internal void Dispose()
        {
            // The batch timer is stopped before the handler is cleared, so no new batch window
            // stays pending.
            CellUpdatesUpdateTimerDestroy();

            this._dataItemValueChangedHandler = null;
            this._dataItem.ValueChanged -= this.OnDataItem_ValueChanged;

            //clean up metadata handler if exists
            if (_metadataHandler != null)
            {
                _metadataHandler.Dispose();
            }

            //for now, clean up in backwards order
            if (_sheetData != null)
            {
                _sheetData.CollectionChanged -= SheetData_CollectionChanged;
                _sheetData.CellValueChanged -= SheetData_CellValueChanged;
            }
        }

        #endregion

        #region event handlers

        private void OnDataItem_ValueChanged(object sender, EventArgs e)
        {
            ProcessDataItemValueChanged();
        }

        private void ProcessDataItemValueChanged()
        {
            // Skips the echo of a value written by UpdateItemValue itself.
            if (_isInDataItemUpdate) return;
            var handler = this._dataItemValueChangedHandler;
            if (handler != null)
            {
                // The handler runs on the thread pool so the data item's event source is not
                // blocked. The order in which handlers run is not guaranteed.
                Task.Run(() => handler(this, EventArgs.Empty));
            }
        }

        /// <summary>
        /// Handles Cell value changes, consolidates the changes of quick succession of changes together
        /// as one notification event. and only notifies when the value change handler is not null.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SheetData_CellValueChanged(object sender, CellChangedEventArgs e)
        {
            // The first change opens a 50 ms window. Later changes arrive while the timer already
            // exists, so they join the same batch rather than restarting it.
            SingleCellChange(e);
            if (_cellUpdatesLocators.Count > 0)
            {
                //cell updates can arrive at a very fast rate.

                CellUpdatesUpdateTimerStart(50);
            }
        }

        /// <summary>
        /// Locators are collected only while a handler is set, so changes made with no handler are
        /// never reported later.
        /// </summary>
        private void SingleCellChange(CellChangedEventArgs e)
        {
            if (this._dataItemValueChangedHandler != null)
            {
                lock (_cellUpdateLock)
                {
                    if (e.Cell != null)
                    {
                        _cellUpdatesLocators.Add(e.Cell.Location.ToString());
                    }
                }
            }
        }

        private void SheetData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ProcessCellChanges(e);

            if (_cellUpdatesLocators.Count > 0)
            {
                // Row or cell collection changes use a 100 ms window, but only if no timer is
                // already pending.
                CellUpdatesUpdateTimerStart(100);
            }
        }

       /// <summary>
        /// Processes the cell changes.
        /// </summary>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void ProcessCellChanges(NotifyCollectionChangedEventArgs e)
        {
            // Both added and removed cells are reported as locators. A replace can therefore list
            // the same location twice.
            var handler = this._dataItemValueChangedHandler;
            if (handler != null)
            {
                lock (_cellUpdateLock)
                {
                if (e.NewItems != null)
                {
                    foreach (BackboneDataCell cell in e.NewItems)
                    {
                        if (cell != null)
                        {
                            _cellUpdatesLocators.Add(cell.Location.ToString());
                        }
                    }
                }

                if (e.OldItems != null)
                {
                    foreach (BackboneDataCell cell in e.OldItems)
                    {
                        if (cell != null)
                        {
                            _cellUpdatesLocators.Add(cell.Location.ToString());
                        }
                    }
                }
                }
            }
        }

        /// <summary>
        /// Ensures the metadata handler instance is not null.
        /// </summary>
        private void EnsureMetadataHandler()
        {
            // Double-checked creation gives each item exactly one handler, even on concurrent
            // first use.
            if (_metadataHandler == null)
            {
                lock (_handlerCreationGate)
                {
                    if (_metadataHandler == null)
                    {
                        //create new metadata handler for root items.
                        _metadataHandler = new MetadataLiteHandler(_dataItem, MetadataRaw, SystemMetadataRaw, this);
                    }
                }
            }
        }

        /// <summary>
        /// The handler is read before the lock. A handler cleared after this point still receives
        /// this batch.
        /// </summary>
        private void CellUpdatesTimer_Elapsed(object sender, EventArgs e)
        {
            var handler = this._dataItemValueChangedHandler;

            //destroy timer instance for next cycle.
            lock (_cellUpdateLock)
            {
                // The timer is destroyed first so that the next change starts a fresh window.
                CellUpdatesUpdateTimerDestroy();
                if (_cellUpdatesLocators.Count > 0)
                {
                    if (handler != null)
                    {
                        if (_cellUpdatesLocators.Count > 0)
                        {
                            var cellValueChanged = new MoxieCellValueChangedArgs(new string[0]);

                            // Clone the local locations collection so we can clear the member collection for further cell changes
                            cellValueChanged = new MoxieCellValueChangedArgs(this._cellUpdatesLocators.ToArray());
                            _cellUpdatesLocators.Clear();

                            Task.Run(() => handler(this, cellValueChanged));
                        }
                    }
                }
            }
        }

        private void CellUpdatesUpdateTimerDestroy()
        {
            if (_cellUpdatesTimer != null)
            {
                _cellUpdatesTimer.Stop();
                _cellUpdatesTimer.Elapsed -= CellUpdatesTimer_Elapsed;
                _cellUpdatesTimer = null;
            }
        }

        /// <summary>
        /// A timer is started only when none exists, so the interval passed while one is pending is
        /// ignored. AutoReset false makes it fire once.
        /// </summary>
        private void CellUpdatesUpdateTimerStart(int milleseconds)
        {
            if (_cellUpdatesTimer == null)
            {
                _cellUpdatesTimer = new Timer();

                _cellUpdatesTimer.AutoReset = false;
                _cellUpdatesTimer.Interval = milleseconds;
                _cellUpdatesTimer.Elapsed += CellUpdatesTimer_Elapsed;
                _cellUpdatesTimer.Start();
            }
        }

        /// <summary>
        /// These static hooks are supplied by the host. Using them while they are still null throws
        /// NullReferenceException.
        /// </summary>
        internal static Action<Action> DataItemUpdateDispatcherAction = null;
        internal static Func<ISupportsMetadata, string> MetadataRaw = null;
        internal static Func<ISupportsMetadata, string> SystemMetadataRaw = null;
        #endregion
    }
}
