namespace Daltemex.BackboneShared
{
    /// <summary>
    /// A group that an object belongs to.
    /// </summary>
    public interface IMemberOfGroup
    {
        /// <summary>
        /// The globally unique idenifier for the group this object is a member of.
        /// </summary>
        string GroupGuid { get; set; }

        /// <summary>
        /// The name of the group this object is a member of.
        /// </summary>
        string GroupName { get; set; }
    }
}
