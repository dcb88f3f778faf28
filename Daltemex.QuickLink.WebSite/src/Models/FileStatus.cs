using System.IO;

namespace Daltemex.QuickLink.WebSite.Models
{
    /// <summary>
    /// What the upload handler reports of a received file: its name, size and where it was stored.
    /// </summary>
    public class FileStatus
    {
        public FileStatus(FileInfo fileInfo)
            : this(fileInfo.Name, fileInfo.Length, fileInfo.FullName)
        {
        }

        public FileStatus(string fileName, long length, string fullName)
        {
            Name = fileName;
            Size = length;
            Progress = "1.0";
            Type = "application/octet-stream";
            StoredAs = Path.GetFileName(fullName);
        }

        public string Name { get; set; }

        public long Size { get; set; }

        public string Type { get; set; }

        public string Progress { get; set; }

        /// <summary>The temporary file's name (the upload ticket and .tmp), not its full path.</summary>
        public string StoredAs { get; set; }
    }
}
