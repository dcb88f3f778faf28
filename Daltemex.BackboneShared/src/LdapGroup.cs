/*
 * Implements ILdapGroup with a single settable group name and nothing else.
 */
namespace Daltemex.BackboneShared
{
  public class LdapGroup : ILdapGroup
  {
    public string GroupName { get; set; }
  }
}
