namespace Daltemex.Script.Api
{
    /// <summary>
    /// Offers height, width and data collection capabilities for the designated offset.
    /// </summary>
    public interface ISheetOffsetDataProvider
    {
        /// <summary>
        /// Gets application or template sheets offset.
        /// </summary>
        /// <returns>Application or template sheets offset.</returns>
        int GetSheetOffset();

        /// <summary>
        /// Gets application or template offset rows.
        /// </summary>
        /// <returns>Application or template rows offset.</returns>
        int GetRowOffset();

        /// <summary>
        /// Gets application or template offset columns.
        /// </summary>
        /// <returns>Application or template columns offset.</returns>
        int GetColumnOffset();
    }
}
