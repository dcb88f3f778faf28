/*
 * String helpers for the offset dialogs. The lookup getters read the text after "<Lookup!": the
 * column up to ":" and the field between ":" and ">". The locator cleaner strips "^" markers, the
 * bracketed sheet part and any trailing lookup. The cell helpers split a reference such as "AB12"
 * at its first digit into column letters and row number.
 */
using System;
using System.Windows;

using Daltemex.BackboneShared;
using Daltemex.Data;

namespace Daltemex.Controls.Dialogs
{
    public class DialogHelpers
    {
        #region Methods
        /// <summary>
        /// Round-trips the column text through CellLocation, e.g. "&lt;Lookup!c:Name&gt;" gives the
        /// column string for "c". No marker, no ":", null input or a parse error all fall back to
        /// "A".
        /// </summary>
        internal static string GetLookupColumn(string lookup)
        {
            try
            {
                string lookupSubString;
                int index = lookup.IndexOf("<Lookup!");
                if (index >= 0)
                {
                    lookupSubString = lookup.Substring(index + 8);
                    lookupSubString = lookupSubString.Substring(0, lookupSubString.IndexOf(":"));
                    int col = CellLocation.GetColumnFromString(lookupSubString);
                    return CellLocation.GetColumnString(col);
                }
            }
            catch (Exception)
            {

            }
            return "A";
        }

        /// <summary>
        /// For example, "&lt;Lookup!B:Price&gt;" gives "Price". No marker, no "&gt;" or null input
        /// gives the empty string.
        /// </summary>
        internal static string GetLookupMetadataField(string lookup)
        {

            try
            {
                string lookupSubString;
                int index = lookup.IndexOf("<Lookup!");
                if (index >= 0)
                {
                    lookupSubString = lookup.Substring(index + 8);
                    lookupSubString = lookupSubString.Substring(lookupSubString.IndexOf(":") + 1);
                    lookupSubString = lookupSubString.Substring(0, lookupSubString.IndexOf(">"));
                    return lookupSubString;
                }
            }
            catch (Exception)
            {

            }
            return string.Empty;
        }

        /// <summary>
        /// Example: "Sheet![S2]A1^" is cut to "Sheet!" and then gets the tail after the last "]",
        /// taken from the unedited string, giving "Sheet!A1^". The final Replace removes the "^" in
        /// that tail.
        /// </summary>
        internal static string GetDatapipeLocatorWithoutSheetReferencesAndOffsets(string currentLocator)
        {
            if (string.IsNullOrEmpty(currentLocator))
                return currentLocator;

            var editedLocator = currentLocator.Replace("^", "");

            if (editedLocator.Contains("[S"))
            {
                editedLocator = editedLocator.Substring(0, editedLocator.IndexOf("![", StringComparison.OrdinalIgnoreCase)+1);
                editedLocator += currentLocator.Substring(currentLocator.LastIndexOf("]", StringComparison.OrdinalIgnoreCase) + 1);
            }


            if (editedLocator.Contains("<Lookup"))
            {
                editedLocator = editedLocator.Substring(0, editedLocator.IndexOf("<Lookup", StringComparison.OrdinalIgnoreCase));
                // Removes every "|" left before the cut-off lookup segment.
                while (editedLocator.EndsWith("|"))
                {
                    editedLocator = editedLocator.Substring(0, editedLocator.Length - 1);
                }
            }
            return editedLocator.Replace("^","");
        }

        internal static bool LookupRangeIsSetUpCorrectly(DataPipeOffsetExpanderViewModel dataPipeOffset)
        {
            // Disabled lookups count as correctly set up; otherwise all lookup fields must be
            // filled.
            if (!dataPipeOffset.LookupAreEnabled)
            {
                return true;
            }
            return dataPipeOffset.LookupRangeIsValid;
        }
        public static string GetColumnString(string cellStr)
        {
            // "AB12" gives "AB"; a reference with no digit gives an empty string, because
            // FirstNonCharacter returns 0.
            return string.IsNullOrEmpty(cellStr) ? cellStr : cellStr.Substring(0, FirstNonCharacter(cellStr));
        }

        public static int GetColumnValue(string cellStr)
        {
            if (!string.IsNullOrEmpty(cellStr))
            {
                cellStr = cellStr.Substring(0, FirstNonCharacter(cellStr));
                return CellLocation.GetColumnFromString(cellStr);
            }
            // Null or empty input means column 1.
            return 1;
        }

        public static string GetRowString(string cellStr)
        {
            // "AB12" gives "12"; with no digit the whole string is returned.
            return string.IsNullOrEmpty(cellStr) ? cellStr : cellStr.Substring(FirstNonCharacter(cellStr));
        }

        public static int GetRowValue(string cellStr)
        {
            int row = 1;
            if (!string.IsNullOrEmpty(cellStr))
            {
                cellStr = cellStr.Substring(FirstNonCharacter(cellStr));
                if (int.TryParse(cellStr, out row))
                    return row;
            }

            // Empty input or non-numeric row text falls back to row 1.
            return 1;
        }

        private static int FirstNonCharacter(string cellStr)
        {
            if (!string.IsNullOrEmpty(cellStr))
            {
                for (int i = 0; i < cellStr.Length; ++i)
                {
                    if (char.IsDigit(cellStr[i]))
                        return i;
                }
            }
            // Returns 0 both for a leading digit and when no digit is found.
            return 0;
        }

        #endregion
    }
}
