using Daltemex.Moxie.ContentLogging;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	/// <summary>
	/// Hashes one dynamic value.
	/// </summary>
	public interface IDynamicValueHasher : IHasher<IContentLogKeyValuePair>
	{
	}
}
