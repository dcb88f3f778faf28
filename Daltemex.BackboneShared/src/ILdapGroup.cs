namespace Daltemex.BackboneShared
{
    /// <summary>
    /// Holds only the group name.
    /// </summary>
    public interface ILdapGroup
    {
        /// <summary>
        /// Describes the Name of the group in question
        /// </summary>
        string GroupName { get; set; }
    }
}
