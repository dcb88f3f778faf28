/*
 * Sorts folders and items by several user metadata fields in turn, each field with its own
 * direction; the first field that tells the two objects apart decides. IComparer.Compare loads
 * both UserMetadata dictionaries into instance fields, and MetadataFieldCompare reads those fields
 * for each sort column, so one instance must not run two comparisons at once. A field compares by
 * typed value when both sides hold the same DateTime, TimeSpan, int, double or bool type.
 * Otherwise it uses the natural string comparison of the string Compare and CompareTokens, the
 * same token rules as in BackboneDataComparer.
 */
using Daltemex.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace Daltemex.DataManager
{
    public class BackboneMetadataComparer : IComparer
    {
        /// <summary>
        /// These hold the metadata of the current x and y for MetadataFieldCompare. When an
        /// argument is neither a folder nor an item, its field keeps the dictionary from an earlier
        /// call, or the empty one created here.
        /// </summary>
        MetaDataDictionary leftMetadata = new MetaDataDictionary();
        MetaDataDictionary rightMetadata = new MetaDataDictionary();

        static Regex sRegex = new Regex(@"[\W\.]*([\w-[\d]]+|[\d]+)", RegexOptions.Compiled);
        /// <summary>
        /// The sort columns of this comparer.
        /// </summary>
        Dictionary<string, ListSortDirection?> _sortDescriptions;

        /// <summary>
        /// The dictionary is kept by reference, so later changes to it alter the sort. Its
        /// enumeration order decides which column is compared first, and every value needs a
        /// direction because Compare reads .Value on it.
        /// </summary>
        public BackboneMetadataComparer(Dictionary<string, ListSortDirection?> sortDescriptions)
        {
            _sortDescriptions = sortDescriptions;
        }

        int IComparer.Compare(object x, object y)
        {
            if (x == null && y == null)
                return 0;

            if (x == y)
                return 0;

            if (x == null && y != null)
                return -1;

            if (x != null && y == null)
                return 1;

            if (x is BackboneDataFolder)
                this.leftMetadata = (x as BackboneDataFolder).UserMetadata;

            if (x is BackboneDataItem)
                this.leftMetadata = (x as BackboneDataItem).UserMetadata;
            
            if (y is BackboneDataFolder)
                this.rightMetadata = (y as BackboneDataFolder).UserMetadata;

            if (y is BackboneDataItem)
                this.rightMetadata = (y as BackboneDataItem).UserMetadata;

            // String comparisions done down on a Field-by-Field basis
            int compareResults = 0;

            // Columns are tried in turn and the first non-zero result wins; with no columns, or
            // when every column ties, the result is 0.
            foreach(string field in _sortDescriptions.Keys)
            {
                compareResults = MetadataFieldCompare(field, _sortDescriptions[field].Value);
                if (compareResults != 0)
                    break;
            }

            return compareResults;
        }

        private int MetadataFieldCompare(string metadataField, ListSortDirection direction)
        {
            //  4 cases
            //  Both List have field - regular sorting of values
            //  Left has field - Right does NOT - so Left goes above Right
            //  Left does not have field - but Right does - So Left goes - after Right.
            //  Neither List has field - Right = Left 

            bool hasLeft = false;
            bool hasRight = false;

            hasLeft = leftMetadata.Keys.Contains(metadataField);
            hasRight = rightMetadata.Keys.Contains(metadataField);

            //  Neither List has field - Right = Left 
            if (hasLeft == false && hasRight == false)
                return 0;

            //  Left has field - Right does NOT - so Left goes above Right
            if(hasLeft == true && hasRight == false)
            {
                // Under Ascending, the object that has the field compares greater, so it sorts
                // after one that lacks it; Descending reverses that. For example, if only x has
                // the field, ascending yields 1.
                if (direction == ListSortDirection.Ascending)
                    return 1;
                else
                    return -1;
            }

            // Left does not have field - but Right does - So Left goes - after Right.
            if (hasLeft == false)
                if (hasRight == true)
                {
                    // In the opposite case, lacking the field makes x compare less under Ascending
                    // and greater under Descending.
                    if (direction == ListSortDirection.Ascending)
                        return -1;
                    else
                        return 1;
                }

            //  Both List have field - regular sorting of values
            if (hasLeft == true)
                if(hasRight == true)
                {
                    // Each dictionary value is cast to BackboneData to reach its Value, so every
                    // entry read here must be a BackboneData.
                    object leftValue = ((BackboneData)leftMetadata[metadataField]).Value;
                    object rightValue = ((BackboneData)rightMetadata[metadataField]).Value;

                    // Try comparing Values
                    if (direction == ListSortDirection.Ascending)
                    {
                        // The typed CompareTo calls take the other side as object, so they are
                        // used only when both values have the same type.
                        if (leftValue is DateTime && rightValue is DateTime)
                        {
                            DateTime x = (DateTime)leftValue;
                            return x.CompareTo( rightValue);
                        }

                        if (leftValue is TimeSpan && rightValue is TimeSpan)
                        {
                            TimeSpan y = (TimeSpan)leftValue;
                            return y.CompareTo(rightValue);
                        }

                        if (leftValue is int && rightValue is int)
                        {
                            int x = (int)leftValue;
                            return x.CompareTo(rightValue);
                        }

                        if (leftValue is double && rightValue is double)
                        {
                            double x = (double)leftValue;
                            return x.CompareTo(rightValue);
                        }
                        if (leftValue is bool && rightValue is bool)
                        {
                            bool x = (bool)leftValue;
                            return x.CompareTo(rightValue);
                        }
                        
                    }
                    else
                    {
                        if (rightValue is DateTime && leftValue is DateTime)
                        {
                            // For descending order, CompareTo is called on the right value with
                            // the left value as its argument, which reverses the order.
                            return ((DateTime)rightValue).CompareTo(leftValue);
                        }

                        if (rightValue is TimeSpan && leftValue is TimeSpan)
                        {
                            return ((TimeSpan)rightValue).CompareTo(leftValue);
                        }

                        if (rightValue is int && leftValue is int)
                        {
                            return ((int)rightValue).CompareTo(leftValue);
                        }

                        if (rightValue is double && leftValue is double)
                        {
                            return ((double)rightValue).CompareTo(leftValue);
                        }

                        if (rightValue is bool && leftValue is bool)
                        {
                            return ((bool)rightValue).CompareTo(leftValue);
                        }
                    }

                    //  No matching Type for Value - do string compare

                    string leftString = string.Empty;
                    string rightString = string.Empty;

                    // Null values become empty strings, so the string comparison below never sees
                    // null. Mixed types also land here: an int 5 and a double 10.5 compare as the
                    // tokens "5" and "10", giving -1 when ascending.
                    if (leftValue != null)
                        leftString = leftValue.ToString();

                    if (rightValue != null)
                        rightString = rightValue.ToString();

                    // Equal texts are equal in either direction, such as an int 3 and a double 3
                    // that both print "3".
                    if (leftString == rightString)
                        return 0;

                    if (direction == ListSortDirection.Ascending)
                        return this.Compare(leftString, rightString);
                    else
                        return this.Compare(rightString, leftString);
                }
                
            // Neither List has field - Right = Left 
            return 0;
            
       }

        /// <summary>
        /// string to string compare
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(string x, string y)
        {
            if (x == y)
                return 0;

            MatchCollection xMatches = sRegex.Matches(x);
            MatchCollection yMatches = sRegex.Matches(y);

            // The y tokens advance alongside x: when x has more tokens it sorts after y, and when
            // y has more it sorts before. Equal token lists give 0 even when the separators
            // differ, so "a" and "a." tie.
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
            // The whole match is returned, including the separators in front of the token, so " 7"
            // or "-7" reach Double.TryParse with that prefix.
            return match.Captures[0].Value;
        }
        private int CompareTokens(string left, string right)
        {
            double leftValue, rightValue;

            bool leftIsNumeric = Double.TryParse(left, out leftValue);
            bool rightIsNumeric = Double.TryParse(right, out rightValue);

            // A numeric token sorts before a non-numeric one. Two numeric tokens compare by value,
            // with ties going to the longer text, and two text tokens use string.CompareTo.
            if (leftIsNumeric)
            {
                if (!rightIsNumeric)
                    return -1;

                if (leftValue < rightValue)
                    return -1;

                if (rightValue < leftValue)
                    return 1;

                return Math.Sign(right.Length - left.Length);
            }
            else if (rightIsNumeric)
                return 1;

            return left.CompareTo(right);
        }
    }
}
