/*
 * Observable list of DependencyObjects that also serves as an IItemList by explicitly
 * re-implementing the generic list members. Each member forwards to the ObservableCollection base,
 * so change notifications still fire. Through the interface, null is rejected by Add, Insert, the
 * indexer setter and Remove with ArgumentException, while IndexOf and Contains just answer -1 or
 * false. Calls made on the class type itself reach the base methods directly and skip these
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Daltemex.MapBuilder
{
    /// <summary>
    /// An observable collection containing <c>DependencyObject</c>s.
    /// </summary>
    internal sealed class MapObjectCollection : ObservableCollection<DependencyObject>, Presentation.Controls.IItemList<DependencyObject>
    {
        #region IList<DependencyObject> Members

        int IList<DependencyObject>.IndexOf(DependencyObject item)
        {
            // Null short-circuits to -1 without searching.
            DependencyObject dItem = item;
            if (dItem == null)
            {
                return -1;
            }
            return base.IndexOf(dItem);
        }

        void IList<DependencyObject>.Insert(int index, DependencyObject item)
        {
            DependencyObject dItem = item;
            if (dItem == null)
            {
                // Only null is rejected; the message's mention of a type is not enforced.
                throw new ArgumentException("Invalid item. Type must be a zone.");
            }
            base.Insert(index, dItem);
        }

        void IList<DependencyObject>.RemoveAt(int index)
        {
            // An index out of range is left to the base collection to report.
            base.RemoveAt(index);
        }

        DependencyObject IList<DependencyObject>.this[int index]
        {
            get
            {
                return base[index];
            }
            set
            {
                DependencyObject dItem = value;
                if (dItem == null)
                {
                    throw new ArgumentException("Invalid value. Type must be a zone.");
                }
                base[index] = dItem;
            }
        }

        #endregion

        #region ICollection<DependencyObject> Members

        void ICollection<DependencyObject>.Add(DependencyObject item)
        {
            DependencyObject dItem = item;
            if (dItem == null)
            {
                throw new ArgumentException("Invalid item. Type must be a zone.");
            }
            base.Add(dItem);
        }

        void ICollection<DependencyObject>.Clear()
        {
            base.Clear();
        }

        bool ICollection<DependencyObject>.Contains(DependencyObject item)
        {
            DependencyObject dItem = item;
            if (dItem == null)
            {
                return false;
            }
            return base.Contains(dItem);
        }

        void ICollection<DependencyObject>.CopyTo(DependencyObject[] array, int arrayIndex)
        {
            // Copies in order from arrayIndex onward and throws once it runs past the end, after
            // earlier items are already written. Example: 3 items, length 4, arrayIndex 2 fills
            // slots 2 and 3, then throws on the third item.
            foreach (DependencyObject item in base.Items)
            {
                if (arrayIndex >= array.Length)
                {
                    throw new ArgumentException("Invalid size.", "array");
                }
                array[arrayIndex] = item;
                arrayIndex++;
            }
        }

        int ICollection<DependencyObject>.Count
        {
            get
            {
                return base.Count;
            }
        }

        bool ICollection<DependencyObject>.IsReadOnly
        {
            get
            {
                // Reports whatever the base collection's non-generic IList says.
                return (this as System.Collections.IList).IsReadOnly;
            }
        }

        bool ICollection<DependencyObject>.Remove(DependencyObject item)
        {
            DependencyObject dItem = item;
            if (dItem == null)
            {
                // Unlike Contains, a null item throws here instead of returning false.
                throw new ArgumentException("Invalid item. Type must be a zone.");
            }
            return base.Remove(dItem);
        }

        #endregion

        #region IEnumerable<DependencyObject> Members

        IEnumerator<DependencyObject> IEnumerable<DependencyObject>.GetEnumerator()
        {
            // Resolves to the base collection's public enumerator.
            return GetEnumerator();
        }

        #endregion
    }
}
