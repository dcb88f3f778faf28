namespace Daltemex.Data
{
    /// <summary>The names of the data pipe's sheets by index (1 to 20): the global and the local data pipe.</summary>
    public interface IDataPipeSheetNameToIndexMapper
    {
        string GetGlobalSheetNameForIndex(int index);

        string GetLocalSheetNameForIndex(int index);
    }
}
