/*
 * Holds back collection-changed notifications while a deferral is open and raises at most one when
 * it ends. While the worker is stored in the field, OnCollectionChanged hands events to it instead
 * of the base class. Disposing the worker clears the field and then replays the single remembered
 * event through the normal path.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace DevComponents.WPF.Controls
{
    using System;

    internal class DeferableObservableCollection<T> : ObservableCollection<T>
    {
        private DeferCollectionChangedWorker _DeferCollectionChangedWorker;

        public IDisposable DeferCollectionChanged()
        {
            return _DeferCollectionChangedWorker = new DeferCollectionChangedWorker(this);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if(_DeferCollectionChangedWorker != null)
            {
                _DeferCollectionChangedWorker.OnCollectionChanged(e);
            }
            else
            {
                base.OnCollectionChanged(e);
            }
        }

        private class DeferCollectionChangedWorker : IDisposable
        {
            readonly DeferableObservableCollection<T> _ObservableCollection;
            NotifyCollectionChangedEventArgs _Args;

            public DeferCollectionChangedWorker(DeferableObservableCollection<T> observableCollection)
            {
                _ObservableCollection = observableCollection;
            }

            public void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
            {
                // One change keeps its own arguments; a second or later change collapses to Reset.
                // For example, two Adds produce one Reset.
                _Args = _Args == null ? e : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            }

            public void Dispose()
            {
                // The field is cleared before replaying, so the call below reaches
                // base.OnCollectionChanged instead of returning to this worker.
                _ObservableCollection._DeferCollectionChangedWorker = null;
                if(_Args != null)
                    _ObservableCollection.OnCollectionChanged(_Args);
            }
        }
    }
}
