namespace Daltemex.Data
{
    /// <summary>
    /// A cell of a data sheet found by a search or holding a reference: the cell ("A1" form), the sheet's name,
    /// the cell's whole text and what the cell is used for.
    /// </summary>
    public class CellLocatorDetail
    {
        public CellLocatorDetail(string cell, string name, string fullText, string usedFor)
        {
            Cell = cell;
            Name = name;
            FullText = fullText;
            UsedFor = usedFor;
        }

        public string Cell { get; private set; }

        public string Name { get; private set; }

        public string FullText { get; private set; }

        public string UsedFor { get; private set; }
    }
}
