/*
 * Holds a layout region's settings, its optional type detail and its group and zone permission
 * lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A region of a layout and the groups that may use it.
    /// </summary>
    public class Zone
    {
        public Zone()
        {
            // Both lists start as empty arrays, so the Add methods can call Concat on them from
            // the start.
            GroupPermissions = new GroupPermission[0];
            ZonePermissions = new ZonePermission[0];
        }

        public long Id { get; set; }

        public long LayoutId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ImageName { get; set; }

        public ZoneType ZoneType { get; set; }

        public bool RequiresApproval { get; set; }

        public bool AllEditorsApprove { get; set; }

        public ZoneTypeDetail ZoneTypeDetail { get; set; }

        public IEnumerable<GroupPermission> GroupPermissions { get; set; }

        public IEnumerable<ZonePermission> ZonePermissions { get; set; }

        public void AddGroupPermission(GroupPermission permission)
        {
            // Builds a new array of the old entries plus one, so two grants become a new
            // three-element array and a sequence a caller already holds keeps its old contents.
            GroupPermissions = GroupPermissions.Concat(new[] { permission }).ToArray();
        }

        public void AddZonePermission(ZonePermission permission)
        {
            ZonePermissions = ZonePermissions.Concat(new[] { permission }).ToArray();
        }
    }
}
