/*
 * Sorts ReferenceItem rows for a grid by any number of named columns, each ascending or
 * descending. The map of column names to directions is held by reference, so later edits to it
 * change how rows sort. Compare reads each column from both rows as text through
 * GetChildItemValue, in the map's key order. The first non-zero CompareTokens result decides the
 * order. CompareTokens treats two parseable doubles as numbers and falls back to case-insensitive
 * ordinal text comparison.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Daltemex.Controls.StandardGrid;


namespace Daltemex.Controls.Dialogs 
{
    public class ItemReferenceColumnComparer : IComparer
    {
        /// <summary>
        /// The sort columns of this comparer.
        /// </summary>
        private Dictionary<string, ListSortDirection?> _sortDescriptions;

        public ItemReferenceColumnComparer(Dictionary<string, ListSortDirection?> sortDescriptions)
        {
            _sortDescriptions = sortDescriptions;
        }
        /// <summary>
        /// Null and identical arguments are settled before any cast. A non-ReferenceItem argument
        /// throws InvalidCastException below.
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
                string leftValue = GetChildItemValue((ReferenceItem)x, sortPropetyName);
                string rightValue = GetChildItemValue((ReferenceItem)y, sortPropetyName);

                //
                // Apply sort direction to the compare result.
                //
                ListSortDirection?  sortDirection = _sortDescriptions[sortPropetyName];

                // Descending is applied by swapping the operands rather than negating the result.
                // A missing direction sorts ascending.
                if (sortDirection.HasValue && sortDirection.Value == ListSortDirection.Descending)
                    compareResult = this.CompareTokens(rightValue, leftValue);
                else
                    compareResult = this.CompareTokens(leftValue, rightValue);

                if (compareResult != 0)
                    break;
            }

            // 0 when the map is empty or all listed columns tie.
            return compareResult;
        }

		#region Private methods
        
        private int CompareTokens(string left, string right)
        {
            double x, y;
            bool isLeftNumeric = double.TryParse(left, out x);
            bool isRightNumeric = double.TryParse(right, out y);
			
			#region Numeric comparison
            // A number always precedes a non-number, e.g. "5" against "abc" gives -1 here and
            // "abc" against "5" gives 1 below. An empty or null string never parses, so it is
            // treated as text.
            if (isLeftNumeric)
            {
                if (!isRightNumeric)
                    return -1;
                // If neither branch returns, the values are numerically equal and the sign of the
                // length difference decides: "7" against "07" gives 1, putting the longer "07"
                // first.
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
        /// Five column names are recognised, case-insensitively. The ThumbnailImagePath column
        /// reads LocatorTypeName. Any other name returns an empty string for both rows, so it never
        /// separates them.
        /// </summary>
        private string GetChildItemValue(ReferenceItem item, string itemToFind)
        {
            // check columns
            if (String.Compare(itemToFind, "ThumbnailImagePath", StringComparison.OrdinalIgnoreCase) == 0)
                return item.LocatorTypeName;
            if (String.Compare(itemToFind, "Name", StringComparison.OrdinalIgnoreCase) == 0)
                return item.Name;
            if (String.Compare(itemToFind, "Location", StringComparison.OrdinalIgnoreCase) == 0)
                return item.Location;
            if (String.Compare(itemToFind, "Details", StringComparison.OrdinalIgnoreCase) == 0)
                return item.Details;
            if (String.Compare(itemToFind, "FullText", StringComparison.OrdinalIgnoreCase) == 0)
                return item.FullText;

            return String.Empty;
        }
		#endregion
    }
}
