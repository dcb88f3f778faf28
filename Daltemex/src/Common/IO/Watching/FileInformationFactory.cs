namespace Daltemex.Common.IO.Watching
{
    using System.IO;

    /// <summary>
    /// File information factory
    /// </summary>
    public class FileInformationFactory
    {
        #region Methods

        /// <summary>
        /// Get file information from FileInfo object
        /// </summary>
        /// <param name="fileInfo">FileInfo object</param>
        public FileInformation GetFileInformation(FileInfo fileInfo)
        {
            // Length throws FileNotFoundException when the file is missing, and a null fileInfo
            // throws before any snapshot is built.
            var info = new FileInformation()
            {
                CreationTimeUtc = fileInfo.CreationTimeUtc,
                LastWriteTimeUtc = fileInfo.LastWriteTimeUtc,
                Length = fileInfo.Length,
                FullName = fileInfo.FullName
            };

            return info;
            
        }

        #endregion
    }
}
