/*
 * Turns a content-log source into the text that derived hashers hash. That text is the six
 * identity fields, each trimmed and preceded by a colon, in a fixed order. Validation goes to
 * ContentLogSourceValidator and no extra info is required. The derived class supplies the byte
 * hashing.
 */
using System;
using System.Linq;
using System.Text;
using Daltemex.Moxie.ContentLogging;
using Daltemex.Common.Validation;
using Daltemex.Moxie.ContentLogging.Collections;

namespace Daltemex.Moxie.LogServer.Flattening.Hashing
{
	/// <see cref="Hasher{T}"/>
	public abstract class SourceHasher : Hasher<IContentLogSource>, ISourceHasher
	{
		#region Public Interface

		// -- No Interface - See derived classes.

		#endregion

		#region Protected Implementation

		protected override bool RequiresExtraInfo
		{
			// GetStringToHash ignores extraInfoToHash, so sources hash the same whatever extra
			// info is passed.
			get { return false; }
		}

		protected override void TestObjectArgument(IContentLogSource obj)
		{
			// Do Nothing
		}

		protected override IObjectValidator<IContentLogSource> GetValidator()
		{
			return new ContentLogSourceValidator();
		}

		protected override string GetStringToHash(IContentLogSource obj, string extraInfoToHash /*ExtraInfo*/)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			// Example: Forest "corp", Domain " dom ", ComputerName "PC1", ApplicationName "App",
			// ApplicationInstanceName "Inst", UserName "bob" gives ":corp:dom:PC1:App:Inst:bob".
			StringBuilder stringBuilder = new StringBuilder();
			// Note that changes here or to the order of parameters may change hashing results. This is depended on.
			stringBuilder.Append(":");
			// Trimming makes values that differ only by surrounding whitespace hash equally; a
			// null field throws here.
			stringBuilder.Append(obj.Forest.Trim());
			stringBuilder.Append(":");
			stringBuilder.Append(obj.Domain.Trim());
			stringBuilder.Append(":");
			stringBuilder.Append(obj.ComputerName.Trim());
			stringBuilder.Append(":");
			stringBuilder.Append(obj.ApplicationName.Trim());
			stringBuilder.Append(":");
			stringBuilder.Append(obj.ApplicationInstanceName.Trim());
			stringBuilder.Append(":");
			stringBuilder.Append(obj.UserName.Trim());

			return stringBuilder.ToString();
		}

		#endregion
	}
}
