/*
 * Describes one named, typed log value that reports its property changes.
 */
namespace Daltemex.Moxie.ContentLogging
{
	using System.ComponentModel;

	public interface IContentLogKeyValuePair : INotifyPropertyChanged
	{
		string Name { get; set; }
		object Value { get; set; }
		LogKeyValuePairDataType DataType { get; set; }
	}
}
