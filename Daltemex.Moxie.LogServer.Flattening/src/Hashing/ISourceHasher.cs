using Daltemex.Moxie.ContentLogging;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	/// <summary>
	/// Hashes a log's source (forest, domain, computer, application, instance, user).
	/// </summary>
	public interface ISourceHasher : IHasher<IContentLogSource>
	{
	}
}
