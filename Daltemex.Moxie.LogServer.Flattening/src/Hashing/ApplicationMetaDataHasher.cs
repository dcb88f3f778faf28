/*
 * Hashes a single application metadata pair with no extra info; passing any extra info to
 * TryComputeHash throws.
 */
using Daltemex.Moxie.ContentLogging;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	public abstract class ApplicationMetaDataHasher
		: ContentLogKeyValuePairHasher, IApplicationMetaDataHasher
	{
		protected override bool RequiresExtraInfo
		{
			get
			{
				return false;
			}
		}
	}
}
