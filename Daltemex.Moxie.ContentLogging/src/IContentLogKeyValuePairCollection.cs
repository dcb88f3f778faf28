/*
 * Describes an indexed, change-notifying collection of named values; Add is its only way to add,
 * and it builds and returns the new pair.
 */
namespace Daltemex.Moxie.ContentLogging
{
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Collections.Generic;

	public interface IContentLogKeyValuePairCollection : IEnumerable<IContentLogKeyValuePair>, INotifyCollectionChanged, INotifyPropertyChanged
	{
		int Count { get; }
		IContentLogKeyValuePair this[int index] { get;}
		IContentLogKeyValuePair Add(string name, object value, LogKeyValuePairDataType dataType);
		bool Remove(string name);
		void RemoveAt(int index);
	}
}
