/*
 * Orders FileInformation records: a null sorts before any record, and two records compare equal
 * only when full name, creation time, last write time and length all match. Each later field only
 * breaks a tie left by the earlier ones.
 */
namespace Daltemex.Common.IO.Watching
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// FileInformation comparer
    /// </summary>
    public class FileInformationComparer : IComparer<FileInformation>
    {
        #region IComparer

        /// <summary>
        /// IComparer interface
        /// </summary>
        /// <param name="x">x object</param>
        /// <param name="y">y object</param>
        public int Compare(FileInformation x, FileInformation y)
        {
            // These three null checks return before any property is read, so the comparisons below
            // never touch a null record.
            if (x == null && y != null)
            {
                return -1;
            }

            if (y == null && x != null)
            {
                return 1;
            }

            if (x == null && y == null)
            {
                return 0;
            }

            var comparison = 0;

            // The ordinal case-insensitive comparison makes "A.TXT" and "a.txt" tie, so the
            // timestamps decide their order.
            comparison = String.Compare(x.FullName, y.FullName, StringComparison.OrdinalIgnoreCase);
            if (comparison != 0)
            {
                return comparison;
            }

            comparison = x.CreationTimeUtc.CompareTo(y.CreationTimeUtc);
            if (comparison != 0)
            {
                return comparison;
            }

            comparison = x.LastWriteTimeUtc.CompareTo(y.LastWriteTimeUtc);
            if (comparison != 0)
            {
                return comparison;
            }

            comparison = x.Length.CompareTo(y.Length);
            if (comparison != 0)
            {
                return comparison;
            }

            return 0;
        }

        #endregion
    }
}
