/*
 * Sorting and de-duplication helpers: an ObservableCollection that sorts itself in place,
 * comparers for data grid columns, strings, menu items and filter fields, and two routines that
 * keep one entry per key. Each comparer casts its arguments to the expected type and compares one
 * or two properties. The routines copy their input, sort the copy, clear the original and refill
 * it.
 */
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daltemex.LogViewer.FilterParser;

namespace Daltemex.Controls
{
    public class SortableObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        /// <summary>
        /// Fills a separate collection from the given one; later changes to the source do not reach
        /// it.
        /// </summary>
        public SortableObservableCollection(ObservableCollection<T> origCollection)
        {
            foreach (T t in origCollection)
            {
                Add(t);
            }
        }

        public void Sort()
        {
            Sort(Comparer<T>.Default);
        }

        /// <summary>
        /// Insertion sort in place. It is stable, so equal items keep their order, and each shift
        /// is an indexer set that raises a Replace notification. For example, [3,1,2] becomes
        /// [1,3,2] after placing 1, then [1,2,3] after placing 2.
        /// </summary>
        public void Sort(IComparer<T> comparer)
        {
            for (int i = 1; i < Count; i++)
            {
                T value = this[i];
                int j;
                // Shifts earlier items one place right while the comparer returns a positive value
                // for them against value.
                for (j = i; j > 0 && comparer.Compare(this[j - 1], value) > 0; j--)
                {
                    this[j] = this[j - 1];
                }

                this[j] = value;
            }
        }

    }

    /// <summary>
    /// Orders data grid columns by DisplayIndex, their current on-screen position.
    /// </summary>
    public class SortDataGridColumnClass<T> : System.Collections.IComparer, System.Collections.Generic.IComparer<T>
    {
        public int Compare(T x, T y)
        {
            DataGridColumn dcX = x as DataGridColumn;
            DataGridColumn dcY = y as DataGridColumn;

            return dcX.DisplayIndex.CompareTo(dcY.DisplayIndex);
        }

        #region IComparer Members

        // This does not do object type comparison
        public int Compare(object x, object y)
        {
            // Casting through object lets a DataGridColumn be passed as T.
            return Compare((T)(object)(x as DataGridColumn), (T)(object)(y as DataGridColumn));
        }

        #endregion
    }

    public class SortStringClass<T> : System.Collections.IComparer, System.Collections.Generic.IComparer<T>
    {
        public int Compare(T x, T y)
        {
            string sx = x as string;
            string sy = y as string;

            // string.CompareTo compares using the current culture.
            return sx.CompareTo(sy);
        }

        #region IComparer Members

        // This does not do object type comparison
        public int Compare(object x, object y)
        {
            return Compare((T)(object)(x as string), (T)(object)(y as string));
        }

        #endregion
    }

    public class SortMenuItemClass<T> : System.Collections.IComparer, System.Collections.Generic.IComparer<T>
    {
        /// <summary>
        /// Orders menu items by the text of their headers.
        /// </summary>
        public int Compare(T x, T y)
        {
            MenuItem miX = x as MenuItem;
            MenuItem miY = y as MenuItem;

            string sx = miX.Header.ToString();
            string sy = miY.Header.ToString();

            return sx.CompareTo(sy);
        }

        #region IComparer Members

        // This does not do object type comparison
        public int Compare(object x, object y)
        {
            return Compare((T)(object)(x as MenuItem), (T)(object)(y as MenuItem));
        }

        #endregion
    }

    /// <summary>
    /// Orders filter fields by Group, then by DisplayString within a group; for example, (B,a)
    /// sorts after (A,z).
    /// </summary>
    public class SortFilterFieldClass<T> : System.Collections.IComparer, System.Collections.Generic.IComparer<T>
    {
        public int Compare(T x, T y)
        {
            FilterField fsx = x as FilterField;
            FilterField fsy = y as FilterField;

            string sx = fsx.DisplayString;
            string sy = fsy.DisplayString;

            string gsx = fsx.Group;
            string gsy = fsy.Group;

            int rval;

            rval = gsx.CompareTo(gsy);
            if (rval == 0)
                rval = sx.CompareTo(sy);

            return rval;
        }

        #region IComparer Members

        // This does not do object type comparison
        public int Compare(object x, object y)
        {
            return Compare((T)(object)(x as FilterField), (T)(object)(y as FilterField));
        }

        #endregion
    }

    public static class SortHelpers
    {
        /// <summary>
        /// Sorts the menu's items by header, then re-adds them, skipping any whose header equals
        /// the previous one. Sorting makes equal headers adjacent, so one item per header remains.
        /// List.Sort is unstable, so which duplicate survives is not fixed.
        /// </summary>
        public static MenuItem MenuRemoveDuplicatesAndSort(MenuItem allMenuItems)
        {
            List<MenuItem> sortList = new List<MenuItem>();

            foreach (MenuItem mi in allMenuItems.Items)
            {
                sortList.Add(mi);
            }

            sortList.Sort(new SortMenuItemClass<MenuItem>());
            allMenuItems.Items.Clear();

            string sLast = string.Empty;

            foreach (MenuItem mi in sortList)
            {
                if (!sLast.Equals(mi.Header.ToString()))
                {
                    allMenuItems.Items.Add(mi);
                    sLast = mi.Header.ToString();
                }
            }

            return allMenuItems;
        }

        /// <summary>
        /// Works like the menu routine but keys on Group and DisplayString together: a field is
        /// dropped only when both match the previous kept field. The caller's list is cleared and
        /// refilled, so the caller sees the change.
        /// </summary>
        public static List<FilterField> FilterFieldRemoveDuplicatesAndSort(List<FilterField> allLogItems)
        {
            List<FilterField> sortList = new List<FilterField>();

            foreach (FilterField mi in allLogItems)
            {
                sortList.Add(mi);
            }

            sortList.Sort(new SortFilterFieldClass<FilterField>());
            allLogItems.Clear();

            string sLast = string.Empty;
            string gLast = string.Empty;

            foreach (FilterField mi in sortList)
            {
                if (!sLast.Equals(mi.DisplayString) || !gLast.Equals(mi.Group))
                {
                    allLogItems.Add(mi);
                    sLast = mi.DisplayString;
                    gLast = mi.Group;
                }
            }

            return allLogItems;
        }
    }
}
