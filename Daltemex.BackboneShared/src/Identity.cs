/*
 * Holds an identity's domain, forest, name and group type as plain settable properties.
 */
namespace Daltemex.BackboneShared
{
    public class Identity : IIdentity
    {
        public string Domain{ get; set; }
        public string Forest { get; set; }
        public string Name { get; set; }
        public GroupTypeEnum TypeOfIdentity { get;set; }
    }
}
