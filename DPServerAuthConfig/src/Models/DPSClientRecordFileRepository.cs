/*
 * Holds the lines of one text file in memory. LoadFile replaces the cache from the current path,
 * and Records hands out a copy of it. SaveFile overwrites the file with the given lines but does
 * not update the cache.
 */
namespace DPServerAuthConfig.Models
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class DPSClientRecordFileRepository
    {
        public string[] Records
        {
            // The array is copied, so callers that edit the returned array leave the cached lines
            // unchanged.
            get { return _records.Clone() as string[]; }
        }

        private string _filePath;

        public DPSClientRecordFileRepository(string filePath)
        {
            _filePath = filePath;
        }

        public void ChangeFilePath(string newFilePath)
        {
            // This does not reload, so Records keeps the old lines until LoadFile is called.
            _filePath = newFilePath;
        }

        public void LoadFile()
        {
            // A missing file gives an empty list instead of an error.
            if (File.Exists(_filePath))
            {
                IEnumerable<string> lines = File.ReadLines(_filePath);
                _records = lines.ToArray();
            }
            else
            {
                _records = new string[0];
            }
        }

        public void SaveFile(string[] records)
        {
            File.WriteAllLines(_filePath, records);
        }

        private string[] _records = new string[0];
    }
}
