namespace Daltemex.Script.Api.Concrete
{
    /// <summary>
    /// Provides a mechanism for passing changed events containing the changed sheet/chart to the Script API.
    /// </summary>
    public class Context : IContext
    {
        /// <summary>
        /// Gets the changed item (sheet/chart).
        /// </summary>
        /// <remarks>With the current implementation only change to item on spreadsheet will trigger and event and not any individual cell contents.
        /// Any changes to chart will also trigger a changed event.</remarks>
        public object ChangedItem { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Context" /> class.
        /// </summary>
        /// <param name="changedItem">The changed item.</param>
        public Context(object changedItem)
        {
            // Stored as an untyped object, so a handler must inspect or cast it to tell a sheet
            // from a chart.
            this.ChangedItem = changedItem;
        }
    }
}
