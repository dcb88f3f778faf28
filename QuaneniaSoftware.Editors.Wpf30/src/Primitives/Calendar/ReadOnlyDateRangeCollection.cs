/*
 * Gives a read-only view of another IDateRangeCollection by holding a reference to it and
 * forwarding every query, such as counts, lookups, indexing, enumeration, the Days sequence and
 * ToString, to that instance on each call. Every mutating member is an explicit interface
 * implementation that throws NotSupportedException, so nothing done through this wrapper can
 * change the inner collection.
 */
namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Represents a read-only <see cref="IDateRangeCollection"/>.
	/// </summary>
	internal class ReadOnlyDateRangeCollection : IDateRangeCollection
	{
		
		/// <summary>
		/// Set once in the constructor and never null afterwards. Because each supported member
		/// reads from it on every call, changes made directly to the wrapped collection show up
		/// through this view.
		/// </summary>
		private IDateRangeCollection innerCollection;

		/// <summary>
		/// Initializes a new instance of the <see cref="ReadOnlyDateRangeCollection"/> class.
		/// </summary>
		/// <param name="collection">The <see cref="IDateRangeCollection"/> collection to wrap.</param>
		/// <exception cref="ArgumentNullException">
		///		<para><paramref name="collection"/> is <see langword="null"/>.</para>
		/// </exception>
		public ReadOnlyDateRangeCollection(IDateRangeCollection collection) : base() {
			// Rejecting null here means no forwarding member needs its own null check.
			if (collection == null) throw new ArgumentNullException("collection");
			innerCollection = collection;
		}

		/****************************** Not Supported ******************************/
		
		void ICollection<DateRange>.Add(DateRange item) {
			// Each mutator is implemented explicitly, so it is hidden from the class's own members
			// and reachable only through an interface reference, where it always throws instead of
			// changing the inner collection.
			throw new NotSupportedException("Collection is read-only.");
		}

		void ICollection<DateRange>.Clear() {
			throw new NotSupportedException("Collection is read-only.");
		}

		void IDateRangeCollection.Add(DateTime dateTime) {
			throw new NotSupportedException("Collection is read-only.");
		}

		void IDateRangeCollection.AddRange(IEnumerable<DateTime> items) {
			throw new NotSupportedException("Collection is read-only.");
		}
		
		void IDateRangeCollection.AddRange(IEnumerable<DateRange> items) {
			throw new NotSupportedException("Collection is read-only.");
		}
		
		bool ICollection<DateRange>.Remove(DateRange item) {
			throw new NotSupportedException("Collection is read-only.");
		}
		
		bool IDateRangeCollection.Remove(DateTime dateTime) {
			throw new NotSupportedException("Collection is read-only.");
		}
		
		void IDateRangeCollection.RemoveAt(int index) {
			throw new NotSupportedException("Collection is read-only.");
		}
		
		bool IDateRangeCollection.RemoveRange(IEnumerable<DateTime> items) {
			throw new NotSupportedException("Collection is read-only.");
		}
		
		bool IDateRangeCollection.RemoveRange(IEnumerable<DateRange> items) {
			throw new NotSupportedException("Collection is read-only.");
		}
		
		/****************************** Supported ******************************/
		
		public void CopyTo(DateRange[] array, int arrayIndex) {
			innerCollection.CopyTo(array, arrayIndex);
		}

		public bool Contains(DateRange item) {
			// The cast calls the ICollection<DateRange> Contains directly, keeping it apart from
			// the Contains(DateTime) overload that the inner interface also exposes.
			return ((ICollection<DateRange>)innerCollection).Contains(item);
		}

		public int Count {
			get {
				return innerCollection.Count;
			}
		}

		public bool IsReadOnly {
			get {
				// Always true, whatever the wrapped collection reports for itself.
				return true;
			}
		}
		
		public bool Contains(DateTime item) {
			return innerCollection.Contains(item);
		}

		public IEnumerable<DateTime> Days{
			get {
				return innerCollection.Days;
			}
		}

		public int IndexOf(DateRange item) {
			return innerCollection.IndexOf(item);
		}

		public int IndexOf(DateTime item) {
			return innerCollection.IndexOf(item);
		}

		public DateRange this[int index] {
			get {
				// Only a getter is exposed, and an out-of-range index is handled however the inner
				// indexer handles it.
				return innerCollection[index];
			}
		}

		public IEnumerator<DateRange> GetEnumerator() {
			return innerCollection.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			// The non-generic enumerator is routed through the generic one, so both walk the inner
			// collection in the same order.
			return this.GetEnumerator();
		}
		
		/// <summary>
		/// Returns a <see cref="String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="String"/> that represents this instance.
		/// </returns>
		public override string ToString() {
			// Forwarding keeps this view's text the same as the wrapped collection's.
			return innerCollection.ToString();
		}	
		
	}
}
