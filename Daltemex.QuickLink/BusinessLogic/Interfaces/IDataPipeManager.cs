using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// The data pipe settings and the cell values of the text zones.
    /// </summary>
    public interface IDataPipeManager
    {
        /// <summary>Null when none is stored.</summary>
        DataPipeConfig GetDataPipeConfig();

        bool SaveDataPipeConfig(DataPipeConfig dataPipeConfig, IRequestContext context);

        /// <summary>
        /// Sends the values to the data pipe, or, where the zone requires approval of the user's changes,
        /// keeps them for approval (needsApproval). False when they could not be sent.
        /// </summary>
        bool AddContentDataPipe(IRequestContext context, IEnumerable<ContentDataPipe> contentDataPipes, out bool needsApproval);

        IEnumerable<ContentDataPipe> GetContentDataPipeByZoneDataPipeMappingId(long zoneDataPipeMappingId);

        /// <summary>The cell's name, or its address (e.g. B3) when it has none.</summary>
        string GetFriendlyCellName(ZoneDataPipeMapping mapping);
    }
}
