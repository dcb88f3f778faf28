/*
 * Turns a search-target name into an identity type: the name is parsed to the target-type enum
 * with Users as the fallback, then mapped to a single type.
 */
using Daltemex.BackboneShared;

namespace Daltemex.Permission.Manager
{
    public static class IdentitySearchTargetTypes
    {
        /// <summary>
        /// Gets the Enum type corrosponding to the string
        /// </summary>
        public static GroupTypeEnum? GetEnumType(string searchTargetType)
        {
            IdentitySearchTargetTypesEnum enumTargetType =
                PermissionCommon.GetEnumFromString<IdentitySearchTargetTypesEnum >(searchTargetType, IdentitySearchTargetTypesEnum.Users);

            if (enumTargetType == IdentitySearchTargetTypesEnum.Users)
                return GroupTypeEnum.User;

            if (enumTargetType == IdentitySearchTargetTypesEnum.Groups)
                return GroupTypeEnum.Group;

            // UsersOrGroups, or any other parsed value, has no single type.
            return null;
        }
    }
}
