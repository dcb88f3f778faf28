/*
 * Event arguments carrying cells updated over the dedicated channel, along with the originator's
 * rid and a guid. The constructor sets nothing, so Cells starts null.
 */
using System;
using System.Collections.Generic;

namespace Daltemex.BackboneShared
{
    public class UpdateSheetDataFromDedicatedChannelArgs : EventArgs
    {
        public List<TelvidorCellItem> Cells { get; set; }
        public string OriginatorRid { get; set; }
        public string Guid { get; set; }

        public UpdateSheetDataFromDedicatedChannelArgs()
        {
        }
    }

}
