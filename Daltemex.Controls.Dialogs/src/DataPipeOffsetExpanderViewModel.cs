/*
 * Holds the checkbox, mode and lookup state of the data-pipe offset expander and raises
 * PropertyChanged so bound views follow it. Checking the row, column or sheet offset opens the
 * expander and switches to offset mode. LookupMode and OffsetMode are kept as opposites, or both
 * null, by writing each other's field in their setters. UpdateViewModelBasedOnSelection fills this
 * state from a locator string by tokenizing it, with DialogHelpers pulling the lookup column and
 * field out of the resource name. LookupRangeIsValid combines the lookup fields into one check.
 */
using System.ComponentModel;

using Daltemex.BackboneShared;
using Daltemex.Data;

namespace Daltemex.Controls.Dialogs
{
    public class DataPipeOffsetExpanderViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        private bool _columnOffsetIsChecked;

        private bool _dataOffsetsAreEnabled;

        private bool _dataOffsetsLookupAreEnabled;

        private string _fieldName;

        /// <summary>
        /// Starts false, as does _offsetMode, so both modes read false until either mode setter
        /// runs; after that they are opposites or both null.
        /// </summary>
        private System.Nullable<bool> _lookupMode = false;

        private bool _lookupAreEnabled;

        private string _lookupColumn;

        private string _lookupRange;

        private bool _rowOffsetIsChecked;

        private bool _sheetOffsetExpanderIsOn;

        private bool _sheetOffsetIsChecked;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool ColumnOffsetIsChecked
        {
            get
            {
                return this._columnOffsetIsChecked;
            }
            set
            {
                // The equality guard skips notification and side effects when the value is
                // unchanged.
                if (this._columnOffsetIsChecked != value)
                {
                    this._columnOffsetIsChecked = value;
                    this.OnPropertyChanged("ColumnOffsetIsChecked");
                    // Only checking has side effects; unchecking leaves the expander open and the
                    // mode as it was.
                    if (value)
                    {
                        this.SheetOffsetExpanderIsOn = true;
                        // Going through the property rather than the field also sets LookupMode to
                        // false and raises both notifications.
                        this.OffsetMode = true;
                    }
                }
            }
        }

        public bool DataOffsetsAreEnabled
        {
            get
            {
                return this._dataOffsetsAreEnabled;
            }
            set
            {
                if (this._dataOffsetsAreEnabled != value)
                {
                    this._dataOffsetsAreEnabled = value;
                    this.OnPropertyChanged("DataOffsetsAreEnabled");
                }
            }
        }

        public bool DataOffsetsLookupAreEnabled
        {
            get
            {
                return this._dataOffsetsLookupAreEnabled;
            }
            set
            {
                if (this._dataOffsetsLookupAreEnabled != value)
                {
                    this._dataOffsetsLookupAreEnabled = value;
                    this.OnPropertyChanged("DataOffsetsLookupAreEnabled");
                }
            }
        }

        public string FieldName
        {
            get
            {
                return this._fieldName;
            }
            set
            {
                if (this._fieldName != value)
                {
                    this._fieldName = value;
                    this.OnPropertyChanged("FieldName");
                }
            }
        }

        public bool LookupAreEnabled
        {
            get
            {
                return this._lookupAreEnabled;
            }
            set
            {
                if (this._lookupAreEnabled != value)
                {
                    this._lookupAreEnabled = value;
                    this.OnPropertyChanged("LookupAreEnabled");
                }
            }
        }

        public string LookupColumn
        {
            get
            {
                return this._lookupColumn;
            }
            set
            {
                if (this._lookupColumn != value)
                {
                    this._lookupColumn = value;
                    this.OnPropertyChanged("LookupColumn");
                }
            }
        }

        public System.Nullable<bool> LookupMode
        {
            get
            {
                return this._lookupMode;
            }
            // There is no equality guard here, so every assignment raises both notifications even
            // when the value is the same.
            set
            {
                // Null clears both modes; true here makes offset mode false.
                this._offsetMode = value == null ? null : !value;
                this._lookupMode = value;
                // Both names are raised because this setter changes _offsetMode directly,
                // bypassing the OffsetMode setter.
                this.OnPropertyChanged("LookupMode");
                this.OnPropertyChanged("OffsetMode");
            }
        }

        public string LookupRange
        {
            get
            {
                return this._lookupRange;
            }
            set
            {
                if (this._lookupRange != value)
                {
                    this._lookupRange = value;
                    this.OnPropertyChanged("LookupRange");
                }
            }
        }

        /// <summary>
        /// Computed on each read and never announced through PropertyChanged, so bindings to it do
        /// not refresh by themselves. For example, lookups enabled with column "B" and range
        /// "A1:A10" but an empty FieldName gives false.
        /// </summary>
        public bool LookupRangeIsValid
        {
            get
            {
                return this._lookupAreEnabled && !string.IsNullOrEmpty(this.LookupColumn) && !string.IsNullOrEmpty(this.LookupRange) && !string.IsNullOrEmpty(this.FieldName);
            }
        }

        private System.Nullable<bool> _offsetMode = false;

