/*
 * Wraps a single item and exposes its value as Value. PropertyChanged("Value") and ValueChanged
 * are raised both when Value is set through the wrapper and when the item raises its own
 * ValueChanged.
 */
using System;
using System.ComponentModel;
using Daltemex.Data;

namespace Daltemex.Script.Helpers
{
    public class ItemWrapper
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event EventHandler ItemChanged;
        protected void OnItemChanged()
        {
            if (ItemChanged != null)
            {
                ItemChanged(this, new EventArgs());
            }
        }

        public event EventHandler ValueChanged;
        protected void OnValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, new EventArgs());
            }
        }

        public BackboneDataItem Item
        {
            get
            {
                return _Item;
            }
            private set
            {
                _Item = value;
                OnPropertyChanged("Item");
                OnItemChanged();
            }
        }
        private BackboneDataItem _Item;

        /// <summary>
        /// Reads and writes go straight to the wrapped item, with no cached copy. Item is set only
        /// in the constructor and is never null.
        /// </summary>
        public object Value
        {
            get
            {
                return Item.Value;
            }

            set
            {
                Item.Value = value;
                OnPropertyChanged("Value");
                OnValueChanged();
            }
        }

        /// <summary>
        /// FolderWrapper builds derived wrappers by reflection with a single item argument, so each
        /// subclass must declare a public constructor taking a BackboneDataItem. A null item throws
        /// ArgumentNullException with no parameter name.
        /// </summary>
        public ItemWrapper(BackboneDataItem item)
        {
            if(item == null)
            {
                throw new ArgumentNullException();
            }

            Item = item;
            item.ValueChanged += item_ValueChanged;
            
        }

        private void item_ValueChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("Value");
            OnValueChanged();
        }

        
    }
}
