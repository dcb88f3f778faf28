using Daltemex.Moxie.ContentLogging;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	/// <summary>
	/// Hashes one application metadata entry.
	/// </summary>
	public interface IApplicationMetaDataHasher : IHasher<IContentLogKeyValuePair>
	{
	}
}
