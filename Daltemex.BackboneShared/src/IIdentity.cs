namespace Daltemex.BackboneShared
{
    /// <summary>
    /// Identity entry. TypeOfIdentity uses GroupTypeEnum.
    /// </summary>
    public interface IIdentity
    {
        /// <summary>
        /// This is the domain of the identity in question
        /// </summary>
        string Domain { get; set; }

        /// <summary>
        /// This is the forest of the identity in question
        /// </summary>
        string Forest { get; set; }

        /// <summary>
        /// This is the name of the identity in question
        /// </summary>
        string Name { get; set; }

        //this field describes whether the identity in question is a user or group
        GroupTypeEnum TypeOfIdentity { get; set; }
    }
}
