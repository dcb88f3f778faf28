/*
 * Compare turns nulls into empty strings, and CompareNatural walks both strings in step. Where
 * both sides hold a digit run, the runs are compared by length after leading zeros are dropped,
 * then digit by digit. Other positions compare one character at a time in the current culture.
 * When one string ends, the remaining lengths decide, and descending order negates the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Daltemex.Controls
{
    /// <summary>
    /// Compares text the way people read it: runs of digits compare by their number ("Sheet 2" before
    /// "Sheet 10"), other characters ignoring case; a descending comparer gives the reverse order.
    /// </summary>
    public class NaturalStringComparer : IComparer<string>
    {
        private readonly ListSortDirection _direction;

        public NaturalStringComparer()
            : this(ListSortDirection.Ascending)
        {
        }

        public NaturalStringComparer(ListSortDirection direction)
        {
            _direction = direction;
        }

        public ListSortDirection SortDirection
        {
            get { return _direction; }
        }

        public int Compare(string x, string y)
        {
            // Null and an empty string therefore compare as equal.
            int result = CompareNatural(x ?? string.Empty, y ?? string.Empty);
            return _direction == ListSortDirection.Descending ? -result : result;
        }

        private static int CompareNatural(string x, string y)
        {
            int ix = 0, iy = 0;
            while (ix < x.Length && iy < y.Length)
            {
                // A digit facing a non-digit takes the character branch, not the number branch.
                if (char.IsDigit(x[ix]) && char.IsDigit(y[iy]))
                {
                    int startX = ix, startY = iy;
                    while (ix < x.Length && char.IsDigit(x[ix])) ix++;
                    while (iy < y.Length && char.IsDigit(y[iy])) iy++;
                    // Trimming zeros gives "File007" and "File7" equal runs, so those two strings
                    // compare as equal.
                    string digitsX = x.Substring(startX, ix - startX).TrimStart('0');
                    string digitsY = y.Substring(startY, iy - startY).TrimStart('0');
                    // A shorter run is the smaller number, e.g. "9" sorts before "12".
                    if (digitsX.Length != digitsY.Length)
                    {
                        return digitsX.Length < digitsY.Length ? -1 : 1;
                    }
                    // Runs of the same length compare digit by digit like their values, with no
                    // parsing, so runs of any length work.
                    int digits = string.CompareOrdinal(digitsX, digitsY);
                    if (digits != 0)
                    {
                        return digits < 0 ? -1 : 1;
                    }
                }
                else
                {
                    // The outcome depends on the thread's current culture.
                    int chars = string.Compare(x, ix, y, iy, 1, StringComparison.CurrentCultureIgnoreCase);
                    if (chars != 0)
                    {
                        return chars < 0 ? -1 : 1;
                    }
                    ix++;
                    iy++;
                }
            }
            // The string with fewer characters left sorts first, e.g. "Sheet" before "Sheet 2".
            return (x.Length - ix).CompareTo(y.Length - iy);
        }
    }
}
