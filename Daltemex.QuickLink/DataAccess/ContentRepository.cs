/*
 * Stores, reads, updates and deletes zone content items in the main database. Every read goes
 * through ReadContentItem, which turns a row into a ContentItem and then runs a second query for
 * that item's pending approval, so loading a zone with n items issues n + 1 queries. Add and
 * update take the item object and write its fields, and the new id comes back from Insert.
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
    /// Content items of the zones, in the main QuickLink database, each read with its change awaiting approval.
    /// </summary>
    public class ContentRepository : SqlCeRepositoryBase, IContentRepository
    {
        public ContentRepository(ILogService logService, IQuickLinkConnectionString connectionString)
            : base(logService, connectionString)
        {
        }

        /// <summary>
        /// The null check runs before Run, so the caller gets the ArgumentNullException directly.
        /// </summary>
        public ContentItem AddContent(ContentItem contentItem)
        {
            if (contentItem == null)
            {
                throw new ArgumentNullException("contentItem");
            }

            return Run(() =>
                {
                    // The new id is written into the caller's object, and that same instance is
                    // returned.
                    contentItem.Id = Insert(DataAccessSql.InsertContentItem, "@ZONEID", contentItem.ZoneId, "@FILENAME", contentItem.FileName,
                        "@DESCRIPTION", contentItem.Description, "@METADATAXML", contentItem.MetadataXml, "@MIMETYPE", contentItem.MimeType,
                        "@CREATEDBY", contentItem.CreatedBy, "@CREATED", contentItem.Created);
                    return contentItem;
                },
                MethodBase.GetCurrentMethod(), contentItem);
        }

        public ContentItem GetContentItemById(long contentItemId)
        {
            // FirstOrDefault yields null when no row has the id.
            return Run(() => Read(DataAccessSql.GetContentItemById, ReadContentItem, "@ID", contentItemId).FirstOrDefault(),
                MethodBase.GetCurrentMethod(), contentItemId);
        }

        public IEnumerable<ContentItem> GetContentItemsByZoneId(long zoneId)
        {
            // ToArray reads all rows inside Run instead of leaving the query to run later in the
            // caller.
            return Run(() => Read(DataAccessSql.GetContentItemsByZoneId, ReadContentItem, "@ZONEID", zoneId).ToArray(), MethodBase.GetCurrentMethod(), zoneId);
        }

        public bool UpdateContentItem(ContentItem contentItem)
        {
            if (contentItem == null)
            {
                throw new ArgumentNullException("contentItem");
            }

            // Only description and metadata change; file name, MIME type and creator keep their
            // stored values. False when no row has the id.
            return Run(() => Execute(DataAccessSql.UpdateContentItem, "@DESCRIPTION", contentItem.Description, "@METADATAXML", contentItem.MetadataXml,
                    "@ID", contentItem.Id) > 0,
                MethodBase.GetCurrentMethod(), contentItem);
        }

        public bool DeleteContentItem(long contentItemId)
        {
            return Run(() => Execute(DataAccessSql.DeleteContentItem, "@ID", contentItemId) > 0, MethodBase.GetCurrentMethod(), contentItemId);
        }

        private ContentItem ReadContentItem(SqlCeDataReader reader)
        {
            var item = new ContentItem
            {
                Id = Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture),
                ZoneId = Convert.ToInt64(reader["ZoneId"], CultureInfo.InvariantCulture),
                FileName = Text(reader, "FileName"),
                Description = Text(reader, "Description"),
                MetadataXml = Text(reader, "MetadataXml"),
                MimeType = Text(reader, "MimeType"),
                CreatedBy = Text(reader, "CreatedBy"),
                Created = Convert.ToDateTime(reader["Created"], CultureInfo.InvariantCulture)
            };
            // Only the first pending approval is kept; it is null when the item has none.
            item.PendingApproval = Read(DataAccessSql.GetPendingApprovalByContentItemId, PendingApprovalRepository.ReadPendingApproval, "@CONTENTITEMID", item.Id).FirstOrDefault();
            return item;
        }
    }
}
