using System;

namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A group's permission inside a zone. Two are equal when zone, group and permission are.
    /// </summary>
    public class ZonePermission : IEquatable<ZonePermission>
    {
        public long ZoneId { get; set; }

        public long UserGroupId { get; set; }

        public ZonePermissionType Permission { get; set; }

        public bool Equals(ZonePermission other)
        {
            return other != null && ZoneId == other.ZoneId && UserGroupId == other.UserGroupId && Permission == other.Permission;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ZonePermission);
        }

        public override int GetHashCode()
        {
            return ZoneId.GetHashCode() ^ (UserGroupId.GetHashCode() * 31) ^ (int)Permission;
        }
    }
}
