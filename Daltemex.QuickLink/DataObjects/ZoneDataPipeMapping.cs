using System.Collections.Generic;

namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// A cell of a text zone: its data-pipe location ("S{sheet}R{row}C{column}"), its name (the location when it has none), the type of its value, and the values waiting for approval.
    /// </summary>
    public class ZoneDataPipeMapping
    {
        public ZoneDataPipeMapping()
        {
            ContentDataPipe = new ContentDataPipe[0];
        }

        public long Id { get; set; }

        public long ZoneId { get; set; }

        public string Name { get; set; }

        public CellDataType CellDataType { get; set; }

        public string CellLocation { get; set; }

        public IEnumerable<ContentDataPipe> ContentDataPipe { get; set; }
    }
}
