// Stand-in for the vendor shared base's collection change notifications (QuaneniaSoftware.Text.Utility):
// the event data that SimpleObservableCollection<T> passes with ItemAdded and ItemRemoved.
using System;

namespace QuaneniaSoftware.Text.Utility {

	/// <summary>Event data for an item added to or removed from a <see cref="SimpleObservableCollection{T}"/>.</summary>
	public class CollectionChangeEventArgs<T> : EventArgs {

		public CollectionChangeEventArgs(int index, T item) {
			Index = index;
			Item = item;
		}

		/// <summary>Gets the index of the item in the collection.</summary>
		public int Index { get; private set; }

		/// <summary>Gets the item added or removed.</summary>
		public T Item { get; private set; }
	}

	public partial class SimpleObservableCollection<T> {

		/// <summary>Occurs after an item is added.</summary>
		public event EventHandler<CollectionChangeEventArgs<T>> ItemAdded;

		/// <summary>Occurs after an item is removed.</summary>
		public event EventHandler<CollectionChangeEventArgs<T>> ItemRemoved;

		private void RaiseItemAdded(int index, T value) {
			EventHandler<CollectionChangeEventArgs<T>> handler = ItemAdded;
			if (handler != null)
				handler(this, new CollectionChangeEventArgs<T>(index, value));
		}

		private void RaiseItemRemoved(int index, T value) {
			EventHandler<CollectionChangeEventArgs<T>> handler = ItemRemoved;
			if (handler != null)
				handler(this, new CollectionChangeEventArgs<T>(index, value));
		}
	}
}
