/*
 * Names whether an offset applies to rows, columns, both, or neither.
 */
namespace Daltemex.DataManager
{
    public enum OffsetType
    {
        RowOffset = 0,
        ColumnOffset,
        RowColumnOffset,
        None
    }
}
