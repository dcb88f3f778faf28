// Stand-in for the layout engine's shape kinds (Daltemex.Presentation.Shapes): the names the designers use.
namespace Daltemex.Presentation.Shapes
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

    public enum ShapeGroupType
    {
        Ellipse,
        Line,
        Rectangle,
        Triangle,
    }
}
