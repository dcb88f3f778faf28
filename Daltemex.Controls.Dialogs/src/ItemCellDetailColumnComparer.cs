/*
 * Sorts ItemCellDetail rows for a grid by one or more named columns, each with its own direction.
 * The constructor keeps the column-to-direction map by reference. Compare walks the map's keys in
 * enumeration order and reads each column as a string through GetChildItemValue. It stops at the
 * first column that tells the two rows apart. CompareTokens compares two values as numbers when
 * both parse as doubles, and otherwise as case-insensitive ordinal text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Daltemex.Controls.StandardGrid;


namespace Daltemex.Controls.Dialogs
{
    public class ItemCellDetailColumnComparer : IComparer
    {
        /// <summary>
        /// The sort columns of this comparer.
        /// </summary>
        private Dictionary<string, ListSortDirection?> _sortDescriptions;

        public ItemCellDetailColumnComparer(Dictionary<string, ListSortDirection?> sortDescriptions)
        {
            _sortDescriptions = sortDescriptions;
        }
        /// <summary>
        /// Nulls sort before any row, and two nulls or the same reference compare equal. Any other
        /// argument that is not an ItemCellDetail throws InvalidCastException at the casts below.
        /// </summary>
        int IComparer.Compare(object x, object y)
        {
			#region Same or null
            if (x == null && y == null)
                return 0;
            if (x == y)
                return 0;
            if (x == null && y != null)
                return -1;
            if (x != null && y == null)
                return +1;
            #endregion

            IEnumerator e = _sortDescriptions.Keys.GetEnumerator();
            e.MoveNext();

            int compareResult = 0;

            foreach (string sortPropetyName in _sortDescriptions.Keys)
            {
                //
                // Extracting property value from objects to compare.
                //
                string leftValue = GetChildItemValue((ItemCellDetail)x, sortPropetyName);
                string rightValue = GetChildItemValue((ItemCellDetail)y, sortPropetyName);

                //
                // Apply sort direction to the compare result.
                //
                ListSortDirection?  sortDirection = _sortDescriptions[sortPropetyName];

                // A null direction counts as ascending. Descending swaps the arguments, which
                // flips the sign: "2" against "10" gives -1 ascending and 1 descending.
                if (sortDirection.HasValue && sortDirection.Value == ListSortDirection.Descending)
                    compareResult = this.CompareTokens(rightValue, leftValue);
                else
                    compareResult = this.CompareTokens(leftValue, rightValue);

                if (compareResult != 0)
                    break;
            }

            // Stays 0 when every column ties or the map has no keys.
            return compareResult;
        }

		#region Private methods
        
        private int CompareTokens(string left, string right)
        {
            double x, y;
            bool isLeftNumeric = double.TryParse(left, out x);
            bool isRightNumeric = double.TryParse(right, out y);
			
			#region Numeric comparison
            // Numbers sort before text. A numeric left against a non-numeric right gives -1, and
            // the reverse case below gives 1. Parsing follows the current culture.
            if (isLeftNumeric)
            {
                if (!isRightNumeric)
                    return -1;
                // If neither test fires, the values are equal and the longer text sorts first:
                // "1.0" against "1" gives Math.Sign(1 - 3) = -1.
                if (x < y)
                    return -1;
                if (y < x)
                    return 1;

                // numbers are equal, let the longer one wins
                return Math.Sign(right.Length - left.Length);
            } // if (isLeftNumeric)

			if (isRightNumeric)
                return 1;
			#endregion
			
            int ret = String.Compare(left, right, StringComparison.OrdinalIgnoreCase);

            return ret;
        }
        
        /// <summary>
        /// An unrecognised column name yields an empty string for both rows, so that column ties
        /// and the next one decides.
        /// </summary>
        private string GetChildItemValue(ItemCellDetail item, string itemToFind)
        {
            // check columns
            if (String.Compare(itemToFind, "Cell", StringComparison.OrdinalIgnoreCase) == 0)
                return item.Cell;
            if (String.Compare(itemToFind, "Name", StringComparison.OrdinalIgnoreCase) == 0)
                return item.Name;
            return String.Empty;
        }
		#endregion
    }
}
