using System;

namespace Daltemex.Data
{
    public abstract partial class BackboneData
    {
        /// <summary>The type of the value: an item's data type; folders, cells and ranges have none of their own (null).</summary>
        public BackboneDataType DataType
        {
            get
            {
                var item = this as BackboneDataItem;
                return item == null ? null : item.DataType;
            }
        }

        /// <summary>Raised after the value of the item or cell changed; folders and ranges of cells raise nothing here.</summary>
        public event EventHandler ValueChanged
        {
            add
            {
                if (this is BackboneDataItem item)
                {
                    item.ValueChanged += value;
                }
                else if (this is BackboneDataCell cell)
                {
                    cell.ValueChanged += value;
                }
            }
            remove
            {
                if (this is BackboneDataItem item)
                {
                    item.ValueChanged -= value;
                }
                else if (this is BackboneDataCell cell)
                {
                    cell.ValueChanged -= value;
                }
            }
        }
    }
}
