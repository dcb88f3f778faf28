// Stand-in for the layout engine's shape kinds (Daltemex.Presentation.ShapeType, Daltemex.Presentation.Shapes): the names the designers use.
namespace Daltemex.Presentation
{
    public enum ShapeType
    {
        Arrow1Left,
        Arrow2Right,
        Circle,
        Ellipse,
        Line,
        OpenArrow,
        Polygon6Sided,
        Rectangle,
        RoundedRectangle,
        Square,
        Triangle,
    }
}

namespace Daltemex.Presentation.Shapes
{
    public enum ShapeGroupType
    {
        Ellipse,
        Line,
        Rectangle,
        Triangle,
    }
}
