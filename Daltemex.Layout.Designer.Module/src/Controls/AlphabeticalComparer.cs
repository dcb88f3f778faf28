/*
 * Orders TimelineAdapter objects by Name using current-culture string comparison, and negates the
 * result for Descending, which is the starting direction. The non-generic Compare returns 0 unless
 * both arguments are TimelineAdapter, so any other objects count as equal. SortDirectionChanged
 * fires only when the direction really changes, so a listener such as MultiSelectTree can re-sort.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

namespace Daltemex.Presentation.Design.Controls
{
    internal class AlphabeticalComparer : IListSorter, IComparer, IComparer<TimelineAdapter>
    {
        ListSortDirection _SortDirection = ListSortDirection.Descending;

        public ListSortDirection SortDirection
        {
            get
            {
                return _SortDirection;
            }
            set
            {
                if (_SortDirection != value)
                {
                    _SortDirection = value;
                    if (_SortDirectionChanged != null)
                    {
                        _SortDirectionChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        event EventHandler _SortDirectionChanged;

        public event EventHandler SortDirectionChanged
        {
            add
            {
                _SortDirectionChanged += value;
            }
            remove
            {
                _SortDirectionChanged -= value;
            }
        }

        public int Compare(object x, object y)
        {
            var a = x as TimelineAdapter;
            var b = y as TimelineAdapter;

            if (a != null && b != null)
            {
                return Compare(a, b);
            }

            return 0;
        }

        public int Compare(TimelineAdapter x, TimelineAdapter y)
        {
            // Example: with Descending, comparing "Alpha" with "Beta" gives a negative culture
            // result, which is negated to positive, so "Beta" sorts first.
            return (_SortDirection == ListSortDirection.Descending ? -1 : 1) * StringComparer.CurrentCulture.Compare(x.Name, y.Name);
        }
    }
}
