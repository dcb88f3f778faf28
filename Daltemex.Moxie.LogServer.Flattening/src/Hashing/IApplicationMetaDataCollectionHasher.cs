using Daltemex.Moxie.ContentLogging;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	/// <summary>
	/// Hashes a log's application metadata collection.
	/// </summary>
	public interface IApplicationMetaDataCollectionHasher : IHasher<IContentLogKeyValuePairCollection>
	{
	}
}
