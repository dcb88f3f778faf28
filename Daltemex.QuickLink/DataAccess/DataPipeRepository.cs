/*
 * Manages the values submitted for text-zone cells, each tied to a pending approval, and looks up
 * single cells. A value can only be added once its pending approval exists, because the approval's
 * id is stored with it. Reads go through ReadContentDataPipe, which loads each row's pending
 * approval with a second query; cells are mapped by ZoneRepository.ReadMapping.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Daltemex.QuickLink.ConnectionStrings;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;

namespace Daltemex.QuickLink.DataAccess
{
    /// <summary>
    /// The cells of the text zones and the values waiting for approval, in the main QuickLink database.
    /// </summary>
    public class DataPipeRepository : SqlCeRepositoryBase, IDataPipeRepository
    {
        public DataPipeRepository(ILogService logService, IQuickLinkConnectionString connectionString)
            : base(logService, connectionString)
        {
        }

        public ZoneDataPipeMapping GetZoneDataPipeMappingById(long id)
        {
            // Null when no mapping has the id.
            return Run(() => Read(DataAccessSql.GetZoneDataPipeMappingById, ZoneRepository.ReadMapping, "@ID", id).FirstOrDefault(), MethodBase.GetCurrentMethod(), id);
        }

        public ContentDataPipe AddContentDataPipe(ContentDataPipe contentDataPipe)
        {
            if (contentDataPipe == null)
            {
                throw new ArgumentNullException("contentDataPipe");
            }

            // PendingApproval.Id is written with the row, so a value without an approval is
            // rejected before anything runs.
            if (contentDataPipe.PendingApproval == null)
            {
                throw new ArgumentException("The value must belong to a pending approval.", "contentDataPipe");
            }

            return Run(() =>
                {
                    // The new id is set on the caller's object, which is returned.
                    contentDataPipe.Id = Insert(DataAccessSql.InsertContentDataPipe, "@ZONEID", contentDataPipe.ZoneId, "@MAPPINGID", contentDataPipe.ZoneDataPipeMappingId,
                        "@PENDINGVALUE", contentDataPipe.PendingValue, "@PENDINGAPPROVALID", contentDataPipe.PendingApproval.Id);
                    return contentDataPipe;
                },
                MethodBase.GetCurrentMethod(), contentDataPipe);
        }

        public IEnumerable<ContentDataPipe> GetContentDataPipeByZoneDataPipeMappingId(long mappingId)
        {
            // ToArray reads all rows inside Run; each row costs one more query for its approval.
            return Run(() => Read(DataAccessSql.GetContentDataPipeByMappingId, ReadContentDataPipe, "@MAPPINGID", mappingId).ToArray(), MethodBase.GetCurrentMethod(), mappingId);
        }

        public IEnumerable<ContentDataPipe> GetContentDataPipeByPendingApprovalId(long pendingApprovalId)
        {
            // Same row mapping as the lookup by cell, filtered by approval instead.
            return Run(() => Read(DataAccessSql.GetContentDataPipeByPendingApprovalId, ReadContentDataPipe, "@PENDINGAPPROVALID", pendingApprovalId).ToArray(),
                MethodBase.GetCurrentMethod(), pendingApprovalId);
        }

        public bool DeleteContentDataPipeByPendingApprovalId(long pendingApprovalId)
        {
            // Removes every value of the approval in one statement; false when it had none.
            return Run(() => Execute(DataAccessSql.DeleteContentDataPipeByPendingApprovalId, "@PENDINGAPPROVALID", pendingApprovalId) > 0,
                MethodBase.GetCurrentMethod(), pendingApprovalId);
        }

        private ContentDataPipe ReadContentDataPipe(SqlCeDataReader reader)
        {
            // The approval id is taken from the row first so the nested lookup can use it;
            // PendingApproval ends up null when no approval has that id.
            var pendingApprovalId = Convert.ToInt64(reader["PendingApprovalId"], CultureInfo.InvariantCulture);
            return new ContentDataPipe
            {
                Id = Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture),
                ZoneId = Convert.ToInt64(reader["ZoneId"], CultureInfo.InvariantCulture),
                ZoneDataPipeMappingId = Convert.ToInt64(reader["ZoneDataPipeMappingId"], CultureInfo.InvariantCulture),
                PendingValue = Text(reader, "PendingValue"),
                PendingApproval = Read(DataAccessSql.GetPendingApprovalById, PendingApprovalRepository.ReadPendingApproval, "@ID", pendingApprovalId).FirstOrDefault()
            };
        }
    }
}
