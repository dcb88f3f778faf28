/*
 * Declares reading an item's status, and its Guid, from the item's path.
 */
namespace Daltemex.Moxie.ContentLogging.Status
{
	using System;
	using System.Diagnostics.CodeAnalysis;

	public interface IContentLogFileStatusReader
	{
		ContentLogStatus QueryStatus(string itemPath);
		bool TryGetItemGuid(string itemPath, out Guid itemBaseName);
	}
}