        public System.Nullable<bool> OffsetMode
        {
            get
            {
                return this._offsetMode;
            }
            // Like LookupMode, this has no equality guard and always raises both notifications.
            set
            {
                this._offsetMode = value;
                // This mirrors LookupMode's setter.
                this._lookupMode = value == null ? null : !value;
                this.OnPropertyChanged("OffsetMode");
                this.OnPropertyChanged("LookupMode");
            }
        }

        public bool RowOffsetIsChecked
        {
            get
            {
                return this._rowOffsetIsChecked;
            }
            set
            {
                if (this._rowOffsetIsChecked != value)
                {
                    this._rowOffsetIsChecked = value;
                    this.OnPropertyChanged("RowOffsetIsChecked");
                    if (value)
                    {
                        this.SheetOffsetExpanderIsOn = true;
                        // Setting OffsetMode through the property flips LookupMode to false.
                        this.OffsetMode = true;
                    }
                }
            }
        }

        public bool SheetOffsetExpanderIsOn
        {
            get
            {
                return this._sheetOffsetExpanderIsOn;
            }
            set
            {
                if (this._sheetOffsetExpanderIsOn != value)
                {
                    this._sheetOffsetExpanderIsOn = value;
                    this.OnPropertyChanged("SheetOffsetExpanderIsOn");
                }
            }
        }
        public bool SheetOffsetIsChecked
        {
            get
            {
                return this._sheetOffsetIsChecked;
            }
            set
            {
                if (this._sheetOffsetIsChecked != value)
                {
                    this._sheetOffsetIsChecked = value;
                    this.OnPropertyChanged("SheetOffsetIsChecked");
                    if (value)
                    {
                        // Like the row and column checkboxes, checking the sheet offset opens the
                        // expander and selects offset mode.
                        this.SheetOffsetExpanderIsOn = true;
                        this.OffsetMode = true;
                    }
                }
            }
        }
        /// <summary>
        /// Static so it can be called with any view model; a null view model or an empty locator
        /// leaves everything unchanged. The offset checkboxes are only ever set to true here and
        /// never cleared, so state from an earlier call stays.
        /// </summary>
        public static void UpdateViewModelBasedOnSelection(DataPipeOffsetExpanderViewModel viewModel, string locator)
        {
            if (viewModel == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(locator))
            {
                // The "[S" test runs before tokenizing, so a locator that also has a lookup first
                // gets offset mode here and then lookup mode from the resource token below.
                if (locator.Contains("[S"))
                {
                    viewModel.SheetOffsetIsChecked = true;
                }
                // Decided once for the whole locator, so it governs how every token below is
                // handled.
                var hasLookup = locator.Contains("<Lookup");
                var locatorTokens = LocatorTokenizer.Parse(locator);
                foreach (LocatorToken token in locatorTokens)
                {
                    string value;
                    if (token.Type == LocatorTokenType.Resource)
                    {
                        // The first resource token in a lookup locator ends the scan after it sets
                        // the field and column. Tokens after it are never read, so they set
                        // neither LookupRange nor any offset.
                        if (hasLookup)
                        {
                            viewModel.SheetOffsetExpanderIsOn = true;
                            // Setting LookupMode to true also sets OffsetMode to false, overriding
                            // any offset mode chosen earlier in this call.
                            viewModel.LookupMode = true;
                            viewModel.FieldName = DialogHelpers.GetLookupMetadataField(token.Name);
                            value = DialogHelpers.GetLookupColumn(token.Name);

                            viewModel.LookupColumn = value;
                            break;
                        }
                    }
                    // A token that is itself a cell is used directly; for a range, the dynamics of
                    // its first inner token stand for the whole range.
                    var cellToken = token as CellLocatorToken;
                    if (token.Type == LocatorTokenType.Range && token.InnerTokens.Count > 0)
                    {
                        cellToken = token.InnerTokens[0] as CellLocatorToken;
                        if (hasLookup)
                        {
                            viewModel.LookupRange = token.Name;
                        }
                    }
                    else if (cellToken != null)
                    {
                        if (hasLookup)
                        {
                            // A single cell in a lookup locator clears the range, which leaves
                            // LookupRangeIsValid false.
                            viewModel.LookupRange = string.Empty;
                        }
                    }
                    if (cellToken != null)
                    {
                        // HasFlag(Both) needs every bit of Both to be set. Each matching branch
                        // continues to the next token, so at most one of the three tests applies
                        // per cell.
                        if (cellToken.Dynamics.HasFlag(Daltemex.Data.DynamicRowColumn.Both))
                        {
                            viewModel.RowOffsetIsChecked = true;
                            viewModel.ColumnOffsetIsChecked = true;
                            continue;
                        }
                        if (cellToken.Dynamics.HasFlag(Daltemex.Data.DynamicRowColumn.Rows))
                        {
                            viewModel.RowOffsetIsChecked = true;
                            continue;
                        }
                        if (cellToken.Dynamics.HasFlag(Daltemex.Data.DynamicRowColumn.Columns))
                        {
                            viewModel.ColumnOffsetIsChecked = true;
                            continue;
                        }
                    }
                }
            }
        }
         
        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps a handler removed between the null check and
            // the call from causing a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
