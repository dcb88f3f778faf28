/*
 * View model for a filter dialog that splits a filter expression into a field token, an operator
 * and a match value, and rebuilds the expression whenever any of the three changes. The
 * constructor parses the incoming string into the three parts, and each part's change callback
 * regenerates Filter and re-queries the Copy and OK commands. Validation accepts either all three
 * parts empty or all three filled, and it gates both Copy and OK. OK and Close end the dialog
 * through View, which must be set before either command runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Daltemex.Controls.Commands;

using Daltemex.Presentation.Wayfinding;

namespace Daltemex.Presentation.Controls
{
    /// <summary>
    /// Represents the view model for the Wayfinding filter Window
    /// </summary>
    public sealed class WayfindingFilterModel : DependencyObject
    {
        public ICommand CopyFilterCommand {get { return _CopyFilterCommand; }}
        private DelegateCommand<object> _CopyFilterCommand;

        public ICommand OkCommand { get { return _OKCommand; } }
        public ICommand CloseCommand { get { return _CloseCommand; } }
        private DelegateCommand<object> _CloseCommand;
        private DelegateCommand<object> _OKCommand;

        public Window View { get; set; }

        #region Dependency Properties
        /// <summary>
        /// Token and operator choices; these are the same strings EnsureStringParsing recognises
        /// and writes back.
        /// </summary>
        public static readonly List<string> FilterTokens = new List<string>() { "tag", "name" };
        public static readonly List<string> FilterOperatorsTokens = new List<string>(){ "equals", "contains" };

        /// <summary>
        /// Filter has no change callback of its own. It is rebuilt from the three component
        /// properties below and is never parsed back into them.
        /// </summary>
        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter", typeof(string),
            typeof(WayfindingFilterModel), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty SelectedFilterTokenProperty = DependencyProperty.Register("SelectedFilterToken", typeof(string),
            typeof(WayfindingFilterModel), new UIPropertyMetadata(string.Empty, FilterComponentChanged));

        public static readonly DependencyProperty SelectedFilterOperatorProperty = DependencyProperty.Register("SelectedFilterOperator", typeof(string),
            typeof(WayfindingFilterModel), new UIPropertyMetadata(string.Empty, FilterComponentChanged));

        public static readonly DependencyProperty MatchValueProperty = DependencyProperty.Register("MatchValue", typeof(string),
            typeof(WayfindingFilterModel), new UIPropertyMetadata(string.Empty, FilterComponentChanged));

        public string Filter
        {
            get { return GetValue(FilterProperty) as string; }
            set { SetValue(FilterProperty, value); }
        }

        public string SelectedFilterToken
        {
            get { return GetValue(SelectedFilterTokenProperty) as string; }
            set { SetValue(SelectedFilterTokenProperty, value); }
        }
        public string SelectedFilterOperator
        {
            get { return GetValue(SelectedFilterOperatorProperty) as string; }
            set { SetValue(SelectedFilterOperatorProperty, value); }
        }
        public string MatchValue
        {
            get { return GetValue(MatchValueProperty) as string; }
            set { SetValue(MatchValueProperty, value); }
        }
        #endregion

        #region Breakdown of Dependency Properties

        // If one property change -> trigger a change to Filter

        private static void FilterComponentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // WPF calls this only when the stored value actually differs, so assigning an empty
            // string to a part that is already empty does not rebuild Filter.
            var model = d as WayfindingFilterModel;
            if (model != null)
            {
                model.UpdateFilterString();
                model.RefreshCommands();
            }
        }

        private void RefreshCommands()
        {
            _CopyFilterCommand.RaiseCanExecuteChanged();
            _OKCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Splits the input with the helper and maps each recognised word back to its canonical
        /// token; anything unrecognised clears that part. Each assignment fires
        /// FilterComponentChanged, so Filter is rebuilt from partly updated parts until MatchValue
        /// is set last. A null parse result leaves every part at its empty default.
        /// </summary>
        private void EnsureStringParsing(string inputString)
        {
            var tokenPieces = MapFilterExpressionHelper.ParseString(inputString);
            if (tokenPieces == null)
            {
                return;
            }

            if (MapFilterExpressionHelper.IsStringAToken(tokenPieces[0], "name"))
            {
                SelectedFilterToken = "name";
            }
            else if (MapFilterExpressionHelper.IsStringAToken(tokenPieces[0], "tag"))
            {
                SelectedFilterToken = "tag";
            }
            else
            {
                SelectedFilterToken = String.Empty;
            }

           if (MapFilterExpressionHelper.IsStringAToken(tokenPieces[1], "contains"))
            {
                SelectedFilterOperator = "contains";
            }
            else if (MapFilterExpressionHelper.IsStringAToken(tokenPieces[1], "equals"))
            {
                SelectedFilterOperator = "equals";
            }
            else
            {
                SelectedFilterOperator = String.Empty;
            }

            MatchValue = tokenPieces[2];
            ValidateFilter();
            RefreshCommands();
        }

        #endregion

        #region Validation

        private bool _IsValid = true;

        /// <summary>
        /// Mixed states are invalid. For example, token "tag", operator empty and value "x" sets
        /// _IsValid to false, while all empty or all set sets it to true.
        /// </summary>
        private void ValidateFilter()
        {
            if (string.IsNullOrEmpty(SelectedFilterToken) && string.IsNullOrEmpty(SelectedFilterOperator) && string.IsNullOrEmpty(MatchValue))
            {
                _IsValid = true;
                return;
            }

            if (!string.IsNullOrEmpty(SelectedFilterToken) && !string.IsNullOrEmpty(SelectedFilterOperator) && !string.IsNullOrEmpty(MatchValue))
            {
                _IsValid = true;
                return;
            }

            _IsValid = false;

        }
        #endregion

        #region Helpers

        private void UpdateFilterString()
        {
            StringBuilder newFilterValue = new StringBuilder();

            // Should look like this: name contains fruit
            newFilterValue.Append(SelectedFilterToken).Append(" ");
            newFilterValue.Append(SelectedFilterOperator).Append(" ");
            // A value containing a space is quoted. Token "name", operator "contains" and value
            // "red apple" produce: name contains "red apple".
            if (MatchValue.Contains(" "))
            {
                newFilterValue.Append("\"").Append(MatchValue).Append("\"");
            }
            else
            {
                newFilterValue.Append(MatchValue);
            }
            
            //Then update the filter
            Filter = newFilterValue.ToString();
        }

        private void ClosePressed()
        {
            // Setting DialogResult on a window opened with ShowDialog closes it, so View must
            // already hold that window.
            View.DialogResult = false;
        }

        private void OkPressed()
        {
            View.DialogResult = true;
        }

        private void CopyFilter()
        {
            // Clipboard errors are caught and ignored, so the command does nothing visible when
            // the clipboard is unavailable.
            try
            {
                Clipboard.SetText(Filter, TextDataFormat.UnicodeText);
            }
            catch (Exception)
            {
            }
        }

        private bool CanCopyFilter()
        {
            return IsValidFilter();
        }

        #endregion

        #region Constructor

        public WayfindingFilterModel(string filter)
        {
            // The commands must exist before EnsureStringParsing runs, because its property
            // assignments trigger RefreshCommands, which dereferences the command fields.
            _CopyFilterCommand = new DelegateCommand<object>(p => CopyFilter(), p => CanCopyFilter());
            _CloseCommand = new DelegateCommand<object>(p => ClosePressed());
            _OKCommand = new DelegateCommand<object>(p => OkPressed(), p => IsValidFilter());
            EnsureStringParsing(filter);
        }


        #endregion

        #region Commands

        

        /// <summary>
        /// Re-runs validation on every call, so CanExecute always reflects the current parts rather
        /// than a stale _IsValid.
        /// </summary>
        private bool IsValidFilter()
        {
            ValidateFilter();
            return _IsValid;
        }

        #endregion
    }
}
