/*
 * Permission request arguments whose SnapType flags select what to retrieve, with lists for LDAP
 * groups, memberships, permissioned groups and identities. It repeats IBackboneArgs' routing
 * fields without inheriting it.
 */
using System.Collections.Generic;

namespace Daltemex.BackboneShared
{
    public interface IPermissionObjectArgs
    {
        List<IGroup> LdapGroups { get; set; }
        string Machine { get; set; }
        List<IMemberOfGroup> MemberOfGroups { get; set; }
        List<IPermissionedGroup> PermissionedGroups { get; set; }
        List<IPermissionedIdentity> PermissionedIdentities { get; set; }
        string Queue { get; set; }
        string ResponseGuid { get; set; }
        PermissionSnapTypeEnum SnapType { get; set; }
    }
}
