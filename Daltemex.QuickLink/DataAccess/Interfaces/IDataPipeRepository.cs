using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.DataAccess.Interfaces
{
    /// <summary>
    /// The cells of the text zones and the values submitted for them that wait for approval.
    /// </summary>
    public interface IDataPipeRepository
    {
        /// <summary>Null when there is no such cell.</summary>
        ZoneDataPipeMapping GetZoneDataPipeMappingById(long id);

        /// <summary>Stores the value and returns it with its new id.</summary>
        ContentDataPipe AddContentDataPipe(ContentDataPipe contentDataPipe);

        /// <summary>The values waiting for the cell, each with its pending approval.</summary>
        IEnumerable<ContentDataPipe> GetContentDataPipeByZoneDataPipeMappingId(long mappingId);

        IEnumerable<ContentDataPipe> GetContentDataPipeByPendingApprovalId(long pendingApprovalId);

        bool DeleteContentDataPipeByPendingApprovalId(long pendingApprovalId);
    }
}
