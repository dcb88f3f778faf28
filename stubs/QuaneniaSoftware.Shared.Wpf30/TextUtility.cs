// Stand-in for the vendor shared base's utility types that the syntax editor uses (QuaneniaSoftware.Text.Utility):
// keyed and ordered objects, simple observable collections, disposable objects, property bags, integer ranges
// and the event-handler priority attribute.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace QuaneniaSoftware.Text.Utility {

	/// <summary>An object found by a string key.</summary>
	public interface IKeyedObject {
		string Key { get; }
	}

	/// <summary>Where an orderable object goes relative to the one an <see cref="Ordering"/> names.</summary>
	public enum OrderPlacement {
		Before,
		After,
	}

	/// <summary>Places an orderable object before or after the object with the key <see cref="Key"/>.</summary>
	public class Ordering {

		public Ordering(string key, OrderPlacement placement) {
			if (key == null) throw new ArgumentNullException("key");
			Key = key;
			Placement = placement;
		}

		/// <summary>Gets the key of the other object.</summary>
		public string Key { get; private set; }

		/// <summary>Gets where the orderable object goes relative to the other object.</summary>
		public OrderPlacement Placement { get; private set; }
	}

	/// <summary>A keyed object that carries its ordering relative to others.</summary>
	public interface IOrderable : IKeyedObject {
		IEnumerable<Ordering> Orderings { get; }
	}

	/// <summary>The order in which the handlers of one event are called.</summary>
	public enum EventHandlerPriority {
		VeryLow,
		Low,
		Normal,
		High,
		VeryHigh,
	}

	/// <summary>Marks an event handler with the priority at which it is to be called.</summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public sealed class EventHandlerPriorityAttribute : Attribute {

		public EventHandlerPriorityAttribute(EventHandlerPriority priority) {
			Priority = priority;
		}

		public EventHandlerPriority Priority { get; private set; }
	}

	/// <summary>An object with the dispose pattern: <see cref="Dispose(bool)"/> is called once.</summary>
	public abstract class DisposableObject : IDisposable {

		~DisposableObject() {
			Dispose(false);
		}

		/// <summary>Gets whether the object has been disposed.</summary>
		public bool IsDisposed { get; private set; }

		public void Dispose() {
			if (IsDisposed)
				return;
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>Releases the object's resources; <paramref name="disposing"/> is false from the finalizer.</summary>
		protected virtual void Dispose(bool disposing) {
			IsDisposed = true;
		}
	}

	/// <summary>A half-open range of integers [<see cref="Min"/>, <see cref="Max"/>).</summary>
	public struct Range : IEquatable<Range> {

		private int min;
		private int max;

		public Range(int min, int max) {
			this.min = min;
			this.max = max;
		}

		public int Min {
			get { return min; }
			set { min = value; }
		}

		public int Max {
			get { return max; }
			set { max = value; }
		}

		/// <summary>Gets the number of integers in the range.</summary>
		public int Length {
			get { return max - min; }
		}

		/// <summary>Returns whether <paramref name="value"/> lies in the range.</summary>
		public bool Contains(int value) {
			return value >= min && value < max;
		}

		/// <summary>Swaps <see cref="Min"/> and <see cref="Max"/> when <see cref="Min"/> is the larger.</summary>
		public void Normalize() {
			if (min > max) {
				int swap = min;
				min = max;
				max = swap;
			}
		}

		public bool Equals(Range other) {
			return min == other.min && max == other.max;
		}

		public override bool Equals(object obj) {
			return obj is Range && Equals((Range)obj);
		}

		public override int GetHashCode() {
			return (min * 397) ^ max;
		}

		public override string ToString() {
			return "[" + min + "," + max + ")";
		}
	}

	/// <summary>A bag of properties keyed by any object.</summary>
	public partial class PropertyDictionary {

		private readonly Dictionary<object, object> values = new Dictionary<object, object>();

		public object this[object key] {
			get {
				object value;
				return values.TryGetValue(key, out value) ? value : null;
			}
			set { values[key] = value; }
		}

		public int Count {
			get { return values.Count; }
		}

		/// <summary>Gets a copy of the keys, so that entries can be removed while it is enumerated.</summary>
		public ICollection<object> Keys {
			get { return new List<object>(values.Keys); }
		}

		public bool ContainsKey(object key) {
			return values.ContainsKey(key);
		}

		public bool Remove(object key) {
			return values.Remove(key);
		}

		/// <summary>Gets the value of <paramref name="key"/> when there is one of type <typeparamref name="T"/>.</summary>
		public bool TryGetValue<T>(object key, out T value) {
			object stored;
			if (values.TryGetValue(key, out stored) && (stored is T || stored == null && default(T) == null)) {
				value = (T)stored;
				return true;
			}
			value = default(T);
			return false;
		}
	}

	/// <summary>An observable list with overridable hooks for each item added or removed.</summary>
	public partial class SimpleObservableCollection<T> : Collection<T>, INotifyCollectionChanged, INotifyPropertyChanged {

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>Gets whether the collection refuses changes.</summary>
		public bool IsReadOnly { get; protected set; }

		protected override void InsertItem(int index, T item) {
			CheckWritable();
			base.InsertItem(index, item);
			OnItemAdded(index, item);
		}

		protected override void SetItem(int index, T item) {
			CheckWritable();
			T old = this[index];
			base.SetItem(index, item);
			OnItemRemoved(index, old);
			OnItemAdded(index, item);
		}

		protected override void RemoveItem(int index) {
			CheckWritable();
			T old = this[index];
			base.RemoveItem(index);
			OnItemRemoved(index, old);
		}

		protected override void ClearItems() {
			CheckWritable();
			base.ClearItems();
			OnItemsCleared();
		}

		/// <summary>Called after <paramref name="value"/> was added at <paramref name="index"/>.</summary>
		protected virtual void OnItemAdded(int index, T value) {
			RaiseItemAdded(index, value);
			OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value, index));
		}

		/// <summary>Called after <paramref name="value"/> was removed from <paramref name="index"/>.</summary>
		protected virtual void OnItemRemoved(int index, T value) {
			RaiseItemRemoved(index, value);
			OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, value, index));
		}

		/// <summary>Called after all items were removed.</summary>
		protected virtual void OnItemsCleared() {
			OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		private void OnChanged(NotifyCollectionChangedEventArgs e) {
			PropertyChangedEventHandler propertyChanged = PropertyChanged;
			if (propertyChanged != null) {
				propertyChanged(this, new PropertyChangedEventArgs("Count"));
				propertyChanged(this, new PropertyChangedEventArgs("Item[]"));
			}
			NotifyCollectionChangedEventHandler collectionChanged = CollectionChanged;
			if (collectionChanged != null)
				collectionChanged(this, e);
		}

		private void CheckWritable() {
			if (IsReadOnly) throw new NotSupportedException("The collection is read-only.");
		}
	}

	/// <summary>An observable list of keyed objects that can also be reached by key.</summary>
	public class KeyedObservableCollection<T> : SimpleObservableCollection<T> where T : IKeyedObject {

		/// <summary>Gets the item with <paramref name="key"/>, or the default value when there is none.</summary>
		public T this[string key] {
			get {
				int index = IndexOf(key);
				return index == -1 ? default(T) : this[index];
			}
		}

		public bool Contains(string key) {
			return IndexOf(key) != -1;
		}

		/// <summary>Returns the index of the item with <paramref name="key"/>, or -1.</summary>
		public int IndexOf(string key) {
			for (int index = 0; index < Count; index++) {
				T item = this[index];
				if (item != null && string.Equals(item.Key, key, StringComparison.Ordinal))
					return index;
			}
			return -1;
		}

		/// <summary>Removes the item with <paramref name="key"/>; returns whether there was one.</summary>
		public bool Remove(string key) {
			int index = IndexOf(key);
			if (index == -1)
				return false;
			RemoveItem(index);
			return true;
		}
	}
}
