/*
 * Sets up collection hashing for application metadata: TryComputeHash must get null extra info,
 * and the collection must hold at least one pair.
 */
using System;
using Daltemex.Moxie.ContentLogging;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	public abstract class ApplicationMetaDataCollectionHasher
		: ContentLogKeyValuePairCollectionHasher, IApplicationMetaDataCollectionHasher
	{
		protected override bool RequiresExtraInfo
		{
			get
			{
				return false;
			}
		}
		protected override void TestObjectArgument(IContentLogKeyValuePairCollection obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			// TryComputeHash calls this outside its try block, so an empty collection throws to
			// the caller instead of coming back as a false result.
			if (obj.Count == 0)
			{
				throw new ArgumentException("No items in application metadata collection.", "obj");
			}
		}
	}
}
