/*
 * A permissioned group's domain, forest, guid, name and identity type as plain settable
 * properties, none of them preset.
 */
namespace Daltemex.BackboneShared
{
  public class PermissionedGroup : IPermissionedGroup
  {
    public string Domain { get; set; }
    public string Forest { get; set; }
    public string GroupGuid { get; set; }
    public string GroupName { get; set; }
    public GroupTypeEnum TypeOfIdentity { get; set; }
  }
}
