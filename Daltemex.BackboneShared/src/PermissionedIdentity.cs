/*
 * Links an identity's guid and type to a folder item guid and a group guid with access attributes;
 * these are plain settable properties and none is preset.
 */
using System;
using Daltemex.Common;

namespace Daltemex.BackboneShared
{
  public class PermissionedIdentity : IPermissionedIdentity
  {
    public AccessAttributes Access { get; set; }
    public string FolderItemGuid { get; set; }
    public string GroupGuid { get; set; }
    public string Guid { get; set; }
    public ObjectType IdentityType { get; set; }
  }
}
