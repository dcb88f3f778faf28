namespace Daltemex.QuickLink.DataPipe.Model
{
    /// <summary>
    /// Selects the text notation: "Sheet!A1" or "S1R1C1".
    /// </summary>
    public enum CellLocationType
    {
        UserInterfaceCellLocation,
        DataPipeCellLocation
    }
}
