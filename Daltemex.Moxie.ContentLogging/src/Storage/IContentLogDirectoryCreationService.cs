namespace Daltemex.Moxie.ContentLogging.Storage
{
    /// <summary>
    /// Interface for defining the ability to create a storage directory for ContentLog objects.
    /// </summary>
    public interface IContentLogDirectoryCreationService
    {
        /// <summary>
        /// Attempts to provide the storage directory path for a given content log object.
        /// </summary>
        /// <param name="contentLog">The ContentLog object for which the storage directory is retrieved.</param>
        /// <param name="path">When this method returns, contains the directory path where the log should be stored.</param>
        /// <param name="errors">When this method returns, contains an array of error messages encountered during the operation.</param>
        /// <returns>True if the storage directory is retrieved successfully, otherwise false.</returns>
        bool TryGetDirectory(IContentLog contentLog, out string path, out string[] errors);
    }
}
