using System;
using System.Collections.Generic;

namespace Daltemex.Moxie.ContentLogging.Configuration.Collections
{
    /// <summary>Compares <see cref="ILogServerDatabaseConfiguration"/> objects based on their values.</summary>
    public class LogServerDatabaseConfigurationComparer : IComparer<ILogServerDatabaseConfiguration>
    {
        #region IComparer<ILogServerDatabaseConfiguration> Members

        /// <summary>Compares two <see cref="ILogServerDatabaseConfiguration"/> objects based on their values.</summary>
        /// <param name="x">The first <see cref="ILogServerDatabaseConfiguration"/> to check.</param>
        /// <param name="y">The second <see cref="ILogServerDatabaseConfiguration"/> to check.</param>
        /// <returns>
        /// -1 if <paramref name="x"/> has values that would sort it before <paramref name="y"/>,
        /// 1 if <paramref name="x"/> has values that would sort it after <paramref name="y" />,
        /// zero if they are the same.
        /// </returns>
        public int Compare(ILogServerDatabaseConfiguration x, ILogServerDatabaseConfiguration y)
        {
            // Nulls sort first and two nulls are equal, matching the other configuration
            // comparers.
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
            // The server is compared before the database name, so configurations group by server
            // when sorted.
            compareResult = string.Compare(x.DataSource, y.DataSource, StringComparison.OrdinalIgnoreCase);
            if (compareResult != 0)
            {
                return compareResult;
            }

            compareResult = string.Compare(x.DatabaseName, y.DatabaseName, StringComparison.OrdinalIgnoreCase);
            if (compareResult != 0)
            {
                return compareResult;
            }

            // false sorts before true, so SQL-authenticated entries come before integrated ones
            // when all earlier fields match.
            compareResult = x.UseIntegratedSecurity.CompareTo(y.UseIntegratedSecurity);
            if (compareResult != 0)
            {
                return compareResult;
            }

            compareResult = string.Compare(x.UserName, y.UserName, StringComparison.OrdinalIgnoreCase);
            if (compareResult != 0)
            {
                return compareResult;
            }

            // The stored password is compared ignoring case, so two values differing only in case
            // count as equal.
            compareResult = string.Compare(x.EncryptedPassword, y.EncryptedPassword, StringComparison.OrdinalIgnoreCase);
            if (compareResult != 0)
            {
                return compareResult;
            }

            // A null port sorts before any set port.
            compareResult = CompareNullableInt32(x.TcpPort, y.TcpPort);
            if (compareResult != 0)
            {
                return compareResult;
            }

            return 0;
        }

        #endregion

        /// <summary>Compares two nullable <see cref="int"/> values to determine which one should be higher in the sorting
        /// order of a list.</summary>
        /// <param name="x">The first nullable Int32 to check.</param>
        /// <param name="y">The second nullable Int32 to check.</param>
        /// <returns>
        /// -1 if <paramref name="x"/> has values that would sort it before <paramref name="y"/>,
        /// 1 if <paramref name="x"/> has values that would sort it after <paramref name="y" />,
        /// zero if they are the same.
        /// </returns>
        public static int CompareNullableInt32(int? x, int? y)
        {
            // Null sorts before any value and two nulls are equal; only after both are known to
            // hold values is Value read.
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

            int? nullX = x;
            int? nullY = y;
            int compareResult = 0;
            compareResult = nullX.Value.CompareTo(nullY.Value);
            if (compareResult != 0)
            {
                return compareResult;
            }

            return 0;
        }
    }
}
