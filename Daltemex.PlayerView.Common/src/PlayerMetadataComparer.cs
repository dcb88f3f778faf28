/*
 * Orders player folders for a sorted grid using a dictionary of sort columns. The columns are
 * compared in the dictionary's enumeration order until one differs. A key containing the Player
 * resource text and a colon compares a user metadata field; any other key compares text from the
 * folder's locator, system metadata, status or progress fields, or its own values. Before the
 * column loop, each comparison stores both folders' user metadata in instance fields, and
 * MetadataFieldCompare reads those fields, so one instance cannot safely serve two comparisons at
 * the same time. Values that both parse as numbers compare numerically, and numbers sort before
 * text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Daltemex.Data;

namespace Daltemex.PlayerView.Common
{
    public class PlayerMetadataComparer : IComparer
    {
        private static Regex sRegex = new Regex("[\\W\\.]*([\\w-[\\d]]+|[\\d]+)", RegexOptions.Compiled);
        /// <summary>
        /// The sort columns of this comparer.
        /// </summary>
        private Dictionary<string, ListSortDirection?> _sortDescriptions;
        /// <summary>
        /// Per-comparison state, written by Compare and read by MetadataFieldCompare.
        /// </summary>
        private MetaDataDictionary leftMetadata;
        private MetaDataDictionary rightMetadata;

        /// <summary>
        /// The dictionary is kept by reference, so later changes to it change the order of later
        /// comparisons. A null direction sorts ascending for both kinds of key.
        /// </summary>
        public PlayerMetadataComparer(Dictionary<string, ListSortDirection?> sortDescriptions)
        {
            _sortDescriptions = sortDescriptions;
        }

        int IComparer.Compare(object x, object y)
        {
            // Null sorts before any folder. Two references to the same object compare equal
            // without reading any metadata.
            if (x == null && y == null)
            {
                return 0;
            }

            if (x == y)
            {
                return 0;
            }

            if (x == null && y != null)
            {
                return -1;
            }
            
            if (x != null && y == null)
            {
                return 1;
            }

            if (x is PlayerFolder)
            {
                leftMetadata = (x as PlayerFolder).Folder.UserMetadata;
            }

            if (y is PlayerFolder)
            {
                rightMetadata = (y as PlayerFolder).Folder.UserMetadata;
            }

            int retval = 0;
            // The first nonzero result decides, so keys that come earlier in the dictionary take
            // priority. If every column ties, the result is 0.
            foreach (string s in _sortDescriptions.Keys)
            {
                // Contains, not StartsWith, is used, and the field name is the text after the
                // first colon. For example, a key made of the Player text, a colon and "Site"
                // compares the user metadata field "Site".
                if (s.Contains(PlayerViewResources.Player + ":"))
                {
                    // A metadata key with a null direction sorts ascending.
                    retval = MetadataFieldCompare(s.Substring(s.IndexOf(":") + 1), _sortDescriptions[s] ?? ListSortDirection.Ascending);
                }
                else
                {
                    // Both arguments are cast to PlayerFolder here, so a non-folder item throws
                    // InvalidCastException for these columns.
                    var left = GetChildItemValue((PlayerFolder)x, s);
                    var right = GetChildItemValue((PlayerFolder)y, s);

                    // Descending order is produced by swapping the operands rather than negating
                    // the result.
                    if (_sortDescriptions[s].HasValue &&
                        _sortDescriptions[s].Value == ListSortDirection.Descending)
                        retval = CompareTokens(right, left);
                    else
                        retval = CompareTokens(left, right);
                }

                if (retval != 0)
                    break;
            }

            return retval;
        }

        private string CapturedStringFromMatch(Match match)
        {
            return match.Captures[0].Value;
        }

        /// <summary>
        /// Example: "10" vs "9" compares as numbers and gives 1. "5" vs "abc" gives -1 because
        /// numbers sort first. "05" vs "5" have equal values, so the longer text sorts first: the
        /// sign of 1 - 2 is -1. TryParse uses the current culture.
        /// </summary>
        private int CompareTokens(string left, string right)
        {
            double leftVal;
            double rightVal;

            bool isNumericLeft = double.TryParse(left, out leftVal);
            bool isNumericRight = double.TryParse(right, out rightVal);

            if (isNumericLeft)
            {
                if (!isNumericRight)
                    return -1;

                if (leftVal < rightVal)
                    return -1;
                else if (rightVal < leftVal)
                    return 1;
                else
                    return Math.Sign(right.Length - left.Length);
            }
            else
            {
                if (isNumericRight)
                    return 1;
            }

            // Two non-numeric strings are compared ordinally, ignoring case, so "apple" and
            // "Apple" compare equal.
            int result = String.Compare(left, right, StringComparison.OrdinalIgnoreCase);

            return result;
        }

        /// <summary>
        /// Looks up a sort column's text in a fixed order: locator token, system metadata, the
        /// sortable status and progress fields, then the folder's own values. A name found nowhere
        /// gives an empty string, which sorts as non-numeric text.
        /// </summary>
        private string GetChildItemValue(PlayerFolder folder, string itemToFind)
        {
            // Player folder backbone locator names of interest: Computer, Domain, Forest
            if (itemToFind.Equals("Computer") || itemToFind.Equals("Domain") || itemToFind.Equals("Forest"))
            {
                // These three names are matched case-sensitively, unlike CurrentStatus and
                // CurrentProgress below. Forest is token 1, Domain is token 2 and Computer is
                // token 4. A locator with too few tokens gives an empty string.
                LocatorTokenCollection tokenCollection = LocatorTokenizer.Parse(folder.BackboneLocator);
                
                if (itemToFind.Equals("Computer"))
                {
                    return tokenCollection.Count > 4 ? tokenCollection[4].Name : string.Empty;
                }
                
                if (itemToFind.Equals("Domain"))
                {
                    return tokenCollection.Count > 2 ? tokenCollection[2].Name : string.Empty;
                }

                if (itemToFind.Equals("Forest"))
                {
                    return tokenCollection.Count > 1 ? tokenCollection[1].Name : string.Empty;
                }
            }

            // For the same name, system metadata takes precedence over the status, progress and
            // folder values.
            if (folder.Folder.SystemMetadata.ContainsKey(itemToFind))
            {
                return folder.Folder.SystemMetadata[itemToFind].Value.ToString();
            }

            if (itemToFind.Equals("CurrentStatus", StringComparison.OrdinalIgnoreCase))
            {
                return folder.CurrentStatusSortable;
            }

            if (itemToFind.Equals("CurrentProgress", StringComparison.OrdinalIgnoreCase))
            {
                return folder.CurrentProgressSortable;
            }

            string result;
            if (folder.TryGetValue(itemToFind, out result))
                return result;

            return string.Empty;
        }

        private string LocateChildItem(BackboneDataFolder folder, string itemToFind)
        {
            foreach (var playerIdRecordFolder in folder.Children)
            {
                foreach (var playerIdRecord in playerIdRecordFolder.Items)
                {
                    if (playerIdRecord.Pointer.Type != PointerType.Folder &&
                        playerIdRecord.ToString().EndsWith(itemToFind))
                        return playerIdRecord.Value.ToString();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// In ascending order, a folder that lacks the field or holds a null value sorts before one
        /// that has a value; descending reverses this. Example: ascending, with only the left
        /// folder holding the field, returns 1, so the right folder comes first.
        /// </summary>
        private int MetadataFieldCompare(string metadataField, ListSortDirection direction)
        {
            bool leftContainsField = false;
            bool rightContainsField = false;

            leftContainsField = leftMetadata.Keys.Contains(metadataField);
            rightContainsField = rightMetadata.Keys.Contains(metadataField);
            if (!leftContainsField && !rightContainsField)
                return 0;

            if (leftContainsField && !rightContainsField)
            {
                if (direction == ListSortDirection.Ascending)
                    return 1;
                else
                    return -1;
            }

            if (!leftContainsField && rightContainsField)
            {
                if (direction == ListSortDirection.Ascending)
                    return -1;
                else
                    return 1;
            }

            if (leftContainsField && rightContainsField)
            {
                var right = rightMetadata[metadataField].Value;

                var left = leftMetadata[metadataField].Value;

                if (right == null && left == null)
                    return 0;

                if (left != null && right == null)
                {
                    if (direction == ListSortDirection.Ascending)
                        return 1;
                    else
                        return -1;
                }

                if (left == null && right != null)
                {
                    if (direction == ListSortDirection.Ascending)
                        return -1;
                    else
                        return 1;
                }

                // Values are compared through their text, so a stored number 7 and the string "7"
                // compare equal. An exception raised here is swallowed and the result is 0.
                try
                {
                    if (direction == ListSortDirection.Descending)
                        return CompareTokens(right.ToString(), left.ToString());
                    else
                        return CompareTokens(left.ToString(), right.ToString());
                }
                catch
                {
                    // unexpected object type, can't compare
                }
            }

            return 0;
        }
    }
}
