using System;
using System.Collections.Generic;

namespace Daltemex.Moxie.ContentLogging.Configuration.Collections
{
    /// <summary>Compares <see cref="ILogServerCacheConfiguration"/> objects based on their values.</summary>
    public class LogServerCacheConfigurationComparer : IComparer<ILogServerCacheConfiguration>
    {
        #region IComparer<ILogServerCacheConfiguration> Members

        /// <summary>Compares two <see cref="ILogServerCacheConfiguration"/> objects based on their values.</summary>
        /// <param name="x">The first <see cref="ILogServerCacheConfiguration"/> to check.</param>
        /// <param name="y">The second <see cref="ILogServerCacheConfiguration"/> to check.</param>
        /// <returns>
        /// -1 if <paramref name="x"/> has values that would sort it before <paramref name="y"/>,
        /// 1 if <paramref name="x"/> has values that would sort it after <paramref name="y" />,
        /// zero if they are the same.
        /// </returns>
        public int Compare(ILogServerCacheConfiguration x, ILogServerCacheConfiguration y)
        {
            // Nulls sort before any instance; two nulls are equal. This lets lists holding null
            // entries be sorted without throwing.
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

            int compareResult = 0;
            // Location is compared first and ignores case, so "C:\Cache" and "c:\cache" count as
            // the same location and the percent decides the order.
            compareResult = string.Compare(x.CacheLocation, y.CacheLocation, StringComparison.OrdinalIgnoreCase);
            if (compareResult != 0)
            {
                return compareResult;
            }

            // Only reached when locations are equal, making the free disk percent the tie-breaker.
            compareResult = x.MinimumFreeDiskPercent.CompareTo(y.MinimumFreeDiskPercent);
            if (compareResult != 0)
            {
                return compareResult;
            }

            return 0;
        }

        #endregion
    }
}
