namespace Daltemex.Moxie.ContentLogging.Storage
{
    /// <summary>
    /// Represents a service that can calculate storage paths for ContentLog objects.
    /// </summary>
    public interface IContentLogDirectoryPathCalculationService
    {
        /// <summary>
        /// Attempts to provide the storage directory path for a given content log object.
        /// </summary>
        /// <param name="contentLog">The ContentLog object for which the storage path is calculated.</param>
        /// <param name="path">When this method returns, contains the directory path where the log should be stored.</param>
        /// <param name="errors">When this method returns, contains an array of error messages encountered during the operation.</param>
        /// <returns>True if the path is calculated successfully, otherwise false.</returns>
        bool TryGetPath(IContentLog contentLog, out string path, out string[] errors);
    }
}
