namespace Daltemex.Data
{
    // BackboneDataCellPointer, BackboneDataPointer.Create and PointerResolvedEventArgs.Successful are in
    // ScriptApi/CellPointers.cs.
    public partial class BackboneDataPointer
    {
        /// <summary>Characters a folder or item name may not hold.</summary>
        public static readonly char[] IllegalCharacters = { Separator, CellSeparator, '\\', '/', ':', '*', '?', '"', '<', '>' };
    }
}
