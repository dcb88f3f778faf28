/*
 * Pairs a group's guid string with its name; both start null.
 */
namespace Daltemex.BackboneShared
{
  public class MemberOfGroup : IMemberOfGroup
  {
    public string GroupGuid { get; set; }
    public string GroupName { get; set; }
  }
}
