/*
 * Keeps a collection of distinct items, stored as the keys of a dictionary whose values are always
 * null, so membership tests use the comparer given at construction. A version counter shared by
 * the mutating methods lets the enumerator detect changes made while it is being walked. On top of
 * the ICollection members it adds set operations (union, intersection, subset test, bulk add and
 * remove), equality and a hash code based on the contents, and a text form that can be cut short
 * after a given number of items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives;

internal class Set<T> : ICollection<T>, ICollection
{
    /// <summary>
    /// Only the keys matter; every stored value is null.
    /// </summary>
    private Dictionary<T, object?> dictionary;

    /// <summary>
    /// Add, Clear and Remove each increase this, and GetEnumerator compares it against the value it
    /// saw when iteration began.
    /// </summary>
    private int version;

    public int Count
    {
        get
        {
            return dictionary.Count;
        }
    }

    int ICollection.Count
    {
        get
        {
            return Count;
        }
    }

    bool ICollection.IsSynchronized
    {
        get
        {
            return false;
        }
    }

    object ICollection.SyncRoot
    {
        get
        {
            return this;
        }
    }

    public bool IsReadOnly
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Uses the default equality comparer for T.
    /// </summary>
    public Set()
        : this((IEqualityComparer<T>?)EqualityComparer<T>.Default)
    {
    }

    public Set(IEqualityComparer<T> comparer)
    {
        if (comparer == null)
        {
            throw new ArgumentNullException(Module.a("+坙翟撛㐺", 18));
        }
        dictionary = new Dictionary<T, object?>(comparer);
    }

    public Set(IEnumerable<T> items)
        : this()
    {
        Add(items);
    }

    public Set(params T[] items)
        : this()
    {
        Add(items);
    }

    public void Add(T item)
    {
        version++;
        // The indexer assignment overwrites an existing key instead of throwing, so adding a
        // duplicate has no effect on the contents, though the version still increases.
        dictionary[item] = null;
    }

    public void Clear()
    {
        version++;
        dictionary.Clear();
    }

    public bool Contains(T item)
    {
        return dictionary.ContainsKey(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        dictionary.Keys.CopyTo(array, arrayIndex);
    }

    void ICollection.CopyTo(Array array, int index)
    {
        ((ICollection)dictionary.Keys).CopyTo(array, index);
    }

    public IEnumerator<T> GetEnumerator()
    {
        // The check runs after each yield, when the caller asks for the next item, so a change
        // made in the loop body throws on the following MoveNext.
        int startVersion = version;
        foreach (T key in dictionary.Keys)
        {
            yield return key;
            if (startVersion != version)
            {
                throw new InvalidOperationException();
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public bool Remove(T item)
    {
        version++;
        // The version increases even when the item was not present.
        return dictionary.Remove(item);
    }

    public void Add(IEnumerable<T> items)
    {
        if (items != null)
        {
            using IEnumerator<T> enumerator = items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                T current = enumerator.Current;
                Add(current);
            }
        }
    }

    public override bool Equals(object obj)
    {
        if (obj != null)
        {
            Set<T> other = obj as Set<T>;
            if (other != null && Count == other.Count)
            {
                using IEnumerator<T> enumerator = GetEnumerator();
                while (enumerator.MoveNext())
                {
                    T current = enumerator.Current;
                    if (!other.Contains(current))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
        throw new ArgumentNullException(Module.a("旘笘疛ꕒ௡裃䂫賶麿嗛感", 7));
    }

    public override int GetHashCode()
    {
        int hashCode = 0;
        using IEnumerator<T> enumerator = GetEnumerator();
        while (enumerator.MoveNext())
        {
            T current = enumerator.Current;
            // XOR does not depend on order, so two sets with the same items get the same hash
            // whatever order their keys come back in.
            hashCode ^= current.GetHashCode();
        }
        return hashCode;
    }

    public Set<T> Intersection(IEnumerable<T> items)
    {
        // The result is built with the default comparer, holds only the items of the argument that
        // this set contains, and keeps one copy of each.
        Set<T> set = new Set<T>();
        using IEnumerator<T> enumerator = items.GetEnumerator();
        while (enumerator.MoveNext())
        {
            T current = enumerator.Current;
            if (Contains(current))
            {
                set.Add(current);
            }
        }
        return set;
    }

    public Set<T> Union(IEnumerable<T> items)
    {
        Set<T> set = new Set<T>(this);
        set.Add(items);
        return set;
    }

    public bool IsSubsetOf(IEnumerable<T> items)
    {
        // The argument is loaded into a temporary set that uses this set's comparer, so each
        // lookup is a dictionary lookup instead of a scan of the argument.
        Set<T> set = new Set<T>(dictionary.Comparer);
        set.Add(items);
        using IEnumerator<T> enumerator = GetEnumerator();
        while (enumerator.MoveNext())
        {
            T current = enumerator.Current;
            if (!set.Contains(current))
            {
                return false;
            }
        }
        return true;
    }

    public bool Remove(IEnumerable<T> items)
    {
        bool result;
        using (IEnumerator<T> enumerator = items.GetEnumerator())
        {
            result = false;
            while (enumerator.MoveNext())
            {
                T current = enumerator.Current;
                // The |= keeps the loop going after the first removal, so every listed item is
                // removed and the result is true if at least one was present.
                result |= Remove(current);
            }
            return result;
        }
    }

    public override string ToString()
    {
        return ToString(-1);
    }

    public string ToString(int maxItems)
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(Module.a("昕㤁䣥貚脸", 4));
        bool isFirst = true;
        using IEnumerator<T> enumerator = GetEnumerator();
        while (enumerator.MoveNext())
        {
            T current = enumerator.Current;
            // A maxItems of -1 means no limit. With maxItems 2, the first two items pass (2
            // becomes 1, then 0), and the third finds 0, appends the marker and stops, so at most
            // maxItems items are written.
            if (maxItems != -1 && maxItems-- == 0)
            {
                stringBuilder.Append(Module.a("昕㤁䣥貚脸", 4));
                break;
            }
            if (isFirst)
            {
                isFirst = false;
            }
            else
            {
                stringBuilder.Append(Module.a("昕㤁䣥貚脸", 4));
            }
            stringBuilder.Append(current);
        }
        stringBuilder.Append(Module.a("昕㤁䣥貚脸", 4));
        return stringBuilder.ToString();
    }
}
