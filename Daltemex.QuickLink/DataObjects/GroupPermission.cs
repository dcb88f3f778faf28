/*
 * A grant of one permission to one group on one asset, compared by value: Equals and GetHashCode
 * both use all four values.
 */
using System;

namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A group's permission on an asset. Two grants are equal when all four values are.
    /// </summary>
    public class GroupPermission : IEquatable<GroupPermission>
    {
        public PermissionedAsset Asset { get; set; }

        public long AssetId { get; set; }

        public long GroupId { get; set; }

        public GroupPermissionType Permission { get; set; }

        public bool Equals(GroupPermission other)
        {
            // A null argument gives false; Asset and Permission compare as numbers, so alias names
            // of the same value match.
            return other != null && Asset == other.Asset && AssetId == other.AssetId && GroupId == other.GroupId && Permission == other.Permission;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as GroupPermission);
        }

        public override int GetHashCode()
        {
            // Asset 1, AssetId 5, GroupId 2 and Permission 1 give 397 ^ 5 ^ 62 ^ 1 = 439.
            return ((int)Asset * 397) ^ AssetId.GetHashCode() ^ (GroupId.GetHashCode() * 31) ^ (int)Permission;
        }
    }
}
