using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Daltemex.Script.Module;

namespace Daltemex.Script.Manager.Module
{
    /// <summary>
    /// Orders listed script items column by column in the order the sort descriptions were added,
    /// with numeric values placed before text in each column.
    /// </summary>
    public class ScriptEngineComparer : IComparer
    {
        #region Fields

        /// <summary>
        /// Keys are column names read from each item and the value is the direction; a null
        /// direction sorts ascending.
        /// </summary>
        private Dictionary<string, ListSortDirection?> _sortDescriptions;
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptEngineComparer"/> class.
        /// </summary>
        public ScriptEngineComparer(Dictionary<string, ListSortDirection?> sortDescriptions)
        {
            _sortDescriptions = sortDescriptions;
        }
        #endregion

        #region Implemented Interfaces

        #region IComparer

        /// <summary>
        ///     https://msdn.microsoft.com/en-us/library/yhh3k0bb(v=vs.110).aspx
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        int IComparer.Compare(object x, object y)
        {
            // Nulls sort first; two nulls or the same reference compare equal without reading any
            // column.
            if (x == null && y == null)
            {
                return 0;
            }
            if (x == y)
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }

            var enumerator = (IEnumerator)_sortDescriptions.Keys.GetEnumerator();
            enumerator.MoveNext();
            int result = 0;
            // Later columns only break ties left by earlier ones; the loop stops at the first
            // column that differs, and with no columns the result stays 0.
            foreach (var column in _sortDescriptions.Keys)
            {
                // Both items are cast, so any non-null element that is not a MoxieFolderItem
                // throws InvalidCastException.
                var left = GetChildItemValue((MoxieFolderItem)x, column);
                var right = GetChildItemValue((MoxieFolderItem)y, column);
                var direction = _sortDescriptions[column];
                if (direction == System.ComponentModel.ListSortDirection.Descending)
                {
                    // Descending swaps the operands instead of negating the result, so the
                    // numbers-before-text rule is also reversed.
                    result = CompareTokens(right, left);
                }
                else
                {
                    result = CompareTokens(left, right);
                }

                if (result != 0)
                {
                    break;
                }
            }
            return result;
        }


        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Just a small convenient bit of code to get the first matching capture.
        /// </summary>
        /// <param name="match">The regex match.</param>
        /// <returns></returns>
        private string CapturedStringFromMatch(Match match)
        {
            return match.Captures[0].Value;
        }

        private int CompareTokens(string left, string right)
        {
            double leftIsNumeric, rightIsNumeric;
            // Parsing uses the current culture, so "1,5" may be a number in one culture and text
            // in another.
            var leftIsDouble = double.TryParse(left, out leftIsNumeric);
            var rightIsDouble = double.TryParse(right, out rightIsNumeric);
            // if left is number
            if (leftIsDouble)
            {
                // if right is not number, numbers are before everything else
                if (!rightIsDouble)
                {
                    return -1;
                }
                // if left numbers is lower then right
                if (leftIsNumeric < rightIsNumeric)
                {
                    return -1;
                }
                // if left numbers is higher then right
                if (rightIsNumeric < leftIsNumeric)
                {
                    return 1;
                }
                // numbers are the same except some leading zeroes (that's why we are here)
                // lets say that the left one is bigger if it has fewer zeroes than right one
                return Math.Sign(right.Length - left.Length);
            }
            // if left is not a number, but right is then return as right is before everything else
            if (rightIsDouble)
            {
                return 1;
            }
            // if both are not numbers then we will make simple string compare
            return string.Compare(left, right, StringComparison.OrdinalIgnoreCase);
        }

        private string GetChildItemValue(MoxieFolderItem task, string itemToFind)
        {
            string update;
            if (task.TryGetValue(itemToFind, out update))
            {
                return update;
            }
            // An absent column is treated as empty text rather than as null.
            return string.Empty;
        }

        #endregion
    }
}
