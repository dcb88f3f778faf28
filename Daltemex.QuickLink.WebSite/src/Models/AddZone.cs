/*
 * Groups a zone with its type detail and data pipe mapping into a single model.
 */
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.WebSite.Models
{
    public class AddZone
    {
        public Zone Zone { get; set; }

        public ZoneTypeDetail ZoneTypeDetail { get; set; }

        public ZoneDataPipeMapping ZoneDataPipe { get; set; }
    }
}
