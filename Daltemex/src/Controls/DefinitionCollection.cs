/*
 * Presents DefinitionBase items as an IList<T> kept in a replaceable backing list, and reports
 * changes to an owning IDataGrid. Inserts, adds and indexer writes call the owner's AddDefinition
 * after the item is in the list. Removals, Clear and RemoveRange call RemoveDefinition after the
 * items are out. Swapping the backing list moves the current items into the new one without
 * calling the owner.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Daltemex.Controls
{
  public class DefinitionCollection<T> : IList<T> where T : DefinitionBase
  {
    private IList<T> _DefinitionSource;
    private IDataGrid _Owner;

    /// <summary>
    /// Setting a different list moves every current item into it in order and discards what the new
    /// list held; assigning the same list does nothing, and null throws.
    /// </summary>
    public IList<T> DefinitionSource
    {
      get { return _DefinitionSource; }
      set
      {
        if (value == null)
        {
          throw new ArgumentNullException("value", "The supplied cannot be null.");
        }
        if (_DefinitionSource != value)
        {
          IList<T> oldValue = _DefinitionSource;
          _DefinitionSource = value;
          OnColumnsSourceChanged(oldValue, value);
        }
      }
    }

    public DefinitionCollection(IDataGrid owner)
    {
      _Owner = owner;
      _DefinitionSource = new List<T>();
    }

    /// <summary>
    /// Copies first because the old list is cleared before its items are added to the new one.
    /// Example: old [A, B] and new [C] end as an empty old list and new [A, B].
    /// </summary>
    void OnColumnsSourceChanged(IList<T> oldValue, IList<T> newValue)
    {
      if (newValue != null && oldValue != null)
      {
        T[] columns = Copy(oldValue);

        oldValue.Clear();
        newValue.Clear();

        foreach (T column in columns)
        {
          newValue.Add(column);
        }
      }
    }

    static T[] Copy(IList<T> values)
    {
      T[] result = new T[values.Count];
      values.CopyTo(result, 0);
      return result;
    }

    #region IList<T> Members

    public int IndexOf(T item)
    {
      return _DefinitionSource.IndexOf(item);
    }

    /// <summary>
    /// The owner hears about the item only after it is in the backing list, so an exception from
    /// the list leaves the owner unchanged.
    /// </summary>
    public void Insert(int index, T item)
    {
      _DefinitionSource.Insert(index, item);
      _Owner.AddDefinition(item);
    }

    public void RemoveAt(int index)
    {
      T item = _DefinitionSource[index];
      _DefinitionSource.RemoveAt(index);
      _Owner.RemoveDefinition(item);
    }

    public void RemoveRange(int index, int count)
    {
      List<T> removedItems = new List<T>(count);

      // Removes from the same index each time because the later items shift down. The owner is
      // told about these removals once they are all done.
      for (int i = 0; i < count; i++)
      {
        T item = _DefinitionSource[index];
        removedItems.Add(item);
        _DefinitionSource.RemoveAt(index);
      }

      foreach (T removedItem in removedItems)
      {
        _Owner.RemoveDefinition(removedItem);
      }
    }

    /// <summary>
    /// Writing a different item reports removal of the old one and then addition of the new one at
    /// the same index; writing the same instance does nothing.
    /// </summary>
    public T this[int index]
    {
      get { return _DefinitionSource[index]; }
      set
      {
        T oldItem = _DefinitionSource[index];

        if (oldItem != value)
        {
          RemoveAt(index);
          Insert(index, value);
        }
      }
    }

    #endregion

    #region ICollection<T> Members

    public void Add(T item)
    {
      Insert(this.Count, item);
    }

    /// <summary>
    /// Snapshots the items so that the owner is told about each one after the list is already
    /// empty.
    /// </summary>
    public void Clear()
    {
      T[] definitions = Copy(_DefinitionSource);

      _DefinitionSource.Clear();

      foreach (T definition in definitions )
      {
        _Owner.RemoveDefinition(definition);
      }
    }

    public bool Contains(T item)
    {
      return _DefinitionSource.Contains(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
      _DefinitionSource.CopyTo(array, arrayIndex);
    }

    public int Count
    {
      get { return _DefinitionSource.Count; }
    }

    /// <summary>
    /// Removes only the first match found by the backing list's IndexOf and reports it through
    /// RemoveAt.
    /// </summary>
    public bool Remove(T item)
    {
      int index = _DefinitionSource.IndexOf(item);

      if (index != -1)
      {
        RemoveAt(index);
        return true;
      }

      return false;
    }

    bool ICollection<T>.IsReadOnly
    {
      get { return false; }
    }
    #endregion

    #region IEnumerable<T> Members

    public IEnumerator<T> GetEnumerator()
    {
      return _DefinitionSource.GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    #endregion
  }
}
