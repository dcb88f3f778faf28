using System;
using System.Collections.Generic;

namespace Daltemex.Common
{
	/// <summary>
	/// Sorts or Searches generic IList objects without needing the object to implement IComparable.
	/// </summary>
	public static class ListExtensions
	{
		/// <summary>
		/// Performs an in place quicksort
		/// </summary>
		/// <typeparam name="T">List content type</typeparam>
		/// <typeparam name="TKey">Content sorting key type</typeparam>
		/// <param name="list">List to sort</param>
		/// <param name="keyRetriever">Delegate that defines how the sorter should retrieve the
		/// key to compare from an object</param>
		/// <param name="comparer">A comparer used to compare Keys, or null to use the default comparer.</param>
		public static void Sort<T, TKey>(this IList<T> list, Func<T, TKey> keyRetriever, IComparer<TKey> comparer)
		{
			// Empty and single-item lists return at once, without calling keyRetriever or the
			// comparer. The inner overload treats right as the last index to sort, inclusive,
			// hence Count - 1.
			if (list.Count > 1)
				Sort(list, 0, list.Count - 1, keyRetriever, comparer);
		}

		/// <summary>
		/// Performs an in place quicksort between the given indexes defined by the left and right parameters.
		/// </summary>
		/// <typeparam name="T">List content type</typeparam>
		/// <typeparam name="TKey">Content sorting key type</typeparam>
		/// <param name="list">List to sort</param>
		/// <param name="left">Left index to start sorting at</param>
		/// <param name="right">Right index to end sort, not inclusive</param>
		/// <param name="keyRetriever">Delegate that defines how the sorter should retrieve the
		/// key to compare from an object</param>
		/// <param name="comparer">A comparer used to compare Keys, or null to use the default comparer.</param>
		private static void Sort<T, TKey>(this IList<T> list, int left, int right, Func<T, TKey> keyRetriever, IComparer<TKey> comparer)
		{
			// Runs on every recursive call, but only the first can see null, since the chosen
			// comparer is passed down.
			if (comparer == null)
				comparer = Comparer<TKey>.Default;

			// Each pass partitions list[left..right], recurses into the smaller part and loops on
			// the larger one, so recursion depth stays near log2 of the count even with poor
			// pivots.
			do
			{
				int decrIter = left;
				int incrIter = right;

				// Pick an appropriate pivot
				int pivotIndex = decrIter + ((incrIter - decrIter) >> 1);

				// Median of three: after these swaps the keys at left, pivotIndex and right are in
				// order, e.g. keys 9, 1, 5 become 1, 5, 9. The pivot is then the median, and the
				// ends hold keys no greater and no less than it, which stops the scans below
				// before they leave the range.
				SwapIfGreaterWithItems(list, keyRetriever, comparer, decrIter, pivotIndex);
				SwapIfGreaterWithItems(list, keyRetriever, comparer, decrIter, incrIter);
				SwapIfGreaterWithItems(list, keyRetriever, comparer, pivotIndex, incrIter);
				// The pivot key is copied because the pivot element itself can be swapped to
				// another index during partitioning.
				TKey pivotValue = keyRetriever(list[pivotIndex]);

				while (true)
				{
					// Strict less-than: keys equal to the pivot stop both scans and get swapped,
					// which splits runs of equal keys across both sides instead of piling them on
					// one.
					while (comparer.Compare(keyRetriever(list[decrIter]), pivotValue) < 0)
					{
						decrIter++;
					}
					while (comparer.Compare(pivotValue, keyRetriever(list[incrIter])) < 0)
					{
						incrIter--;
					}
					// The scans have crossed, so the partition is complete.
					if (decrIter > incrIter)
						break;

					// Equal indexes point at one element whose key equals the pivot; there is
					// nothing to swap.
					if (decrIter < incrIter) //Swap
					{
						T temp = list[decrIter];
						list[decrIter] = list[incrIter];
						list[incrIter] = temp;
					}

					// Both swapped elements now sit on their correct side, so the scans resume
					// past them.
					decrIter++;
					incrIter--;

					if (decrIter > incrIter)
						break;
				}

				// Avoid max stack depth
				if (incrIter - left <= right - decrIter)
				{
					// Here list[left..incrIter] holds keys <= pivot and list[decrIter..right] keys
					// >= pivot; anything between them equals the pivot and is already in place.
					// Only the smaller part is recursed into.
					if (left < incrIter)
						Sort(list, left, incrIter, keyRetriever, comparer);
					// The left part is done; the loop carries on with the right part instead of
					// making a second recursive call.
					left = decrIter;
				}
				else
				{
					if (decrIter < right)
						Sort(list, decrIter, right, keyRetriever, comparer);
					right = incrIter;
				}
			} while (left < right);
		}

