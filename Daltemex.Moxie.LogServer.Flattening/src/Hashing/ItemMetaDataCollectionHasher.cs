/*
 * Sets up collection hashing for item metadata: extra info must be null, and a null or empty
 * collection throws from TestObjectArgument before validation.
 */
using System;
using Daltemex.Moxie.ContentLogging;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	public abstract class ItemMetaDataCollectionHasher
		: ContentLogKeyValuePairCollectionHasher, IItemMetaDataCollectionHasher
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
			if (obj.Count == 0)
			{
				throw new ArgumentException("No items in item metadata collection.", "obj");
			}
		}
	}
}
