namespace Daltemex.QuickLink.DataObjects
{
    /// <summary>
    /// The type of the value of a text zone's cell.
    /// </summary>
    public enum CellDataType
    {
        Text = 0,
        Number = 1,
        Date = 2
    }
}
