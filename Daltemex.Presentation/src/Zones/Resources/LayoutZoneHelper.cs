namespace Daltemex.Presentation.Zones.Resources
{
    /// <summary>Which of a player's offsets move a data-pipe cell reference.</summary>
    public enum DynamicPointerOffsets
    {
        None,
        RowOffset,
        ColumnOffset,
        RowAndColumnOffset
    }

    /// <summary>The notation of data-pipe cell references in layouts' zones.</summary>
    public static partial class LayoutZoneHelper
    {
        /// <summary>
        /// The offsets a cell reference takes from its "^" markers: one after the column letters moves the column, one
        /// at the end moves the row ("B^7" column, "B7^" row, "B^7^" both); a leading "^" (after a sheet part) does not
        /// count.
        /// </summary>
        public static DynamicPointerOffsets GetDynamicOffsets(string cell)
        {
            if (string.IsNullOrEmpty(cell))
            {
                return DynamicPointerOffsets.None;
            }
            var text = cell.StartsWith("^") ? cell.Substring(1) : cell;
            var row = text.EndsWith("^");
            if (row)
            {
                text = text.Substring(0, text.Length - 1);
            }
            var column = text.Contains("^");
            if (row && column)
            {
                return DynamicPointerOffsets.RowAndColumnOffset;
            }
            return row ? DynamicPointerOffsets.RowOffset : column ? DynamicPointerOffsets.ColumnOffset : DynamicPointerOffsets.None;
        }
    }
}
