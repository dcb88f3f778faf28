using System.Collections.Generic;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.BusinessLogic.Interfaces
{
    /// <summary>
    /// Zones, and who may use them.
    /// </summary>
    public interface IZoneManager
    {
        bool CreateZone(IRequestContext context, Zone zone, ZoneTypeDetail zoneTypeDetail);

        /// <summary>The zone with its permissions; throws LayoutNotFoundException when there is none.</summary>
        Zone GetZoneById(long zoneId);

        bool HasAccess(IRequestContext context, GroupPermissionType permissionType, Zone zone);

        bool HasPermission(IRequestContext context, ZonePermissionType permissionType, Zone zone);

        bool UpdateZone(IRequestContext context, Zone zone, ZoneTypeDetail zoneTypeDetail);

        bool DeleteZone(IRequestContext context, long zoneId);

        /// <summary>One page of the layout's zones the user may use whose name holds the name.</summary>
        IEnumerable<Zone> SearchZoneByName(IRequestContext context, long layoutId, string name, long startIndex, int pageSize, out long totalCount);

        long GetZoneCountByLayoutId(IRequestContext context, long layoutId);

        /// <summary>The zone types offered (value as a number, and name).</summary>
        IDictionary<string, string> GetZoneType();

        /// <summary>The cell data types (value as a number, and name).</summary>
        IDictionary<string, string> GetCellDataType();

        /// <summary>One page of the zone images (full paths under Content/LibraryZone) whose name holds the name.</summary>
        IEnumerable<string> GetLibraryFileList(string name, int startIndex, int pageSize, out long totalCount);

        /// <summary>Empty fields of the zone's metadata names.</summary>
        IEnumerable<MetadataField> GetMetadataFieldByZoneId(long zoneId);
    }
}
