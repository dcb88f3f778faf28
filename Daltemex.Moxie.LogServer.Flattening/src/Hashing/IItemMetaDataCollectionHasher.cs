using Daltemex.Moxie.ContentLogging;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	/// <summary>
	/// Hashes a log's item metadata collection.
	/// </summary>
	public interface IItemMetaDataCollectionHasher : IHasher<IContentLogKeyValuePairCollection>
	{
	}
}
