using Daltemex.BackboneShared;

namespace Daltemex.Controls
{
    /// <summary>An item of a grid that knows the cell it stands in.</summary>
    public interface IGridCell
    {
        CellLocation Location { get; }
    }
}
