namespace Daltemex.Moxie.ContentLogging.Storage
{
    /// <summary>
    /// THe IContentLogStorageService interface shall define the method for storing content log objects.
    /// </summary>
    public interface IContentLogStorageService
    {
        /// <summary>
        /// Attempts to store the content log object.
        /// </summary>
        /// <param name="contentLog">The content log object to be stored.</param>
        /// <param name="errors">When this method returns, contains an array of error messages encountered during the operation.</param>
        /// <returns>True if the content log is stored successfully, otherwise false.</returns>
        bool TryStore(IContentLog contentLog, out string[] errors);
    }
}
