using Daltemex.Moxie.ContentLogging;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	/// <summary>
	/// Hashes a log's dynamic values; the log type is the extra info.
	/// </summary>
	public interface IDynamicValueCollectionHasher : IHasher<IContentLogKeyValuePairCollection>
	{
	}
}
