using System;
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
    /// Content items of the zones, in the main QuickLink database.
    /// </summary>
    public class ContentRepository : SqlCeRepositoryBase, IContentRepository
    {
        public ContentRepository(ILogService logService, IQuickLinkConnectionString connectionString)
            : base(logService, connectionString)
        {
        }

        public ContentItem AddContent(ContentItem contentItem)
        {
            if (contentItem == null)
            {
                throw new ArgumentNullException("contentItem");
            }

            return Run(() =>
                {
                    contentItem.Id = Insert(DataAccessSql.InsertContentItem, "@ZONEID", contentItem.ZoneId, "@FILENAME", contentItem.FileName,
                        "@DESCRIPTION", contentItem.Description, "@METADATAXML", contentItem.MetadataXml, "@MIMETYPE", contentItem.MimeType,
                        "@PENDINGAPPROVAL", contentItem.PendingApproval, "@CREATEDBY", contentItem.CreatedBy, "@CREATED", contentItem.Created);
                    return contentItem;
                },
                MethodBase.GetCurrentMethod(), contentItem);
        }

        public ContentItem GetContentItemById(long contentItemId)
        {
            return Run(() => Read(DataAccessSql.GetContentItemById, reader => new ContentItem
                {
                    Id = Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture),
                    ZoneId = Convert.ToInt64(reader["ZoneId"], CultureInfo.InvariantCulture),
                    FileName = Text(reader, "FileName"),
                    Description = Text(reader, "Description"),
                    MetadataXml = Text(reader, "MetadataXml"),
                    MimeType = Text(reader, "MimeType"),
                    PendingApproval = Convert.ToBoolean(reader["PendingApproval"], CultureInfo.InvariantCulture),
                    CreatedBy = Text(reader, "CreatedBy"),
                    Created = Convert.ToDateTime(reader["Created"], CultureInfo.InvariantCulture)
                }, "@ID", contentItemId).FirstOrDefault(),
                MethodBase.GetCurrentMethod(), contentItemId);
        }
    }
}
