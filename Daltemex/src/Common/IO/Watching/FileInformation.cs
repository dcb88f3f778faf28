/*
 * Holds a file's length, its UTC creation and last-write times, and its full name as settable
 * values.
 */
using System;

namespace Daltemex.Common.IO.Watching
{
    public class FileInformation
    {
        public long Length { get; set; }
        public DateTime LastWriteTimeUtc { get; set; }
        public DateTime CreationTimeUtc { get; set; }
        public string FullName { get; set; }
    }
}
