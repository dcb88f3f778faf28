/*
 * Declares and implements the arguments of a permission snapshot: the snap type, permissioned
 * identities and groups, member-of groups and LDAP groups, plus machine, queue and response guid
 * on the class. The class has only auto-properties, so every list starts null until it is
 * assigned.
 */
using System.Collections.Generic;

namespace Daltemex.BackboneShared
{
  public interface IPermissionObjectArgs : IBackboneArgs
  {
    PermissionSnapTypeEnum SnapType { get; set; }
    List<IPermissionedIdentity> PermissionedIdentities { get; set; }
    List<IPermissionedGroup> PermissionedGroups { get; set; }
    List<IMemberOfGroup> MemberOfGroups { get; set; }
    List<IGroup> LdapGroups { get; set; }
  }

  public class PermissionObjectArgs : IPermissionObjectArgs
  {
    public List<IMemberOfGroup> MemberOfGroups { get; set; }

    public List<IGroup> LdapGroups { get; set; }

    public string Machine { get; set; }

    public string Queue { get; set; }

    public string ResponseGuid { get; set; }

    public PermissionSnapTypeEnum SnapType { get; set; }

    public List<IPermissionedGroup> PermissionedGroups { get; set; }

    public List<IPermissionedIdentity> PermissionedIdentities { get; set; }
  }
}
