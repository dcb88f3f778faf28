namespace Daltemex.QuickLink.WebSite.Areas.DefineMessages.Models
{
    /// <summary>
    /// Cell data type model
    /// </summary>
    public class CellDataTypeModel
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName { get; set; }
    }
}
