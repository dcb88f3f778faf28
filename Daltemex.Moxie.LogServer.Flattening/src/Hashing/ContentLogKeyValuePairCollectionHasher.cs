/*
 * Builds the text that Hasher hashes for a whole collection of pairs. It sorts the pairs first, so
 * the same set in any input order gives the same string, and puts any extra info in front.
 */
using System;
using System.Linq;
using System.Text;
using Daltemex.Common.Validation;
using Daltemex.Moxie.ContentLogging;
using Daltemex.Moxie.ContentLogging.Validation;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	public abstract class ContentLogKeyValuePairCollectionHasher : Hasher<IContentLogKeyValuePairCollection>
	{
		protected override IObjectValidator<IContentLogKeyValuePairCollection> GetValidator()
		{
			return new ContentLogKeyValuePairCollectionValidator();
		}
		protected override string GetStringToHash(IContentLogKeyValuePairCollection obj, string extraInfoToHash)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			// Sorting by name, then data type, then value removes any dependence on input order;
			// pairs equal on all three keys end up next to each other.
			var dvs = obj.OrderBy(kvp => kvp.Name)
				.ThenBy(kvp => kvp.DataType)
				.ThenBy(kvp => kvp.Value)
				.ToArray();

			//Start of the string to hash.
			var builder = new StringBuilder();

			// Extra info becomes a colon plus its trimmed text, so " web " gives ":web".
			if (extraInfoToHash != null)
			{
				builder.Append(":");
				builder.Append(extraInfoToHash.Trim());
			}

			var factory = new ContentLogKeyValuePairHashableStringFactory();
			for (var i = 0; i < dvs.Length; i++)
			{
				var dv = dvs[i];
				builder.Append(factory.GetHashableString(dv));
			}

			return builder.ToString();
		}
	}
}
