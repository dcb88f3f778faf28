namespace Daltemex.Script.Api
{
    /// <summary>
    /// The <see cref="ICellLocation"/> interface provides a generic interface
    /// to support converting between absolute and relative addressing.
    /// </summary>
    public interface ICellLocation
    {
        /// <summary>
        /// Gets or sets the Excel sheet row 
        /// </summary>
        int Row
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Excel sheet column 
        /// </summary>
        int Column
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether true if post-condition is met
        /// </summary>
        bool IsValid
        {
            // This is false when Row or Column falls outside the range that sheets accept.
            get;
        }
    }
}