		/// <summary>
		/// Puts two positions in key order. keyRetriever runs twice per call, so it should be cheap
		/// and give the same key for the same element every time.
		/// </summary>
		private static void SwapIfGreaterWithItems<T, TKey>(this IList<T> list, Func<T, TKey> keyRetriever, IComparer<TKey> comparer, int a, int b)
		{
			if (a == b)
				return;

			TKey tempA = keyRetriever(list[a]);
			TKey tempB = keyRetriever(list[b]);

			if (comparer.Compare(tempA, tempB) > 0)
			{
				T temp = list[a];
				list[a] = list[b];
				list[b] = temp;
			}
		}

		/// <summary>
		/// Performs an in place quicksort using the comparer for that class.
		/// </summary>
		/// <typeparam name="T">List content type</typeparam>
		/// <typeparam name="TKey">Content sorting key type</typeparam>
		/// <param name="list">List to sort</param>
		/// <param name="keyRetriever">Delegate that defines how the sorter should retrieve the
		/// key to compare from an object</param>
		public static void Sort<T, TKey>(this IList<T> list, Func<T, TKey> keyRetriever)
		{
			Sort(list, keyRetriever, null);
		}

		/// <summary>
		/// Searches a section of a sorted list for an element.
		/// </summary>
		/// <typeparam name="T">List content type</typeparam>
		/// <param name="list">List to search</param>
		/// <param name="index">Start index for search</param>
		/// <param name="length">Length of the list section to search</param>
		/// <param name="value">The object to search for</param>
		/// <param name="comparer">Comparer used to search the list, or null to use the default for this element type</param>
		/// <returns>If the value is found, returns the index of the match. Otherwise it
		/// returns a negative number that is the bitwise complement of the next larger
		/// element.</returns>
		public static int BinarySearch<T>(this IList<T> list, int index, int length, T value, IComparer<T> comparer)
		{
			// The section must already be sorted by the same comparer. index and length are not
			// checked; positions outside the list fail in the list indexer.
			if (comparer == null)
				comparer = Comparer<T>.Default;

			int lower = index;
			// upper is inclusive. With length 0 it becomes index - 1, the loop is skipped and
			// ~index is returned.
			int upper = index + length - 1;

			while (lower <= upper)
			{
				// Midpoint taken as an offset so lower + upper cannot overflow int on large
				// indexes.
				int mid = lower + ((upper - lower) >> 1);

				T test = list[mid];

				int comparisonResult = comparer.Compare(test, value);
				// With duplicate values any one of the matching indexes may come back, not
				// necessarily the first.
				if (comparisonResult == 0)
					return mid;

				if (comparisonResult < 0)
					lower = mid + 1;
				else
					upper = mid - 1;
			}

			// ~lower is the insertion point as a negative number. Searching 5 in [1, 3, 7, 9]
			// probes 3 then 7, lower ends at 2, the result is -3, and ~(-3) = 2 is where 5 would
			// go.
			return ~lower;
		}

		/// <summary>
		/// Searches a section of a sorted list for an element.
		/// </summary>
		/// <typeparam name="T">List content type</typeparam>
		/// <typeparam name="TKey">Content sorting key type</typeparam>
		/// <param name="list">List to search</param>
		/// <param name="index">Start index for search</param>
		/// <param name="length">Length of the list section to search</param>
		/// <param name="value">The key to search for</param>
		/// <param name="keyRetriever">Delegate that defines how the sorter should retrieve the
		/// key to compare from an object</param>
		/// <param name="keyComparer">The comparer used to compare key values, or null to use the comparer
		/// for that element type.</param>
		/// <returns>If the value is found, returns the index of the match. Otherwise it
		/// returns a negative number that is the bitwise complement of the next larger
		/// element.</returns>
		public static int BinarySearch<T, TKey>(this IList<T> list, int index, int length, TKey value, Func<T, TKey> keyRetriever, IComparer<TKey> keyComparer)
		{
			// Same search on keys: the list must be sorted by this key and comparer, e.g. by Sort
			// with the same keyRetriever and comparer. keyRetriever runs once per probe.
			if (keyComparer == null)
				keyComparer = Comparer<TKey>.Default;

			int lower = index;
			int upper = index + length - 1;

			while (lower <= upper)
			{
				int mid = lower + ((upper - lower) >> 1);

				T test = list[mid];
				TKey testKey = keyRetriever(test);

				int comparisonResult = keyComparer.Compare(testKey, value);
				if (comparisonResult == 0)
					return mid;

				if (comparisonResult < 0)
					lower = mid + 1;
				else
					upper = mid - 1;
			}

			return ~lower;
		}

