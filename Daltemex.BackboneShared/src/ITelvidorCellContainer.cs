using System.Collections.Generic;
using System.IO;

namespace Daltemex.BackboneShared
{
    /// <summary>
    /// Cell container read from and written to text streams.
    /// </summary>
    public interface ITelvidorCellContainer
    {
        List<TelvidorCellItem> CellFields { get; set; }

        /// <summary>
        /// Cell count
        /// </summary>
        int Count { get; set; }

        /// <summary>
        /// Read the cell fields from a text reader 
        /// </summary>
        void Read(TextReader tr);

        /// <summary>
        /// Write the cell fields to a TextWriter 
        /// </summary>
        void Write(TextWriter tw);
    }
}
