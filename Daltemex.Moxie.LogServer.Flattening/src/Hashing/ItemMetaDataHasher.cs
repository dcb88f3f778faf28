/*
 * Hashes a single item metadata pair with no extra info; supplying any makes TryComputeHash throw.
 */
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.ContentLogging.Validation;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	public abstract class ItemMetaDataHasher
		: ContentLogKeyValuePairHasher, IItemMetaDataHasher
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
