using Daltemex.Moxie.ContentLogging;

namespace Daltemex.Moxie.LogServer.FileSystem
{
    /// <summary>
    /// Interface that exposes functionality necessary for the retrieval of an Xml file as a <see cref="IContentLog" />.
    /// </summary>
    public interface IContentLogFileReader
    {
        /// <summary>
        /// Attempts to read the content log file.
        /// </summary>
        /// <param name="file">The path + filename of the file.</param>
        /// <param name="contentLog">The content log that was contained in the file.</param>
        /// <param name="errors">If the content log could not be read, these are the errors that were encountered.</param>
        /// <returns><c>True</c> if the content log could be read, <c>false</c> if otherwise.</returns>
        bool TryReadContentLogFile(string file, out IContentLog contentLog, out string[] errors);
    }
}
