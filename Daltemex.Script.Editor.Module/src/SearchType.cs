namespace Daltemex.Script.Editor.Module
{
    /// <summary>
    /// Values start at 1, so a default-initialized SearchType (0) matches no named mode.
    /// </summary>
    public enum SearchType
    {
        /// <summary>
        /// The normal
        /// </summary>
        Normal = 1,

        /// <summary>
        /// The acronym
        /// </summary>
        Acronym = 2,

        /// <summary>
        /// The shorthand
        /// </summary>
        Shorthand = 3,

        /// <summary>
        /// The wildcard
        /// </summary>
        Wildcard = 4,

        /// <summary>
        /// The regular expression
        /// </summary>
        RegularExpression = 5
    }
}
