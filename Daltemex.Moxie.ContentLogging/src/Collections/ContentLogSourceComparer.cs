/*
 * Orders log sources by comparing, ordinally and ignoring case, their forest, domain, computer
 * name, user name, application name and application instance name in that order, stopping at the
 * first difference.
 */
using System;
using System.Collections.Generic;

namespace Daltemex.Moxie.ContentLogging.Collections
{
    public class ContentLogSourceComparer
        : IComparer<IContentLogSource>
    {
        /// <summary>
        /// A null source sorts before a non-null one. With both present, forests "FOREST1" and
        /// "forest1" tie and the domain decides; string.Compare treats a null property as less than
        /// any string.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public int Compare(IContentLogSource x, IContentLogSource y)
        {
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

            int ret = 0;

            ret = string.Compare(x.Forest, y.Forest, StringComparison.OrdinalIgnoreCase);
            if (ret != 0)
            {
                return ret;
            }
            
            ret = string.Compare(x.Domain, y.Domain, StringComparison.OrdinalIgnoreCase);
            if (ret != 0)
            {
                return ret;
            }

            ret = string.Compare(x.ComputerName, y.ComputerName, StringComparison.OrdinalIgnoreCase);
            if (ret != 0)
            {
                return ret;
            }

            ret = string.Compare(x.UserName, y.UserName, StringComparison.OrdinalIgnoreCase);
            if (ret != 0)
            {
                return ret;
            }

            ret = string.Compare(x.ApplicationName, y.ApplicationName, StringComparison.OrdinalIgnoreCase);
            if (ret != 0)
            {
                return ret;
            }

            ret = string.Compare(x.ApplicationInstanceName, y.ApplicationInstanceName, StringComparison.OrdinalIgnoreCase);
            if (ret != 0)
            {
                return ret;
            }

            // Zero means all six fields match when case is ignored.
            return 0;
        }
    }
}
