using System;
using System.ComponentModel;
using Daltemex.Data;

namespace Daltemex.Controls
{
    /// <summary>
    /// Checkbox state for the data-pipe offset expander. Turning any offset on also opens the
    /// expander; turning one off leaves the expander as it is.
    /// </summary>
    public class DataPipeOffsetExpanderViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged fields

        event PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Notify listeners if one of the INotifyPropertyChanged properties changes.
        /// </summary>

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        #endregion

        #region INotifyPropertyChanged helper methods

        /// <summary>
        /// The handler is copied to a local first so a listener removed between the null check and
        /// the call cannot leave a null to invoke.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = _propertyChanged;
            if (handler != null)
            {  //fire the event
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Data Members

        /// <summary>
        /// If there is valid non-sheet reference data available, then these offsets
        ///   providing datapipe offset support are enabled; else they are disabled.
        /// </summary>
        private bool _dataOffsetsAreEnabled;
        /// <summary>
        /// Determines whether the Column Offset checkbox is checked.
        /// </summary>
        private bool _columnOffsetIsChecked;
        /// <summary>
        /// Determines whether the Row Offset checkbox is checked.
        /// </summary>
        private bool _rowOffsetIsChecked;
        /// <summary>
        /// Determines whether the Sheet Offset checkbox is checked.
        /// </summary>
        private bool _sheetOffsetIsChecked;
        /// <summary>
        /// Indicates whether the Sheet Offset Expander (the one that is
        /// turned on when the Sheet Offset button is clicked) is on.
        /// </summary>
        private bool _sheetOffsetExpanderIsOn;
        #endregion

        #region Properties

        public bool DataOffsetsAreEnabled
        {
            get
            {
                return _dataOffsetsAreEnabled;
            }
            set
            {
                // Notifies only on a real change, so setting the same value again raises nothing.
                if (_dataOffsetsAreEnabled != value)
                {
                    _dataOffsetsAreEnabled = value;
                    OnPropertyChanged("DataOffsetsAreEnabled");
                }
            }
        }

        public bool ColumnOffsetIsChecked
        {
            get
            {
                return _columnOffsetIsChecked;
            }
            set
            {
                if (_columnOffsetIsChecked != value)
                {
                    _columnOffsetIsChecked = value;
                    OnPropertyChanged("ColumnOffsetIsChecked");
                    // When a column offset gets turned on, we want to make sure that
                    //   the containing expander is also turned on.
                    if (value == true)
                    {
                        SheetOffsetExpanderIsOn = true;
                    }
                }
            }
        }

        public bool RowOffsetIsChecked
        {
            get
            {
                return _rowOffsetIsChecked;
            }
            set
            {
                if (_rowOffsetIsChecked != value)
                {
                    _rowOffsetIsChecked = value;
                    OnPropertyChanged("RowOffsetIsChecked");
                    // When a row offset gets turned on, we want to make sure that
                    //   the containing expander is also turned on.
                    if (value == true)
                    {
                        SheetOffsetExpanderIsOn = true;
                    }
                }
            }
        }
        public bool SheetOffsetIsChecked
        {
            get
            {
                return _sheetOffsetIsChecked;
            }
            set
            {
                if (_sheetOffsetIsChecked != value)
                {
                    _sheetOffsetIsChecked = value;
                    OnPropertyChanged("SheetOffsetIsChecked");
                    // When a sheet offset gets turned on, we want to make sure that
                    //   the containing expander is also turned on.
                    if (value == true)
                    {
                        SheetOffsetExpanderIsOn = true;
                    }
                }
            }
        }
        public bool SheetOffsetExpanderIsOn
        {
            get
            {
                return _sheetOffsetExpanderIsOn;
            }
            set
            {
                if (_sheetOffsetExpanderIsOn != value)
                {
                    _sheetOffsetExpanderIsOn = value;
                    OnPropertyChanged("SheetOffsetExpanderIsOn");
                }
            }
        }

        /// <summary>
        /// Only ever turns flags on, never off, so checkboxes already ticked stay ticked. A null
        /// view model or an empty locator changes nothing.
        /// </summary>
        public static void UpdateViewModelBasedOnSelection(DataPipeOffsetExpanderViewModel viewModel, string locator)
        {
            if (viewModel == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(locator))
            {
                // Any "[S" anywhere in the locator counts as a sheet offset.
                if (locator.Contains("[S"))
                {
                    viewModel.SheetOffsetIsChecked = true;
                }

                LocatorTokenCollection coll = LocatorTokenizer.Parse(locator);
                foreach (LocatorToken lt in coll)
                {
                    CellLocatorToken clt = lt as CellLocatorToken;
                    // For a coded token, the cell is its first inner token.
                    if (lt.Type == LocatorTokenType.Coded && lt.InnerTokens.Count > 0)
                    {
                        clt = lt.InnerTokens[0] as CellLocatorToken;
                    }

                    if (clt != null)
                    {
                        // Dynamic is tested first, and it turns on both row and column.
                        if (clt.Dynamics.HasFlag(DynamicRowColumn.Dynamic))
                        {
                            viewModel.RowOffsetIsChecked = true;
                            viewModel.ColumnOffsetIsChecked = true;
                            break;
                        }
                        else if(clt.Dynamics.HasFlag(DynamicRowColumn.DynamicRow))
                        {
                            viewModel.RowOffsetIsChecked = true;
                            break;  // so that we stop at the first cell found within this locator
                        }
                        else if (clt.Dynamics.HasFlag(DynamicRowColumn.DynamicColumn))
                        {
                            viewModel.ColumnOffsetIsChecked = true;
                            break;  // so that we stop at the first cell found within this locator
                        }
                        // The first cell token ends the scan even when it carries no dynamic flag.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null or empty input unchanged. Drops every "^" and, when a sheet reference is
        /// present, cuts everything from the bracket after the first "!" to the last "]". For
        /// example, "P![S1]C4" becomes "P!C4".
        /// </summary>
        public static string GetDatapipeLocatorWithoutSheetReferencesAndOffsets(string currentLocator)
        {
            if (string.IsNullOrEmpty(currentLocator))
            {
                return currentLocator;
            }

            string ret = currentLocator.Replace("^", "");

            if (ret.Contains("[S"))
            {
                ret = ret.Substring(0, ret.IndexOf("![", StringComparison.OrdinalIgnoreCase) + 1);
                ret += currentLocator.Substring(currentLocator.LastIndexOf("]", StringComparison.OrdinalIgnoreCase)+1);
            }

            // The tail is taken from the original string, so it may still hold "^"; this second
            // Replace removes those.
            return ret.Replace("^", "");
        }

        #endregion
    }
}
