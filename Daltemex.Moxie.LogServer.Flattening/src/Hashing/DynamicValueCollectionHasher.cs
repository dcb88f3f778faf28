/*
 * Sets up collection hashing for dynamic values. TryComputeHash needs non-null extra info here,
 * and it is prefixed to the sorted pairs' string; a null or empty collection throws.
 */
using System;
using Daltemex.Moxie.ContentLogging;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	public abstract class DynamicValueCollectionHasher
		: ContentLogKeyValuePairCollectionHasher, IDynamicValueCollectionHasher
	{
		protected override bool RequiresExtraInfo
		{
			get
			{
				return true;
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
				throw new ArgumentException("No items in dynamic value collection.", "obj");
			}
		}
	}
}
