/*
 * Nests Group, an IGroup whose constructor sets every string to empty and its type to
 * GroupTypeEnum.Group, so a new instance has no null fields.
 */
namespace Daltemex.BackboneShared
{
  public class TelvidorGroups
  {

    #region Group class
    public class Group : IGroup
    {
      public Group()
      {
        GroupGuid = string.Empty;
        GroupName = string.Empty;
        Forest = string.Empty;
        Domain = string.Empty;
        IdentityType = GroupTypeEnum.Group;
      }

      /// <summary>
      /// Returns a new Group with the five IGroup properties copied from source; a null source
      /// throws.
      /// </summary>
      public static IGroup Copy(IGroup source)
      {
        IGroup group = new Group();
        group.Domain = source.Domain;
        group.Forest = source.Forest;
        group.GroupGuid = source.GroupGuid;
        group.GroupName = source.GroupName;
        group.IdentityType = source.IdentityType;
        return group;
      }

      public string Domain { get; set; }
      public string Forest { get; set; }
      public string GroupGuid { get; set; }
      public string GroupName { get; set; }
      public GroupTypeEnum IdentityType { get; set; }
    }

    #endregion
  }
}
