/*
 * Saves player IDs as plain strings but returns the defaults as PlayerIDRecord objects.
 */
using System.Collections.Generic;
using Daltemex.Data;

namespace Daltemex.SystemManager
{
	public interface IPlayerIDProvider
    {
		void SavePlayerIDs(List<string> list);
		List<PlayerIDRecord> GetDefaultPlayerIDs();
	}
}
