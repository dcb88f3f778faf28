/*
 * Sorts folders, items and other objects in a natural order, where names split into runs of
 * letters and runs of digits, and digit runs compare by numeric value. The IComparer entry point
 * puts nulls first and folders ahead of items in either direction. It then compares two folders or
 * two items by Name, and anything else by ToString. The chosen strings are swapped for descending
 * order and passed to the public string Compare, which walks the regex tokens of both sides in
 * step and hands each pair to CompareTokens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;

using Daltemex.Data;

namespace Daltemex.DataManager
{
    public class BackboneDataComparer : IComparer
    {
        /// <summary>
        /// Each match skips leading non-word characters, then takes either a run of word characters
        /// without digits or a run of digits, so "Item10b" yields "Item", "10" and "b"; trailing
        /// separators yield no token.
        /// </summary>
        static Regex sRegex = new Regex(@"[\W\.]*([\w-[\d]]+|[\d]+)", RegexOptions.Compiled);

        private ListSortDirection? _sortDirection = ListSortDirection.Ascending;

        /// <summary>
        /// A null direction becomes Ascending, so _sortDirection is never null after construction;
        /// each construction also rebuilds the shared static regex.
        /// </summary>
        public BackboneDataComparer(ListSortDirection? sortDirection)
        {
            if (sortDirection.HasValue)
                _sortDirection = sortDirection;
            else
                _sortDirection = ListSortDirection.Ascending;

            sRegex = new Regex(@"[\W\.]*([\w-[\d]]+|[\d]+)", RegexOptions.Compiled);
        }

        int IComparer.Compare(object x, object y)
        {
            if (x == null && y == null)
                return 0;

            if (x == null && y != null)
                return -1;

            if (x != null && y == null)
                return 1;

            if (x == y)
                return 0;

            // Does not matter if ascending or descending - we group folders and items in folders by type
            // in sort - Folders sorted first then their data items (data points always at bottom of list)
            if (x is BackboneDataFolder && y is BackboneDataItem)
                return -1;

            // Does not matter if ascending or descending - we group folders and items in folders by type
            // in sort - Folders sorted first then their data items (data points always at bottom of list)
            if (x is BackboneDataItem && y is BackboneDataFolder)
                return 1;


            // Two items that are the same type
            string leftString = string.Empty;
            string rightString = string.Empty;

            if (x as BackboneDataFolder != null)
            {
                leftString = (x as BackboneDataFolder).Name;
                rightString = (y as BackboneDataFolder).Name;

                if (_sortDirection == ListSortDirection.Ascending)
                    return this.Compare(leftString, rightString);
                else
                    return this.Compare(rightString, leftString);
            }
            if (x as BackboneDataItem != null)
            {
                leftString = (x as BackboneDataItem).Name;
                rightString = (y as BackboneDataItem).Name;

                if (_sortDirection == ListSortDirection.Ascending)
                    return this.Compare(leftString, rightString);
                else
                    return this.Compare(rightString, leftString);
            }
            
            // Do string comparisions
            leftString = x.ToString();
            rightString = y.ToString();

            if (_sortDirection == ListSortDirection.Ascending)
                return this.Compare(leftString, rightString);
            else
                return this.Compare(rightString, leftString);
        }

        public int Compare(string x, string y)
        {
            if (x == y)
                return 0;

            MatchCollection xMatches = sRegex.Matches(x);
            MatchCollection yMatches = sRegex.Matches(y);

            // The y tokens are advanced by hand alongside the foreach over x. If x still has
            // tokens when y runs out, x sorts after y; if y has tokens left over, x sorts before
            // it, so "Item" comes before "Item 2".
            IEnumerator yEnumerator = yMatches.GetEnumerator();

            foreach (Match xMatch in xMatches)
            {
                if (!yEnumerator.MoveNext())
                    return 1;

                Match yMatch = yEnumerator.Current as Match;

                int comparisonResult = CompareTokens(CapturedStringFromMatch(xMatch), CapturedStringFromMatch(yMatch));

                if (comparisonResult != 0)
                    return comparisonResult;
            }

            if (!yEnumerator.MoveNext())
                return 0;

            return -1;
        }

        private string CapturedStringFromMatch(Match match)
        {
            // Captures[0] is the whole match, not the group, so a token keeps the separators in
            // front of it. For example, " 2" comes from "Item 2", and Double.TryParse with its
            // default style accepts the leading space; likewise "a-2" yields the token "-2", which
            // parses as -2.
            return match.Captures[0].Value;
        }

        private int CompareTokens(string left, string right)
        {
            double leftValue, rightValue;

            bool leftIsNumeric = Double.TryParse(left, out leftValue);
            bool rightIsNumeric = Double.TryParse(right, out rightValue);

            if (leftIsNumeric)
            {
                if (!rightIsNumeric)
                    return -1;

                if (leftValue < rightValue)
                    return -1;

                if (rightValue < leftValue)
                    return 1;

                // Equal numeric values are decided by length, longer text first: "02" against "2"
                // gives Math.Sign(1 - 2) = -1, so "02" sorts first.
                return Math.Sign(right.Length - left.Length);
            }
            else if (rightIsNumeric)
                return 1;

            return left.CompareTo(right);
        }
    }
}
