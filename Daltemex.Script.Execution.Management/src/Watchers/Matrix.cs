/*
 * Stores items in a two-dimensional array that grows on demand and reports each insertion through
 * INotifyCollectionChanged. Add enlarges the array so the target slot exists, refuses an occupied
 * slot unless overwrite is set, stores the value and raises CollectionChanged with action Add and
 * that item. The data item matrices hook this event to subscribe to their cells.
 */
using System;
using System.Collections.Specialized;

namespace Daltemex.Script.Execution.Management.Watchers
{
	public class Matrix<T> : IMatrix<T>, INotifyCollectionChanged
	{
		/// <summary>
		/// Every new matrix shares this zero-size array; it has no slots to write, and the first
		/// growth replaces it with the matrix's own array.
		/// </summary>
		private static readonly T[,] _emptyArray = new T[0, 0];
		private T[,] _items;

		public Matrix()
		{
			_items = _emptyArray;
		}

		public void Add(int x, int y, T item)
		{
			Add(x, y, item, false);
		}

		public void Add(int x, int y, T value, bool overwrite)
		{
			EnsureCapacity(x, y);

			if (_items[x, y] != null && !overwrite)
			{
				throw new InvalidOperationException("The matrix location " + x + "," + y + " already contains data.");
			}

			RemoveAt(x, y, false);

			_items[x, y] = value;

			OnCollectionChanged(NotifyCollectionChangedAction.Add, value);
		}

		public void Remove(T item)
		{
			throw new NotImplementedException();
		}

		public void RemoveAt(int x, int y)
		{
			RemoveAt(x, y, true);
		}

		private void RemoveAt(int x, int y, bool strinkCapacity)
		{
		}

		public void Clear()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Only upper bounds are checked here; a negative index reaches the array and throws
		/// IndexOutOfRangeException instead.
		/// </summary>
		public T this[int x, int y] { get
		{
			if (x > LengthX - 1)
			{
				throw new ArgumentOutOfRangeException("x");
			}
			if (y > LengthY - 1)
			{
				throw new ArgumentOutOfRangeException("y");
			}

			return _items[x, y];
		} }

		public int LengthX { get { return _items.GetLength(0); } }
		public int LengthY { get { return _items.GetLength(1); } }
		public int Length { get
		{
			throw new NotImplementedException();
		} }

		/// <summary>
		/// Grows each dimension just enough to include the index and copies existing items to the
		/// same positions: Add(2,0) on an empty matrix gives 3×1, then Add(1,4) gives 3×5.
		/// </summary>
		private void EnsureCapacity(int x, int y)
		{
			int newLengthX = LengthX;
			int newLengthY = LengthY;

			if (x + 1 > newLengthX)
			{
				newLengthX = x + 1;
			}

			if (y + 1 > newLengthY)
			{
				newLengthY = y + 1;
			}

			if (newLengthX > LengthX || newLengthY > LengthY)
			{
				var newArray = new T[newLengthX,newLengthY];
				for (int i = 0; i < LengthX; ++i)
				{
					for (int j = 0; j < LengthY; ++j)
					{
						newArray[i, j] = _items[i, j];
					}
				}
				_items = newArray;
			}
		}

		#region Implementation of INotifyCollectionChanged

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		private void OnCollectionChanged(NotifyCollectionChangedAction action, T changedItem)
		{
			if (CollectionChanged != null)
			{
				CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, changedItem));
			}
		}
		#endregion
	}

}
