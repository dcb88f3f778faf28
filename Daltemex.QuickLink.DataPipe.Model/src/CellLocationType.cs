namespace Daltemex.QuickLink.DataPipe.Model
{
    /// <summary>
    /// Selects the text notation: "Sheet!A1" or "S1R1C1" (RC, as the zone pages name it).
    /// </summary>
    public enum CellLocationType
    {
        UserInterfaceCellLocation,
        DataPipeCellLocation,
        RC = DataPipeCellLocation
    }
}
