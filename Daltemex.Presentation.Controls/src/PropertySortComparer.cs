/*
 * Orders PropertyWrapper items first by the numeric value of their Group, then by their position
 * in the given Properties list, then by Name.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Daltemex.Presentation.Controls
{
    public sealed class PropertySortComparer : IComparer, IComparer<PropertyWrapper>
    {
        public IList<PropertyWrapper> Properties { get; private set; }

        public PropertySortComparer(IList<PropertyWrapper> properties)
        {
            this.Properties = properties;
        }

        int IComparer.Compare(object x, object y)
        {
            PropertyWrapper xWrapper = x as PropertyWrapper;
            PropertyWrapper yWrapper = y as PropertyWrapper;
            if (xWrapper == null || yWrapper == null)
            {
                // A non-wrapper on either side counts as equal to the other item.
                return 0;
            }
            return Compare(xWrapper, yWrapper);
        }

        public int Compare(PropertyWrapper x, PropertyWrapper y)
        {
            int groupDiff = (int)x.Group - (int)y.Group;
            if (groupDiff == 0)
            {
                // For example, with the same group, indices 2 and 5 give -3, so x sorts first; two
                // items that are both absent from the list get -1 each and fall through to the
                // name comparison.
                int propDiff = Properties.IndexOf(x) - Properties.IndexOf(y);
                if (propDiff == 0)
                {
                    // A null x.Name drops through to return groupDiff, which is 0 here.
                    if (x != null && x.Name != null && y != null)
                    {
                        return x.Name.CompareTo(y.Name);
                    }
                }
                else
                {
                    return propDiff;
                }
            }
            return groupDiff;
        }
    }
}
