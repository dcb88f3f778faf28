using System;
using System.Collections.Generic;

namespace Daltemex.DataManager
{
    /// <summary>
    /// Orders names by length first and then alphabetically; null sorts first
    /// </summary>
    public class FileNameComparer : IComparer<String>
    {
        /// <summary>
        /// Compares two names by length, then alphabetically
        /// </summary>
        /// <param name="x">the first name</param>
        /// <param name="y">the second name</param>
        public int Compare(String x, String y)
        {
            if (x == null && y == null)
                return 0;
            if (x == null && y != null)
                return -1;
            if (x != null && y == null)
                return 1;

            // Comparing length first makes "x(10)" sort after "x(9)", which a plain text
            // comparison would not do.
            int lengthCompare = x.Length.CompareTo(y.Length);
            if (lengthCompare != 0)
                return lengthCompare;
            // Equal lengths fall back to String.CompareTo, which is a culture-sensitive
            // comparison.
            return x.CompareTo(y);
        }
    }

  
}
