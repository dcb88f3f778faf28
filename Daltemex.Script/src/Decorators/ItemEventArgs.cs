/*
 * Event data carrying an item name; the constructor assigns whatever is passed, null included,
 * over the empty-string default.
 */
using System;

namespace Daltemex.Script.Decorators
{
    public class ItemEventArgs : EventArgs
    {
        private string _ItemName = string.Empty;
        public string ItemName { get { return _ItemName; } private set { _ItemName = value; } }

        public ItemEventArgs(string itemName)
        {
            ItemName = itemName;
        }
    }
}
