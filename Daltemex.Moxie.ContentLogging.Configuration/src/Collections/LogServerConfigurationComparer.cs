using System.Collections.Generic;

namespace Daltemex.Moxie.ContentLogging.Configuration.Collections
{
    /// <summary>
    /// Used to compare configuration objects.
    /// </summary>
    public class LogServerConfigurationComparer : IComparer<ILogServerConfiguration>
    {
        /// <summary>
        /// Compares 2 configuration values for order or similarities.
        /// </summary>
        /// <returns>
        /// 1 if something has changed in y that does not match x.
        /// 0 if x and y are equal.
        /// -1 if y is newer by some criteria.
        /// </returns>
        public int Compare(ILogServerConfiguration x, ILogServerConfiguration y)
        {
            // A null configuration sorts before a non-null one; two nulls compare equal.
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

            // Sections compare in a fixed order and the first difference is returned.
            compareResult = new LogServerCommunicationConfigurationComparer().Compare(x.Communication, y.Communication);
            if (compareResult != 0)
            {
                return compareResult;
            }

            compareResult = new LogServerCacheConfigurationComparer().Compare(x.Cache, y.Cache);
            if (compareResult != 0)
            {
                return compareResult;
            }

            LogServerDatabaseConfigurationComparer comparer = new LogServerDatabaseConfigurationComparer();

            compareResult = comparer.Compare(x.StatusDatabase, y.StatusDatabase);
            if (compareResult != 0)
            {
                return compareResult;
            }

            compareResult = comparer.Compare(x.LogDatabase, y.LogDatabase);
            if (compareResult != 0)
            {
                return compareResult;
            }

            compareResult = comparer.Compare(x.Stage1Database, y.Stage1Database);
            if (compareResult != 0)
            {
                return compareResult;
            }

            compareResult = comparer.Compare(x.Stage2Database, y.Stage2Database);
            if (compareResult != 0)
            {
                return compareResult;
            }

            compareResult = string.CompareOrdinal(x.DatabaseNamesPrefix, y.DatabaseNamesPrefix);
            if (compareResult != 0)
            {
                return compareResult;
            }

            return 0;
        }
    }
}
