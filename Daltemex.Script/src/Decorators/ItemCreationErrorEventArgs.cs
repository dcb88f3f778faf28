/*
 * Event data that names an item, as ItemEventArgs does, and carries the exception raised while
 * creating it; the constructor sets both once.
 */
using System;

namespace Daltemex.Script.Decorators
{
    public class ItemCreationErrorEventArgs : ItemEventArgs
    {
        private Exception _Exception;
        public Exception Exception { get { return _Exception; } private set { _Exception = value; } }

        public ItemCreationErrorEventArgs(string itemName, Exception exception)
            : base(itemName)
        {
            Exception = exception;
        }
    }
}
