using Daltemex.Moxie.ContentLogging;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	/// <summary>
	/// Hashes one item metadata entry.
	/// </summary>
	public interface IItemMetaDataHasher : IHasher<IContentLogKeyValuePair>
	{
	}
}
