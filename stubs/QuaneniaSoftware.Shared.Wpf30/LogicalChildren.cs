// Stand-in for the vendor shared base's collections (QuaneniaSoftware.Windows): a collection whose items are
// the logical children of a parent element, and an observable collection whose notifications can be deferred.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace QuaneniaSoftware.Windows {

	/// <summary>An element that adds and removes logical children on behalf of a collection.</summary>
	public interface ILogicalParent {
		void AddLogicalChild(object child);
		void RemoveLogicalChild(object child);
	}

	/// <summary>An observable collection whose items are made logical children of its parent.</summary>
	public class LogicalChildrenCollection<T> : ObservableCollection<T> {

		private readonly ILogicalParent parent;
		private readonly bool allowNull;

		public LogicalChildrenCollection(ILogicalParent parent) : this(parent, true) {
		}

		/// <param name="parent">The element that takes the items as logical children; may be <c>null</c>.</param>
		/// <param name="allowNull">Whether <c>null</c> items may be added.</param>
		public LogicalChildrenCollection(ILogicalParent parent, bool allowNull) {
			this.parent = parent;
			this.allowNull = allowNull;
		}

		/// <summary>Gets the element that takes the items as logical children.</summary>
		public ILogicalParent Parent {
			get { return parent; }
		}

		protected override void InsertItem(int index, T item) {
			if (!allowNull && item == null) throw new ArgumentNullException("item");
			base.InsertItem(index, item);
			Adopt(item);
		}

		protected override void SetItem(int index, T item) {
			if (!allowNull && item == null) throw new ArgumentNullException("item");
			T old = this[index];
			base.SetItem(index, item);
			Release(old);
			Adopt(item);
		}

		protected override void RemoveItem(int index) {
			T old = this[index];
			base.RemoveItem(index);
			Release(old);
		}

		protected override void ClearItems() {
			List<T> old = new List<T>(this);
			base.ClearItems();
			foreach (T item in old)
				Release(item);
		}

		private void Adopt(T item) {
			if (parent != null && item != null)
				parent.AddLogicalChild(item);
		}

		private void Release(T item) {
			if (parent != null && item != null)
				parent.RemoveLogicalChild(item);
		}
	}

	/// <summary>
	/// An observable collection whose change notifications can be held back between <see cref="BeginUpdate"/> and
	/// <see cref="EndUpdate"/> (one reset is raised at the end); with a comparer it keeps its items sorted.
	/// </summary>
	public class DeferrableObservableCollection<T> : ObservableCollection<T> {

		private readonly IComparer<T> comparer;
		private readonly bool isSorted;
		private int updateLevel;
		private bool changedDuringUpdate;

		public DeferrableObservableCollection() {
		}

		/// <param name="comparer">The comparer that orders the items.</param>
		/// <param name="isSorted">Whether the items are kept in the order of <paramref name="comparer"/>.</param>
		public DeferrableObservableCollection(IComparer<T> comparer, bool isSorted) {
			this.comparer = comparer;
			this.isSorted = isSorted && comparer != null;
		}

		/// <summary>Gets whether notifications are being held back.</summary>
		public bool IsUpdating {
			get { return updateLevel > 0; }
		}

		/// <summary>Holds back change notifications until the matching <see cref="EndUpdate"/>.</summary>
		public void BeginUpdate() {
			updateLevel++;
		}

		/// <summary>Ends a <see cref="BeginUpdate"/>; the last one sorts the items if needed and raises one reset.</summary>
		public void EndUpdate() {
			if (updateLevel == 0) throw new InvalidOperationException("EndUpdate without BeginUpdate.");
			if (--updateLevel > 0 || !changedDuringUpdate)
				return;
			changedDuringUpdate = false;
			if (isSorted) {
				List<T> items = new List<T>(Items);
				StableSort(items);
				Items.Clear();
				foreach (T item in items)
					Items.Add(item);
			}
			OnPropertyChanged(new PropertyChangedEventArgs("Count"));
			OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>Adds each of <paramref name="items"/>.</summary>
		public void AddRange(IEnumerable<T> items) {
			if (items == null) throw new ArgumentNullException("items");
			BeginUpdate();
			try {
				foreach (T item in items)
					Add(item);
			}
			finally {
				EndUpdate();
			}
		}

		protected override void InsertItem(int index, T item) {
			if (isSorted && !IsUpdating) {
				index = 0;
				while (index < Count && comparer.Compare(this[index], item) <= 0)
					index++;
			}
			base.InsertItem(index, item);
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
			if (IsUpdating) {
				changedDuringUpdate = true;
				return;
			}
			base.OnCollectionChanged(e);
		}

		protected override void OnPropertyChanged(PropertyChangedEventArgs e) {
			if (IsUpdating) {
				changedDuringUpdate = true;
				return;
			}
			base.OnPropertyChanged(e);
		}

		private void StableSort(List<T> items) {
			for (int i = 1; i < items.Count; i++) {
				T item = items[i];
				int j = i - 1;
				while (j >= 0 && comparer.Compare(items[j], item) > 0) {
					items[j + 1] = items[j];
					j--;
				}
				items[j + 1] = item;
			}
		}
	}
}
