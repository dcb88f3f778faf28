/*
 * Hashes a single dynamic value; TryComputeHash throws unless extra info is supplied.
 */
using Daltemex.Moxie.ContentLogging;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	public abstract class DynamicValueHasher
		: ContentLogKeyValuePairHasher, IDynamicValueHasher
	{
		protected override bool RequiresExtraInfo
		{
			get
			{
				return true;
			}
		}
	}
}
