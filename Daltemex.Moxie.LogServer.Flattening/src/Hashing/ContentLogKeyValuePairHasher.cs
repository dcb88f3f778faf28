/*
 * Builds the text that Hasher hashes for one pair: any extra info as a colon and its trimmed text,
 * followed by the pair's hashable string from the factory.
 */
using System;
using System.Text;
using Daltemex.Common.Validation;
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.ContentLogging.Validation;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	public abstract class ContentLogKeyValuePairHasher : Hasher<IContentLogKeyValuePair>
	{
		/// <summary>
		/// Adds no check of its own; TryComputeHash has already thrown on null before calling this,
		/// so every other pair goes on to validation.
		/// </summary>
		protected override void TestObjectArgument(IContentLogKeyValuePair obj)
		{
		}

		protected override IObjectValidator<IContentLogKeyValuePair> GetValidator()
		{
			return new ContentLogKeyValuePairValidator();
		}

		protected override string GetStringToHash(IContentLogKeyValuePair obj, string extraInfoToHash)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			//Start of the string to hash.
			var builder = new StringBuilder();

			// Null extra info adds no prefix at all, so the result is just the pair's hashable
			// string.
			if (extraInfoToHash != null)
			{
				builder.Append(":");
				builder.Append(extraInfoToHash.Trim());
			}

			var factory = new ContentLogKeyValuePairHashableStringFactory();
			builder.Append(factory.GetHashableString(obj));

			return builder.ToString();
		}
	}
}
