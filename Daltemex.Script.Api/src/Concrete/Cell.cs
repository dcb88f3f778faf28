using System;

namespace Daltemex.Script.Api.Concrete
{
    /// <summary>
    /// The cell class provides a mechanism for interacting with a spreadsheet cell.
    /// </summary>
    public class Cell : ICell
    {
        #region Fields ...

        /// <summary>
        /// Backing field for the <see cref="Sheet"/> property.
        /// </summary>
        private readonly Sheet _Sheet;

        /// <summary>
        /// Provides access to cell location conversions.
        /// </summary>
        private readonly ICellLocationConverter _CellLocationConverter = new CellLocationConverter();

        /// <summary>
        /// A flag indicating if the <see cref="_CachedValue"/> is valid.
        /// </summary>
        private bool _HasCachedValue;

        /// <summary>
        /// A value to cache for this cell;
        /// </summary>
        private string _CachedValue = string.Empty;

        /// <summary>
        /// Value lock object.
        /// </summary>
        private readonly object _ValueLockObject = new object();

        /// <summary>
        /// Starting Cell Area row number.
        /// </summary>
        private readonly int _RowNumber;

        /// <summary>
        /// Starting Cell Area column number.
        /// </summary>
        private readonly int _ColumnNumber;

        #endregion

        #region Internal Events ...

        /// <summary>
        /// Provides an event that is raised when a cell's <see cref="Value"/> is assigned.
        /// </summary>
#pragma warning disable 67
        internal static event EventHandler<CellValueAssignmentEventArgs> ValueAssigned;
#pragma warning restore 67

        /// <summary>
        /// Provides a mechanism for raising the <see cref="ValueAssigned"/> event.
        /// </summary>
        private static void OnValueAssigned(string cellFullPath, string value)
        {
            // The handler is read twice, so unsubscribing between the check and the call can raise
            // NullReferenceException.
            if (ValueAssigned != null)
            {
                // Static event with a null sender; handlers identify the cell by the full path in
                // the arguments.
                ValueAssigned(null, new CellValueAssignmentEventArgs(cellFullPath, value));
            }
        }

        #endregion

        #region Constructors ...

        /// <summary>
        /// Trivial constructor.
        /// </summary>
        /// <param name="sheet">
        /// The parent sheet.  Canno be null.
        /// </param>
        internal Cell(Sheet sheet, int columnNumber, int rowNumber)
        {
            _Sheet = sheet;
            _ColumnNumber = columnNumber;
            _RowNumber = rowNumber;
        }

        #endregion

        #region Public Properties ...

        /// <summary>
        /// Provides the parent sheet of the cell.
        /// </summary>
        public ISheet Sheet
        {
            get
            {
                return _Sheet;
            }
        }

        /// <summary>
        /// Gets or sets the value for the cell.
        /// </summary>
        public string Value
        {
            get
            {
                // The cached value wins only while the sheet is caching; once caching ends the
                // pending and host values are read again.
                if (_Sheet.Data.IsCachingUpdates && _HasCachedValue)
                {
                    // We're caching updates and have a cached value.
                    return _CachedValue;
                }

                // Get the uncommitted value.
                string pendingValue = _Sheet.Data.GetPendingUpdates(this.Sheet.FullPath, ColumnNumber, RowNumber);
                // Null means no pending update; an empty string is a real pending value and is
                // returned as is.
                if (pendingValue != null)
                {
                    // We have an uncommitted value.
                    return pendingValue;
                }

                // Get the host value.
                return _Sheet.Data.Application.SynchronousDataHelper.GetCellValue(_Sheet.FullPath, RowNumber, ColumnNumber);


            }
            // The cache is reset when not caching, so a value cached earlier cannot outlive a
            // caching session.
            set
            {
                // Update the cache if we are caching updates.
                if (_Sheet.Data.IsCachingUpdates)
                {
                    _CachedValue = value;
                    _HasCachedValue = true;
                }
                else
                {
                    _CachedValue = string.Empty;
                    _HasCachedValue = false;
                }

                // Post the updated value..
                _Sheet.Data.UpdateCell(this.Sheet.FullPath, ColumnNumber, RowNumber, value);

                // Raise internal ValueAssigned event.
                OnValueAssigned(FullPath, value);
            }
        }

        /// <summary>
        /// Provides access to the row number of the cell.
        /// </summary>
        public int RowNumber
        {
            get
            {
                return _RowNumber;
            }
        }

        /// <summary>
        /// Provides access to the column number of the cell.
        /// </summary>
        public int ColumnNumber
        {
            get
            {
                return _ColumnNumber;
            }
        }

        /// <summary>
        /// Provides access to the column name of the cell.
        /// </summary>
        public string ColumnName
        {
            get
            {
                // Throws ArgumentOutOfRangeException for columns outside 1 to 199, so Name and
                // FullPath throw as well.
                return _CellLocationConverter.ToColumnName(ColumnNumber);
            }
        }

        /// <summary>
        /// Provides access to the name of the cell (i.e. "B12").
        /// </summary>
        public string Name
        {
            get
            {
                // Column 28, row 12 gives "AB12".
                return ColumnName + RowNumber;
            }
        }

        /// <summary>
        /// Provides access to the full path of the cell (i.e. "Sheet1!B12").
        /// </summary>
        public string FullPath
        {
            get
            {
                return Sheet.FullPath + "!" + Name;
            }
        }

        #endregion
    }
}
