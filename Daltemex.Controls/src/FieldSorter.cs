/*
 * Orders SelectorFieldWrapper and LocalizedItem values by LocalizedItem.ToString, ascending or
 * descending, for both generic and non-generic sorting. Wrappers compare by their Field. Null
 * sorts before non-null in both directions, because the null checks come before the direction
 * test.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;

namespace Daltemex.Controls
{
    public sealed class FieldSorter : IComparer<SelectorFieldWrapper>, IComparer, IComparer<LocalizedItem>
    {
        #region Properties

        public ListSortDirection SortDirection { get; set; }

        #endregion  //Properties

        #region Constructor

        public FieldSorter() : this(ListSortDirection.Ascending)
        { }

        public FieldSorter(ListSortDirection sortDirection)
        {
            SortDirection = sortDirection;
        }

        #endregion  //Constructor

        #region Methods

        public int Compare(SelectorFieldWrapper x, SelectorFieldWrapper y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }

                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            return Compare(x.Field, y.Field);
        }

        /// <summary>
        /// Anything that isn't a SelectorFieldWrapper becomes null here. So two LocalizedItem
        /// objects passed through this overload compare as 0.
        /// </summary>
        public int Compare(object x, object y)
        {
            return Compare(x as SelectorFieldWrapper, y as SelectorFieldWrapper);
        }

        public int Compare(LocalizedItem x, LocalizedItem y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }

                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            // Uses culture-sensitive string.Compare on the display text. Descending swaps the
            // arguments instead of negating the result.
            if (SortDirection == ListSortDirection.Ascending)
            {
                return string.Compare(x.ToString(), y.ToString());
            }
            else
            {
                return string.Compare(y.ToString(), x.ToString());
            }
        }

        #endregion  //Methods
    }
}
