using System;
using System.Collections.Generic;
using System.Globalization;

namespace Daltemex.Moxie.ContentLogging.Collections
{
    /// <summary>
    /// Orders key/value collections: a null collection sorts first, then the shorter one; equal
    /// lengths compare entry by entry (name case-insensitively, data type, then the value's
    /// invariant text), returning on the first difference.
    /// </summary>
    public class ContentLogKeyValuePairCollectionComparer
        : IComparer<IContentLogKeyValuePairCollection>
    {
        public int Compare(IContentLogKeyValuePairCollection x, IContentLogKeyValuePairCollection y)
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

            // Count decides first, so a shorter collection sorts before a longer one regardless of
            // its contents.
            int ret = x.Count.CompareTo(y.Count);
            if (ret != 0)
            {
                return ret;
            }

            for (int i = 0; i < x.Count; i++)
            {
                ret = ComparePair(x[i], y[i]);
                if (ret != 0)
                {
                    return ret;
                }
            }

            return 0;
        }

        private static int ComparePair(IContentLogKeyValuePair x, IContentLogKeyValuePair y)
        {
            if (x == null || y == null)
            {
                // A null entry sorts before a non-null one (0 - 1 = -1), and two null entries are
                // equal.
                return (x == null ? 0 : 1) - (y == null ? 0 : 1);
            }

            int ret = string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
            if (ret != 0)
            {
                return ret;
            }

            ret = x.DataType.CompareTo(y.DataType);
            if (ret != 0)
            {
                return ret;
            }

            // Values compare by their invariant text, not numerically, so 10 sorts before 9
            // because "1" < "9".
            return string.CompareOrdinal(
                Convert.ToString(x.Value, CultureInfo.InvariantCulture),
                Convert.ToString(y.Value, CultureInfo.InvariantCulture));
        }
    }
}
