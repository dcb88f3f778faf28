/*
 * Adds, lists, finds and deletes the changes that wait for an approver. Rows are mapped by
 * ReadPendingApproval, which is internal and static and so usable elsewhere in the assembly. The
 * time is written from CreatedDateTimeUtc and read back marked as UTC.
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
    /// The changes waiting for an approver, in the main QuickLink database.
    /// </summary>
    public class PendingApprovalRepository : SqlCeRepositoryBase, IPendingApprovalRepository
    {
        public PendingApprovalRepository(ILogService logService, IQuickLinkConnectionString connectionString)
            : base(logService, connectionString)
        {
        }

        public PendingApproval AddPendingApproval(PendingApproval pendingApproval)
        {
            if (pendingApproval == null)
            {
                throw new ArgumentNullException("pendingApproval");
            }

            return Run(() =>
                {
                    // CreatedDateTimeUtc is stored under @CREATED as given, with no conversion; a
                    // null ContentItemId is sent as SQL NULL.
                    pendingApproval.Id = Insert(DataAccessSql.InsertPendingApproval, "@ZONEID", pendingApproval.ZoneId, "@CONTENTITEMID", pendingApproval.ContentItemId,
                        "@ACTIONPERFORMED", (int)pendingApproval.ActionPerformed, "@CREATEDBY", pendingApproval.CreatedBy,
                        "@CREATEDBYUNIQUEIDENTIFIER", pendingApproval.CreatedByUniqueIdentifier, "@CREATED", pendingApproval.CreatedDateTimeUtc);
                    return pendingApproval;
                },
                MethodBase.GetCurrentMethod(), pendingApproval);
        }

        public IEnumerable<PendingApproval> GetAllPendingApprovals()
        {
            // The array is built inside Run, so the whole result is read before the method
            // returns.
            return Run(() => Read(DataAccessSql.GetAllPendingApprovals, ReadPendingApproval).ToArray(), MethodBase.GetCurrentMethod());
        }

        public PendingApproval GetPendingApprovalById(long id)
        {
            return Run(() => Read(DataAccessSql.GetPendingApprovalById, ReadPendingApproval, "@ID", id).FirstOrDefault(), MethodBase.GetCurrentMethod(), id);
        }

        public PendingApproval GetPendingApprovalByContentItemId(long contentItemId)
        {
            // If several rows carry the item, only the first in the query's order is returned.
            return Run(() => Read(DataAccessSql.GetPendingApprovalByContentItemId, ReadPendingApproval, "@CONTENTITEMID", contentItemId).FirstOrDefault(),
                MethodBase.GetCurrentMethod(), contentItemId);
        }

        public bool DeletePendingApproval(long id)
        {
            // False when no row had the id.
            return Run(() => Execute(DataAccessSql.DeletePendingApproval, "@ID", id) > 0, MethodBase.GetCurrentMethod(), id);
        }

        internal static PendingApproval ReadPendingApproval(SqlCeDataReader reader)
        {
            // A DBNull ContentItemId becomes null rather than failing in Convert.ToInt64. Created
            // is only relabelled by SpecifyKind: the clock value is kept, so a stored 09:30 reads
            // as 09:30 UTC whatever the server's time zone.
            return new PendingApproval
            {
                Id = Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture),
                ZoneId = Convert.ToInt64(reader["ZoneId"], CultureInfo.InvariantCulture),
                ContentItemId = reader["ContentItemId"] == DBNull.Value ? (long?)null : Convert.ToInt64(reader["ContentItemId"], CultureInfo.InvariantCulture),
                ActionPerformed = (ActionPerformed)Convert.ToInt32(reader["ActionPerformed"], CultureInfo.InvariantCulture),
                CreatedBy = Text(reader, "CreatedBy"),
                CreatedByUniqueIdentifier = Text(reader, "CreatedByUniqueIdentifier"),
                CreatedDateTimeUtc = DateTime.SpecifyKind(Convert.ToDateTime(reader["Created"], CultureInfo.InvariantCulture), DateTimeKind.Utc)
            };
        }
    }
}
