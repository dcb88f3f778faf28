/*
 * Keeps the notice records for approval decisions: adding them, reading one back, marking a batch
 * as mailed, and listing or dismissing a user's denied ones. ActionPerformed and
 * EditorActionPerformed are stored as their int values and cast back in ReadNotification, which
 * every read here uses. The denied-notice statements receive ChangeApprovalType.Denied as a
 * parameter rather than a number fixed in the SQL. All work runs inside Run, so failures are
 * logged with the arguments and rethrown.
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
    /// Records of changes that need approval or were decided, in the main QuickLink database.
    /// </summary>
    public class PendingApprovalNotificationRepository : SqlCeRepositoryBase, IPendingApprovalNotificationRepository
    {
        public PendingApprovalNotificationRepository(ILogService logService, IQuickLinkConnectionString connectionString)
            : base(logService, connectionString)
        {
        }

        public PendingApprovalNotification GetPedningApprovalNotificationById(long id)
        {
            return Run(() => Read(DataAccessSql.GetPendingApprovalNotificationById, ReadNotification, "@ID", id).FirstOrDefault(),
                MethodBase.GetCurrentMethod(), id);
        }

        public PendingApprovalNotification AddPendingApprovalNotification(PendingApprovalNotification notification)
        {
            if (notification == null)
            {
                throw new ArgumentNullException("notification");
            }

            return Run(() =>
                {
                    // PendingApprovalCreatedBy goes to @CREATEDBY, and null text fields become SQL
                    // NULL. The new identity is written back to the passed notification.
                    notification.Id = Insert(DataAccessSql.InsertPendingApprovalNotification, "@ZONEID", notification.ZoneId, "@ASSETNAME", notification.AssetName,
                        "@ACTIONPERFORMED", (int)notification.ActionPerformed, "@EDITORACTIONPERFORMED", (int)notification.EditorActionPerformed,
                        "@CREATEDBY", notification.PendingApprovalCreatedBy, "@CREATEDBYUNIQUEIDENTIFIER", notification.CreatedByUniqueIdentifier,
                        "@APPROVEDBY", notification.ApprovedBy, "@COMMENT", notification.Comment, "@CREATED", notification.Created,
                        "@EMAILSENT", notification.EmailSent);
                    return notification;
                },
                MethodBase.GetCurrentMethod(), notification);
        }

        public bool UpdateEmailSentById(long[] idList)
        {
            if (idList == null)
            {
                throw new ArgumentNullException("idList");
            }

            // The ids are not parameters: IdList removes duplicates and joins them with commas,
            // and string.Format puts that text into the statement. For {5, 7, 5} the text is
            // "5,7"; an empty array gives "NULL", so no row changes and the method returns false.
            return Run(() => Execute(string.Format(CultureInfo.InvariantCulture, DataAccessSql.UpdateEmailSentById, IdList(idList))) > 0,
                MethodBase.GetCurrentMethod(), idList);
        }

        public IEnumerable<PendingApprovalNotification> GetRejectedPendingApprovalNotifications(string uniqueIdentifier)
        {
            // The Denied value is passed as a parameter so the statement can select denied records
            // by it; ToArray runs the query inside Run.
            return Run(() => Read(DataAccessSql.GetRejectedPendingApprovalNotifications, ReadNotification, "@UNIQUEIDENTIFIER", uniqueIdentifier,
                    "@DENIED", (int)ChangeApprovalType.Denied).ToArray(),
                MethodBase.GetCurrentMethod(), uniqueIdentifier);
        }

        public bool UpdateUserNotificationDismissed(string uniqueIdentifier)
        {
            // True when the statement changed at least one row; a user with nothing matching gives
            // false.
            return Run(() => Execute(DataAccessSql.UpdateUserNotificationDismissed, "@UNIQUEIDENTIFIER", uniqueIdentifier, "@DENIED", (int)ChangeApprovalType.Denied) > 0,
                MethodBase.GetCurrentMethod(), uniqueIdentifier);
        }

        private static PendingApprovalNotification ReadNotification(SqlCeDataReader reader)
        {
            // Created is read without setting a DateTimeKind, unlike ReadPendingApproval, which
            // marks its time as UTC.
            return new PendingApprovalNotification
            {
                Id = Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture),
                ZoneId = Convert.ToInt64(reader["ZoneId"], CultureInfo.InvariantCulture),
                AssetName = Text(reader, "AssetName"),
                ActionPerformed = (ActionPerformed)Convert.ToInt32(reader["ActionPerformed"], CultureInfo.InvariantCulture),
                EditorActionPerformed = (ChangeApprovalType)Convert.ToInt32(reader["EditorActionPerformed"], CultureInfo.InvariantCulture),
                PendingApprovalCreatedBy = Text(reader, "PendingApprovalCreatedBy"),
                CreatedByUniqueIdentifier = Text(reader, "CreatedByUniqueIdentifier"),
                ApprovedBy = Text(reader, "ApprovedBy"),
                Comment = Text(reader, "Comment"),
                Created = Convert.ToDateTime(reader["Created"], CultureInfo.InvariantCulture),
                EmailSent = Convert.ToBoolean(reader["EmailSent"], CultureInfo.InvariantCulture)
            };
        }
    }
}
