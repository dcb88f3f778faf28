using System.Collections.Generic;
using System.Linq;

namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// What a zone shows: for a content zone its destination (synchronization) and library folders and
    /// metadata field names, for a text zone its data-pipe sheet, cell range and the mapping of its cells.
    /// </summary>
    public class ZoneTypeDetail
    {
        public ZoneTypeDetail()
        {
            Metadata = new string[0];
            DataPipeMappingCollection = new ZoneDataPipeMapping[0];
        }

        public long Id { get; set; }

        public string DestinationFolder { get; set; }

        public string LibraryFolder { get; set; }

        public IEnumerable<string> Metadata { get; set; }

        public int Sheet { get; set; }

        public int StartingColumn { get; set; }

        public int StartingRow { get; set; }

        public int EndingColumn { get; set; }

        public int EndingRow { get; set; }

        public IEnumerable<ZoneDataPipeMapping> DataPipeMappingCollection { get; set; }

        public void AddMapping(ZoneDataPipeMapping mapping)
        {
            DataPipeMappingCollection = DataPipeMappingCollection.Concat(new[] { mapping }).ToArray();
        }
    }
}
