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
    /// Zones and their type details, in the main QuickLink database. Permissions are kept by the zone
    /// permission repository.
    /// </summary>
    public class ZoneRepository : SqlCeRepositoryBase, IZoneRepository
    {
        public ZoneRepository(ILogService logService, IQuickLinkConnectionString connectionString)
            : base(logService, connectionString)
        {
        }

        public Zone GetZoneById(long zoneId)
        {
            return Run(() => Read(DataAccessSql.GetZoneById, ReadZone, "@ZONEID", zoneId).FirstOrDefault(), MethodBase.GetCurrentMethod(), zoneId);
        }

        public IEnumerable<Zone> GetZoneByLayoutId(long layoutId)
        {
            return Run(() => Read(DataAccessSql.GetZoneByLayoutId, ReadZone, "@LAYOUTID", layoutId).ToArray(), MethodBase.GetCurrentMethod(), layoutId);
        }

        public Zone AddZone(Zone zone)
        {
            if (zone == null)
            {
                throw new ArgumentNullException("zone");
            }

            return Run(() =>
                {
                    zone.Id = Insert(DataAccessSql.InsertZone, "@LAYOUTID", zone.LayoutId, "@NAME", zone.Name, "@DESCRIPTION", zone.Description,
                        "@IMAGENAME", zone.ImageName, "@ZONETYPE", (int)zone.ZoneType, "@REQUIRESAPPROVAL", zone.RequiresApproval,
                        "@ALLEDITORSAPPROVE", zone.AllEditorsApprove);

                    var detail = zone.ZoneTypeDetail;
                    if (detail != null)
                    {
                        detail.Id = Insert(DataAccessSql.InsertZoneTypeDetail, "@ZONEID", zone.Id, "@DESTINATIONFOLDER", detail.DestinationFolder,
                            "@LIBRARYFOLDER", detail.LibraryFolder, "@METADATA", detail.Metadata, "@SHEET", detail.Sheet,
                            "@STARTINGCOLUMN", detail.StartingColumn, "@STARTINGROW", detail.StartingRow,
                            "@ENDINGCOLUMN", detail.EndingColumn, "@ENDINGROW", detail.EndingRow);
                    }

                    return zone;
                },
                MethodBase.GetCurrentMethod(), zone);
        }

        private static Zone ReadZone(SqlCeDataReader reader)
        {
            var zone = new Zone
            {
                Id = Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture),
                LayoutId = Convert.ToInt64(reader["LayoutId"], CultureInfo.InvariantCulture),
                Name = Text(reader, "Name"),
                Description = Text(reader, "Description"),
                ImageName = Text(reader, "ImageName"),
                ZoneType = (ZoneType)Convert.ToInt32(reader["ZoneType"], CultureInfo.InvariantCulture),
                RequiresApproval = Convert.ToBoolean(reader["RequiresApproval"], CultureInfo.InvariantCulture),
                AllEditorsApprove = Convert.ToBoolean(reader["AllEditorsApprove"], CultureInfo.InvariantCulture)
            };

            if (reader["DetailId"] != DBNull.Value)
            {
                zone.ZoneTypeDetail = new ZoneTypeDetail
                {
                    Id = Convert.ToInt64(reader["DetailId"], CultureInfo.InvariantCulture),
                    DestinationFolder = Text(reader, "DestinationFolder"),
                    LibraryFolder = Text(reader, "LibraryFolder"),
                    Metadata = Text(reader, "Metadata"),
                    Sheet = Text(reader, "Sheet"),
                    StartingColumn = Number(reader, "StartingColumn"),
                    StartingRow = Number(reader, "StartingRow"),
                    EndingColumn = Number(reader, "EndingColumn"),
                    EndingRow = Number(reader, "EndingRow")
                };
            }

            return zone;
        }

        private static int Number(SqlCeDataReader reader, string column)
        {
            var value = reader[column];
            return value == DBNull.Value ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
    }
}
