/*
 * Event data that names an item; the error variant also carries an exception.
 */
using System;

namespace Daltemex.Script.Helpers
{
    public class ItemEventArgs : EventArgs
    {
        public string ItemName
        {
            get { return _ItemName; }
            private set { _ItemName = value; }
        }
        /// <summary>
        /// The constructor always overwrites this empty-string default, so passing a null itemName
        /// gives a null ItemName.
        /// </summary>
        private string _ItemName = string.Empty;

        public ItemEventArgs(string itemName)
        {
            ItemName = itemName;
        }
    }

    public class ItemCreationErrorEventArgs : ItemEventArgs
    {
        private Exception _Exception;
        public Exception Exception
        {
            get { return _Exception; }
            private set { _Exception = value; }
        }

        /// <summary>
        /// The exception is stored as given, and null is accepted.
        /// </summary>
        public ItemCreationErrorEventArgs(string itemName, Exception exception) :
            base(itemName)
        {
            Exception = exception;
        }
    }
}
