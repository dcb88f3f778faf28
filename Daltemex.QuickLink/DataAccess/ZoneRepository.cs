/*
 * Reads and writes zones, each with at most one type detail row and a set of cell mappings, doing
 * every step inside Run. A zone is read from one row, which carries the detail columns when
 * DetailId is not null; ReadMappings then loads the cells with a second query. Adding inserts the
 * zone first so that its new id can be written into the detail and cell rows. Updating writes the
 * zone, then the detail, then matches the cells by location. Deleting removes cells and detail
 * before the zone row.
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
    /// Zones, their type details and the cells of text zones, in the main QuickLink database; the metadata
    /// field names of a content zone are kept one a line. Permissions are kept by the zone permission
    /// repository.
    /// </summary>
    public class ZoneRepository : SqlCeRepositoryBase, IZoneRepository
    {
        public ZoneRepository(ILogService logService, IQuickLinkConnectionString connectionString)
            : base(logService, connectionString)
        {
        }

        public Zone GetZoneById(long zoneId)
        {
            // FirstOrDefault gives null when no row matches, and ReadMappings passes null through,
            // so the caller gets null for an unknown id.
            return Run(() => ReadMappings(Read(DataAccessSql.GetZoneById, ReadZone, "@ZONEID", zoneId).FirstOrDefault()), MethodBase.GetCurrentMethod(), zoneId);
        }

        public IEnumerable<Zone> GetZoneByLayoutId(long layoutId)
        {
            // Each zone costs one more query for its cells; ToArray runs all of them inside Run
            // instead of when the caller enumerates.
            return Run(() => Read(DataAccessSql.GetZoneByLayoutId, ReadZone, "@LAYOUTID", layoutId).Select(ReadMappings).ToArray(), MethodBase.GetCurrentMethod(), layoutId);
        }

        public Zone AddZone(Zone zone)
        {
            // The check comes before Run, so the ArgumentNullException is thrown straight to the
            // caller.
            if (zone == null)
            {
                throw new ArgumentNullException("zone");
            }

            return Run(() =>
                {
                    // The zone object itself gets the new id and is returned; the detail and cell
                    // inserts below need that id, so this insert must come first.
                    zone.Id = Insert(DataAccessSql.InsertZone, "@LAYOUTID", zone.LayoutId, "@NAME", zone.Name, "@DESCRIPTION", zone.Description,
                        "@IMAGENAME", zone.ImageName, "@ZONETYPE", (int)zone.ZoneType, "@REQUIRESAPPROVAL", zone.RequiresApproval,
                        "@ALLEDITORSAPPROVE", zone.AllEditorsApprove);

                    var detail = zone.ZoneTypeDetail;
                    // A zone without a detail gets no detail row and no cells.
                    if (detail != null)
                    {
                        detail.Id = Insert(DataAccessSql.InsertZoneTypeDetail, "@ZONEID", zone.Id, "@DESTINATIONFOLDER", detail.DestinationFolder,
                            "@LIBRARYFOLDER", detail.LibraryFolder, "@METADATA", JoinMetadata(detail), "@SHEET", detail.Sheet,
                            "@STARTINGCOLUMN", detail.StartingColumn, "@STARTINGROW", detail.StartingRow,
                            "@ENDINGCOLUMN", detail.EndingColumn, "@ENDINGROW", detail.EndingRow);
                        AddMappings(zone.Id, detail);
                    }

                    return zone;
                },
                MethodBase.GetCurrentMethod(), zone);
        }

        public bool UpdateZone(Zone zone)
        {
            if (zone == null)
            {
                throw new ArgumentNullException("zone");
            }

            return Run(() =>
                {
                    // When Execute reports zero for the zone row, false is returned and the detail
                    // and cells are left as they were.
                    if (Execute(DataAccessSql.UpdateZone, "@NAME", zone.Name, "@DESCRIPTION", zone.Description, "@IMAGENAME", zone.ImageName,
                            "@ZONETYPE", (int)zone.ZoneType, "@REQUIRESAPPROVAL", zone.RequiresApproval, "@ALLEDITORSAPPROVE", zone.AllEditorsApprove,
                            "@ZONEID", zone.Id) == 0)
                    {
                        return false;
                    }

                    // Without a detail the detail row is still updated, using the values of a new
                    // ZoneTypeDetail.
                    var detail = zone.ZoneTypeDetail ?? new ZoneTypeDetail();
                    Execute(DataAccessSql.UpdateZoneTypeDetail, "@DESTINATIONFOLDER", detail.DestinationFolder, "@LIBRARYFOLDER", detail.LibraryFolder,
                        "@METADATA", JoinMetadata(detail), "@SHEET", detail.Sheet, "@STARTINGCOLUMN", detail.StartingColumn,
                        "@STARTINGROW", detail.StartingRow, "@ENDINGCOLUMN", detail.EndingColumn, "@ENDINGROW", detail.EndingRow, "@ZONEID", zone.Id);
                    SaveMappings(zone.Id, detail);
                    return true;
                },
                MethodBase.GetCurrentMethod(), zone);
        }

        public bool DeleteZone(long zoneId)
        {
            return Run(() =>
                {
                    // Cells and detail go first and the zone row last; only the zone row's count
                    // decides the result, so a zone without detail or cells still reports true.
                    Execute(DataAccessSql.DeleteZoneDataPipeMappingsByZoneId, "@ZONEID", zoneId);
                    Execute(DataAccessSql.DeleteZoneTypeDetail, "@ZONEID", zoneId);
                    return Execute(DataAccessSql.DeleteZone, "@ZONEID", zoneId) > 0;
                },
                MethodBase.GetCurrentMethod(), zoneId);
        }

        /// <summary>
        /// Each mapping object is changed in place: it gets the zone id and the id returned by its
        /// insert.
        /// </summary>
        private void AddMappings(long zoneId, ZoneTypeDetail detail)
        {
            foreach (var mapping in detail.DataPipeMappingCollection)
            {
                mapping.ZoneId = zoneId;
                mapping.Id = Insert(DataAccessSql.InsertZoneDataPipeMapping, "@ZONEID", zoneId, "@NAME", mapping.Name,
                    "@CELLDATATYPE", (int)mapping.CellDataType, "@CELLLOCATION", mapping.CellLocation);
            }
        }

        /// <summary>A cell kept at its location keeps its id, so the values waiting for it stay with it.</summary>
        private void SaveMappings(long zoneId, ZoneTypeDetail detail)
        {
            // Cells are matched by location: with A1 and B2 stored and A1 and C3 sent, A1 is
            // updated and keeps its id, C3 is inserted and B2 is deleted.
            var stored = Read(DataAccessSql.GetZoneDataPipeMappingsByZoneId, ReadMapping, "@ZONEID", zoneId);
            foreach (var mapping in detail.DataPipeMappingCollection)
            {
                // Locations compare with string ==, which is case-sensitive, so a1 and A1 are
                // different cells.
                var kept = stored.FirstOrDefault(m => m.CellLocation == mapping.CellLocation);
                if (kept == null)
                {
                    // The single new mapping is wrapped in a throwaway detail so that AddMappings
                    // can insert it.
                    AddMappings(zoneId, new ZoneTypeDetail { DataPipeMappingCollection = new[] { mapping } });
                    continue;
                }

                mapping.Id = kept.Id;
                mapping.ZoneId = zoneId;
                // Only the name and data type change; the location is the key and stays as stored.
                Execute(DataAccessSql.UpdateZoneDataPipeMapping, "@NAME", mapping.Name, "@CELLDATATYPE", (int)mapping.CellDataType, "@ID", kept.Id);
            }

            // When the new collection is empty, All is true for every stored cell, so all of them
            // are deleted.
            foreach (var removed in stored.Where(m => detail.DataPipeMappingCollection.All(n => n.CellLocation != m.CellLocation)))
            {
                Execute(DataAccessSql.DeleteZoneDataPipeMapping, "@ID", removed.Id);
            }
        }

        private Zone ReadMappings(Zone zone)
        {
            // Only a zone with a detail gets its cells loaded; a null zone is returned unchanged.
            if (zone != null && zone.ZoneTypeDetail != null)
            {
                zone.ZoneTypeDetail.DataPipeMappingCollection = Read(DataAccessSql.GetZoneDataPipeMappingsByZoneId, ReadMapping, "@ZONEID", zone.Id).ToArray();
            }

            return zone;
        }

        internal static ZoneDataPipeMapping ReadMapping(SqlCeDataReader reader)
        {
            return new ZoneDataPipeMapping
            {
                Id = Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture),
                ZoneId = Convert.ToInt64(reader["ZoneId"], CultureInfo.InvariantCulture),
                Name = Text(reader, "Name"),
                CellDataType = (CellDataType)Convert.ToInt32(reader["CellDataType"], CultureInfo.InvariantCulture),
                CellLocation = Text(reader, "CellLocation")
            };
        }

        private static string JoinMetadata(ZoneTypeDetail detail)
        {
            // Names are joined by newlines: Author and Title give "Author\nTitle", and a null list
            // gives an empty string.
            return string.Join("\n", detail.Metadata ?? new string[0]);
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

            // The detail columns are used only when DetailId is not null, so a row without a
            // detail leaves ZoneTypeDetail null.
            if (reader["DetailId"] != DBNull.Value)
            {
                zone.ZoneTypeDetail = new ZoneTypeDetail
                {
                    Id = Convert.ToInt64(reader["DetailId"], CultureInfo.InvariantCulture),
                    DestinationFolder = Text(reader, "DestinationFolder"),
                    LibraryFolder = Text(reader, "LibraryFolder"),
                    Metadata = (Text(reader, "Metadata") ?? string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries),
                    Sheet = Number(reader, "Sheet"),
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
            // A null column reads as 0, so it cannot be told apart from a stored 0.
            return value == DBNull.Value ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
    }
}
