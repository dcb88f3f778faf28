namespace Daltemex.Moxie.ContentLogging.Status
{
    using System;

    /// <summary>
    /// The IStatusConverter interface defines the methods for managing content log file status.
    /// </summary>
    public interface IStatusConverter
    {
        /// <summary>
        /// Attempts to retrieve the GUID associated with the provided log file name.
        /// </summary>
        /// <param name="fileName">The name of the log file.</param>
        /// <returns>Log GUID, or GUID.Empty if file has no defined status.</returns>
        Guid GetLogGuid(string fileName);

        /// <summary>
        /// Attempts to identify the log file status based on its name.
        /// </summary>
        /// <param name="fileName">The name of the log file.</param>
        /// <returns>The identified log file <c>Status</c>.</returns>
        ContentLogStatus IdentifyStatusOfLogName(string fileName);

        /// <summary>
        /// Attempts to change the file name by adding to or removing from a certain "status" prefix.
        /// </summary>
        /// <param name="fileName">The name of the file to modify.</param>
        /// <param name="toStatus">The file status to change to.</param>
        /// <returns>The changed file name string, or empty string if the new file name could not be determined.</returns>
        string ModifyAppendPrefix(string fileName, ContentLogStatus toStatus);
    }
}