		/// <summary>
		/// Searches a sorted list for an element.
		/// </summary>
		/// <typeparam name="T">List content type</typeparam>
		/// <typeparam name="TKey">Content sorting key type</typeparam>
		/// <param name="list">List to search</param>
		/// <param name="value">The key to search for</param>
		/// <param name="keyRetriever">Delegate that defines how the sorter should retrieve the
		/// key to compare from an object</param>
		/// <param name="keyComparer">The comparer used to compare key values, or null to use the comparer
		/// for that element type.</param>
		/// <returns>If the value is found, returns the index of the match. Otherwise it
		/// returns a negative number that is the bitwise complement of the next larger
		/// element.</returns>
		public static int BinarySearch<T, TKey>(this IList<T> list, TKey value, Func<T, TKey> keyRetriever, IComparer<TKey> keyComparer)
		{
			return BinarySearch(list, 0, list.Count, value, keyRetriever, keyComparer);
		}

		/// <summary>
		/// Searches a sorted list for an element.
		/// </summary>
		/// <typeparam name="T">List content type</typeparam>
		/// <typeparam name="TKey">Content sorting key type</typeparam>
		/// <param name="list">List to search</param>
		/// <param name="value">The key to search for</param>
		/// <param name="keyRetriever">Delegate that defines how the sorter should retrieve the
		/// key to compare from an object</param>
		/// <returns>If the value is found, returns the index of the match. Otherwise it
		/// returns a negative number that is the bitwise complement of the next larger
		/// element.</returns>
		public static int BinarySearch<T, TKey>(this IList<T> list, TKey value, Func<T, TKey> keyRetriever)
		{
			return BinarySearch(list, value, keyRetriever, null);
		}

		/// <summary>
		/// Searches a section of a sorted list for a value matching a given key.
		/// </summary>
		/// <typeparam name="T">List content type</typeparam>
		/// <typeparam name="TKey">Content sorting key type</typeparam>
		/// <param name="list">List to search</param>
		/// <param name="index">Start index for search</param>
		/// <param name="length">Length of the list section to search</param>
		/// <param name="value">The key to search for</param>
		/// <param name="keyRetriever">Delegate that defines how the sorter should retrieve the
		/// key to compare from an object</param>
		/// <param name="keyComparer">The comparer used to compare key values, or null to use the comparer
		/// for that element type.</param>
		/// <returns>The found value, or the default for the element type if the value is not found.</returns>
		public static T Find<T, TKey>(this IList<T> list, int index, int length, TKey value, Func<T, TKey> keyRetriever, IComparer<TKey> keyComparer)
		{
			// A miss returns default(T), which cannot be told apart from a stored element equal to
			// default(T), such as a null entry or 0; use BinarySearch when that matters.
			if (keyComparer == null)
				keyComparer = Comparer<TKey>.Default;

			int lower = index;
			int upper = index + length - 1;

			while (lower <= upper)
			{
				int mid = lower + ((upper - lower) >> 1);

				T test = list[mid];
				TKey testKey = keyRetriever(test);

				int comparisonResult = keyComparer.Compare(testKey, value);
				if (comparisonResult == 0)
					return test;

				if (comparisonResult < 0)
					lower = mid + 1;
				else
					upper = mid - 1;
			}

			return default(T);
		}

		/// <summary>
		/// Searches a sorted list for a value matching a given key.
		/// </summary>
		/// <typeparam name="T">List content type</typeparam>
		/// <typeparam name="TKey">Content sorting key type</typeparam>
		/// <param name="list">List to search</param>
		/// <param name="value">The key to search for</param>
		/// <param name="keyRetriever">Delegate that defines how the sorter should retrieve the
		/// key to compare from an object</param>
		/// <param name="keyComparer">The comparer used to compare key values, or null to use the comparer
		/// for that element type.</param>
		/// <returns>The found value, or the default for the element type if the value is not found.</returns>
		public static T Find<T, TKey>(this IList<T> list, TKey value, Func<T, TKey> keyRetriever, IComparer<TKey> keyComparer)
		{
			return Find(list, 0, list.Count, value, keyRetriever, keyComparer);
		}

		/// <summary>
		/// Searches a sorted list for a value matching a given key.
		/// </summary>
		/// <typeparam name="T">List content type</typeparam>
		/// <typeparam name="TKey">Content sorting key type</typeparam>
		/// <param name="list">List to search</param>
		/// <param name="value">The key to search for</param>
		/// <param name="keyRetriever">Delegate that defines how the sorter should retrieve the
		/// key to compare from an object</param>
		/// <returns>The found value, or the default for the element type if the value is not found.</returns>
		public static T Find<T, TKey>(this IList<T> list, TKey value, Func<T, TKey> keyRetriever)
		{
			return Find(list, 0, list.Count, value, keyRetriever, null);
		}
	}
}
