namespace mtnDaltemex.ComData
{
    /// <summary>
    /// Type codes of a data item's value (IDataItem.DataType). Only the codes the suite names:
    /// Undefined, the code a new item starts with, and File, the code of items whose value is a
    /// cached file (074's CacheMover selects those as DataType 5).
    /// </summary>
    public enum DataType
    {
        Undefined = 0,
        File = 5
    }
}
