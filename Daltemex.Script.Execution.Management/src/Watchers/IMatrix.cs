/*
 * Contract for a two-dimensional container addressed by x and y indexes.
 */
namespace Daltemex.Script.Execution.Management.Watchers
{
	public interface IMatrix<T>
	{
		void Add(int x, int y, T item);
		void Remove(T item);
		void RemoveAt(int x, int y);
		void Clear();

		T this[int x, int y] { get; }
		int LengthX { get; }
		int LengthY { get; }
		int Length { get; }
	}
}
