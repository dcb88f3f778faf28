using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Daltemex.Data;
using Daltemex.Tasks.Common;

namespace Daltemex.Script.Manager.Module
{
    public class TaskLogFilter
    {
        public bool IsFiltered { get; set; }
        public string TaskName { get; set; }

        public TaskLogFilter(bool filter, string taskName)
        {
            IsFiltered = filter;
            TaskName = taskName;
        }
    }

    public class TaskColumnComparer : IComparer
    {
        /// <summary>
        /// The sort columns of this comparer.
        /// </summary>
        private Dictionary<string, ListSortDirection?> _sortDescriptions;

        public TaskColumnComparer(Dictionary<string, ListSortDirection?> sortDescriptions)
        {
            _sortDescriptions = sortDescriptions;
        }

        int IComparer.Compare(Object x, Object y)
        {
            // Validation
            if (x == null && y == null)
                return 0;

            // Same-reference items are equal without reading values.
            if (x == y)
                return 0;

            // Nulls sort before any item.
            if (x == null && y != null)
                return -1;

            if (x != null && y == null)
                return 1;

            int returnComparerResult = 0;

            // Keys are tried in order until one gives a non-zero result; with an empty dictionary
            // every pair compares equal.
            foreach (var descriptionKey in _sortDescriptions.Keys)
            {
                // Items are cast to ScriptTask, and any other item type throws
                // InvalidCastException.
                string xValue = GetChildItemValue((ScriptTask)x, descriptionKey);
                string yValue = GetChildItemValue((ScriptTask)y, descriptionKey);

                var sortDescriptionValue = _sortDescriptions[descriptionKey];

                // Determine which direction we want to sort the column by
                if (sortDescriptionValue != null &&
                    sortDescriptionValue.Value == ListSortDirection.Descending)
                    returnComparerResult = CompareTokens(yValue, xValue);
                else
                    returnComparerResult = CompareTokens(xValue, yValue);

                // If they're the same column yet, try the next comparison stage
                if (returnComparerResult == 0)
                {
                    continue;
                }

                // Otherwise, we're done
                break;
            }

            return returnComparerResult;
        }

        /// <summary>
        /// A generic comparison of the given tokens, tries to take into account whether the string is
        /// numerical or not and compares it accordingly.
        /// </summary>
        /// <param name="left">The Left Token</param>
        /// <param name="right">The right token.</param>
        /// <returns></returns>
        private int CompareTokens(string left, string right)
        {
            double leftValue, rightValue;
            var leftIsNumerical = double.TryParse(left, out leftValue);
            var rightIsNumerical = double.TryParse(right, out rightValue);

            // Numbers always sort before text, so "10" comes before "abc" no matter which
            // direction is chosen.
            if (leftIsNumerical)
            {
                if (!rightIsNumerical)
                    return -1;
                // Numbers compare by value, so "9" sorts before "10", unlike ordinal string order.
                if (leftValue < rightValue)
                    return -1;
                if (rightValue < leftValue)
                    return 1;
                // On equal values the longer text sorts first, so "1.50" comes before "1.5", and
                // identical text returns 0.
                return Math.Sign(right.Length - left.Length);
            }

            if (rightIsNumerical)
                return 1;

            // Two non-numeric values are compared ordinally, ignoring case, so "abc" and "ABC" are
            // equal.
            return string.Compare(left, right, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Finds the Column Value of the given task
        /// </summary>
        /// <param name="task">The task to search</param>
        /// <param name="itemToFind">The column you want to find
        /// This is all based off the current view columns</param>
        /// <returns></returns>
        private String GetChildItemValue(ScriptTask task, String itemToFind)
        {
            String item;
            // A missing value becomes an empty string, which is not numeric and so sorts after
            // every number.
            if (task.TryGetValue(itemToFind, out item))
                return item;
            return String.Empty;
        }
    }
}
