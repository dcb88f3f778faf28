namespace Daltemex.Data
{
    /// <summary>
    /// What a data-server pointer points at.
    /// </summary>
    public enum PointerType
    {
        Unknown = 0,
        Folder,
        Item,
        Cell,
        Range,
        Spreadsheet,
        Path
    }
}
