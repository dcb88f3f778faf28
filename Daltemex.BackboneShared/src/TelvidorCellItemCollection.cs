/*
 * Holds cell items keyed case-insensitively by their cell string and converts the whole set to and
 * from text through TelvidorCellContainer. Parse reads text into a new collection and feeds each
 * item through the one-argument Add, so a repeated cell updates the earlier entry; ToString writes
 * every stored item back out along with their count. Add, Modify and EmptyAllValues set each
 * item's StateChange to record how the cell changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace Daltemex.BackboneShared
{
	/// <summary>
	/// Parsable Cell Collection text.
	/// </summary>
  [XmlRoot("TelvidorCellCollection")]
  public class TelvidorCellItemCollection
  {
    #region Properties
    /// <summary>
    /// The constructor's comparer makes keys that differ only in case the same key, but a
    /// dictionary assigned through the setter keeps its own comparer.
    /// </summary>
    private Dictionary<String, TelvidorCellItem> _CellItems;
    public Dictionary<String, TelvidorCellItem> CellItems
    {
      get { return _CellItems; }
      set { _CellItems = value; }
    }
    #endregion properties

    #region Constructors / Initializers
    public TelvidorCellItemCollection()
    {
      _CellItems = new Dictionary<String, TelvidorCellItem>(StringComparer.OrdinalIgnoreCase);
    }
    #endregion CTOR

    #region Methods

    /// <summary>
    /// Adds Cellitems to TelvidorCellCollection
    /// </summary>
    /// <param name="cellItem"></param>
    public void Add(TelvidorCellItem cellItem, int row, int column)
    {
      // Null items are ignored. The key is always recomputed from row and column by
      // CellLocation.ToCellString, overriding any Cell the item held, and a null Value becomes
      // empty.
      if (cellItem == null)
      {
        return;
      }
      if (cellItem.Cell == null)
      {
        cellItem.Cell = string.Empty;
      }
      if (cellItem.Value == null)
      {
        cellItem.Value = string.Empty;
      }

      cellItem.Cell = CellLocation.ToCellString(row, column);

      // An existing key copies this item's fields into the stored item; a new key stores this
      // object itself and leaves its StateChange unchanged, unlike the one-argument overload.
      if (_CellItems.ContainsKey(cellItem.Cell))
      {
        Modify(cellItem);
      }
      else
      {
        _CellItems.Add(cellItem.Cell, cellItem);
      }
    }

    /// <summary>
    /// Adds Cellitems to TelvidorCellCollection
    /// </summary>
    /// <param name="cellItem"></param>
    public void Add(TelvidorCellItem cellItem)
    {
      // Here the item's own Cell is the key, so an item with a null Cell is silently dropped.
      if (cellItem == null)
        return;

      if (cellItem.Cell == null)
        return;

      if (cellItem.Value == null)
        cellItem.Value = string.Empty;

      // New keys store the caller's object and mark it Add; existing keys go through Modify, which
      // marks the stored item Modify instead.
      if (_CellItems.ContainsKey(cellItem.Cell))
      {
        Modify(cellItem);
      }
      else
      {
        _CellItems.Add(cellItem.Cell, cellItem);
        cellItem.StateChange = TelvidorCellChangeState.Add;
      }
    }

    /// <summary>
    /// Builds a new item field by field, so changes to the copy leave the stored item untouched; a
    /// null argument throws NullReferenceException.
    /// </summary>
    public static TelvidorCellItem Copy(TelvidorCellItem cellItem)
    {
      return new TelvidorCellItem()
      {
        Cell = cellItem.Cell,
        IdType = cellItem.IdType,
        StateChange = cellItem.StateChange,
        Value = cellItem.Value
      };
    }

    /// <summary>
    ///  Deletes a cell
    /// </summary>
    /// <param name="cell"></param>
    public void Delete(string cell)
    {
      // Removing a missing key does nothing; a null cell throws ArgumentNullException from the
      // dictionary.
      if (_CellItems.ContainsKey(cell))
      {
        _CellItems.Remove(cell);
      }
    }

    /// <summary>
    ///  Deletes empty cells
    /// </summary>
    public void DeleteEmptyCells()
    {
      // Keys are copied to an array first so entries can be removed while looping.
      string[] keys = _CellItems.Keys.ToArray();
      foreach (string key in keys)
      {
        if (_CellItems.ContainsKey(key))
        {
          TelvidorCellItem cell = _CellItems[key];
          if (cell != null)
          {
            // Items with a null or empty Value are removed, but null items are kept.
            if (string.IsNullOrEmpty(cell.Value))
            {
              _CellItems.Remove(key);
            }
          }
        }
      }
    }

    /// <summary>
    ///  Empty all values
    /// </summary>
    public void EmptyAllValues()
    {
      // Every item keeps its key but gets an empty Value and is marked Modify, so a later
      // DeleteEmptyCells would remove all of them.
      var cellItem = _CellItems.Values;
      foreach (var item in cellItem)
      {
        item.Value = String.Empty;
        item.StateChange = TelvidorCellChangeState.Modify;
      }
    }

    /// <summary>
    /// Finds a cell item in the cell list.
    /// returns null when cell cannot be found.
    /// </summary>
    /// <param name="cell"></param>
    /// <returns></returns>
    public TelvidorCellItem FindCellItem(string cell)
    {
      TelvidorCellItem citem = null;
      if (_CellItems.ContainsKey(cell))
      {
        citem = _CellItems[cell];
      }
      return citem;
    }

    /// <summary>
    /// Modifies a cellItem in the cell list
    /// </summary>
    /// <param name="cellItem"></param>
    /// <returns></returns>
    public void Modify(TelvidorCellItem cellItem)
    {
      // Only a key that is already present is updated, and unknown cells are ignored rather than
      // added. The stored object is changed in place, so existing references to it see the new
      // Value and IdType.
      if (_CellItems.ContainsKey(cellItem.Cell))
      {
        TelvidorCellItem cItem = _CellItems[cellItem.Cell];
        if (cItem != null)
        {
          cItem.Cell = cellItem.Cell;
          cItem.IdType = cellItem.IdType;
          cItem.Value = cellItem.Value;
          cItem.StateChange = TelvidorCellChangeState.Modify;
        }
      }
    }

    /// <summary>
    /// Never returns null: null or empty text, and any exception while reading, yield an empty
    /// collection.
    /// </summary>
    public static TelvidorCellItemCollection Parse(string text)
    {
      var newCollection = new TelvidorCellItemCollection();
      newCollection = newCollection.Parse(text, 0);
      return newCollection;
    }

    public override string ToString()
    {
      return SerializeObject();
    }

    #endregion

    #region private methods

    private TelvidorCellItemCollection DeserializeObject(string text)
    {
      try
      {
        if (string.IsNullOrEmpty(text))
        {
          return null;
        }
        ITelvidorCellContainer cellContainer = new TelvidorCellContainer();
        TextReader reader = new StringReader(text);
        // Read fills CellFields, and each item goes through Add, so duplicate cells merge into the
        // first one and items with a null Cell are dropped.
        cellContainer.Read(reader);
        foreach (TelvidorCellItem cellItem in cellContainer.CellFields)
        {
          Add(cellItem);
        }
        return this;
      }
      catch
      {
        // Items added before the failure are discarded along with this instance, because a fresh
        // empty collection is returned.
        return new TelvidorCellItemCollection();
      }
    }

    private TelvidorCellItemCollection Parse(string text, int i)
    {
      var cells = DeserializeObject(text);
      if (cells == null)
      {
        return new TelvidorCellItemCollection();
      }
      return cells;
    }

    private string SerializeObject()
    {
      ITelvidorCellContainer cellContainer = new TelvidorCellContainer();
      // Count comes from the dictionary so it matches the number of fields written; the fields
      // follow the dictionary's enumeration order, not a sorted cell order.
      cellContainer.Count = _CellItems.Count;
      cellContainer.CellFields = _CellItems.Values.ToList<TelvidorCellItem>();

      var sb = new StringBuilder();
      TextWriter writer = new StringWriter(sb);
      cellContainer.Write(writer);
      return sb.ToString();
    }

    #endregion

  }
}
