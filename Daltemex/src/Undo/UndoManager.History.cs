using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Daltemex.Undo
{
    /// <summary>The history a designer lists: the actions that can be undone, the last first, told when it changes.</summary>
    public partial class UndoManager : INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public IEnumerator<IUndoAction> GetEnumerator()
        {
            return ((IEnumerable<IUndoAction>)_Undo.ToArray()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnHistoryChanged()
        {
            var handler = CollectionChanged;
            if (handler != null)
                handler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
